/*
 * Defines the JSON shapes of a placed building and of its template, read with Json.NET. VOBuilding
 * adds production, repair, research, upgrade, praying, family and event data to the shared
 * VOParkObject position fields, and reports building_id as its TemplateId. VOBuildingTemplate
 * holds the static side: building type, slot and upgrade templates, production and storage limits,
 * upgrade rewards and an event id.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Research;
using GalsaNia.Quatatia.Modules.Upgrades;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Family;
using GalsaNia.Quatatia.Modules.Repair;
using GalsaNia.Quatatia.Modules.Praying;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.EventBuildings;

namespace GalsaNia.Quatatia.ValueObjects {
		public class VOBuilding : VOParkObject {

		public string building_id { get; set; }

		public List<VOProductionSlot> production_slots { get; set; }

		/// <summary>
		/// Read from the "cur_max_production" key, which is separate from the template's
		/// max_production key.
		/// </summary>
		[JsonProperty("cur_max_production")]
		public int MaxProduction { get; set; }

		public List<VORepairSlot> repair_slots { get; set; }

		public List<VOResearchSlot> research_slots { get; set; }
			
		public List<VOUpgrade> Upgrades { get; set;}

		[JsonProperty("upgrade_stage")]
		public int UpgradeStage { get; set; }

		[JsonProperty("experience_factor")]
		public float ExperienceFactor { get; set; }

		[JsonProperty("praying_slot")]
		public VOPrayingSlot PrayingSlot;

		public MongoId extension_id;

		public bool charged;

		private VOFamilyInfo _family;
		[JsonProperty("family_info")]
		public VOFamilyInfo FamilyInfo 
		{
			// Each read writes this building's id into the family info, so the info names its
			// building even if it was set before id was. When no family info is present, the
			// getter returns null.
			get {
				if (_family != null) {
					_family.BuildingInstanceId = id;
				}
				return _family;
			}
			set { _family = value; }
		}

		[JsonProperty("event_building_data")]
		public EventBuildingSlot EventBuildingSlot { get; set; }

		public override string TemplateId {
			get {
				return building_id;
			}
		}


	}

	[Serializable]
	[JsonObject]
		public class VOBuildingTemplate : VOParkObjectTemplate {

		public GalsaNia.Quatatia.Park.BuildingType building_type { get; set; }

		public List<VOResearchSlotTemplate> research_slots { get; set; }

		public List<VOUpgradeTemplate> upgrades { get; set; }

		public List<VOProductionSlotTemplate> production_slots { get; set; }

		public int max_production { get; set; }

		public List<VORepairSlotTemplate> repair_slots { get; set; }

		[JsonProperty("storage_space")]
		public int StorageSpace { get;  set; }

		public float bonus_factor;

		[JsonProperty("upgrade_rewards")]
		public List<VOUpgradeReward> UpgradeRewards { get; set;}

		[JsonProperty("event_id")]
		public string EventId { get; set; }
	}
}
