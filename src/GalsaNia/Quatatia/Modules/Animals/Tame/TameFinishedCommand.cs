/*
 * Marks an animal as tamed and releases every employee assigned to its tame job, then sends the
 * tame working place id together with the work times returned by the unassignment.
 */
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Animals.Tame
{
    public class TameFinishedCommand : AbstractCommand
    {
        private IEnumerable<EmployeeWorkTime> _workTimes;
        private TameModule _tameTarget;
        public TameFinishedCommand(TameModule tameTarget)
        {
            _tameTarget = tameTarget;
        }
        protected override void ExecuteCommand()
        {
            _tameTarget.Animal.Data.Tamed = true;
            
            // An animal entity can hold one assignment module per job, so the tame one is picked
            // by matching its WorkingPlace to this tame module.
            WorkingPlaceAssignmentModule tameAssignmentModule = _tameTarget.Owner.GetModules<WorkingPlaceAssignmentModule>().FirstOrDefault(m => m.WorkingPlace == _tameTarget);
            _workTimes = _employeeManager.UnassignAll(tameAssignmentModule.CurrentAssignedEmployees);
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("instance_id", _tameTarget.WorkingPlaceId);
            data.Add("work_times", _workTimes);
        }

        public override string CommandName
        {
            get { return "tameFinished"; }
        }
    }
}
