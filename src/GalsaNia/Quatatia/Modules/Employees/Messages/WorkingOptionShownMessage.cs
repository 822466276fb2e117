/*
 * Bus message signalling that a working option was shown; carries only the sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Employees.Messages
{
	public class WorkingOptionShownMessage : MessageBase
	{
		public WorkingOptionShownMessage(object sender)
			: base(sender)
		{
		}
	}
}
