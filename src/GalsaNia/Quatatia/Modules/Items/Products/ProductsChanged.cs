/*
 * Server payload of signed product count changes plus the current food value;
 * ProductManager.UpdateProducts applies the changes and accepts a null list.
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Items.Food;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
	
	public class ProductsChanged: IFoodUpdate
	{
		#region properties

		[JsonProperty("products_change")]
		public List<ProductChanged> ProductsChange
		{ get; set; }

		[JsonProperty("current_food")]
		public float CurrentFood
		{ get; set; }

		#endregion properties
	}
}
