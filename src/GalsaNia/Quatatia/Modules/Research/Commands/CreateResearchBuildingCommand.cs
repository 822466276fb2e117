/*
 * Builds the transfer data for a new research building: the base command fills the shared fields,
 * then the ids of the building's research slots are added to them.
 */
using UnityEngine;
using System.Collections.Generic;

using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.Research.Commands
{
	public class CreateResearchBuildingCommand : CreateEntityCommand
	{
		public CreateResearchBuildingCommand (string name, BuildingDataProvider entity, string sound = null) : base (name, entity, sound)
		{
		}
	
        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            BuildingDataProvider entity = (_entity as BuildingDataProvider);
            List<MongoId> researchSlots = entity.Data.research_slots.ConvertAll(s => s.Id);
            // Dictionary.Add throws if the key already exists, so the base transfer data must not
            // already contain "research_slot_ids".
            data.Add("research_slot_ids", researchSlots);
        }
	}
}
