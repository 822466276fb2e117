/*
 * Bus message that reports which popup type was opened, together with its sender.
 */
using System;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Notifications.Messages {
	public class PopupOpenedMessage : MessageBase {
		public Type PopupType { get; private set; }

		public PopupOpenedMessage(object sender, Type popupType) : base(sender) {
			PopupType = popupType;
		}
	}
}
