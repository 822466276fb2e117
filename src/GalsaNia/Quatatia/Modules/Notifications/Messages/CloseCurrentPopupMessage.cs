/*
 * Bus message that carries only its sender, with no further payload.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Notifications.Messages {
	public class CloseCurrentPopupMessage : MessageBase {
		public CloseCurrentPopupMessage(object sender) : base(sender) {}
	}
}
