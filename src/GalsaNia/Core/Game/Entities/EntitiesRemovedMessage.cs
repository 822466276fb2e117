/*
 * Carries the entities that were removed to message bus subscribers, together with the object that
 * sent the message.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities
{
    public class EntitiesRemovedMessage : MessageBase
    {
        public EntitiesRemovedMessage(object sender, IEnumerable<GameEntity> entities) : base(sender)
        {
            Entities = entities;
        }

        public IEnumerable<GameEntity> Entities { get; private set; }
    }
}
