/*
 * Carries the entity whose shape changed. SpatialStatePublisherModule publishes it when the
 * spatial module is initialised.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities
{
    public class EntityDeformedMessage : MessageBase
    {
        public EntityDeformedMessage(object sender, GameEntity entity) : base(sender)
        {
            Entity = entity;
        }

        public GameEntity Entity { get; private set; }
    }
}
