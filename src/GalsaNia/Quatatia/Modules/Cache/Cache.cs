/*
 * Base for a keyed cache in which every entry carries a payload and a checksum. Write stores an
 * entry on disk and in memory. HasData and Read check memory first, then a file named from the
 * cache name and identifier. A file that cannot be parsed is deleted so the caller can fetch fresh
 * data. Subclasses supply how entries are created, written and read, and may change the file name
 * and clearing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics;
using GalsaNia.Core.Utils;

namespace GalsaNia.Quatatia.Modules.Cache
{
	public abstract class Cache<DataType, CacheType> where CacheType : CacheData<DataType>
	{
		//turn caching on or off during development (off = everything get downloaded every time)
		public static bool USE_CACHING = true;
		protected string _cacheName;
		protected string _folder;

		/// <summary>
		/// _data holds parsed entries; _existingFiles remembers whether a file was seen, so
		/// File.Exists runs once per identifier until ClearCache records false.
		/// </summary>
		private Dictionary<string, CacheType> _data;
		private Dictionary<string, bool> _existingFiles;


		public Cache(string cacheName) : this(cacheName,	UnityEngine.Application.persistentDataPath)
		{
		}

		public Cache(string cacheName, string folder)
		{
			_cacheName = cacheName;

			_data = new Dictionary<string, CacheType>();
			_existingFiles = new Dictionary<string, bool>();
			_folder 	= folder;
		}
		
		protected abstract CacheType CreateData(string identifier, DataType data, string checkSum);

		/// <summary>
		/// Write data to a file on the device without checking for existing file
		/// </summary>
		public void Write(string identifier, DataType data, string checkSum)
		{
			if (!USE_CACHING) {
				return;
			}
			// The entry goes to disk before memory, so if InternalWrite throws, the in-memory
			// state is left unchanged.
			var cacheData = CreateData(identifier, data, checkSum);
			InternalWrite(identifier, cacheData);
			SetData(identifier, cacheData);
		}

		protected abstract void InternalWrite(string identifier, CacheType data);

		/// <summary>
		/// Checks if an already parsed version or a cache file exists 
		/// </summary>
		/// <param name="identifier"></param>
		/// <returns></returns>
		public virtual bool HasData(string identifier)
		{
			if (!USE_CACHING) {
				return false;
			}
			//has already parsed version?
			if (!_data.ContainsKey(identifier)) {
				//file exists?
				if (_existingFiles.ContainsKey(identifier)) {
					return _existingFiles[identifier];
				} else {
					if (!File.Exists(GetFileName(identifier))) {
						Logger.Log("[Cache]File does not exist: " + GetFileName(identifier));
						_existingFiles[identifier] = false;
						return false;
					} else {
						_existingFiles[identifier] = true;
						Logger.Log("[Cache]File exists: " + GetFileName(identifier));
					}
				}
			}
			// A file found for the first time is parsed at once through TestFile, so a corrupt
			// file is removed now. Later calls return the remembered true without reading again.
			return _data.ContainsKey(identifier) || TestFile(identifier);
		}

		private bool TestFile(string identifier)
		{
			// Read calls HasData again, which now finds the remembered true and returns without
			// recursing further.
			bool file_exists_and_is_valid = (Read(identifier) != null);
			if (!file_exists_and_is_valid && File.Exists(GetFileName(identifier))) {
				ClearCache(identifier);
			}
			return file_exists_and_is_valid;
		}

		/// <summary>
		/// Reads a file from the cache. If no file exists, null is returned.
		/// </summary>
		/// <param name="identifier"></param>
		/// <returns></returns>
		public CacheType Read(string identifier, bool forceRead = false)
		{
			if (!USE_CACHING) {
				return null;
			}
			if (!HasData(identifier)) {
				return null;
			}

			// forceRead skips the in-memory copy and parses the file again, replacing the stored
			// entry.
			if (_data.ContainsKey(identifier) && !forceRead) {
				return _data[identifier];
			} else {
				Logger.Log("[Cache]start reading " + identifier + "...");
				Stopwatch sw = new Stopwatch();
				sw.Start();
				CacheType data;
				try {
					data = InternalRead(identifier);
				} catch (Exception e) {
					// Any read or parse failure deletes the file and the entry, so the next
					// HasData reports false.
					Logger.Log("[Cache]Error during reading - trying to delete cache, now: " + e.Message, LogLevel.Error);
					ClearCache(identifier);
					return null;
				}
				Logger.Log("[Cache]reading " + identifier + " done. Took " + sw.ElapsedMilliseconds + "ms");
				sw.Stop();
				sw = null;
				SetData(identifier, data);

				return data;
			}
		}

		protected abstract CacheType InternalRead(string identifier);

		public string GetChecksum(string identifier) {
			if (HasData(identifier)) {
				var data = Read(identifier);
				return data != null ? data.Checksum : null;
			}
			return null;
		}

		private void SetData(string identifier, CacheType data)
		{
			// Marking the file as existing here makes HasData true right after a Write or a
			// successful read.
			_data[identifier] = data;
			_existingFiles[identifier] = true;
		}

		protected virtual void ClearCache(string identifier)
		{
			File.Delete(GetFileName(identifier));
			_data.Remove(identifier);
			_existingFiles[identifier] = false;
		}

		protected virtual string GetFileName(string identifier)
		{
			// For example, cache name "cards" and identifier "42" give folder/cards_42.
			return Path.Combine(_folder, _cacheName + "_" + identifier);
		}
	}


}
