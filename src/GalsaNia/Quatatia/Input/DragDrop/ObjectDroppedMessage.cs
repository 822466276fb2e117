/*
 * Message carrying the object that was dropped and the game entity it was dropped on, with the
 * sender passed to MessageBase.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Input.DragDrop
{
	public class ObjectDroppedMessage : MessageBase
	{
		public ObjectDroppedMessage(object sender, object dropObject, GameEntity entity) : base(sender)
		{
			DropObject = dropObject;
			Entity = entity;
		}

		public object DropObject { get; set; }

		public GameEntity Entity { get; set; }
	}
}
