/*
 * Command that ends a hunt. ExecuteCommand kills the target, which fills the animal's loot and
 * marks it dead. It then unassigns every employee on the hunter's current assignment and keeps the
 * returned work times. The transfer data carries those work times with the animal id and the X and
 * Y of the target's cell.
 */
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Animals.Hunt
{
    public class ExecuteHuntCommand : AbstractCommand
    {
        private HuntingTarget _target;
        private EmployeeDataProvider _employee;

        private IEnumerable<EmployeeWorkTime> _workTimes;

        public ExecuteHuntCommand(EmployeeDataProvider employee, HuntingTarget target)
        {
            _employee = employee;
            _target = target;
        }

        protected override void ExecuteCommand()
        {
            _target.Kill();
            // Reads the assignment after Kill. The transfer data needs the returned work times, so
            // this must run before AddTransferData.
            _workTimes = _employeeManager.UnassignAll(_employee.CurrentAssignment.CurrentAssignedEmployees);
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("instance_id", _target.WorkingPlaceId);
            data.Add("work_times", _workTimes);
            data.Add("cell_x", _target.Owner.Spatial.Cell.X);
            data.Add("cell_y", _target.Owner.Spatial.Cell.Y);
        }

        public override string CommandName
        {
            get
            {
                return "executeHunt";
            }
        }
    }
}
