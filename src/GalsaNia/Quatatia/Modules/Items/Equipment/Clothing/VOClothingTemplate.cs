/*
 * Carries a clothing item's type, material and related ids; the equip commands read DyeId to look
 * up the dye template whose color the slot takes.
 */
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Equipment.Clothing
{
	internal class VOClothingTemplate : IClothingTemplate, IEquipmentTemplateExtension, IExtensionData
	{
		public IEquipmentTemplate EquipmentTemplate { get; set; }

		public ClothingType ClothingType { get; set; }

		public ClothigMaterial ClothigMaterial { get; set; }

		public string DyeId { get; set; }

		public string UncoloredClothingId { get; set; }

		public string VariantId { get; set; }
	}
}
