/*
 * Stores cache entries as binary files. SerializedCacheData wraps the identifier, the payload and
 * its checksum and serializes exactly those three values by name. SerializeCache writes or reads
 * one such object per file with BinaryFormatter. The payload type must itself be serializable,
 * since Data is added as a plain object value.
 */
using GalsaNia.Core.Utils;
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Cache
{

	[Serializable]
	public class SerializedCacheData<T>: CacheData<T>, ISerializable
	{
		public SerializedCacheData()
		{
		}

		/// <summary>
		/// Deserialization constructor; its keys must match those written in GetObjectData.
		/// </summary>
		public SerializedCacheData(SerializationInfo info, StreamingContext ctxt)
		{
			Identifier = (string)info.GetValue("Identifier", typeof(string));
			Data = (T)info.GetValue("Data", typeof(T));
			Checksum = (string)info.GetValue("Checksum", typeof(string));
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Identifier", Identifier);
			info.AddValue("Data", Data);
			info.AddValue("Checksum", Checksum);
		}
	}

	public class SerializeCache<DataType>: Cache<DataType, SerializedCacheData<DataType>>
	{
		public SerializeCache(string cacheName) : base(cacheName)
		{
			// MONO_REFLECTION_SERIALIZER is a Mono runtime setting read by its serializer. It is
			// set in both constructors and again before each read and write, so it is in place
			// whichever path runs first.
			System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
		}

		public SerializeCache(string cacheName, string folder) : base(cacheName, folder)
		{
			System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
		}

		protected override SerializedCacheData<DataType> CreateData(string identifier, DataType data, string checkSum)
		{
			return new SerializedCacheData<DataType>() {
				Checksum = checkSum,
				Data = data,
				Identifier = identifier
			};
		}

		protected override void InternalWrite(string identifier, SerializedCacheData<DataType> data)
		{
			System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
			// FileMode.Create overwrites any existing file for the same identifier.
			using (var file = File.Open(GetFileName(identifier), FileMode.Create)) {
				BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(file, data);
			}
		}

		protected override SerializedCacheData<DataType> InternalRead(string identifier)
		{
			System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
			// FileMode.Open throws when the file is missing, and the base Read turns that into a
			// cleared entry and a null result.
			using (var file = File.Open(GetFileName(identifier), FileMode.Open)) {
				BinaryFormatter bf = new BinaryFormatter();
				SerializedCacheData<DataType> data = (SerializedCacheData<DataType>)bf.Deserialize(file);
				return data;
			}	
		}
	}
}
