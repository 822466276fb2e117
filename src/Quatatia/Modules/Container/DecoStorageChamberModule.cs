/*
 * Keeps park decorations stored in a container chamber, lets the player collect their charged
 * rewards or remove them, and drives a map pin that signals pending work. AddDeco copies a park
 * decoration's state into a new chamber entry and flags new content. OpenChamber shows the chamber
 * window and clears that flag. UpdateSimulation shows the pin while any entry is charged or new
 * content is flagged, and hides it otherwise. CollectDeco runs the collect command only when the
 * warehouse can hold the entry's product rewards. RemoveDeco asks for confirmation before the
 * entry is dropped.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Park.Simulation;
using Quatatia.Modules.Container.commands;
using Quatatia.Modules.Container.ui;
using System.Linq;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Decoration;
using Assets.Quatatia.Modules.Container.ui;
using Quatatia.Modules.Container.messages;

namespace Quatatia.Modules.Container
{
    public class DecoStorageChamberModule : IGameEntityModule, IContainerChamberModule, ISimulationListener
    {
        #region Fields

        private VODecoStorageChamber _data;
        private IMessageBus _messageBus;
        private bool _newContent;

        /// <summary>
        /// One shared pin configuration is passed to both ShowPin and HidePin, so the same instance
        /// identifies this pin across simulation updates.
        /// </summary>
        private PinConfig _decoCollectablePin = new PinConfig("pin_cave_deco", PinBaseType.Info, Single.PositiveInfinity)
        {
            IconName = "pin_cave",
            Depth = 2,
            SpawnPinsForAssignedEmployees = false
        };

        #endregion

        #region Constructors

        public DecoStorageChamberModule(VODecoStorageChamber chamber)
        {
            _data = chamber;
            _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
            _decoCollectablePin.IconName = "pin_cave";
        }

        #endregion

        #region Properties

        #region IGameEntityModule

        public GameEntity Owner
        {
            get;
            set;
        }
        #endregion

        #endregion

        #region Implementation of IContainerChamberModule

        public IContainerChamber Data
        {
            get
            {
                return _data;
            }
        }

        public bool ActionRequired
        {
            get
            {
                // An entry counts as charged once its remaining seconds reach zero or go below it.
                // An empty chamber therefore never requires action.
                return _data.Decorations.Any(d => d.next_charge_time.GetRemainingSeconds() <= 0);
            }
        }

        public bool NewContent
        {
            get
            {
                // Set to true by AddDeco and cleared only by OpenChamber.
                return _newContent;
            }
        }

        public void OpenChamber()
        {
            ChamberWindowAction action = new ChamberWindowAction(Owner.GetModule<ContainerModule>(), _data);
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new Navigate(this, typeof(Assets.Quatatia.Modules.Container.ui.DecoStorageChamberWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action, false));
            // The flag is cleared after the window is requested, so the next UpdateSimulation
            // hides the pin unless some entry is still charged.
            _newContent = false;
        }

        #endregion

        #region Methods
        
        public bool DecoCollectable(string decorationId)
        {
            // Uses the same charge rule as ActionRequired, limited to one decoration id.
            return _data.Decorations.Any(d => d.decoration_id.Equals(decorationId) && d.next_charge_time.GetRemainingSeconds()<=0);
        }

        public void CollectDeco(ChamberDecoViewModel decoVM, bool showWarehouseInfo = true)
        {
            // Several entries may share a decoration id. The query is turned into a list so that
            // Count and First below work on one snapshot.
            IEnumerable<VOChamberDeco> deco = _data.Decorations.Where(d => d.decoration_id.Equals(decoVM.Data.DecorationId) && d.next_charge_time.GetRemainingSeconds() <= 0).ToList();

            if (deco != null && deco.Count() > 0)
            {
                // Only one entry is collected per call, the first charged one in list order. For
                // example, two charged entries with the same id need two calls.
                VOChamberDeco decoToCollect = deco.First();

                // The space check covers only this entry's product rewards. Other reward types do
                // not count against warehouse space.
                if (hasEnoughWarehouseSpaceForRewards(decoToCollect))
                {
                    var collectDecoCommand = new CollectDecoChamberCommand(this, decoToCollect, decoVM);
                    collectDecoCommand.Execute();
                }
                else
                {
                    // When space is short, nothing is collected and the product manager shows its
                    // own message.
                    ServiceLocator.Instance.GetService<IProductManager>().ShowNoSpaceLeftMessage();
                }
            }
        }

        public void AddDeco(DecorationDataProvider parkDeco)
        {
            // Copies the id, charge time, pending rewards and use count from the park decoration,
            // and looks up the decoration template by its decoration id.
            VOChamberDeco decoToAdd = new VOChamberDeco
            {
                Id = parkDeco.Data.id,
                decoration_id = parkDeco.Data.decoration_id,
                next_charge_time = parkDeco.Data.next_charge_time,
                next_rewards = parkDeco.Data.next_rewards,
                times_used = parkDeco.Data.times_used,
                Template = ServiceLocator.Instance.GetService<IFactoryManager>().GetFactory<DecorationFactory>().Templates.GetTemplate(parkDeco.Data.decoration_id)
            };

            // The entry is appended whatever the slot count is. The slot limit is computed
            // separately by HasDecoSlotAvailable.
            _data.Decorations.Add(decoToAdd);
            _newContent = true;
        }
        
        public void RemoveDeco(string decorationId)
        {
            // Targets the first entry with this id, whether or not it is charged.
            VOChamberDeco deco = _data.Decorations.FirstOrDefault(d => d.decoration_id.Equals(decorationId));

            if (deco != null)
            {
                var text = Loca.Get("remove_decoration_popup_content");
                var title = Loca.Get("remove_decoration_popup_title");

                // All removal work runs inside the callback handed to the yes/no popup, so the
                // chamber is unchanged until that callback is invoked.
                _messageBus.Publish<ShowPopupMessage>(new ShowTextMessageYesNo(this, text, title, string.Empty, notification =>
                {
                    // The remove command runs while the entry is still in the list. The entry is
                    // then dropped, and ChamberDecoMovedMessage tells listeners.
                    RemoveChamberDecoCommand removeChamberDecoCommand = new RemoveChamberDecoCommand(deco, this);
                    removeChamberDecoCommand.Execute();

                    _data.Decorations.Remove(deco);
                    _messageBus.Publish(new ChamberDecoMovedMessage(this));
                }));
            }
        }

        /// <summary>
        /// Slots count distinct decoration ids, not entries. With entries A, A, B and MaxSlots 2, a
        /// request for A returns true through the early exit. A request for C finds two distinct
        /// ids, and 2 &lt; 2 is false, so it returns false.
        /// </summary>
        public bool HasDecoSlotAvailable(string decorationId)
        {
            if (_data.Decorations.Any(d => d.decoration_id.Equals(decorationId)))
            {
                return true;
            }
            else
            {
                List<string> storedDecos = new List<string>();
                foreach (VOChamberDeco chamberDeco in _data.Decorations)
                {
                    if (storedDecos.Contains(chamberDeco.decoration_id))
                    {
                        continue;
                    }

                    storedDecos.Add(chamberDeco.decoration_id);
                }

                return storedDecos.Count < _data.MaxSlots;
            }
        }

        #region ISimulationListener

        /// <summary>
        /// Runs on each simulation update and keeps the pin in line with ActionRequired and
        /// NewContent.
        /// </summary>
        public void UpdateSimulation()
        {
            if (ActionRequired || NewContent)
            {
                Owner.GetModule<PinModule>().ShowPin(_decoCollectablePin);
            }
            else
            {
                Owner.GetModule<PinModule>().HidePin(_decoCollectablePin);
            }
        }

        public void AdvanceSimulation(ParkState parkState)
        {
        }

        #endregion

        #region Helper Methods
        private bool hasEnoughWarehouseSpaceForAllRewards(IEnumerable<VOChamberDeco> decosToCollect)
        {
            IProductManager productManager = ServiceLocator.Instance.GetService<IProductManager>();

            List<ProductCount> productCounts = new List<ProductCount>();
            foreach (VOChamberDeco decoToCollect in decosToCollect)
            {
                foreach (VOReward reward in decoToCollect.next_rewards)
                {
                    if (reward.Type == RewardType.Product)
                    {
                        productCounts.Add(new ProductCount
                        {
                            Product = productManager.GetTemplate(reward.Params["product_id"]),
                            Count = Int32.Parse(reward.Params["amount"])
                        });
                    }
                }
            }
            return productManager.HasWarehouseSpace(productCounts);
        }

        /// <summary>
        /// Collects only product rewards into product counts. Each reward's Params must supply
        /// "product_id" and an "amount" that Int32.Parse accepts, or an exception is thrown.
        /// </summary>
        private bool hasEnoughWarehouseSpaceForRewards(VOChamberDeco deco)
        {
            IProductManager productManager = ServiceLocator.Instance.GetService<IProductManager>();

            List<ProductCount> productCounts = new List<ProductCount>();
            foreach (VOReward reward in deco.next_rewards)
            {
                if (reward.Type == RewardType.Product)
                {
                    productCounts.Add(new ProductCount
                    {
                        Product = productManager.GetTemplate(reward.Params["product_id"]),
                        Count = Int32.Parse(reward.Params["amount"])
                    });
                }
            }

            return productManager.HasWarehouseSpace(productCounts);
        }
        
        #endregion
        #endregion
    }
}
