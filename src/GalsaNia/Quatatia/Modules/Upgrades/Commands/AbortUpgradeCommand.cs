/*
 * Aborts a building upgrade. It unassigns the employees from the building's upgrade working place,
 * keeps the work times that returns, and removes the upgrade from the module's current list. Those
 * times are sent as "work_times" alongside the base transfer fields.
 */
namespace GalsaNia.Quatatia.Modules.Upgrades.Commands
{
	using Employees;
	using System.Collections.Generic;
	using System.Linq;

	class AbortUpgradeCommand : AbstractUpgradeCommand
	{
		private IEnumerable<EmployeeWorkTime> _times;

		public AbortUpgradeCommand(UpgradeModule module, VOUpgrade upgrade) : base(module, upgrade)
		{

		}

		protected override void ExecuteCommand()
		{
			var assignments = _module.Owner.GetModules<WorkingPlaceAssignmentModule>().FirstOrDefault(m => m.WorkingPlaceType == WorkingPlaceType.UPGRADE_BUILDING);
			if (assignments != null)
			{
				_times = _employeeManager.UnassignAll(assignments.CurrentAssignedEmployees);
			}
			_module.CurrentUpgrades.Remove(_upgrade);
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			base.AddTransferData(data);
			// The value is null if no upgrade working place was found, or if this runs before
			// ExecuteCommand.
			data.Add("work_times", _times);
		}

		public override string CommandName
		{
			get
			{
				return "abortUpgrade";
			}
		}
	}
}
