/*
 * Attaches repair behaviour to a building entity that has repair slots. The constructor reads the
 * slots from the building's data and keeps the first slot as the only one the module drives. On
 * every simulation update it turns that slot's state into pins: a worker-missing pin while a
 * started repair has no walking worker, and a finish pin plus an off-screen bubble once the
 * completion time has passed. Committing the finish pin checks warehouse space and then runs
 * FinishRepairingCommand. Clicking the building in the player's own park opens the repair window
 * for an idle slot, or shows the repair in-game info otherwise. Owner must be set before any pin
 * or simulation call, because the pin module is looked up through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Quatatia.Park.Factories;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Repair.UI;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Repair
{
    using GalsaNia.Assets.Quatatia.Modules.Employees.Messages;

    using GalsaNia.Quatatia.Modules.Repair.Commands;

    using Quatatia.Modules.Pins;
    using Items.Products;

    public class RepairEntityModule : IGameEntityModule, IPinActionHandler, ISimulationListener, IEntityClickedModule, IEmployeeSelectedHandler
    {
        /// <summary>
        /// Shown at the building once the repair's completion time has passed; CommitPinAction
        /// compares a committed pin's PinType with this config's to choose the finish branch.
        /// </summary>
        private readonly PinConfig _finishPinConfig = new PinConfig("finish_repair", PinBaseType.Info,float.PositiveInfinity)
        {
            Depth = 2,
            SpawnPinsForAssignedEmployees = false,
            IconName = "icon_finish"
        };

        /// <summary>
        /// Built from the same "finish_repair" arguments as _finishPinConfig but shown only
        /// off-screen as a bubble; UpdateSimulation adds it only when no employee is assigned to
        /// the building.
        /// </summary>
        private readonly PinConfig _finishPinConfigBubble = new PinConfig("finish_repair", PinBaseType.Info, float.PositiveInfinity)
        {
            Depth = 2,
            SpawnPinsForAssignedEmployees = false,
            IconName = "icon_finish",
            PinBaseType = PinBaseType.Bubble,
            ShowOffSceen = true,
            ShowOnScreen = false
        };

        private IMessageBus _messageBus;

        private IProductManager _productManager;

        private BuildingDataProvider _buildingData;
        /// <summary>
        /// Every slot from the building data; an empty list when the data has none.
        /// </summary>
        private IEnumerable<IRepairSlot> _repairSlots;
        /// <summary>
        /// The first slot, or null when the building has no slots; all pin logic works on this one
        /// slot.
        /// </summary>
        private IRepairSlot _repairSlot;
        /// <summary>
        /// True until the first UpdateSimulation call, so the check for initial in-game info runs
        /// exactly once.
        /// </summary>
        private bool _initIngameInfo;
        /// <summary>
        /// Cache behind the _pinModule property.
        /// </summary>
        private PinModule _pm;

        public RepairEntityModule(GalsaNia.Quatatia.WebServices.Batches.IBatchManager executionBatchManager, IMessageBus messageBus, GameEntity entity)
        {
            _productManager = ServiceLocator.Instance.GetService<IProductManager>();

            _messageBus = messageBus;

            var bd = entity.GetModule<BuildingDataProvider>();

            _buildingData = bd;
            // A null repair_slots becomes an empty list, so the FirstOrDefault below yields null
            // instead of throwing.
            _repairSlots = bd.Data.repair_slots != null ? bd.Data.repair_slots.Cast<IRepairSlot>() : new List<IRepairSlot>();
            _repairSlot = _repairSlots.FirstOrDefault();

            _initIngameInfo = true;
        }

        public GameEntity Owner { get; set; }

        public Cell GetPinCell()
        {
            return Owner.Spatial.Cell;
        }

        public IRepairSlot RepairSlot { get { return _repairSlot; } }

        /// <summary>
        /// Owner is not set when the constructor runs, so the PinModule lookup waits until first
        /// use and is then cached in _pm.
        /// </summary>
        private PinModule _pinModule
        {
            get
            {
                if (_pm == null)
                {
                    _pm = Owner.GetModule<PinModule>();
                }
                return _pm;
            }
        }

        public void CommitPinAction(PinConfig pinConfig)
        {
            var largeIcon = string.Empty;
            var popupMessage = string.Empty;

            // The worker-missing pin is not handled here; it publishes MissingWorkerMessage for
            // other listeners to act on.
            if (pinConfig.PinType == PinTemplate.NOTIFICATION_WORKER_MISSING.PinType)
            {
                _messageBus.Publish(new MissingWorkerMessage(this));
            }

            else if (pinConfig.PinType == _finishPinConfig.PinType)
            {
                if (_repairSlot == null)
                {
                    return;
                }

                // Each repairing asks for space for one unit of its equipment product, so a slot
                // holding three repairings checks space for three products with Count 1 each.
                var products = new List<ProductCount>();
               foreach (var repairing in _repairSlot.Repairings)
               {
                   products.Add(new ProductCount()
                   {
                       Product = _productManager.GetTemplate(repairing.EquipmentId),
                       Count = 1
                   });
               }

               // The repair finishes only when the warehouse can hold every product; otherwise the
               // finish pin stays visible so the player can commit it again after making space.
               if (_productManager.HasWarehouseSpace(products))
               {
                    Owner.GetModule<SoundModule>().PlaySound("haemmern_sound");
                   // The pin is hidden before the command runs, so the finish action cannot be
                   // committed twice for the same slot.
                   _pinModule.HidePin(_finishPinConfig);

                   var cmd =
                        new FinishRepairingCommand(_repairSlot, Owner);

                   cmd.Execute();
               }
               else
               {
                   _productManager.ShowNoSpaceLeftMessage();
               }
            }

            if (largeIcon != string.Empty && popupMessage != string.Empty)
            {
                _messageBus.Publish<ShowPopupMessage>(
                    new ShowTextMessage(this,
                                        popupMessage,
                                        largeIcon,

                                        null,
                                        null,
                                        false,
                                        null));
            }
        }

        /// <summary>
        /// Clears the worker-missing and finish pins but leaves the bubble pin as it is.
        /// </summary>
        private void HidePins()
        {
            _pinModule.HidePin(PinTemplate.NOTIFICATION_WORKER_MISSING);
            _pinModule.HidePin(_finishPinConfig);
        }

        public void UpdateSimulation()
        {
            // A building that is being removed gets no pin updates.
            if (Owner.CurrentState == GameEntityState.Removing)
            {
                return;
            }

            // planned is true only before the start; started is true only while the slot has no
            // completion time yet.
            var planned  = _repairSlot != null && _repairSlot.Planned && !_repairSlot.Started;
            var started = _repairSlot != null && _repairSlot.Started && _repairSlot.CompletionTime == null;

            // A completion time at or below zero remaining seconds means the repair is done: the
            // worker-missing pin is swapped for the finish pin and the repair info is hidden.
            if (_repairSlot != null && _repairSlot.CompletionTime != null && _repairSlot.CompletionTime.GetRemainingSeconds() <= 0)
            {
                _pinModule.HidePin(PinTemplate.NOTIFICATION_WORKER_MISSING);
                _pinModule.ShowPin(_finishPinConfig);

                // The bubble appears only when the building has a WorkingPlaceAssignmentModule and
                // nobody is assigned; a building without that module never gets the bubble.
                if (Owner.HasModule<WorkingPlaceAssignmentModule>() &&
                    Owner.GetModule<WorkingPlaceAssignmentModule>().CurrentAssignedEmployees.Count() == 0)
                {
                    _pinModule.ShowPin(_finishPinConfigBubble);
                }
                
                _messageBus.Publish(new HideIngameInfoMessage(this, typeof(RepairIngameInfo), Owner, true));

            }
            else
            {
                // A started repair whose RepairSlotModules all report no walking worker shows the
                // worker-missing pin; while a worker is on the way, the pins stay as they are.
                if (started && !Owner.GetModules<RepairSlotModule>().Any(e => e.IsWorkerWalking))
                {
                    _pinModule.HidePin(_finishPinConfig);
                    _pinModule.ShowPin(PinTemplate.NOTIFICATION_WORKER_MISSING);
                }
                else if (!planned)
                {
                    HidePins();
                }
            }

            // On the first update, a planned or started first slot publishes the repair in-game
            // info once, then the flag is cleared.
            if (_initIngameInfo)
            {
                var rs = _repairSlots.FirstOrDefault();

                if (rs != null && (rs.Planned || rs.Started))
                {
                    _messageBus.Publish(new ShowIngameInfoMessage(this, typeof(RepairIngameInfo), Owner, false));
                }

                _initIngameInfo = false;
            }
        }

        public void AdvanceSimulation(ParkState parkState)
        {
        }

        /// <summary>
        /// Returns true for a click in the player's own park and false for any other park.
        /// </summary>
        public bool EntityClicked(bool ownPark)
        {
            if (ownPark)
            {
                // An idle slot opens the repair window in warehouse-usable mode together with the
                // warehouse; a busy slot shows the in-game info, but only if it is not already
                // visible.
                if (!_repairSlot.Planned && !_repairSlot.Started)
                {
                    _messageBus.Publish(new Navigate(this, typeof(RepairWindow), NavigateAction.Show, WindowMode.WarehouseUsable,
                                                     new RepairWindowAction(_buildingData), true));

                    GalsaNia.Quatatia.Modules.Items.Products.Scripts.WarehouseWidget.Instance.OpenWarehouse();
                }
                else if (
                    !IngameInfoManager.Instance.IsIngameInfoVisible(
                        typeof(RepairIngameInfo), Owner))
                {
                    _messageBus.Publish(new ShowIngameInfoMessage(this, typeof(RepairIngameInfo), Owner, true));
                }

                return true;
            }
            return false;
        }

        public bool AvoidContextMenuWhenHandled { get { return true; } }
        public Type ContextMenu { get { return null; } }

        public void EmployeeSelected(EmployeeDataProvider employee)
        {
            // Acts only when the selected employee has an assignment whose working place has no
            // remaining seconds.
            if (employee.CurrentAssignment != null &&
                employee.CurrentAssignment.WorkingPlace.WorkingPlaceData.CompletionTime.GetRemainingSeconds() <= 0)
            {
                if (_repairSlot == null)
                {
                    return;
                }

                var products = new List<ProductCount>();
                foreach (var slot in _repairSlot.EquipmentSlots)
                {
                }

                if (!_productManager.HasWarehouseSpace(products))
                {
                    ServiceLocator.Instance.GetService<IProductManager>().ShowNoSpaceLeftMessage();
                }
            }


        }

        public void EmployeeDeselected(EmployeeDataProvider employee)
        {
        }
    }
}
