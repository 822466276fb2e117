/*
 * JSON entry pairing a product id with an amount, which ProductManager applies as a count change.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
	
	public class ProductChanged
	{
		#region properties
		
		[JsonProperty("amount")]
		public int Amount
		{ get; set; }
		[JsonProperty("id")]
		public string ProductId
		{ get; set; }
		
		#endregion properties
	}
}
