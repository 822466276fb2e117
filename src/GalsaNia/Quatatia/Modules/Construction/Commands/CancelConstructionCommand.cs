/*
 * Cancels a construction site. It frees the employees on the site's construction working place,
 * clears the completion time and removes the owning entity from the current instance. It then
 * sends the instance id with the work times returned by the unassign call.
 */
namespace GalsaNia.Quatatia.Modules.Construction.Commands {
    using System.Collections.Generic;
    using System.Linq;
    using Assets.Quatatia.Modules.Effects;
    using GalsaNia.Core.Service;
    using GalsaNia.Quatatia.Modules.Commands;
    using GalsaNia.Quatatia.Modules.Construction.Park;
    using GalsaNia.Quatatia.Modules.Effects;
    using GalsaNia.Quatatia.Modules.Employees;
    using GalsaNia.Quatatia.Park;

    class CancelConstructionCommand: AbstractCommand {
        private ConstructionDataProvider _dataProvider;
        private IEnumerable<EmployeeWorkTime> _workTimes;

        public CancelConstructionCommand(ConstructionDataProvider dataProvider) {
            _dataProvider = dataProvider;
        }

        protected override void ExecuteCommand() {
            var workingPlace = _dataProvider.Owner.GetModules<WorkingPlaceAssignmentModule>()
                .FirstOrDefault(m => m.WorkingPlaceType == WorkingPlaceType.CONSTRUCTION);
            // Without a construction working place, _workTimes stays null, and null is what goes
            // out as work_times.
            if(workingPlace != null) {
                _workTimes = _employeeManager.UnassignAll(workingPlace.CurrentAssignedEmployees);
            }

            _dataProvider.Data.CompletionTime = null;

            var instanceMgr = ServiceLocator.Instance.GetService<IInstanceManager>();
            instanceMgr.Current.EntityManager.RemoveEntity(_dataProvider.Owner);
        }

        /// <summary>
        /// This is called after ExecuteCommand, so _workTimes already holds the unassign result
        /// here.
        /// </summary>
        protected override void AddTransferData(Dictionary<string, object> data) {
            data.Add("instance_id", _dataProvider.Id);
            data.Add("work_times", _workTimes);
        }

        public override string CommandName {
            get {
                return "cancelConstruction";
            }
        }
    }
}
