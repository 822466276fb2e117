/*
 * Bus message that carries the game entity given at construction, read back through the read-only
 * Entity property.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
    public class EntityRotatedMessage : MessageBase
    {
        private GameEntity _entity;

        public EntityRotatedMessage(object sender, GameEntity entity)
            : base(sender)
        {
            _entity = entity;
        }

        public GameEntity Entity { get { return _entity; } }
    }
}
