/*
 * Distinguishes the three kinds of production slot: normal, upgrade and premium.
 */
namespace GalsaNia.Quatatia.Modules.Items.Production
{
  public enum ProductionSlotType
  {
    Normal,
    Upgrade,
    Premium
  }
}
