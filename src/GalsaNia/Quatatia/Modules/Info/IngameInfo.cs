using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Info
{
    // A panel over a park entity, opened by the IngameInfoManager for a ShowIngameInfoMessage. A
    // forced panel stays open when another entity's panel opens; IgnoreAlwaysShow keeps a panel
    // out of the player's "always show ingame infos" setting.
    public class IngameInfo : MonoBehaviour
    {
        private const string InfoCanvas = "UI - Infos";

        protected IMessageBus _messageBus;
        protected bool _forceShow;
        protected bool _doScale = true;
        protected bool _moveWithEntity = true;

        private readonly List<MessageSubscriptionToken> _subscriptionsForCleanup = new List<MessageSubscriptionToken>();
        private IIngameInfoConfig _config;
        private bool _placed;

        public GameEntity Entity { get; set; }

        public IIngameInfoConfig Config
        {
            get { return _config; }
            set
            {
                _config = value;
                ConfigSet();
            }
        }

        protected virtual bool IgnoreAlwaysShow
        {
            get { return false; }
        }

        internal bool ForceShow
        {
            get { return _forceShow; }
            set { _forceShow = value; }
        }

        internal bool KeptByAlwaysShow
        {
            get { return !IgnoreAlwaysShow; }
        }

        // Runs each time the panel is opened for its entity; subscriptions of the last opening are
        // dropped first.
        public virtual void Init()
        {
            var serviceLocator = ServiceLocator.Instance;
            _messageBus = serviceLocator != null ? serviceLocator.GetService<IMessageBus>() : null;
            DisposeSubscriptions();
            _placed = false;
        }

        protected virtual void ConfigSet()
        {
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide(bool animate = true)
        {
            gameObject.SetActive(false);
        }

        public virtual void HideAndDestroy()
        {
            DisposeSubscriptions();
            if (IngameInfoManager.Instance != null)
            {
                IngameInfoManager.Instance.Forget(this);
            }
            InternalDestroy();
        }

        protected virtual void InternalDestroy()
        {
            Destroy(gameObject);
        }

        protected void AddSubscribtionForCleanup(MessageSubscriptionToken token)
        {
            if (token != null)
            {
                _subscriptionsForCleanup.Add(token);
            }
        }

        void LateUpdate()
        {
            if (!_placed || _moveWithEntity)
            {
                _placed = PlaceOverEntity();
            }
        }

        void OnDestroy()
        {
            DisposeSubscriptions();
        }

        // Puts the panel over the entity's cell on the info canvas; false while there is no camera,
        // canvas or position to go by.
        private bool PlaceOverEntity()
        {
            if (Entity == null || Entity.Spatial == null || Entity.Spatial.Cell == null || Camera.main == null)
            {
                return false;
            }
            var canvas = GameObject.Find(InfoCanvas);
            if (canvas == null || canvas.GetComponent<Canvas>() == null)
            {
                return false;
            }
            var cell = Entity.Spatial.Cell;
            transform.localPosition = WorldGUIUtils.World2UIPosition(new Vector3(cell.X, 0, -cell.Y), InfoCanvas);
            return true;
        }

        private void DisposeSubscriptions()
        {
            foreach (var token in _subscriptionsForCleanup)
            {
                token.Dispose();
            }
            _subscriptionsForCleanup.Clear();
        }
    }
}
