/*
 * Carries the entity whose state changed to message bus subscribers.
 */
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Core.Messages
{
    public class EntityStateChangedMessage : MessageBase
    {
        public EntityStateChangedMessage(object sender, GameEntity entity) : base(sender)
        {
            Entity = entity;
        }

        public GameEntity Entity { get; private set; }
    }
}
