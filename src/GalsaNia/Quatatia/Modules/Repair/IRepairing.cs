/*
 * Template for a repair job: the building and equipment it applies to, its duration, upgrade
 * stage, evolution level, durability gain and the products it consumes. It is a working-place
 * template and can be accelerated.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Repair
{
  public interface IRepairing: IWorkingPlaceTemplate, Alvario.IAccelerateable
  {
    string BuildingId { get; }

    int Duration { get; }

    MongoId Id { get; }

    int UpgradeStage { get; }

    int Evolevel { get; }

    string EquipmentId { get; }

    IEnumerable<IRepairingEntry> ProductSources { get; }

    float DurabilityGain { get; }
  }
}
