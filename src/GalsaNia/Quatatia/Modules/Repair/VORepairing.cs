/*
 * Describes one repairing read from JSON: the equipment it applies to, its building, duration,
 * durability and experience effects, allowed skills and life phases, food need and the products it
 * consumes. The consumed products are set through Sources, which links each entry back to this
 * repairing. They are read through ProductSources, which VORepairSlot sums when checking
 * resources.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Repair
{
	public class VORepairing : IRepairing
	{
		public const string ICON_NO_PRODUCTION_PLANED = "icon_missing_production";

		private IEnumerable<IRepairingEntry> _sources;

		public VORepairing()
		{
		}

		[JsonProperty("_id")]
		public MongoId Id { get; set; }

		[JsonProperty("building_id")]
		public string BuildingId { get; set; }

		public int Duration { get; set; }

		[JsonProperty("activity_types")]
		public List<ActivityType> ActivityTypes { get; set; }

		[JsonProperty("skill_types")]
		public List<SkillType> ValidSkills { get; set; }

		[JsonProperty("durability_loss")]
		public float DurabilityLoss { get; set; }

		[JsonProperty("experience_gain")]
		public float ExperienceGain { get; set; }

		[JsonProperty("upgrade_stage")]
		public int UpgradeStage { get; set; }

		public int Evolevel { get; set; }

		[JsonProperty("product_id")]
		public string EquipmentId { get; set; }

		[JsonProperty("durability_gain")]
		public float DurabilityGain { get; set; }

		[JsonProperty("life_phases")]
		public List<uint> ValidLifePhases { get; set; }

		[JsonProperty("needed_food")]
		public int NeededFood { get; set; }

		public List<VORepairingEntry> Sources
		{
			get 
			{
				// Returns a fresh list on each read, so adding to it does not change the stored
				// entries; returns null when Sources was never set.
				return _sources != null ? _sources.Cast<VORepairingEntry>().ToList() : null;
			}
			set 
			{
				foreach (VORepairingEntry entity in value)
				{
					// Each entry gets a back-reference to this repairing before the sequence is
					// stored.
					entity.Repairing = this;
				}
				_sources = value.Cast<IRepairingEntry>();
			}
		}

		public IEnumerable<IRepairingEntry> ProductSources
		{ 
			get
			{
				return _sources;
			}
		}
        
        [JsonProperty("completion_price")]
		public float CompletionPrice { get; private set; }
	}
}
