/*
 * Bus message that carries only its sender. LoadingScreen subscribes to it to request that it be
 * hidden.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Windows.Scripts
{
	internal class HideLoadingScreenMessage : IMessage
	{
		readonly object _sender;
		public HideLoadingScreenMessage(object sender)
		{
			_sender = sender;
		}
		public object Sender {get {return _sender;}}
	}
}
