/*
 * Marks a repair slot as planned and shows the repair info pin on the building's owner entity. The
 * server data carries the building's instance id, taken from its data provider, and the slot id.
 */
using GalsaNia.Quatatia.Modules.Commands;
using System.Collections.Generic;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Repair.UI;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Info;

namespace GalsaNia.Quatatia.Modules.Repair.Commands
{
	public class PlanRepairingCommand:AbstractCommand
	{
		private IRepairSlot _repairSlot;
		private BuildingDataProvider _building;



		public PlanRepairingCommand (IRepairSlot repairSlot, BuildingDataProvider building)
		{
			_repairSlot = repairSlot;
			_building = building;
		}

		public override string CommandName {
			get {
				return "planRepair";
			}
		}

		protected override void ExecuteCommand ()
		{
			// StartRepairingCommand, CancelRepairingCommand and FinishRepairingCommand clear this
			// flag again.
			_repairSlot.Planned = true;
			_messageBus.Publish(new ShowIngameInfoMessage(this,typeof(RepairIngameInfo),_building.Owner,true,null));
		}

		protected override void AddTransferData (Dictionary<string, object> data)
		{
			data.Add ("building_instance_id", _building.Data.id);
			data.Add ("repair_slot_id", _repairSlot.Id);
		}
	}
}
