/*
 * Equipment template extension for clothing: its type, material, dye id, and the ids of the
 * uncolored item and variant.
 */
using GalsaNia.Quatatia.Modules.Items.Dye;

namespace GalsaNia.Quatatia.Modules.Items.Equipment.Clothing
{
    internal interface IClothingTemplate : IEquipmentTemplateExtension
    {
        ClothingType ClothingType { get; }

        ClothigMaterial ClothigMaterial { get; }

        string DyeId { get; }

        string UncoloredClothingId { get; }

        string VariantId { get; }
    }
}
