/*
 * Three messages with no payload that carry only their sender. Subscribers tell them apart by type
 * alone, so WarehouseOpenMessage and WarehouseOpenedMessage are distinct message types.
 */
namespace GalsaNia.Quatatia.Modules.Items.Products.Messages
{
	public class WarehouseOpenedMessage : GalsaNia.Core.Messages.MessageBase
	{
		public WarehouseOpenedMessage(object sender) : base (sender)
		{

		}
	}

	public class WarehouseClosedMessage : GalsaNia.Core.Messages.MessageBase
	{
		public WarehouseClosedMessage(object sender) : base (sender)
		{

		}		
	}

	public class WarehouseOpenMessage : GalsaNia.Core.Messages.MessageBase
	{
		public WarehouseOpenMessage(object sender) : base (sender)
		{
			
		}		
	}
}
