/*
 * Weapon equipment template extension with a settable double range.
 */
namespace GalsaNia.Quatatia.Modules.Items.Equipment.Weapons
{
    internal interface IWeaponTemplate : IEquipmentTemplateExtension
    {
        double Range { get; set; }
    }
}
