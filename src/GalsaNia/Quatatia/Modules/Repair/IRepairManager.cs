/*
 * Looks up repairings by building template, by id or by product template. It drives a repair slot
 * through starting, accelerating and cancelling against a building entity, and reports what a slot
 * still lacks as product counts.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Products;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Repair
{
  public interface IRepairManager
  {
    IEnumerable<IRepairing> GetRepairingsForBuilding(string buildingTemplateId);

    /// <summary>
    /// Overloaded below with a lookup by product template; this one takes a repairing id string.
    /// </summary>
    IRepairing GetRepairing(string repairingId);

    /// <summary>Return the repairing for the given product</summary>
    IRepairing GetRepairing(IProductTemplate template);

    IEnumerable<ProductCount> GetMissingProducts(IRepairSlot slot);

    /// <summary>
    /// showConfirmation is passed on each call, so the caller chooses whether a confirmation step
    /// applies.
    /// </summary>
    void CancelRepairing(IRepairSlot slot, GameEntity building, bool showConfirmation);

    void StartRepairing(IRepairSlot slot, GameEntity building);
    void AccelerateRepairing(IRepairSlot slot);
  }
}
