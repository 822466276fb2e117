/*
 * State of one repair slot in a building: planned and started flags, completion time, work bonus,
 * the repairings it holds, and its equipment slots. Repairings can be added one at a time or
 * removed by equipment id. The slot derives its acceleration price from a base price and lists its
 * required products with user counts.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Repair
{
  public interface IRepairSlot
  {
    EpochTime CompletionTime { get; set; }

    float WorkBonus { get; set; }

    string BuildingInstanceId { get; }

    IEnumerable<VOEmployeeInventorySlot> EquipmentSlots { get; }

    MongoId Id { get; }

    string RepairingId { get; set; }

    bool Started { get; set; }

    bool Planned { get; set; }

    /// <summary>
    /// Settable as a whole, besides the per-item changes offered by AddRepairing and
    /// RemoveRepairingForEquipment.
    /// </summary>
    List<IRepairing> Repairings { get; set; }

    /// <summary>
    /// Count of equipment slots unlocked, kept apart from the EquipmentSlots sequence.
    /// </summary>
    int UnlockedEquipmentSlots { get; set; }

    /// <summary>
    /// Takes a base price and returns the price this slot charges for acceleration.
    /// </summary>
    IPrice GetAcceleratePrice(IPrice basePrice);

    void AddRepairing (IRepairing repairing);

    void RemoveRepairingForEquipment(string equipmentId);

    List<ProductUserCount> GetRequiredProducts();
  }
}
