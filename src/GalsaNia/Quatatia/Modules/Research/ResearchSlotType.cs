/*
 * Normal, upgrade or premium research slot, with the same three members as ProductionSlotType.
 */
namespace GalsaNia.Quatatia.Modules.Research
{
  public enum ResearchSlotType
  {
    Normal,
    Upgrade,
    Premium
  }
}
