/*
 * Two messages: one carries a string identifier fixed at construction, and the other,
 * ClearInteractableEntitiesMessage, carries only its sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Input.Messages
{
	public class SetInteractableEntitiesMessage : MessageBase
	{
		public SetInteractableEntitiesMessage(object sender, string identifier) : base(sender)
		{
			Identifier = identifier;
		}

		public string Identifier { get; private set; }
	}

	public class ClearInteractableEntitiesMessage : GalsaNia.Core.Messages.MessageBase
	{
		public ClearInteractableEntitiesMessage(object sender) : base(sender)
		{
		}
	}
}
