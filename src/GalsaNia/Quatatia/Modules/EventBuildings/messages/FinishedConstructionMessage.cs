/*
 * Message carrying the game entity whose construction has finished, with the sender passed on to
 * MessageBase.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.EventBuildings.messages
{
    public class FinishedConstructionMessage : MessageBase
    {
        public GameEntity Entity;
        public FinishedConstructionMessage(object sender, GameEntity entity) : base(sender)
        {
            Entity = entity;
        }
    }
}
