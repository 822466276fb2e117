/*
 * Downloads the translation table in chunks of up to LOCA_CHUNK_SIZE entries and serves lookups
 * with token replacement. InitializeSelf attaches the web handlers, picks the language and asks
 * for the chunk at offset zero. Each completed chunk is merged into _locaTable and advances the
 * offset by its entry count, and a full chunk triggers the next request. A short chunk ends the
 * loop: queued lazy translations are applied, the service is marked initialized and
 * ShowIntroMessage is published. Keys still missing after that are fetched one by one from the
 * server and added when they arrive.
 */
using GalsaNia.Core.WebServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Services
{
    public class Localization : InitializableService, ILocalization
    {
        protected const int LOCA_CHUNK_SIZE = 1000;
        protected int _entries;
        protected Dictionary<string, string> _locaTable;
        /// <summary>
        /// Offset of the next chunk to request; after every chunk it equals _entries.
        /// </summary>
        protected int _nextChunk;
        /// <summary>
        /// Property targets registered through GetStringLazyInit before the table is complete;
        /// emptied once the last chunk arrives.
        /// </summary>
        protected List<ITranslationPropertyReference> _translationStack;
        protected UtilService _utilService;
        protected string DeviceLanguage;

        public Localization(UtilService utilService, IMessageBus messageBus)
            : base(messageBus)
        {
            _utilService = utilService;
            _translationStack = new List<ITranslationPropertyReference>();
        }


        public override InitPriority Priority
        {
            get { return InitPriority.Immediate; }
        }

        public override int PriorityNum
        {
            get { return 0; }
        }

        public bool HasKey(string key)
        {
            return _locaTable != null && _locaTable.ContainsKey(key);
        }

        /// <summary>
        /// Returns the key itself when it is empty, when no table exists yet, or when it is
        /// missing. A missing key after initialization also starts a server request, whose answer
        /// fills the table for later calls but not for this one.
        /// </summary>
        public string GetString(string key)
        {
            if (_locaTable == null || key == string.Empty)
                return key;

            if (_locaTable.ContainsKey(key))
                return _locaTable[key];
            if (IsInitialized)
            {
                Logger.Log(string.Format("[Loca]Loca-key '{0}' not cached, yet. Trying to receive it from server.", key));
                _utilService.GetLocalization(key, DeviceLanguage);
                return key;
            }
            return key;
        }

        public string GetString(string key, Dictionary<string, string> tokens)
        {
            string translation = GetString(key);

            if (tokens != null)
            {
                // Each token is replaced in both forms, "$name" and "[name]"; e.g. "Cost: $price"
                // with price "5" becomes "Cost: 5".
                foreach (var token in tokens)
                {
                    translation = translation.Replace("$" + token.Key, token.Value);
                    translation = translation.Replace("[" + token.Key + "]", token.Value);
                }
            }
            return translation;
        }

        public string GetString(string key, params string[] parameterTuples)
        {
            string translation = GetString(key);

            if (parameterTuples != null)
            {
                // Arguments are read as name, value pairs, so ("price", "5") works like the
                // dictionary overload; an odd count leaves every placeholder in place.
                if (parameterTuples.Length%2 != 0)
                {
                    Logger.Log(
                        "[Localization]Warning! Uneven number of parameters given! Skipped parameter replacement...",
                        LogLevel.Warning);
                    return translation;
                }
                for (int i = 0; i < parameterTuples.Length; i += 2)
                {
                    translation = translation.Replace("$" + parameterTuples[i], parameterTuples[i + 1]);
                    translation = translation.Replace("[" + parameterTuples[i] + "]", parameterTuples[i + 1]);
                }
            }
            return translation;
        }

        public void GetStringLazyInit<T>(T outObj, Expression<Func<T, string>> outExpr, string key, Dictionary<string, string> tokens = null)
        {
            // outExpr must be a direct property access such as x => x.Text; any other body makes
            // these casts throw.
            var member = (MemberExpression)outExpr.Body;
            var propInfo = (PropertyInfo)member.Member;
            var refObj = new TranslationPropertyReference<T>(outObj, propInfo, key, tokens);
            if (IsInitialized)
                refObj.translateProperty(GetString(key, tokens));
            else
                _translationStack.Add(refObj);
        }

        protected override void InitializeSelf()
        {
            if (IsInitialized)
                return;

            _utilService.getLocalizationPart.OnComplete += getLocalizationPart_OnComplete;
            _utilService.getLocalizationPart.OnError += OnError;
            _utilService.getLocalization.OnComplete += getLocalization_OnComplete;
            _utilService.getLocalization.OnError += OnError;


            _locaTable = new Dictionary<string, string>();
            // A language set on Bootstrap takes precedence; otherwise the code is derived from the
            // device's system language.
            DeviceLanguage = Bootstrap.Language ?? Alvario.Languages.LanguageHelper.GetLanguageCode(Application.systemLanguage);
            LoadTablePart(DeviceLanguage);

        }

        protected virtual void LoadTablePart(string language)
        {
            _utilService.GetLocalizationPart(LOCA_CHUNK_SIZE, _nextChunk, language, null);
        }

        /// <summary>
        /// Builds the cache identifier from chunk size and offset, e.g. "1000_2000" for the third
        /// full chunk.
        /// </summary>
        protected string GetCurrentIdentifier()
        {
            return LOCA_CHUNK_SIZE + "_" + _nextChunk;
        }

        protected override void DeInitializeSelf()
        {
            this._locaTable = null;
            // Offset and count go back to zero so a later initialization downloads from the first
            // chunk again.
            _nextChunk = 0;
            _entries = 0;

            _utilService.getLocalizationPart.OnComplete -= getLocalizationPart_OnComplete;
            _utilService.getLocalizationPart.OnError -= OnError;
            _utilService.getLocalization.OnComplete -= getLocalization_OnComplete;
            _utilService.getLocalization.OnError -= OnError;
            IsInitializedSelf = false;
        }

        protected void OnError(WebError error)
        {
            Logger.Log(error);
        }

        protected void getLocalizationPart_OnComplete(GetLocalizationTableResponse response)
        {
            int count = CheckResult(response);

            // A chunk with fewer than LOCA_CHUNK_SIZE usable entries means there is nothing more
            // to fetch; e.g. chunks of 1000, 1000 and 340 entries take three requests and end with
            // 2340 entries.
            if (count >= LOCA_CHUNK_SIZE)
                LoadTablePart(DeviceLanguage);
            else
            {
                foreach (ITranslationPropertyReference reference in _translationStack)
                {
                    reference.translateProperty(GetString(reference.getKey(),reference.getTokens()));
                }
                _translationStack.Clear();
                IsInitializedSelf = true;
                _bus.Publish(new ShowIntroMessage(this));
            }
        }

        private int CheckResult(GetLocalizationTableResponse response)
        {
            AnnoyingIosHashtable loca = GetData(response);
            var receivedEntries = 0;
            var keyCollection = loca.Keys;
            foreach (string key in keyCollection)
            {
                // The "empty_count" key is skipped and counts toward neither the entries nor the
                // offset.
                if (key == "empty_count")
                    continue;
                _entries++;
                receivedEntries++;
                // Escaped "\n" sequences in the text become real line breaks, and a later chunk
                // overwrites an existing key.
                _locaTable[key] = ((string) loca[key]).Replace("\\n", "\n");
            }
            _nextChunk = _entries;
            return receivedEntries;
        }

        /// <summary>
        /// Hook for CachedLocalization, which may return cached data instead of the response's
        /// table.
        /// </summary>
        protected virtual AnnoyingIosHashtable GetData(GetLocalizationTableResponse response)
        {
            return response.Loca;
        }

        protected void getLocalization_OnComplete(GetLocalizationResponse response)
        {
            // Answers for single keys are dropped when deinitialization has cleared the table.
            if(_locaTable != null)
                _locaTable[response.hash] = response.value;
            Logger.Log("[Loca]Loca-key received from server: "+ response.hash +", " + response.value);
        }
    }
}
