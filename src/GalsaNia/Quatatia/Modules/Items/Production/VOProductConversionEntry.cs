/*
 * Describes one input or output line of a product conversion: the product, the amount for a single
 * run, and the owning conversion, which that conversion's Sources and Results setters fill in.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    /**
     * @ingroup Production_Types
     * @sa Modules::Items::Production::IProductConversionEntry
     */
    public class VOProductConversionEntry : IProductConversionEntry
    {
        /** @copydoc Modules::Items::Production::IProductConversionEntry::ProductId */
        [JsonProperty(PropertyName="product_id")]
        public string ProductId 
        {
            get; 
            set;
        }

        /** @copydoc Modules::Items::Production::IProductConversionEntry::Quantity */
        public int Quantity
        {
            // This is the amount for one run; slot-based resource checks and the info panel
            // multiply it by the slot quantity.
            get;
            set;
        }

        /** @copydoc Modules::Items::Production::IProductConversionEntry::Product */
        public IProductTemplate Product
        {
            // Resource checks and the info panel read Product.Id, so this must be set before they
            // run.
            get;
            set;
        }

        /** @copydoc Modules::Items::Production::IProductConversionEntry::ProductConversion */
        public IProductConversion ProductConversion
        {
            get;
            set;
        }
    }
}
