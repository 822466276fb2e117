/*
 * Holds a research template that is filled from JSON by Newtonsoft. It stores building, duration,
 * skill and life-phase limits, food, evo level, product sources, prerequisite ids and rewards, and
 * exposes them through the `IResearch` and `IWorkingPlaceTemplate` interfaces. Product sources are
 * kept as an interface sequence and converted to a concrete list when read.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Research
{
  public class VOResearch : IResearch, IWorkingPlaceTemplate
  {
    /// <summary>
    /// Icon id for a slot with no planned research.
    /// </summary>
    public const string ICON_NO_RESEARCH_PLANNED = "icon_missing_research";

    private IEnumerable<IProductConversionEntry> _sources;
    private List<MongoId> _prerequisiteIdentifiers;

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

    [JsonProperty("life_phases")]
    public List<uint> ValidLifePhases { get; set; }

    [JsonProperty("needed_food")]
    public int NeededFood { get; set; }
    public int EvoLevel { get; set; }

    public List<VOProductConversionEntry> Sources
    {
      // Each read builds a new list of `VOProductConversionEntry`, so changing the returned list
      // does not change the stored sources. It returns null when no sources were set.
      get { return _sources != null ? _sources.Cast<VOProductConversionEntry>().ToList() : null; }
      // The setter needs a non-null value, because `Cast` does not accept a null source.
      set { _sources = value.Cast<IProductConversionEntry>(); }
    }

    public IEnumerable<IProductConversionEntry> ProductSources { get { return _sources; } }

    [JsonProperty("prerequisites")]
    public List<MongoId> PrerequisiteIdentifiers { get { return _prerequisiteIdentifiers; } set { _prerequisiteIdentifiers = value; } }

    public VOReward[] Rewards { get; set; }

    public static Sprite GetIcon(string id)
    {
      // Loads the icon from the "research/{id}" path through `IconUtils`.
      return IconUtils.GetIcon(string.Format("research/{0}", id));
    }
  }

}
