/*
 * Bus message that reports which window type was opened, together with its sender.
 */
using System;
using GalsaNia.Core.Messages;


namespace GalsaNia.Quatatia.Modules.Navigator.Messages {
	public class WindowOpenedMessage : MessageBase {
		public Type WindowType { get; private set; }

		public WindowOpenedMessage(object sender, Type windowType) : base(sender)
		{
			WindowType = windowType;
		}
	}
}
