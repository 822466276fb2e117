/*
 * Holds one upgrade record of an entity. Its JSON-named properties map the persisted fields, and
 * UpgradeModule reads the state flags and attached template.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Upgrades
{
	public class VOUpgrade : IWorkingPlaceData
	{
		public VOUpgrade() { }

		[JsonProperty("upgrade_id")]
		public string UpgradeId { get; set; }

		[JsonProperty("completion_time")]
		public EpochTime CompletionTime { get; set; }

		[JsonProperty("work_bonus")]
		public float WorkBonus { get; set; }

		public float DropBonus { get; set; }

		[JsonProperty("working_option")]
		public int? WorkingOption { get; set; }

		/// <summary>
		/// UpgradeModule treats the first record with Planned or Started set as the current
		/// upgrade.
		/// </summary>
		public bool Finished { get; set; }
		public bool Planned { get; set; }
		public bool Started { get; set; }

		/// <summary>
		/// Filled in by UpgradeModule by matching UpgradeId against the template ids.
		/// </summary>
		public VOUpgradeTemplate Template { get; set; }
	}
}
