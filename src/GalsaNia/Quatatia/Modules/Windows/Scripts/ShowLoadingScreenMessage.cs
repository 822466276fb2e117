/*
 * Bus message that asks LoadingScreen to show itself. It carries an optional label key (Message)
 * and an optional settable UserName.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Windows.Scripts
{
	internal class ShowLoadingScreenMessage : IMessage
	{
		readonly string _message;
		readonly object _sender;

		public ShowLoadingScreenMessage(string message, object sender)
		{
			_message = message;
			_sender = sender;
		}
		public string Message { get { return _message; } }
		public object Sender { get { return _sender; } }
		/// <summary>
		/// Settable after construction, so a sender can add the name only when loading a friend's
		/// park.
		/// </summary>
		public string UserName { get; set; }
	}
}
