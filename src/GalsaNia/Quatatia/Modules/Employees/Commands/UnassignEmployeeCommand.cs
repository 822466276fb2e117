/*
 * Unassigns an employee from its working place, then reports the work time that Unassign returned
 * together with the working place's work bonus.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Commands;
using Galsania.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Modules.Employees.Commands
{
	public class UnassignEmployeeCommand : AbstractCommand
	{
		private WorkingPlaceAssignmentModule _assignment;
		private EmployeeDataProvider _employee;
		/// <summary>
		/// Holds the value Unassign returned; it stays 0 until ExecuteCommand runs.
		/// </summary>
		private float _workTime;

	    public UnassignEmployeeCommand(WorkingPlaceAssignmentModule assignment, EmployeeDataProvider employee)
		{
			_assignment = assignment;
			_employee = employee;
		}

		public override string CommandName
		{
			get
			{
				return "unassignEmployeeFromWorkingPlace";
			}
		}

		protected override void ExecuteCommand() {
			_workTime = _employee.Unassign();
		}
		
		protected override void AddTransferData(Dictionary<string, object> data) {
			data.Add("employee_id", _employee.Id);
			data.Add("work_bonus", _assignment.WorkingPlace.WorkingPlaceData.WorkBonus);
			data.Add("work_time", _workTime);
		}
	}
}
