/*
 * Server reply to a production start: success flag, failure reason, the slot as raw JSON and the
 * resulting product changes.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Items.Production.DataTransfer
{
    public class StartProductionResponse
    {
        public StartProductionResponse()
        {
        }

        public bool Success { get; set; }
        public StartProductionErrorReason Reason { get; set; }
        public JToken Slot { get; set; }
        public ProductsChanged Products { get; set; }
    }
}
