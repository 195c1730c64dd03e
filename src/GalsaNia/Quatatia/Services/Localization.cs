/*
 * Loads translations for the device's system language from the server in chunks of 1000 entries.
 * Each chunk is cached locally under its size and offset, and the cached copy is reused when the
 * server reports that its checksum still matches. LoadLoca starts the chain, and every response
 * requests the next chunk until one comes back short. The service then fills the queued lazy
 * translations, marks itself initialized and asks the user manager to validate the game version.
 * After that, keys that are still missing are fetched one at a time on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Cache;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using UnityEngine;
using GalsaNia.Core.WebServices;

namespace GalsaNia.Quatatia.Services
{
	/// <summary>
	/// Service handling translations for the current platform language.
	/// </summary>
	public class Localization : InitializableService, ILocalization
	{
	//-----------------------------------------
	// CONSTANTS
	//-----------------------------------------
		private const int LOCA_CHUNK_SIZE = 1000;

	//-----------------------------------------
	// PRIVATE MEMBERS
	//-----------------------------------------
		private UtilService _utilService;
		/// <summary>
		/// Maps keys to translated text. It stays null until initialization, so lookups made before
		/// then return the key itself.
		/// </summary>
		private Dictionary<string, string> _locaTable;
		private List<ITranslationPropertyReference> translationStack;
		/// <summary>
		/// Offset of the next chunk request, which equals the number of entries loaded so far
		/// rather than a chunk index.
		/// </summary>
		private int _nextChunk;
		private int _entries;
		
		private SerializeCache<AnnoyingIosHashtable> _cache;

	//-----------------------------------------
	// CONSTRUCTOR
	//-----------------------------------------
		public Localization (UtilService utilService, IMessageBus bus) : base(bus)
		{
			_utilService = utilService;
			translationStack = new List<ITranslationPropertyReference>();
			_cache = new SerializeCache<AnnoyingIosHashtable>("localization");
		}

	//-----------------------------------------
	// PROPERTIES
	//-----------------------------------------

		public override InitPriority Priority
		{
			get
			{
				return InitPriority.BASIC_SERVICES;
			}
		}

	//-----------------------------------------
	// PUBLIC METHODS
	//-----------------------------------------
		protected override void InitializeSelf ()
		{
			if (IsInitialized == true)
			{
				return;
			}
			_utilService.getLocalizationPart.OnComplete += getLocalizationPart_OnComplete;
			_utilService.getLocalizationPart.OnError += OnError;
			_utilService.getLocalization.OnComplete += getLocalization_OnComplete;
			_utilService.getLocalization.OnError += OnError;
			_locaTable = new Dictionary<string, string>();
			_nextChunk = 0;
			_entries = 0;
		}

		public void LoadLoca()
		{
			// Removing each handler before adding it keeps every handler subscribed once, whether
			// or not InitializeSelf already ran. The table and offsets then restart from zero.
			if (IsInitialized == false) {
				_utilService.getLocalizationPart.OnComplete -= getLocalizationPart_OnComplete;
				_utilService.getLocalizationPart.OnError -= OnError;
				_utilService.getLocalization.OnComplete -= getLocalization_OnComplete;
				_utilService.getLocalization.OnError -= OnError;
				_utilService.getLocalizationPart.OnComplete += getLocalizationPart_OnComplete;
				_utilService.getLocalizationPart.OnError += OnError;
				_utilService.getLocalization.OnComplete += getLocalization_OnComplete;
				_utilService.getLocalization.OnError += OnError;
				_locaTable = new Dictionary<string, string>();
				_nextChunk = 0;
				_entries = 0;
			}
			LoadTablePart();
		}

		public void LoadTablePart()
		{
			var identifier = GetCurrentIdentifier();
			var checksum = _cache.GetChecksum(identifier);
			// Sends the cached checksum so the response can report whether the stored chunk is
			// current. The language is sent as the name of the SystemLanguage enum value.
			_utilService.GetLocalizationPart(LOCA_CHUNK_SIZE, _nextChunk, checksum, UnityEngine.Application.systemLanguage.ToString());
		}

		string GetCurrentIdentifier()
		{
			return LOCA_CHUNK_SIZE + "_" + _nextChunk;
		}

		public bool HasKey(string key)
		{
			return _locaTable != null && _locaTable.ContainsKey(key);
		}

		protected override void DeInitializeSelf()
		{
			_utilService.getLocalizationPart.OnComplete -= getLocalizationPart_OnComplete;
			_utilService.getLocalizationPart.OnError -= OnError;
			_utilService.getLocalization.OnComplete -= getLocalization_OnComplete;
			_utilService.getLocalization.OnError -= OnError;
			IsInitializedSelf = false;
		}

		public string GetString(string key)
		{
			if(_locaTable == null || key == String.Empty)
			{
				return key;
			}
			// A missing key is requested from the server only after initialization, but the key is
			// returned at once either way. getLocalization_OnComplete stores the reply so that
			// later calls find it.
			if(_locaTable.ContainsKey(key))
			{
				return _locaTable[key];
			}
			else if(IsInitialized)
			{
				Logger.Log("[Loca]Loca-key not cached, yet. Trying to receive it from server.", LogLevel.Debug);
				_utilService.GetLocalization(key, string.Empty);
				return key;
			}
			else
			{
				return key;
			}
		}

		public string GetString(string key, Dictionary<string, string> tokens)
		{
			string value = GetString(key);
			
			if (tokens != null)
			{
				foreach (KeyValuePair<string, string> kvp in tokens)
				{
					// Both the $name and [name] forms are replaced as plain substrings, e.g. count
					// 5 turns "Got $count of [count]" into "Got 5 of 5". A token also matches
					// longer names sharing its prefix, such as $countMax.
					value = value.Replace ("$" + kvp.Key, kvp.Value);
					value = value.Replace ("[" + kvp.Key + "]", kvp.Value);
				}
			}

			return value;
		}

		public string GetString(string key, params string[] parameterTuples)
		{
			string value = GetString(key);
			if (parameterTuples != null) 
			{
				// Tokens arrive as name, value pairs. An odd count skips all replacement and
				// returns the looked-up text unchanged.
				if(parameterTuples.Length%2 != 0)
				{
					Logger.Log("[Localization]Warning! Uneven number of parameters given! Skipped parameter replacement...", LogLevel.Warning);
					return value;
				}

				for (int i = 0; i < parameterTuples.Length; i+=2) 
				{
					value = value.Replace ("$" + parameterTuples[i], parameterTuples[i+1]);
					value = value.Replace ("[" + parameterTuples[i] + "]", parameterTuples[i+1]);
				}

			}
			return value;
		}

	//-----------------------------------------
	// EVENT METHODS
	//-----------------------------------------
		private void OnError(WebError error)
		{
			Logger.Log(error);
		}
		private void getLocalizationPart_OnComplete(GetLocalizationTableResponse response)
		{
			int numEntries = CheckResult(response);
			// A full chunk means more may follow. A short chunk ends loading, including an empty
			// one when the total is an exact multiple of 1000.
			if(numEntries >= LOCA_CHUNK_SIZE)
			{
				LoadTablePart();
			}
			else {
				foreach(var translation in translationStack) {
					translation.translateProperty(GetString(translation.getKey(), translation.getTokens()));
				}
				translationStack.Clear();
				IsInitializedSelf = true;
				ServiceLocator.Instance.GetService<IUserManager>().ValidateVersion(Bootstrap.GameVersion);
			}
		}

		private int CheckResult(GetLocalizationTableResponse response) {
			AnnoyingIosHashtable loca;
			int numEntries = 0;
			// On a checksum match the cached chunk is used and the response's table is ignored.
			// Otherwise the server's table overwrites the cache under the same identifier.
			if (response.ChecksumMatches) {
				Logger.Log("[Cache]Using loca chunk from cache: " + GetCurrentIdentifier());
				var cacheData = _cache.Read(GetCurrentIdentifier(), false);
				loca = cacheData.Data;
			}
			else
			{
				Logger.Log("[Cache]Loca chunk could not be loaded from cache: " + GetCurrentIdentifier() + ", Checksum Matches: " + response.ChecksumMatches, LogLevel.Warning);
				loca = response.Loca;
				_cache.Write(GetCurrentIdentifier(), response.Loca, response.Checksum);
			}

			foreach (string key in loca.Keys)
			{
				// The empty_count key is neither stored nor counted, so it never pushes a chunk
				// toward the 1000 threshold.
				if(key == "empty_count")
					continue;
				_entries++;
				numEntries++;
				_locaTable[key] = (string) loca[key];
			}
			
			// The identifier calls above ran before this update, so they name the chunk just
			// received. With 2500 entries, the requests go to offsets 0, 1000 and 2000.
			_nextChunk = _entries;
			return numEntries;
		}

		private void getLocalization_OnComplete(GetLocalizationResponse response)
		{
			// Handles the reply to a single-key request, storing the value under response.hash.
			// Nothing is stored if the table was never created.
			if(_locaTable != null)
				_locaTable[response.hash] = response.value;
			Logger.Log("[Loca]Loca-key received from server: " + response.hash + ", " + response.value, LogLevel.Debug);
		}

		public void GetStringLazyInit<T>(T outObj, Expression<Func<T, string>> outExpr, string key, Dictionary<string, string> tokens = null) {
			// outExpr must be a direct property access such as x => x.Text, because any other
			// expression shape fails these casts.
			var memberExpression = (MemberExpression)outExpr.Body;
			var property = (PropertyInfo)memberExpression.Member;
			var reference = new TranslationPropertyReference<T>(outObj, property, key, tokens);
			// The property is set now if loading has finished; otherwise it is set when the final
			// chunk arrives.
			if(IsInitialized)
				reference.translateProperty(GetString(key, tokens));
			else
				translationStack.Add(reference);
		}
	}


	/// <summary>
	/// Remembers an object, one of its properties, and a key with tokens, so that a translation can
	/// later be written into that property by reflection.
	/// </summary>
	public class TranslationPropertyReference<T> : ITranslationPropertyReference
	{
		PropertyInfo _prop;
		T _outObj;
		string _key;
		Dictionary<string, string> _tokens;
		
		public TranslationPropertyReference(T outObj, PropertyInfo prop, string key, Dictionary<string, string> tokens = null) {
			_outObj = outObj;
			_prop = prop;
			_key = key;
			_tokens = tokens;
		}
		
		public string getKey () {
			return _key;
		}
		
		public Dictionary<string,string> getTokens () {
			return _tokens;
		}
		
		public void translateProperty (string translation) {
			_prop.SetValue(_outObj, translation, null);
		}
	}
}
