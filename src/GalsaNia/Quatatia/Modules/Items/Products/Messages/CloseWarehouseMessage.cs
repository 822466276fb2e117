/*
 * A message with no payload that carries only its sender, published on the message bus.
 */
namespace GalsaNia.Quatatia.Modules.Items.Products.Messages
{
	public class CloseWarehouseMessage : GalsaNia.Core.Messages.MessageBase
	{
		public CloseWarehouseMessage(object sender) : base (sender)
		{

		}
	}
}
