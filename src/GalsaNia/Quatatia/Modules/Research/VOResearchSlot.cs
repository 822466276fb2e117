/*
 * Holds one research slot of a building instance, as loaded from JSON, with its assigned research,
 * completion time, bonuses and flags for locked, started, planned and ready. A second type,
 * `VOResearchSlotTemplate`, holds the per-slot type, lock and price that are configured by integer
 * id.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Research
{

  public class VOResearchSlot : IResearchSlot, IWorkingPlaceData
  {
    [JsonProperty("_id")]
    public MongoId Id { get; set; }

    [JsonProperty("building_instance_id")]
    public string BuildingInstanceId { get; set; }

    [JsonProperty("research_id")]
    public string ResearchId { get; set; }

    [JsonProperty("completion_time")]
    public EpochTime CompletionTime { get; set; }

    [JsonProperty("work_bonus")]
    public float WorkBonus { get; set; }

    public float DropBonus { get; set; }

    [JsonProperty("working_option")]
    public int? WorkingOption { get; set; }

    public ResearchSlotType Type { get; set; }

    public bool Locked { get; set; }

    public VOPrice Price { get; set; }

    public bool Started { get; set; }

    public bool Planned { get; set; }

    public bool Ready { get; set; }

    public IResearch Research { get; set; }

    /// <summary>
    /// A slot may take a research only when it has not started and is not locked.
    /// </summary>
    public bool MayResearch { get { return !Started && !Locked; } }

    public IPrice GetAcceleratePrice(IPrice basePrice)
    {
      // Builds a price in the base price's currency with an amount of zero.
      return new VOPrice { Currency = basePrice.Currency, Amount = 0 };
    }

    
  }

  [System.Serializable]
  [JsonObject]
  public class VOResearchSlotTemplate
  {
    public int Id { get; set; }

    public ResearchSlotType Type { get; set; }

    public bool Locked { get; set; }

    public VOPrice Price { get; set; }
  }

}
