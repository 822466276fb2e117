/*
 * Loads the table of numeric game constants from the server and answers lookups from it.
 * Initialization attaches handlers to the table request and starts it. The completion handler
 * converts each value to float and fills the dictionary, and only then marks the service
 * initialized, so callers must wait for IsInitialized before calling GetNumber. An error is only
 * logged and leaves the service uninitialized, while deinitialization drops the table and detaches
 * the handlers.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Services
{

    public class GameConstants : InitializableService, IGameConstants
    {
        private UtilService _utilService;
        Dictionary<string, float> _gameConstants;

        public GameConstants(UtilService utilService, IMessageBus bus)
            : base(bus)
        {
            _utilService = utilService;
        }

        public override InitPriority Priority
        {
            get { return InitPriority.Immediate; }
        }

        public override int PriorityNum
        {
            get { return 1; }
        }

        public float GetNumber(string key)
        {
            // Throws for a missing key and also while no table is loaded, so optional constants
            // should be checked with HasNumber first.
            if (_gameConstants == null || !_gameConstants.ContainsKey(key))
            {
                throw new Exception(string.Format("Game Constant '{0}' not found", key));
            }

            return _gameConstants[key];
        }

        public bool HasNumber(string key)
        {
            return _gameConstants != null && _gameConstants.ContainsKey(key);
        }

        protected override void InitializeSelf()
        {
            if (IsInitialized)
                return;

            _utilService.getGameConstantsTable.OnComplete += getGameConstantsTable_OnComplete;
            _utilService.getGameConstantsTable.OnError += getGameConstantsTable_OnError;
			_utilService.GetGameConstantsTable();
        }

        protected override void DeInitializeSelf()
        {
            this._gameConstants = null;
            _utilService.getGameConstantsTable.OnComplete -= getGameConstantsTable_OnComplete;
            _utilService.getGameConstantsTable.OnError -= getGameConstantsTable_OnError;
            IsInitializedSelf = false;
        }

        private void getGameConstantsTable_OnError(WebError error)
        {
            Logger.Log(error);
        }

        private void getGameConstantsTable_OnComplete(GetGameConstantsTableResponse response)
        {
            // A fresh dictionary replaces any earlier table, so a repeated response does not keep
            // stale keys.
            _gameConstants = new Dictionary<string, float>();

            foreach (var key in response.Keys)
            {
                float value = 0;
                object gameConstant = response[key];
                // Whole numbers arrive as long and decimals as double. Strings are parsed with the
                // invariant culture, so "1.5" reads as 1.5 on any locale, and any other type is
                // stored as 0.
                if (gameConstant is long)
                    value = (long) gameConstant;
                else if (gameConstant is double)
                    value = (float) (double) gameConstant;
                else if (gameConstant is string)
                    value = float.Parse((string) gameConstant, System.Globalization.CultureInfo.InvariantCulture);
                _gameConstants[key] = value;
            }
            IsInitializedSelf = true;
        }
    }
}
