/*
 * Carries the entity that moved. It is published after a move or a rotation reported by
 * SpatialModule.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities
{
    public class EntityMovedMessage : MessageBase
    {
        public EntityMovedMessage(object sender, GameEntity entity) : base(sender)
        {
            Entity = entity;
        }

        public GameEntity Entity { get; private set; }
    }
}
