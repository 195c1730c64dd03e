using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Cache
{
	/// <summary>
	/// Generic class for a cache entry.
	/// </summary>
	/// <typeparam name="T">Type of the value this cache entry holds.</typeparam>
	public class CacheData<T>
	{
        /// <summary>
        /// Identifier of the cache entry.
        /// </summary>
		public string Identifier;

        /// <summary>
        /// Data to store as cache.
        /// </summary>
		public T Data;

        /// <summary>
        /// Checksum of this cache entry.
        /// </summary>
		public string Checksum;
	}
}
