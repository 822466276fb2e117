/*
 * Cancels a repair: it finds the working-place module whose id matches the repair slot and
 * unassigns all its employees. It then clears the slot's completion time and its started and
 * planned flags, and announces the cancel on the message bus. The work times returned by the
 * unassignment are kept so AddTransferData can send them with the slot and building ids.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Repair.Messages;

namespace GalsaNia.Quatatia.Modules.Repair.Commands
{
	public class CancelRepairingCommand : AbstractCommand
	{
		private IRepairSlot _repairSlot;
		private Core.Game.Entities.GameEntity _entity;
		private IEnumerable<EmployeeWorkTime> _workTimes;


		public CancelRepairingCommand (IRepairSlot repairSlot, Core.Game.Entities.GameEntity entity)
		{
			_repairSlot = repairSlot;
			_entity = entity;
		}

		protected override void ExecuteCommand ()
		{
			var working_module = _entity.GetModules<WorkingPlaceAssignmentModule> ().FirstOrDefault (m => m.WorkingPlaceId == _repairSlot.Id);

			_workTimes=_employeeManager.UnassignAll (working_module.CurrentAssignedEmployees);

			_repairSlot.CompletionTime = null;
			_repairSlot.Started = false;
			_repairSlot.Planned = false;
		
			_messageBus.Publish (new RepairingCanceledMessage (this, _repairSlot));

		}

		protected override void AddTransferData (Dictionary<string, object> data)
		{
			data.Add ("repair_slot_id", _repairSlot.Id);
			data.Add ("building_instance_id", _repairSlot.BuildingInstanceId);

			// _workTimes is set only in ExecuteCommand, so this value depends on that method
			// having run first.
			data.Add ("work_times", _workTimes);

		}

		public override string CommandName {
			get { return "cancelRepair"; }
		}
	
	}
}
