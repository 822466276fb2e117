/*
 * Holds one shop slot's content: a shop item or a construction plan.
 */
using GalsaNia.Quatatia.Modules.Construction;

namespace GalsaNia.Quatatia.Modules.Shop
{
    public class ShopItemWrapper
    {
        public IShopItem Item { get; set; }

        public IConstructionPlan ConstructionPlan { get; set; }
    }
}
