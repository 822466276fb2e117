/*
 * Describes one production choice: a conversion, a batch quantity and its lock state. It asks the
 * product manager for stock counts to decide whether the batch can be produced.
 */
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class ProductSelection : IProduction
    {
        public IProductConversion ProductConversion { get; set; }
        public int Quantity { get; set; }
        public bool Unlocked { get; set; }
        public string LockInfoText { get; set; }
        public IProductManager ProductManager { get; set; }

        public bool MayProduce
        {
            get
            {
                return this.HasAllResources;
            }
        }

        public bool HasAllResources
        {
            get
            {
                foreach (var source in ProductConversion.ProductSources)
                {
                    var amount = ProductManager.GetProductCount(source.Product.Id);
                    // Each source needs its per-unit quantity times the batch quantity. For
                    // example, 3 per unit with Quantity 4 needs at least 12 in stock. One short
                    // source fails the check, and a conversion with no sources passes.
                    if (amount < (source.Quantity * Quantity))
                    {
                        return false;
                    }
                }

                return true;
            }
        }
    }
}
