/*
 * Completes a prayer: it frees the workers, resets the slot, pays out premium shards and plays a
 * collect effect from the building to the warehouse. ExecuteCommand first unassigns the employees
 * through the assignment module whose working place id equals the slot id, keeping their work
 * times. It then clears the slot, adds the "pray_reward" constant as a shard count and computes
 * the building's on-screen start point. Finally it publishes the effect and a message hiding the
 * praying info panel. OnCommandAdded increments the "prayed" statistic by one, and the transfer
 * data carries the slot id, building id and work times.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Statistics;

namespace GalsaNia.Quatatia.Modules.Praying.Commands
{
	public class FinishPrayingCommand : AbstractCommand
	{
		private VOPrayingSlot _slot;
		private GameEntity _entity;

		/// <summary>
		/// Null until ExecuteCommand has run, because it comes from unassigning the employees.
		/// </summary>
		private IEnumerable<EmployeeWorkTime> _workTimes;
		
		public FinishPrayingCommand (VOPrayingSlot slot, GameEntity entity)
		{
			_slot = slot;
			_entity = entity;
		}
		
		protected override void ExecuteCommand ()
		{
			var assignment = _entity.GetModules<WorkingPlaceAssignmentModule>().FirstOrDefault(m => m.WorkingPlaceId == _slot.Id);

			_workTimes = _employeeManager.UnassignAll(assignment.CurrentAssignedEmployees);
			
			// Resetting both values ends the prayer, so PrayingEntityModule hides the finish pin
			// on its next update.
			_slot.CompletionTime = null;
			_slot.Started = false;
			// The same constant sizes the warehouse space check in PrayingEntityModule, so the
			// check and the payout use the same amount.
			var shard = (int) Quatatia.Services.Const.Get ("pray_reward");

			_productManager.AddProduct (_productManager.GetTemplate (ProductManager.PRODUCT_PREMIUM_SHARD), shard);

			var xPos = 0f;
			var zPos = 0f;



			// The target point is chosen from the first category of the shard template.
			var dropPosition = WarehouseWidget.GET_DROP_POSITION (_productManager.GetTemplate (ProductManager.PRODUCT_PREMIUM_SHARD).Categories [0]);

			// The building's start point is the barycenter of its occupied cells, written to xPos
			// and zPos.
			_entity.Spatial.OccupiedCells.CalcBarycenter (out xPos, out zPos);

			// The z value is negated before the world position is converted to a position on the
			// "UI - Infos/Pins" layer.
			var offsetFromUiPos = Quatatia.Helper.WorldGUIUtils.World2UIPosition (new UnityEngine.Vector3 (xPos, 0, -zPos), "UI - Infos/Pins");

			// The effect flies the shard sprite from the building position to the warehouse drop
			// position and shows the same shard count that was added.
			var effect = new CollectEffect (ProductUtils.GetProductImageSprite (ProductManager.PRODUCT_PREMIUM_SHARD), offsetFromUiPos, dropPosition, shard);

			_messageBus.Publish(new EffectMessage(this, effect));
			
			_messageBus.Publish(new HideIngameInfoMessage(this, typeof(Modules.Praying.PrayingIngameInfo), _entity, true));	
		}
		
		protected override void OnCommandAdded()
		{
			base.OnCommandAdded();

			// The stat key matches PrayingModule.STAT_PRAYED.
			ServiceLocator.Instance.GetService<IStatistics>().IncrementStat("prayed", 1);
			
		}
		
		public override string CommandName {
			get { return "finishPraying"; }
		}
		
		protected override void AddTransferData(Dictionary<string, object> data)
		{
			data.Add("slot_id", _slot.Id);
			data.Add("building_instance_id", _slot.BuildingInstanceId);
			data.Add("work_times", _workTimes);
		}
		
	}
}
