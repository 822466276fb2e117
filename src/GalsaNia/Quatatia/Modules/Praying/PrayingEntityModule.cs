/*
 * Runs a building's praying on its map: it shows the info panel while a prayer counts down and a
 * finish pin once the time is up. UpdateSimulation reads the shared VOPrayingSlot, taken from the
 * building data at construction, on each simulation update. It shows the panel once per run and
 * switches the pin by remaining seconds. When the player taps the pin, CommitPinAction checks
 * warehouse room for the shard reward. It then plays a sound, hides the pin and executes
 * FinishPrayingCommand, which resets the same slot object. Owner must be set before either method
 * runs.
 */
using Assets.Quatatia.Park.Factories;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Items.Praying.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Praying.Commands;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.WebServices.Batches;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Praying
{
	public class PrayingEntityModule : IGameEntityModule, IPinActionHandler, ISimulationListener
	{
		/// <summary>
		/// The pin type "finish_praying" is what CommitPinAction compares against, and the infinite
		/// value is passed as the pin's third setting.
		/// </summary>
		private PinConfig _finishPin = new PinConfig("finish_praying", PinBaseType.Info, float.PositiveInfinity);
		private VOPrayingSlot _prayingSlot;
		private IMessageBus _messageBus;
		private IProductManager _productManager;

		public GameEntity Owner { get; set; }

		public bool IsPraying {
			get {
				// Counts as praying if the slot has been started or still has a completion time,
				// so either value alone keeps it true.
				return _prayingSlot.Started || _prayingSlot.CompletionTime != null;
			}
		}

		public PrayingEntityModule(IBatchManager executionBatchManager, IMessageBus messageBus, GameEntity entity, IProductManager productManager)
		{
			_finishPin.IconName = "icon_finish";
			_finishPin.SpawnPinsForAssignedEmployees = true;
			_productManager = productManager;
			_messageBus = messageBus;
			var buildingData = entity.GetModule<BuildingDataProvider>();
			_prayingSlot = buildingData.Data.PrayingSlot;
		}

		public void CommitPinAction(PinConfig pinConfig)
		{
			if(pinConfig.PinType == _finishPin.PinType)
			{

				// The needed space is the "pray_reward" count of premium shards, the amount
				// FinishPrayingCommand later adds.
				var productCostList = new List<ProductCount>();

				productCostList.Add(new ProductCount()
				{
					Product = _productManager.GetTemplate(ProductManager.PRODUCT_PREMIUM_SHARD),
					Count = (int) Services.Const.Get ("pray_reward")
				});
				
				if(_productManager.HasWarehouseSpace(productCostList))
				{
					Owner.GetModule<SoundModule>().PlaySound("haemmern_sound");
					Owner.GetModule<PinModule>().HidePin(_finishPin);
					var command = new FinishPrayingCommand(_prayingSlot, Owner);
					command.Execute();
				}
				else
				{
					// Without room, the pin stays visible and the slot is left unchanged, so the
					// player can retry after freeing space.
					_productManager.ShowNoSpaceLeftMessage();
				}
				
				
			}
		}

		/// <summary>
		/// Makes sure the show message is published only once per prayer, and it is reset when the
		/// slot has no completion time.
		/// </summary>
		private bool _ingameInfoVisible;

		public void AdvanceSimulation(ParkState state)
		{
			
		}

		public void UpdateSimulation()
		{
			// Inactive entities are skipped entirely, leaving the pin and panel state as they
			// were.
			if(Owner.CurrentState == GameEntityState.Inactive) return;

			if(_prayingSlot != null && _prayingSlot.CompletionTime != null)
			{
				// For example, 90 seconds left shows the panel if needed and hides the pin, and 0
				// or fewer shows the finish pin.
				var timeDiff = _prayingSlot.CompletionTime.GetRemainingSeconds();

				if(!_ingameInfoVisible && timeDiff > 0)
				{
					_messageBus.Publish(new ShowIngameInfoMessage(this, typeof(Modules.Praying.PrayingIngameInfo), Owner, true));
					_ingameInfoVisible = true;
				}

				if(timeDiff > 0)
				{
					Owner.GetModule<PinModule>().HidePin(_finishPin);
				}else{

					Owner.GetModule<PinModule>().ShowPin(_finishPin);
				}
			}else{
				// With no prayer running, the pin is hidden and the flag cleared so the next
				// prayer shows the panel again.
				Owner.GetModule<PinModule>().HidePin(_finishPin);

				_ingameInfoVisible = false;
			}
			
			
			
		}
	}
}
