/*
 * JSON-bound entry for one resource a plan needs: a product id, a count and a back-reference that
 * VOConstructionPlan sets when its Resources are assigned.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Construction
{
    [System.Serializable]
    [JsonObject]
    public class VOConstructionPlanResource
    {
        public VOConstructionPlanResource()
        {
        }

        [JsonProperty("product_id")]
        public string ProductId { get; set; }

        public int Count { get; set; }
        public IConstructionPlan ConstructionPlan { get; set; }
    }
}
