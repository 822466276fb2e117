/*
 * Loads the evo level list from the server during initialization and answers lookups by level
 * number. InitializeSelf attaches the completion and error handlers to the service's getEvoLevels
 * call before queuing the request, so the response has a handler waiting. The manager counts as
 * initialized only once a response arrives. PriorityNum and Priority report constant values to the
 * initialization system.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.EvoLevel
{
    public class EvoLevelManager : InitializableService, IEvoLevelManager
    {
        private EvoLevelService _evoLevelService;
        private List<VOEvoLevel> _evoLevels;

        public EvoLevelManager(IMessageBus bus,EvoLevelService service) : base(bus)
        {
            _evoLevelService = service;
        }

        protected override void InitializeSelf()
        {
            // An empty list exists before the request, so GetEvoLevelData returns null rather than
            // failing while the response is pending.
            if (_evoLevels == null)
            {
                _evoLevels = new List<VOEvoLevel>();
            }
            
            _evoLevelService.getEvoLevels.OnComplete += getEvoLevels_OnComplete;
            _evoLevelService.getEvoLevels.OnError += getEvoLevels_OnError;
            _evoLevelService.GetEvoLevels();
        }

        public override int PriorityNum
        {
            get { return 1; }
        }

        public override InitPriority Priority
        {
            get { return InitPriority.High; }
        }

        protected override void DeInitializeSelf()
        {
        }

        void getEvoLevels_OnComplete(List<VOEvoLevel> response)
        {
           // The response replaces the whole list rather than merging into it.
           _evoLevels=response;
           
            if (!IsInitialized)
            {
                IsInitializedSelf = true;
            }
        }

        void getEvoLevels_OnError(WebError error)
        {
            // On error the manager is not marked initialized and the list stays as it was.
            Logger.Log("[EvoLevels]Error during getEvoLevels: " + error.message, LogLevel.Error);
        }
        
        public VOEvoLevel GetEvoLevelData(int level)
        {
            // Returns null when no entry has that Level.
            return _evoLevels.FirstOrDefault(each => each.Level == level);
        }
    }
}
