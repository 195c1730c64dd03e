/*
 * Loads a table of numeric game constants from a web service and answers lookups by key.
 * Initialization subscribes to the table request's completion and error events, then starts the
 * request. Completion converts every entry to a float and marks the service initialized, while an
 * error is only logged. Deinitialization drops the table and the subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Services {
    [Serializable]
    public class AnnoyingIosHashtable : Hashtable {
        public AnnoyingIosHashtable(){}

        /// <summary>
        /// Deserialization constructor that hands the serialized data to Hashtable.
        /// </summary>
        public AnnoyingIosHashtable(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }

    public class GameConstants : InitializableService, IGameConstants {

        private UtilService _utilService;
        private Dictionary<string, float> _gameConstants;

        public GameConstants(UtilService utilService, IMessageBus bus) : base(bus) {
            _utilService = utilService;
        }

        #region InitializableService 
        public override InitPriority Priority {
            get { return InitPriority.Required; }
        }
        #endregion

        #region IGameConstants implementation
        public float GetNumber(string key) {
            // Throws both before the table has loaded and for an unknown key, so callers must wait
            // for initialization.
            if (_gameConstants == null || _gameConstants.ContainsKey(key) == false) {
                throw new Exception("Game Constant not found");
            }
            return _gameConstants[key];
        }
        #endregion

        #region InitializableService implementation
        protected override void InitializeSelf() {
            if (IsInitialized) return;

            // The handlers are attached before the request starts, so a result delivered during
            // the call is not missed.
            _utilService.getGameConstantsTable.OnComplete += getGameConstantsTable_OnComplete;
            _utilService.getGameConstantsTable.OnError += getGameConstantsTable_OnError;
            _utilService.GetGameConstantsTable();
        }

        protected override void DeInitializeSelf() {
            _gameConstants = null;
            _utilService.getGameConstantsTable.OnComplete -= getGameConstantsTable_OnComplete;
            _utilService.getGameConstantsTable.OnError -= getGameConstantsTable_OnError;
            // Clearing the flag lets a later InitializeSelf load the table again, since it returns
            // early while initialized.
            IsInitializedSelf = false;
        }
        #endregion

        #region Service Responses
        private void getGameConstantsTable_OnError(WebError error) {
            Logger.Log(error);
        }

        private void getGameConstantsTable_OnComplete(GetGameConstantsTableResponse response) {
            _gameConstants = new Dictionary<string, float>();

            foreach (string key in response.Keys) {
                float val = 0f;

                // Only the first element of each entry is used. A long is widened to float and a
                // double is narrowed. A string is parsed with the invariant culture, so 2.5 reads
                // as 2.5 on any device locale. Any other type stores 0.
                object item = response[key][0];
                if (item is long) {
                    val = (long)item;
                } else if (item is double) {
                    val = (float)((double)item);
                } else if (item is string) {
                    val = float.Parse((string)item, CultureInfo.InvariantCulture);
                }

                _gameConstants[key] = val;
            }
            IsInitializedSelf = true;
        }
        #endregion
    }
}
