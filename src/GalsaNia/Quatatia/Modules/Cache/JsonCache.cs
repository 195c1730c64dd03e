using GalsaNia.Core.WebServices.RemoteServices;
using System.IO;
using System.Text;

namespace GalsaNia.Quatatia.Modules.Cache
{
	/// <summary>
	/// JSON implementation of <see cref="Cache{TDataType,TEntryType}" />. The value will be converted into JSON.
	/// </summary>
	/// <typeparam name="DataType">Type of the value this cache entry holds.</typeparam>
	public class JsonCache<DataType> : Cache<DataType, CacheData<DataType>>
	{
        /// <summary>
		/// Initialzes a new instance of the <see cref="JsonCache{DataType}"/> class.
		/// </summary>
		/// <param name="cacheName">Name of the cache.</param>
		public JsonCache(string cacheName) : base(cacheName)
		{
		}

		protected override CacheData<DataType> CreateData(string identifier, DataType data, string checkSum)
		{
			return new CacheData<DataType> {
				Checksum = checkSum,
                Data = data,
				Identifier = identifier
			};
		}

		/// <summary>
		/// Replaces the whole file for the identifier with the entry as UTF-8 JSON.
		/// </summary>
		protected override void InternalWrite(string identifier, CacheData<DataType> data)
		{
			string json = Converter.SerializeObject(data);
			File.WriteAllText(GetFileName(identifier), json, Encoding.UTF8);
		}

		/// <summary>
		/// A missing file throws here. The checksum is returned as stored and is not checked.
		/// </summary>
		protected override CacheData<DataType> InternalRead(string identifier)
		{
			string json = File.ReadAllText(GetFileName(identifier), Encoding.UTF8);
			return Converter.DeserializeObject<CacheData<DataType>>(json);
		}
	}
}
