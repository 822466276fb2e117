/*
 * Carries the entities that were added, and the renderer layer they belong to, to message bus
 * subscribers. Both values are set once, in the constructor.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities
{
    // Layer is the renderer layer of the added entities.
    public class EntitiesAddedMessage : MessageBase
    {
        public EntitiesAddedMessage(object sender, IEnumerable<GameEntity> entities, string layer) : base(sender)
        {
            Entities = entities;
            Layer = layer;
        }

        public IEnumerable<GameEntity> Entities { get; private set; }

        public string Layer { get; private set; }
    }
}
