/*
 * Bus notification after a batch of product changes, carrying only its sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
	public class ProductsChangedMessage: MessageBase
	{
		public ProductsChangedMessage (object sender) : base(sender)
		{
		}
	}
}
