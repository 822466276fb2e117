/*
 * Builds clothing extensions for product templates whose categories include Clothing, reading the
 * first entry under the JSON "clothing" key. Type and material become enums, while the variant,
 * dye and uncolored product ids are kept as strings. Other templates, and every per-item call, get
 * null.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Items.Equipment.Clothing
{
    public class ClothingManager : SpecificEquipmentManager, IClothingManager
    {
        public ClothingManager(IMessageBus bus, IProductManager productManager, IEquipmentManager equipmentManager) : base(bus, productManager, equipmentManager)
        {
        }

        public override int PriorityNum
        {
            get { return 6; }
        }


        public override IEquipmentTemplateExtension GetExtensionData(IProductTemplate template, JToken data)
        {
            if (ValidateCategories(template.Categories))
            {
                // First takes the first child of the "clothing" token. A missing "clothing" key or
                // field throws a null reference here rather than returning null.
                var clothing = data["clothing"].First;
                // Enum parsing ignores case, so "shirt" matches Shirt, but an unknown name throws.
                return new VOClothingTemplate()
                {
                    ClothingType =
                        (ClothingType) System.Enum.Parse(typeof(ClothingType), clothing["type"].ToString(), true),
                    ClothigMaterial =
                        (ClothigMaterial) System.Enum.Parse(typeof(ClothigMaterial), clothing["material"].ToString(),
                            true), VariantId = clothing["variant"].ToString(), DyeId = clothing["dye_id"].ToString(),UncoloredClothingId = clothing["original_product_id"].ToString()
                };
            }

            return null;
        }

        public override IEquipmentExtension GetExtensionData(VOEquipment equipment, IEquipmentTemplate template)
        {
            return null;
        }

        public override bool ValidateCategories(IEnumerable<ProductCategory> categories)
        {
            // Null categories count as non-clothing.
            return categories != null &&
                   categories.Contains(ProductCategory.Clothing);
        }

        protected override void InitializeSelf()
        {
            // Marking itself initialized is the only setup this manager does.
            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
        }
    }
}
