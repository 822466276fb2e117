/*
 * Kinds of special item; the one declared member unlocks an inventory slot.
 */
namespace GalsaNia.Quatatia.Modules.Items.Special
{
  public enum SpecialType
  {
    UnlockInventorySlot
  }
}
