/*
 * Something upgradable: a string id, current upgrade stage, working-place and building types, and
 * a method that applies an upgrade's bonuses.
 */
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Upgrades
{
  public interface IUpgradable
  {
    string Id { get; }
    void ApplyBoni(VOUpgrade upgrade);

    WorkingPlaceType UpgradeWorkingPlaceType { get; }

    int UpgradeStage { get; }

    BuildingType BuildingType { get; }
  }
}
