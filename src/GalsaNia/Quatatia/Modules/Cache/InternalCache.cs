/*
 * Read-only cache that loads binary-serialized entries from Unity TextAsset resources under a
 * "Cache" path instead of from files on disk. HasData reports true whenever caching is on, so Read
 * always attempts a load, and ClearCache does nothing.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using GalsaNia.Core.Application;
using GalsaNia.Core.Utils;

namespace GalsaNia.Quatatia.Modules.Cache
{
	public class InternalCache<DataType> : SerializeCache<DataType>
	{
		public InternalCache(string cacheName) : base(cacheName, "Cache")
		{
		}

		public bool SuccessfullyUsed { get; set; }

		public override bool HasData(string identifier)
		{
			if (!USE_CACHING) {
				return false;
			}
			return true;
		}
		
		protected override void InternalWrite(string identifier, SerializedCacheData<DataType> data)
		{
			// The base Write still stores the entry in memory after this call, so it can be read
			// back in the same session even though nothing is saved.
			Logger.Log("[Cache]Internal cache not writable. Tried to write to internal cache: "+identifier, LogLevel.Error);
		}

		protected override SerializedCacheData<DataType> InternalRead(string identifier)
		{
			System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
			string file_name = GetFileName(identifier);
			Logger.Log("[Cache]Trying to read data from internal cache: " + file_name);
			// Resources.Load returns null for a missing asset, and reading bytes then throws; the
			// base Read catches that and returns null.
			TextAsset file = Resources.Load(file_name) as TextAsset;
			MemoryStream fileStream = new MemoryStream(file.bytes);
			try {
				BinaryFormatter bf = new BinaryFormatter();
				SerializedCacheData<DataType> data = (SerializedCacheData<DataType>)bf.Deserialize(fileStream);
				fileStream.Close();
				fileStream.Dispose();
				// Set only after a successful deserialize and never reset here.
				SuccessfullyUsed = true;
				return data;
			} catch (Exception e) {
				fileStream.Close();
				fileStream.Dispose();
				throw e;
			}
		}

		protected override string GetFileName(string identifier)
		{
			// Builds a Resources path without an extension, such as Cache/cards_42.
			return _folder + "/" + _cacheName + "_" + identifier;
		}

		protected override void ClearCache (string identifier)
		{
			return;
		}
	}
}
