/*
 * JSON converter for IBasePrice. It reads the "type" field to choose a concrete price class and
 * returns a new instance of it.
 */
using System;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Shop
{
    public class ShopPriceConverter : JsonCreationConverter<IBasePrice>
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IBasePrice);
        }

        protected override IBasePrice Create(Type objectType, JObject jObject)
        {
            // Enum.Parse ignores case, so "product" and "Product" both map to PriceType.Product. A
            // name not in PriceType makes Enum.Parse throw ArgumentException.
            var type = (PriceType)Enum.Parse(typeof(PriceType), jObject["type"].ToString(), true);

            var skill = GetShopPriceByType(type);

            // A PriceType value that has no case in GetShopPriceByType yields null and falls
            // through to the exception.
            if (skill != null)
            {
                return skill;
            }

            throw new ArgumentException("could not create Skill for skill_type: " + jObject["skill_type"]);
        }

        /// <summary>
        /// Maps Product to ProductPrice and Balance to VOPrice. Any other value returns null.
        /// </summary>
        private IBasePrice GetShopPriceByType(PriceType type)
        {
            IBasePrice skill = null;

            switch (type)
            {
                case PriceType.Product:
                    skill = new ProductPrice();
                    break;
                case PriceType.Balance:
                    skill = new VOPrice();
                    break;
            }

            return skill;
        }
    }
}
