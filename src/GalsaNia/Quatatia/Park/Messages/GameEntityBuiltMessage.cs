/*
 * Entity message type for a built entity; it adds nothing to GameEntityMessage.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
    public class GameEntityBuiltMessage : GameEntityMessage
    {
        public GameEntityBuiltMessage( object sender, GameEntity ge ) : base(sender, ge)
        {
        }
    }
}
