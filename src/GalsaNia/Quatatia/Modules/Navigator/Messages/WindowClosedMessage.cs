/*
 * Bus message that reports which window type was closed, together with its sender.
 */
using System;
using GalsaNia.Core.Messages;


namespace GalsaNia.Quatatia.Modules.Navigator.Messages {
	public class WindowClosedMessage : MessageBase {
		public Type WindowType { get; private set; }

		public WindowClosedMessage(object sender, Type windowType) : base(sender)
		{
			WindowType = windowType;
		}
	}
}
