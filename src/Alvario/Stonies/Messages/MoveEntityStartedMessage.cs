/*
 * Forwards sender and entity unchanged to GameEntityMessage and adds no members of its own.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park.Messages;

namespace Alvario.Stonies.Messages {
	public class MoveEntityStartedMessage : GameEntityMessage{
		public MoveEntityStartedMessage(object sender, GameEntity ge) : base(sender, ge) {
		}
	}
}
