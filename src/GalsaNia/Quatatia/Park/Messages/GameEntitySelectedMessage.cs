/*
 * Adds no state; its constructor hands sender and entity straight to the GameEntityMessage base.
 */
using GalsaNia.Core.Game.Entities;
namespace GalsaNia.Quatatia.Park.Messages
{
	public class GameEntitySelectedMessage : GameEntityMessage {
		public GameEntitySelectedMessage(object sender, GameEntity entity) : base(sender, entity) {}
	}
}
