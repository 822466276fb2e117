/*
 * Sender-only bus message published by BuyInventorySlotRequest once its command is added.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Employees.Inventory
{
	public class InventorySlotBoughtMessage : MessageBase
	{
		public InventorySlotBoughtMessage(object sender)
			: base(sender)
		{
		}
	}
}
