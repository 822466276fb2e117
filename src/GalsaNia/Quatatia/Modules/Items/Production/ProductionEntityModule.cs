/*
 * Entity module that drives a building's production slot through pins and clicks. Each
 * UpdateSimulation checks the current slot. When its completion time has passed, it shows the
 * finish pin. When the slot is started without a completion time and no worker is walking, it
 * shows the worker-missing pin. Otherwise it clears the pins unless the slot is only planned.
 * Clicking the finish pin, or calling Collect for a finished slot, checks warehouse space and runs
 * CollectProductsForSlotCommand. Clicking the building in one's own park shows the production info
 * or opens the production window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Assets.Quatatia.Modules.Employees.Messages;
using Assets.Quatatia.Park.Factories;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Production.Commands;
using GalsaNia.Quatatia.Modules.Items.Production.Scripts;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.WebServices.Batches;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class ProductionEntityModule : IGameEntityModule, IPinActionHandler, ISimulationListener, IEntityClickedModule
    {		
		/// <summary>
		/// Finish pin shown on screen; its PinType is what CommitPinAction matches against.
		/// </summary>
		private readonly PinConfig _finishPinConfig = new PinConfig(
			"finish_production", PinBaseType.Info, float.PositiveInfinity)
		{
			Depth = 2,
			SpawnPinsForAssignedEmployees = false,
			IconName = "icon_finish"
		};

		/// <summary>
		/// The same finish pin built as a bubble that shows only off screen; it is added when
		/// nobody is assigned to the building.
		/// </summary>
		private readonly PinConfig _finishPinConfigBubble = new PinConfig(
			"finish_production", PinBaseType.Info, float.PositiveInfinity)
		{
			Depth = 2,
			SpawnPinsForAssignedEmployees = false,
			IconName = "icon_finish",
            PinBaseType = PinBaseType.Bubble,
            ShowOffSceen = true,
            ShowOnScreen = false
		};
      
        /// <summary>
        /// All slots from the building data; empty when the data has none.
        /// </summary>
        private IEnumerable<IProductionSlot> _productionSlots;
        /// <summary>
        /// Slot the pins and commands act on; it starts as the first slot, may be null, and Collect
        /// can switch it.
        /// </summary>
        private IProductionSlot _productionSlot;
        private IMessageBus _messageBus;
        private IProductManager _productManager;
        private BuildingDataProvider _buildingData;
		private PinModule _pm;
		/// <summary>
		/// True until the first UpdateSimulation outside the placed state, which shows the
		/// production info once for a slot already planned or started.
		/// </summary>
		private bool _initIngameInfo;

        public ProductionEntityModule(IBatchManager executionBatchManager, IMessageBus messageBus, GameEntity entity)
        {
            _productManager = ServiceLocator.Instance.GetService<IProductManager>();
            _messageBus = messageBus;
            var buildingData = entity.GetModule<BuildingDataProvider>();
            _buildingData = buildingData;
            // A null production_slots becomes an empty list, so the LINQ lookups below never see
            // null.
            _productionSlots = buildingData.Data.production_slots != null ? buildingData.Data.production_slots.Cast<IProductionSlot>() : new List<IProductionSlot>();
            _productionSlot = _productionSlots.FirstOrDefault();
			_initIngameInfo = true;
        }

        #region IGameEntityModule implementation
        public GameEntity Owner { get; set; }
        #endregion

        #region IPinActionHandler implementation
        public Cell GetPinCell()
        {
            return Owner.Spatial.Cell;
        }
        #endregion

        public IProductionSlot ProductionSlot
        {
            get { return _productionSlot; }
        }

        /// <summary>
        /// Fetched lazily from Owner on first use, because the constructor does not set Owner.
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
            string popupText = string.Empty;
            string popupTitle = string.Empty;

            if (pinConfig.PinType == PinTemplate.NOTIFICATION_WORKER_MISSING.PinType)
            {
                _messageBus.Publish(new MissingWorkerMessage(this));
            }
            else if (pinConfig.PinType == _finishPinConfig.PinType)
            {
                // Collecting needs a current slot; without one the pin click is ignored.
                if (_productionSlot == null)
                {
                    return;
                }
                //** Is there enough space in the warehouse? **
                List<ProductCount> products = new List<ProductCount>();
                // Warehouse room needed per result is its quantity times the slot quantity, so 5
                // per unit at slot quantity 2 asks for room for 10.
                foreach (var conversion in _productionSlot.ProductConversion.ProductResults)
                {
                        products.Add(new ProductCount()
                        {
                            Product = conversion.Product,
                            Count = conversion.Quantity * _productionSlot.Quantity
                        });
                }
                if (_productManager.HasWarehouseSpace(products))                                                          
                {
                    // Play and finish
                    Owner.GetModule<SoundModule>().PlaySound("haemmern_sound");
                    // Hides the finish pin here; the command then clears the slot's completion
                    // time, so later updates no longer take the finished branch.
                    _pinModule.HidePin(_finishPinConfig);
                    var command = new CollectProductsForSlotCommand(_productionSlot, Owner);
                    command.Execute();
                }               
                else
                {
                    _productManager.ShowNoSpaceLeftMessage();
                }
            }

            if (popupText != string.Empty && popupTitle != string.Empty)
            {
                _messageBus.Publish((ShowPopupMessage)new ShowTextMessage(this, popupTitle, popupText));
            }
        }

        public void Collect(string slotId)
        {
            IProductionSlot slot = _productionSlots.FirstOrDefault(s => s.Id==slotId);
            // Only a slot with that id whose completion time has passed is collected; anything
            // else is ignored.
            if(slot != null && slot.CompletionTime != null && slot.CompletionTime.GetRemainingSeconds() <= 0)
            {
                // The slot becomes current so that CommitPinAction collects from it.
                _productionSlot = slot;
                CommitPinAction(_finishPinConfig);
            }


        }


        #region ISimulationListener implementation
        public void AdvanceSimulation(ParkState state)
        {

        }

	    private void HidePins()
	    {
			_pinModule.HidePin(PinTemplate.NOTIFICATION_WORKER_MISSING);
			_pinModule.HidePin(_finishPinConfig);
	    }

        public void UpdateSimulation()
        {
            // Nothing is shown while the entity is in the placed state.
            if (Owner.CurrentState == GameEntityState.PLACED)
            {
                return;
            }
            
            bool slotIsPlanned = _productionSlot != null && _productionSlot.Planned && !_productionSlot.Started;
            // Started without a completion time counts as in progress and waiting on a worker.
            bool isSlotInProgress = _productionSlot != null && _productionSlot.Started && _productionSlot.CompletionTime == null;

			// Finished means a completion time is set and no seconds remain.
			if (_productionSlot != null && _productionSlot.CompletionTime != null && _productionSlot.CompletionTime.GetRemainingSeconds() <= 0)
			{
			    _pinModule.HidePin(PinTemplate.NOTIFICATION_WORKER_MISSING);
				_pinModule.ShowPin(_finishPinConfig);
			    //If 'own' pane is not there.
			    if (Owner.HasModule<WorkingPlaceAssignmentModule>() &&
			        Owner.GetModule<WorkingPlaceAssignmentModule>()
			            .CurrentAssignedEmployees.Count() == 0)
			    {
			        // The bubble is added only when the building has an assignment module with no
			        // employees assigned.
			        _pinModule.ShowPin(_finishPinConfigBubble);
			    }
                // Production info is hidden on every update while the slot stays finished.
                HideIngameInfoMessage m = new HideIngameInfoMessage(this, typeof(ProductionIngameInfo), Owner, true);
                _messageBus.Publish(m);
			}
            else if(isSlotInProgress && Owner.GetModules<ProductionSlotModule>().Any(e => e.IsWorkerWalking) == false)
            {
				// In progress with no ProductionSlotModule reporting a walking worker, so the
				// worker-missing pin replaces the finish pin.
				_pinModule.HidePin(_finishPinConfig);
				_pinModule.ShowPin(PinTemplate.NOTIFICATION_WORKER_MISSING);
            }
			else if (slotIsPlanned == false)
            {
            	// Reached for a null slot, or one that is started with a worker walking or still
            	// running; a slot that is only planned keeps its pins unchanged.
            	HidePins();
            }
			if (_initIngameInfo)
			{
				IProductionSlot slot = _productionSlots.FirstOrDefault();

				// Uses the first slot, not the current one, and needs a conversion id before the
				// info is shown; the last argument is false here, unlike the click path.
				if (slot != null && (slot.Planned || slot.Started) && slot.ProductConversionId != null)
				{
					_messageBus.Publish(new ShowIngameInfoMessage(this, typeof(ProductionIngameInfo), Owner, false));
				}
				// Cleared whatever the result, so this check runs only once.
				_initIngameInfo = false;
			}

        }
        #endregion


        #region IEntityClickedModule implementation

        /// <summary>
        /// Only clicks in one's own park are handled; returning false leaves the click to other
        /// handlers.
        /// </summary>
        public bool EntityClicked(bool ownPark)
        {
            if(ownPark)
            {
                IProductionSlot slot = _productionSlots.FirstOrDefault();
                bool isPlannedOrStarted = slot != null && (slot.Planned || slot.Started);
				bool showInfoIfNotVisible = !IngameInfoManager.Instance.IsIngameInfoVisible(typeof (ProductionIngameInfo),
					Owner);
				// Shows the info when a planned or started slot has a conversion and the info is
				// hidden; if the info is already visible or the slot is idle, the production
				// window opens in selection state.
				if (isPlannedOrStarted && showInfoIfNotVisible && slot.ProductConversionId != null)
                {
                    _messageBus.Publish(new ShowIngameInfoMessage(this, typeof(ProductionIngameInfo), Owner, true));
                }
                else
                {
                    _messageBus.Publish(new Navigate(this, typeof(Scripts.ProductionWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new ProductionWindowAction(_buildingData, ProductionWindowState.Selection), showAdvisor: true));
                }
                return true;
            }


            return false;

        }	
        #endregion


        public void EmployeeDeselected(EmployeeDataProvider employee)
        {
            
        }

        /// <summary>
        /// Tells the caller not to open a context menu once this module has handled a click.
        /// </summary>
        public bool AvoidContextMenuWhenHandled { get { return true; } }
        public Type ContextMenu { 
            get { throw new NotImplementedException();}
        }
    }
}
