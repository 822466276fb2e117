/*
 * Abstract base for bus messages about one game entity, which is fixed at construction through a
 * privately set property.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
    public abstract class GameEntityMessage : MessageBase
    {
        public GameEntityMessage( object sender, GameEntity ge ) : base(sender) 
        {
            GameEntity = ge;
        }

        public GameEntity GameEntity { get; private set; }
    }
}
