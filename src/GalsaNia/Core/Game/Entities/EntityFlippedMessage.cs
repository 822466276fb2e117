/*
 * Carries the entity whose footprint was mirrored. SpatialStatePublisherModule publishes it after
 * each SpatialModule.Flip.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities
{
    public class EntityFlippedMessage : MessageBase
    {
        public EntityFlippedMessage(object sender, GameEntity entity) : base(sender)
        {
            Entity = entity;
        }

        public GameEntity Entity { get; private set; }
    }
}
