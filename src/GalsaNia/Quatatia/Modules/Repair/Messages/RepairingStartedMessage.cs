/*
 * Published by StartRepairingCommand with the started slot, which is set once and read-only
 * afterwards.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Repair.Messages
{
	public class RepairingStartedMessage:MessageBase
	{
		public RepairingStartedMessage (object sender,IRepairSlot slot):base(sender)
		{
			Slot = slot;
		
		}

		public IRepairSlot Slot {
			get;
			private set;
		}
	}
}
