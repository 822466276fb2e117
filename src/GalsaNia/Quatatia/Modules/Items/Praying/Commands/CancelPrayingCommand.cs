/*
 * Stops a prayer that is still running: finds the building's assignment module for this slot,
 * unassigns its employees, clears the slot's completion time and started flag, and hides the
 * praying info panel. The work times returned by the unassignment are kept so they can be sent
 * with the slot and building ids under the command name "cancelPraying". No reward is granted
 * here, unlike the finish command.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Praying;

namespace GalsaNia.Quatatia.Modules.Items.Praying.Commands
{
	public class CancelPrayingCommand : AbstractCommand
	{
		private VOPrayingSlot _slot;
		private GameEntity _entity;

		/// <summary>
		/// Set only by ExecuteCommand, so it is null until the command has executed.
		/// </summary>
		private IEnumerable<EmployeeWorkTime> _workTimes;
		
		public CancelPrayingCommand (VOPrayingSlot slot, GameEntity entity)
		{
			_slot = slot;
			_entity = entity;
		}
		
		protected override void ExecuteCommand ()
		{
			// The assignment module is matched by working place id, which for a praying place is
			// the slot id.
			var assignment = _entity.GetModules<WorkingPlaceAssignmentModule>().FirstOrDefault(m => m.WorkingPlaceId == _slot.Id);

			// Unassigning returns each employee's work time, which is stored for AddTransferData.
			_workTimes = _employeeManager.UnassignAll(assignment.CurrentAssignedEmployees);
			
			// Clearing both values makes IsPraying and PrayingModule.Active false.
			_slot.CompletionTime = null;
			_slot.Started = false;

			_messageBus.Publish(new HideIngameInfoMessage(this, typeof(Modules.Praying.PrayingIngameInfo), _entity, true));	
		}

		public override string CommandName {
			get { return "cancelPraying"; }
		}
		
		protected override void AddTransferData(Dictionary<string, object> data)
		{
			data.Add("slot_id", _slot.Id);
			data.Add("building_instance_id", _slot.BuildingInstanceId);
			data.Add("work_times", _workTimes);
		}
		
	}
}
