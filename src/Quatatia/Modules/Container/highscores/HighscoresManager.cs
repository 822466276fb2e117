/*
 * Caches the highscore tables fetched through HighscoresService and hands them out by type and
 * filter. A lookup made after the server-given refresh time queues a new request but still answers
 * at once from the current cache. When the response arrives, OnGetHighscores replaces the cache
 * and the refresh time, then publishes HighscoresChangedMessage so open windows can read the
 * tables again.
 */
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using Quatatia.Modules.Container.highscores.messages;
using GalsaNia.Quatatia.WebServices;
using System;
using System.Linq;
using GalsaNia.Quatatia.Park.Simulation;

namespace Quatatia.Modules.Container.highscores
{
    public class HighscoresManager : InitializableService, IHighscoresManager
    {
        #region Fields

        private HighscoresService _service;
        private List<HighscoresList> _highscores;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first GetHighscores call always triggers a request.
        /// </summary>
        private DateTime _nextRefresh;

        #endregion

        #region Constructors

        public HighscoresManager(IMessageBus messageBus)
            : base(messageBus)
        {
            _service = ServiceLocator.Instance.GetService<HighscoresService>();

            // The handler is subscribed in the constructor, so responses fill the cache
            // independently of initialization.
            _service.GetHighscoresCall.OnComplete += OnGetHighscores;
        }

        #endregion

        #region Properties

        public override int PriorityNum
        {
            get { return 3; }
        }

        public override InitPriority Priority
        {
            get { return InitPriority.High; }
        }

        #endregion

        #region IInitializable implementation

        protected override void InitializeSelf()
        {
            if (IsInitialized)
            {
                return;
            }

            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
        }

        #endregion

        #region Methods

        public HighscoresList GetHighscores(HighscoresType type, HighscoresFilter filter)
        {
            if (DateTime.UtcNow > _nextRefresh)
            {
                // Until a response moves _nextRefresh forward, every call queues another request.
                _service.GetHighscores();
            }

            HighscoresList list = null;
            if (_highscores!=null)
            {
                list = _highscores.FirstOrDefault(hl => hl.Type == type && hl.Filter == filter);
            }
            if (list==null)
            {
                // When no matching table is cached, for example before the first response, an
                // empty table is returned. Callers can then read Entries without a null check.
                list = new HighscoresList
                {
                    Type = type,
                    Filter = filter,
                    Entries = new List<VOHighscoreEntry>()
                };
            }
            return list;
        }

        private void OnGetHighscores(GetHighscoresResponse response)
        {
            _highscores = response.HighscoreLists;
            _nextRefresh = response.NextRefresh;
            _bus.Publish(new HighscoresChangedMessage(this));
        }

        #endregion
    }
}
