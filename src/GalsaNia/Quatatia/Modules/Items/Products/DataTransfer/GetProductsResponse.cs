/*
 * A JSON response object for product data: templates, conversions, repairs, paintings and reward
 * multipliers, each bound to a snake_case key. A key missing from the JSON leaves its list null.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Repair;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Rewards;

namespace GalsaNia.Quatatia.Modules.Items.Products.DataTransfer
{
	public class GetProductsResponse
	{
		public GetProductsResponse ()
		{
		}

		[JsonProperty("products")]
		public List<VOProductTemplate> Products {
			get;
			set;
		}

		[JsonProperty("product_conversions")]
		public List<VOProductConversion> ProductConversions {
			get;
			set;
		}

		[JsonProperty("product_repairs")]
		public List<VORepairing> Repairings {
			get;
			set;
		}	

		[JsonProperty("paintings")]
		public List<global::Quatatia.Modules.CavePaintings.Paintings.VOPaintingTemplate> Paintings {
			get;
			set;
		}

		[JsonProperty("reward_multiplier")]
		public List<VORewardMulitplier> RewardMultipliers {
			get;
			set;
		}
	}
}
