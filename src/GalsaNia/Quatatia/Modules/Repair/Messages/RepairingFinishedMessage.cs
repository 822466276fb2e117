/*
 * Published by FinishRepairingCommand after the slot is emptied; it carries only its sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Repair.Messages
{
	public class RepairingFinishedMessage:MessageBase
	{
		public RepairingFinishedMessage (object sender):base(sender)
		{
		}
	}
}
