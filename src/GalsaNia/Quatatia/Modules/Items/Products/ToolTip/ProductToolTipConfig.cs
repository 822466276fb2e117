/*
 * Holds what a product tooltip needs: the product, the trigger that requested it, and the fixed
 * prefab name ProductToolTip. Both properties are set only by the constructor.
 */
using GalsaNia.Quatatia.Modules.ToolTips;

namespace GalsaNia.Quatatia.Modules.Items.Products.ToolTip
{
    public class ProductToolTipConfig : IToolTipConfig
    {
        public ProductToolTipConfig(IProductTemplate product, BaseToolTipTrigger trigger)
        {
            Product = product;
            Trigger = trigger;
        }
        
        public string PrefabName
        {
            get { return "ProductToolTip"; }
        }
        public IProductTemplate Product { get; private set; }

        public BaseToolTipTrigger Trigger { get; private set; }
    }
}
