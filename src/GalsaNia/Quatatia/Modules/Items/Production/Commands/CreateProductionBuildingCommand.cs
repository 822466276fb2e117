/*
 * Creates a production building: the command adds the building's production slot ids to the data
 * the base entity-creation command sends.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.Items.Production.Commands
{
    public class CreateProductionBuildingCommand : CreateEntityCommand
    {
        public CreateProductionBuildingCommand(string name, BuildingDataProvider entity, string sound = null) : base(name, entity, sound) {}

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            // The base fields are added first and the slot ids are appended after them.
            base.AddTransferData(data);

            // Maps each slot to its Id in list order, so a building with two slots yields a
            // two-element list.
            List<MongoId> slotIds = (_entity as BuildingDataProvider).Data.production_slots.ConvertAll<MongoId>(delegate (VOProductionSlot s) {
                return s.Id;
            });
            // Dictionary.Add throws if the key already exists.
            data.Add("production_slot_ids", slotIds);
        }
    }
}
