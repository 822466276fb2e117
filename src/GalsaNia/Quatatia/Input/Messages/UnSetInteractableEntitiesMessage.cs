/*
 * Message carrying a string identifier, fixed at construction, along with its sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Input.Messages
{
	public class UnSetInteractableEntitiesMessage : MessageBase
	{
		public UnSetInteractableEntitiesMessage(object sender, string identifier) : base(sender)
		{
			Identifier = identifier;
		}

		public string Identifier { get; private set; }
	}
}
