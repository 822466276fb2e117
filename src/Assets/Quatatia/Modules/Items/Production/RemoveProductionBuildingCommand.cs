/*
 * Removes a production building entity through the base entity removal command. It keeps the
 * building's data provider so that the command's transfer data can carry the building instance id.
 */
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Employees;

namespace Assets.Quatatia.Modules.Items.Production
{
    class RemoveProductionBuildingCommand : RemoveEntityCommand
    {
        private BuildingDataProvider _dataProvider;
        private IEnumerable<EmployeeWorkTime> _workTimes;

        public RemoveProductionBuildingCommand(string name, BuildingDataProvider entity, string sound = null)
            : base(name, entity)
        {
            _dataProvider = entity;
        }

        protected override void ExecuteCommand()
        {
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            // The building is identified under the key "instance_id" by its data provider Id;
            // Dictionary.Add throws if that key is already present.
            data.Add("instance_id", _dataProvider.Id);
        }
    }
}
