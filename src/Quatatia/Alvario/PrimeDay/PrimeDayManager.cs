/*
 * A service that manages time-limited prime day offers. SetPrimeDayOffers keeps the offer
 * templates and asks for an offer button for each active offer the user's evo level qualifies for.
 * On each new epoch, OnNewEpochReached shows buttons for offers that have just become reachable,
 * and removes them when no active offer matches. Each button carries OnShowPrimeDayOffer as its
 * click callback, which opens the offer popup. BuyOffer turns an offer into a premium payment
 * request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Payment;
using UnityEngine;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.User;
using Alvario.GameCore.UI.PrimeDayOffers;
using Alvario.Stonies.UI;

namespace Quatatia.Alvario.PrimeDay
{
    public class PrimeDayManager : InitializableService, IPrimeDayManager
    {
        public override int PriorityNum => 3;
        public override InitPriority Priority => InitPriority.Immediate;

        /// <summary>
        /// Null until SetPrimeDayOffers is called; OnNewEpochReached does nothing while it is null.
        /// </summary>
        private List<VOPrimeDayOfferTemplate> _templates;

        public PrimeDayManager(IMessageBus messageBus) : base(messageBus) { }


        protected override void InitializeSelf() {
            // Epoch updates are the only input this service subscribes to; everything else is
            // called directly.
            _bus.Subscribe<NewEpochReachedMessage>(OnNewEpochReached);
            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
        }

        /// <summary>
        /// Opens the offer as a popup with no buttons and the template as its data; also given as
        /// the click callback of every offer button.
        /// </summary>
        public void OnShowPrimeDayOffer(VOPrimeDayOfferTemplate template) {
            
            var popupConfig = new NotificationConfig(typeof(PrimeDayOfferNotification), new NotificationButton[0],
                                                     new PrimeDayOfferNotificationData {Template = template});

            _bus.Publish(new ShowPopupMessage(this, popupConfig));
        }

        public void SetPrimeDayOffers(List<VOPrimeDayOfferTemplate> templates) {
            _templates = templates;
            
            // The list is stored even when it is null, which turns off later epoch handling.
            if (templates == null) return;
            
            foreach (var template in templates) {
                if (template == null) continue;

                int currentLevel = ServiceLocator.Instance.GetService<IUserManager>().User.EvoLevel;

                var evoLevelRewards = template.EvolevelRewards.FirstOrDefault(r =>
                                                                                  currentLevel >= r.MinEvolevel &&
                                                                                  currentLevel <= r.MaxEvolevel);
                if (evoLevelRewards == null) continue;
                
                // An offer is shown only when the current UTC time is strictly after its start and
                // strictly before its end.
                if (DateTime.UtcNow < template.EndTimeStamp 
                   && DateTime.UtcNow > template.StartTimeStamp) {
                    _bus.Publish(new ShowPrimeDayOfferButtonMessage(this, template, OnShowPrimeDayOffer));
                }
            }
        }

        public void BuyOffer(VOPrimeDayOfferTemplate template) {
            // The offer's "coins" value becomes a single premium price, for an amount of one.
            var command = new BuyPrimeDayOfferCommand(new VOPrice((uint) template.Price,
                                                                  Currency.Premium), template, 1);
            
            ServiceLocator.Instance.GetService<IPaymentManager>().ExecuteRequest(command);
        }

        public void OnNewEpochReached(NewEpochReachedMessage msg) {
            if (_templates == null) return;

            bool anyMatched = false;
            int missed = 0;

            // show new completed offers but do not propose the offer which belong to the next epoch
            foreach (var template in _templates) {
                
                if (template == null) continue;

                // Offers outside their time window are skipped, and the exact start and end
                // instants count as inside. Skipped offers do not add to missed.
                if (DateTime.UtcNow > template.EndTimeStamp 
                 || DateTime.UtcNow < template.StartTimeStamp)
                    continue;
                
                var epochLevel = template.EvolevelRewards.FirstOrDefault(r =>
                        msg.EpochLevel >= r.MinEvolevel &&
                        msg.EpochLevel <= r.MaxEvolevel);
                
                if(epochLevel != null) {
                    anyMatched = true;
                    // The button is published only when level minus one has no tier. With tiers
                    // 5–10: at epoch 5, level 4 is uncovered, so the button shows; at epoch 6,
                    // level 5 is covered, so nothing is published again.
                    var preEpochLevel = template.EvolevelRewards.FirstOrDefault(r =>
                        (msg.EpochLevel-1) >= r.MinEvolevel &&
                        (msg.EpochLevel-1) <= r.MaxEvolevel);
                
                    if(preEpochLevel == null)
                        _bus.Publish(new ShowPrimeDayOfferButtonMessage(this, template, OnShowPrimeDayOffer));
                }
                else
                    missed++;
            }

            // Destroy messages are sent only if no active offer matched at all, one per active
            // offer that missed. With one offer of tiers 5–10 at epoch 11, missed is 1 and one
            // PrimeDayOfferButton destroy is published.
            for (int i = 0; !anyMatched && i < missed; i++)
                _bus.Publish(new DestroyButtonMessage(this, DestroyButtonMessage.Button.PrimeDayOfferButton));
        }
    }
}
