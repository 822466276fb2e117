/*
 * Extends entity creation so the transfer data also carries the building's repair slot ids, added
 * after the base fields.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Repair.Commands {
	public class CreateRepairBuildingCommand: CreateEntityCommand {		
		public CreateRepairBuildingCommand (string name, BuildingDataProvider entity, string sound = null): base (name, entity, sound) {
		}
		
		protected override void AddTransferData (Dictionary<string, object> data) {
			base.AddTransferData(data);

			// ConvertAll keeps slot order, so ids line up with repair_slots positions.
			var slot_ids = (_entity as BuildingDataProvider).Data.repair_slots.ConvertAll<MongoId>(s => s.Id);
			data.Add("repair_slot_ids", slot_ids);
		}
	}
}
