/*
 * A research slot in a building instance: lock state, type, price, the research given both by id
 * and as an object, planned and started flags, and whether research may run. It derives an
 * acceleration price from a base price.
 */
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Research
{
  public interface IResearchSlot : IWorkingPlaceData
  {
    string BuildingInstanceId { get; }
    MongoId Id { get; }
    bool Locked { get; }
    string ResearchId { get; set; }
    IResearch Research { get; set; }
    ResearchSlotType Type { get; }
    VOPrice Price { get; }
    bool Started { get; set; }
    bool Planned { get; set; }
    IPrice GetAcceleratePrice(IPrice basePrice);
    bool MayResearch { get; }
  }
}
