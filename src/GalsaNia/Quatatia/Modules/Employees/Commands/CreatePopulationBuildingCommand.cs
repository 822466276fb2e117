/*
 * Entity-creation command for population buildings that keeps the building data provider passed in
 * and overrides the completion callback with an empty body, so nothing runs when the batch result
 * arrives.
 */
using GalsaNia.Quatatia.Park.Commands;
using Galsania.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.Park;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Employees.Commands {
	public class CreatePopulationBuildingCommand : CreateEntityCommand {

		private BuildingDataProvider _building;

        public CreatePopulationBuildingCommand(string name, BuildingDataProvider entity, string sound = null) : base(name, entity, sound)
        {
			_building = entity;
		}

        public override void ActionDone(ExecutionBatchResult result)
        {
        }
    }
}
