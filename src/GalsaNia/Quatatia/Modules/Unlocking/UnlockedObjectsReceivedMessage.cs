/*
 * Signals, with no data, that the unlocked-object set was replaced from user data.
 */
namespace GalsaNia.Quatatia.Modules.Unlocking
{
	using GalsaNia.Core.Messages;
	using GalsaNia.Quatatia.Modules.Mongo;

	public class UnlockedObjectsReceivedMessage : MessageBase
	{
		public UnlockedObjectsReceivedMessage(object sender) : base(sender) { }
	}
}
