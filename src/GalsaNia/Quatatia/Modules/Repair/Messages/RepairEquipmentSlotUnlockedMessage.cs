/*
 * Bus message signalling that a repair equipment slot was unlocked; it carries only its sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Repair.Messages
{
	public class RepairEquipmentSlotUnlockedMessage:MessageBase
	{
		public RepairEquipmentSlotUnlockedMessage (object sender) :base(sender)
		{
		}
	}
}
