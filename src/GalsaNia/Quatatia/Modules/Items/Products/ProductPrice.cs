/*
 * Price counted in units of one product; Type is always Product, which is how ProductManager
 * recognises it before casting. The icon is looked up through ProductUtils, which needs
 * IProductManager registered.
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Payment;
using UnityEngine;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using GalsaNia.Quatatia.Modules.Items.Food;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
	public class ProductPrice: IBasePrice
	{
		#region properties

		[JsonProperty("product_id")]
		public MongoId ProductId{get;set;}

		#endregion properties

		public uint Amount{get;set;}

		public PriceType Type
		{
			get{
				return PriceType.Product;
			}
		}

		public Sprite GetIcon()
		{
			return ProductUtils.GetProductImageSprite((string)ProductId);
		}
	}
}
