/*
 * A message carrying a product id with its count before and after a change. The setters are
 * private, so only the constructor assigns them.
 */
namespace GalsaNia.Quatatia.Modules.Items.Products.Messages
{
	public class ProductCountChangedMessage : GalsaNia.Core.Messages.MessageBase
	{
		public ProductCountChangedMessage(object sender, string productId, int oldCount, int newCount) : base (sender)
		{
			ProductId = productId;
			OldCount = oldCount;
			NewCount = newCount;
		}

		public string ProductId{ get; private set; }
		public int OldCount{ get; private set; }
		public int NewCount{ get; private set; }
	}
}
