/*
 * Holds a game entity and a config for a menu, plus message-bus subscriptions that subclasses
 * register and that are disposed on reopening, hiding or destruction. Close publishes a
 * HideContextMenuMessage carrying the menu's concrete type when a bus is found, and otherwise
 * tears the menu down directly through HideAndDestroy.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using UnityEngine;

namespace Galsania.Quatatia.Input.Scripts
{
    // A menu over a park entity, opened by the ContextMenuManager for a ShowContextMenuMessage with
    // the entity and the message's config; Init runs on every opening.
    public class ContextMenuBase : MonoBehaviour
    {
        protected GameEntity _entity;

        private readonly List<MessageSubscriptionToken> _subscriptionsForCleanup = new List<MessageSubscriptionToken>();

        public GameEntity Entity
        {
            get { return _entity; }
            set { _entity = value; }
        }

        public IContextMenuConfig Config { get; set; }

        public virtual void Init()
        {
            // Tokens left from an earlier opening are disposed before subclasses subscribe again.
            DisposeSubscriptions();
        }

        // Closes the menu as the player would: the config's OnClosed runs and a HideContextMenuMessage
        // tells everyone.
        public void Close()
        {
            var serviceLocator = ServiceLocator.Instance;
            var bus = serviceLocator != null ? serviceLocator.GetService<IMessageBus>() : null;
            if (bus != null)
            {
                bus.Publish(new HideContextMenuMessage(this, GetType()));
            }
            else
            {
                HideAndDestroy();
            }
        }

        public virtual void HideAndDestroy()
        {
            DisposeSubscriptions();
            var config = Config;
            // Clearing Config first means a repeated call finds null and cannot run OnClosed
            // twice.
            Config = null;
            Destroy(gameObject);
            if (config != null && config.OnClosed != null)
            {
                config.OnClosed();
            }
        }

        protected void AddSubscribtionForCleanup(MessageSubscriptionToken token)
        {
            if (token != null)
            {
                _subscriptionsForCleanup.Add(token);
            }
        }

        void OnDestroy()
        {
            DisposeSubscriptions();
        }

        private void DisposeSubscriptions()
        {
            foreach (var token in _subscriptionsForCleanup)
            {
                token.Dispose();
            }
            // Clearing the list keeps OnDestroy, which Unity runs after Destroy, from disposing
            // the same tokens again.
            _subscriptionsForCleanup.Clear();
        }
    }
}
