/*
 * Collects gift providers by type and grants gifts that the backend reports. On initialisation it
 * subscribes to park backend simulation messages, requests the provider list from the gifts
 * service, and is marked initialised only once that reply arrives. Each simulation message
 * carrying gift ids is passed to GrantGifts. GrantGifts shows a daily gifts popup for each
 * provider that knows any of the ids, and the rewards are granted while that popup is built.
 */
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Gifts.Providers;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Gifts.Scripts;
using System;

namespace GalsaNia.Quatatia.Modules.Gifts
{
    public class GiftsManager : InitializableService, IGiftsManager
    {
        IGiftsService _service;
        IRewardManager _rewards;
        Dictionary<string, IGiftsProvider> _providers = new Dictionary<string, IGiftsProvider>();

        public GiftsManager(IMessageBus bus, IGiftsService service, IRewardManager rewards)
            : base(bus)
        {
            _service = service;
            _rewards = rewards;
        }

        public void AddProvider(string type, IGiftsProvider provider)
        {
            // The first provider registered for a type is kept, and later ones for the same type
            // are ignored.
            if (!_providers.ContainsKey(type))
            {
                _providers.Add(type, provider);
            }
        }

        public IGiftsProvider GetProvider(string type)
        {
            if (_providers.ContainsKey(type))
            {
                return _providers[type];
            }
            // Unknown types give null, not an exception.
            return null;
        }

        public void GrantGifts(IEnumerable<string> gifts)
        {
            foreach (var provider in _providers.Values)
            {
                // Each matching provider gives its own popup, so ids known to two providers show
                // two popups.
                if (provider.HasGifts(gifts))
                {
                    ShowPopup(gifts, provider);
                }
            }
        }

        void ShowPopup(IEnumerable<string> gifts, IGiftsProvider provider)
        {
            var buttons = new[] { new NotificationButton(Loca.Get("alert_button_ok"), OnConfirm), };
            
            // provider.GrantGifts grants the rewards here, during popup construction. The popup
            // lists all of the provider's gifts and marks the ones granted.
            var giftsData = new DailyGiftsNotificationData(provider.GetGifts(), provider.GrantGifts(gifts));
            var config = new NotificationConfig(typeof(DailyGiftsNotification), buttons, giftsData);

            _bus.Publish(new ShowPopupMessage(this, config));
        }

        void OnConfirm(INotification notification)
        {
            
        }

        #region IInitializable implementation

        protected override void InitializeSelf()
        {
            AddSubscribtionForCleanup(_bus.Subscribe<ParkBackendSimulationMessage>(OnParkBackendSimulationMessage));
            _service.GiftsProviders.OnComplete += GiftsProviders_OnComplete;
            // The request is queued after the OnComplete handler is attached, so its reply is not
            // missed.
            _service.GetGiftsProviders();
        }

        void GiftsProviders_OnComplete(Dictionary<string, List<VOGift>> providers)
        {
            foreach (var provider in providers)
            {
                // Only the "daily" entry becomes a provider, and other provider types in the reply
                // are ignored.
                if (provider.Key == "daily")
                {
                    AddProvider("daily", new DailyGiftsProvider(provider.Value, _rewards));
                }
            }

            // Initialisation finishes only when the reply arrives, not when InitializeSelf
            // returns.
            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
            _service.GiftsProviders.OnComplete -= GiftsProviders_OnComplete;
        }

        #endregion

        void OnParkBackendSimulationMessage(ParkBackendSimulationMessage msg)
        {
            if (msg.Simulation.GiftsInfo != null)
            {
                GrantGifts(msg.Simulation.GiftsInfo);
            }
        }

        public IEnumerable<IGift> GetGifts(string type)
        {
            if (_providers.ContainsKey(type))
            {
                return _providers[type].GetGifts();
            }
            // Unknown types give null.
            return null;
        }
    }
}
