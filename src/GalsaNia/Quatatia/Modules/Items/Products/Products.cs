/*
 * ProductCount pairs a product template with a count and a text. ProductUserCount adds a separate
 * count chosen by the user.
 */
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
	public class ProductCount
	{
		public IProductTemplate Product;
		public int Count;
		public string UnlockableProductText;
	}

	public class ProductUserCount : ProductCount
	{
		public int UserCount;
	}
}
