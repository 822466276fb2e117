using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Agriculture.Park;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Agriculture.Commands
{
    /// <summary>
    /// Removes the seed from a field before it is grown: the workers are released and the field
    /// is empty again. The seeds are not given back.
    /// </summary>
    public class CancelSeedCommand : AbstractCommand
    {
        private FieldDataProvider _dataProvider;
        private IEnumerable<EmployeeWorkTime> _workTimes;

        public override string CommandName
        {
            get
            {
                return "cancelSeed";
            }
        }

        public CancelSeedCommand(FieldDataProvider dataProvider)
        {
            _dataProvider = dataProvider;
        }

        protected override void ExecuteCommand()
        {
            // Workers are released while the growth data is still set, because unassigning reads
            // the completion time.
            var assignments = _dataProvider.Owner.GetModule<WorkingPlaceAssignmentModule>();
            if (assignments != null)
            {
                _workTimes = _employeeManager.UnassignAll(assignments.CurrentAssignedEmployees);
            }

            _dataProvider.Data.CompletionTime = null;
            _dataProvider.Data.CurrentSeed = null;

            _messageBus.Publish(new EntityStateChangedMessage(this, _dataProvider.Owner));
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("instance_id", _dataProvider.Id);
            data.Add("work_times", _workTimes);
        }
    }
}
