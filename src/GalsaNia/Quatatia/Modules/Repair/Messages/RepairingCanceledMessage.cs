/*
 * Published by CancelRepairingCommand after the slot is reset; Slot stays publicly settable.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Repair.Messages
{
	public class RepairingCanceledMessage:MessageBase
	{
		public RepairingCanceledMessage (object sender,IRepairSlot slot):base(sender)
		{
			Slot = slot;


		}

		public IRepairSlot Slot{ get; set; }
	}
}
