/*
 * Counts player clicks on the owning entity and, once enough have arrived close enough together,
 * spends them as help on an IPlayerHelpTarget. Each counted click publishes a progress info
 * message, plays a sound and may publish a particle effect. A separate CheckUsage call turns the
 * gathered clicks into help. The click count and the last click time are shared by EntityClicked,
 * CheckUsage, InUse and the ShowIngameInfoMessage handler, and any of them may reset the count.
 * Dispose releases the message subscription taken in the constructor.
 */
namespace GalsaNia.Quatatia.Modules.PlayerHelp
{
    using System;
    using Core.Game.Entities;
    using Core.Messages;
    using Helper;
    using Core.Util;
    using Modules.Effects;
    using Modules.Effects.Messages;
    using Modules.Effects.Interfaces;
    using Modules.Info;
    using Park.EntityModules;
    using Park.MaterialSupplier;
    using Services;
    using UnityEngine;

    /// <summary>
    /// Allows to help a busy or waiting building by clicking on it a number of time
    /// </summary>
    public class PlayerHelpModule : IGameEntityModule, IEntityClickedModule, IDisposable
    {
        /// <summary>
        /// Maximum delay between clicks
        /// </summary>
        const int MaxClickDelay = 5000;

        /// <summary>
        /// Read once from the target at construction. CheckUsage and OnShowIngameInfo compare the
        /// click count against it.
        /// </summary>
        readonly int _clicksNeeded;
        /// <summary>
        /// Multiplied by 0.001 to give the animation duration passed to the info display.
        /// </summary>
        readonly int _clickDuration;

        /// <summary>
        /// How often was it clicked
        /// </summary>
        int _clicks;

        /// <summary>
        /// Time of last click
        /// </summary>
        long _lastClick;

        /// <summary>
        /// Data provider
        /// </summary>
        IPlayerHelpTarget _playerHelper;

        /// <summary>
        /// The globalized message bus
        /// </summary>
        IMessageBus _messageBus;

        /// <summary>
        /// For starting coroutines
        /// </summary>
        ICoroutineStarter _coroutineStarter;

        /// <summary>
        /// Released only by an explicit Dispose, not by the finalizer.
        /// </summary>
        MessageSubscriptionToken _token;
        
        public static int InstanceCount;

        [System.NonSerialized]
        bool _disposed;
        /// <summary>
        /// Counts published effects whose done callback has not fired yet. EntityClicked stops
        /// adding effects once it reaches 8.
        /// </summary>
        int _activeEffects;

        public PlayerHelpModule(IPlayerHelpTarget playerHelper, IMessageBus messageBus, ICoroutineStarter coroutineStarter)
        {
            _playerHelper = playerHelper;
            _messageBus = messageBus;
            _coroutineStarter = coroutineStarter;

            _clicksNeeded = playerHelper.ClicksNeeded;
            _clickDuration = playerHelper.ClickDuration;

            // Every instance receives every ShowIngameInfoMessage, including the ones it publishes
            // itself, so the handler has to filter them.
            _token = _messageBus.Subscribe<ShowIngameInfoMessage>(OnShowIngameInfo);
        }

        /// <summary>
        /// Back reference
        /// </summary>
        public GameEntity Owner { get; set; }

        /// <summary>
        /// I it's handled: don't show the context menu.
        /// </summary>
        public bool AvoidContextMenuWhenHandled
        {
            get { return true; }
        }

        public Type ContextMenu { get { return null; } }

        /// <summary>
        /// Dispose(false) marks the instance disposed and decrements InstanceCount but leaves the
        /// subscription token untouched.
        /// </summary>
        ~PlayerHelpModule()
        {
            Dispose(false);
        }

        /// <summary>
        /// IDisposable implementation
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Handles IDisposable implementation
        /// </summary>
        /// <param name="explicitCall">Whether Dispose was called by user (true) or by GC (false).</param>
        protected virtual void Dispose(bool explicitCall)
        {
            // Repeated calls do nothing, so InstanceCount drops only once per instance.
            if (_disposed)
            {
                return;
            }
            InstanceCount--;

            if (explicitCall)
            {
                if (_token != null)
                {
                    _token.Dispose();
                }
                _token = null;
            }
            _disposed = true;
        }

        /// <summary>
        /// Handles the entity clicked event
        /// </summary>
        /// <param name="ownPark">True if the entity is in the player's own park.</param>
        /// <returns>True if the click was counted as player help.</returns>
        public bool EntityClicked(bool ownPark)
        {
            // A click counts only in the player's own park while the renderer state is neither
            // "empty" nor "empty_finished". Every other case falls through to the bottom and
            // returns false.
            if (ownPark && Owner.Renderer.State != "empty" && Owner.Renderer.State != "empty_finished")
            {
                var materialSupplierInstance = Owner.GetModule<MaterialSupplierDataProvider>();
                // A hidden material supplier swallows the click silently, with no message shown.
                if (materialSupplierInstance != null && materialSupplierInstance.IsHidden)
                {
                    return false;
                }

                // Called before the permission check, so the target is notified even of clicks
                // that are refused.
                _playerHelper.OnPlayerHelpClick();

                if (!_playerHelper.PlayerMayHelp)
                {
                    _playerHelper.ShowCantHelpCause();
                    return false;
                }

                var now = DateUtils.GetTime();
                // A click that comes more than MaxClickDelay after the previous one restarts the
                // count, in GetTime units. For example, a click at 1000 followed by one at 7000
                // gives a gap of 6000, which is over 5000, so the count resets to 0 and then rises
                // to 1.
                if (now - _lastClick > MaxClickDelay)
                {
                    _clicks = 0;
                }

                _clicks++;
                _lastClick = now;

                float timeBeforeLose = 5.0f;

                float animationDuration = 0.001f * _clickDuration;

                var config = new PlayerHelpIngameInfoConfig
                {
                    Clicks = _clicks, 
                    ClicksNeeded = _clicksNeeded, 
                    AnimationDuration = animationDuration, 
                    TimeBeforeLose = timeBeforeLose, 
                    InfoText = _playerHelper.InfoText
                };

                // This module's own handler also receives this message, but it ignores it because
                // the entity is Owner.
                _messageBus.Publish(new ShowIngameInfoMessage(this, typeof(PlayerHelpIngameInfo), Owner, true, config));
                _playerHelper.PlayHelpSoundEffect();

                if (_activeEffects < 8)
                {
                    PlayVisualHighlightEffect();
                }
                return true;
            }

            if (ownPark)
            {
                // Reached only in the own park when the state is "empty" or "empty_finished".
                _messageBus.Publish(new ShowScrollingMessageMessage(this, Loca.Get("material_supplier_empty_scrolling_message"), Color.white, Owner.Spatial.CenterCell));
            }
            return false;
        }

        void PlayVisualHighlightEffect()
        {
            // Assumes the renderer is a MeshRenderModule. The "as" cast yields null for any other
            // renderer type.
            var helpable = (Owner.Renderer as MeshRenderModule).GetStateInfo(Owner.Renderer.State);
            var effect = helpable.Effect;
            if (effect != null && effect != string.Empty)
            {
                var prefabInstance = (Owner.Renderer as MeshRenderModule).PrefabInstance;
                var prefab = prefabInstance != null ? prefabInstance.gameObject : null;
                // Without a prefab instance, the effect is published at the origin with zero size.
                Vector3 pos = new Vector3(0f, 0f, 0f);
                Vector3 size = new Vector3(0f, 0f, 0f);
                if (prefab != null)
                {
                    pos = prefab.transform.position;
                    size = prefab.GetComponentInChildren<Renderer>().bounds.size;
                }
                var efxInfo = new ParticleVisualEffect(pos, size, effect);
                // The callback decrements _activeEffects, which frees a slot under the cap of 8.
                efxInfo.SetOnDoneCallback(OnEffectDone);
                _messageBus.Publish(new EffectMessage(this, efxInfo));
                _activeEffects++;
            }
        }

        void OnEffectDone()
        {
            _activeEffects--;
        }

        /// <summary>
        /// Use all gathered clicks.
        /// </summary>
        public void CheckUsage()
        {
            // The clicks are discarded and the info is hidden even when the target no longer
            // allows help.
            if (_clicks >= _clicksNeeded)
            {
                if (_playerHelper.PlayerMayHelp)
                {
                    _playerHelper.UsePlayerHelp();
                }
                _clicks = 0;
                _messageBus.Publish(new HideIngameInfoMessage(this, typeof(PlayerHelpIngameInfo), Owner, true));
            }
        }

        /// <summary>
        /// Shows the ingame info for the specified entity
        /// </summary>
        /// <param name="msg">The message containing the entity.</param>
        void OnShowIngameInfo(ShowIngameInfoMessage msg)
        {
            // Showing help info on another entity abandons this entity's unfinished progress. A
            // count that has already reached _clicksNeeded is kept for CheckUsage.
            if (msg.IngameInfo == typeof(PlayerHelpIngameInfo) && msg.Entity != Owner && _clicks < _clicksNeeded)
            {
                _messageBus.Publish(new HideIngameInfoMessage(this, typeof(PlayerHelpIngameInfo), Owner, true));
                _clicks = 0;
            }
        }

        public bool InUse()
        {
            var now = DateUtils.GetTime();
            // Clears a stale count as a side effect, so calling InUse can change later results of
            // CheckUsage.
            if (now - _lastClick > MaxClickDelay)
            {
                _clicks = 0;
            }
            return _clicks > 0;
        }
    }
}
