/*
 * Defines one upgrade stage as loaded from JSON: its id, stage number, duration, bonuses and
 * required products, plus working-place settings such as evo level, worker limit, food, activity
 * and skill types, durability loss, experience gain, life phases and an unlock object. The
 * JsonProperty attributes map snake_case keys onto the properties. Id and Stage have no attribute,
 * so Newtonsoft matches them by property name.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Items.Products;
using Newtonsoft.Json;
using System;
using UnityEngine;
namespace GalsaNia.Quatatia.Modules.Upgrades
{
	[Serializable]
	public class VOUpgradeTemplate : IWorkingPlaceTemplate
	{
		public string Id { get; set; }

		/// <summary>
		/// BuildingDataProvider.ApplyBoni copies this value into the building's UpgradeStage.
		/// </summary>
		public int Stage { get; set; }

		[JsonProperty("upgrade_duration")]
		public int UpgradeDuration { get; set; }

		/// <summary>
		/// ApplyBoni iterates this list directly, so it must be non-null when an upgrade is
		/// applied.
		/// </summary>
		[JsonProperty("upgrade_boni")]
		public List<VOUpgradeBonusTemplate> UpgradeBoni { get; set; }

		[JsonProperty("required_products")]
		public List<VOProductEntry> RequiredProducts { get; set; }

		[JsonProperty("evo_level")]
		public int EvoLevel { get; set; }

		[JsonProperty("max_workers")]
		public int MaxWorkers { get; set; }

		[JsonProperty("needed_food")]
		public int NeededFood { get; set; }

		[JsonProperty("activity_types")]
		public List<ActivityType> ActivityTypes { get; set; }

		[JsonProperty("skill_types")]
		public List<SkillType> ValidSkills { get; set; }

		[JsonProperty("durability_loss")]
		public float DurabilityLoss { get; set; }

		[JsonProperty("experience_gain")]
		public float ExperienceGain { get; set; }

		[JsonProperty("life_phases")]
		public List<uint> ValidLifePhases { get; set; }

		[JsonProperty("require_unlock_object")]
		public string UnlockedObject { get; set; }
	}
}
