/*
 * Turns each spatial callback into a single bus message that carries the owner. The old cells
 * passed to each callback are not forwarded, so subscribers read the current position and shape
 * from the entity itself.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities.Modules
{
    // Announces its owner's moves, flips and shape changes on the message bus.
    public class SpatialStatePublisherModule : IGameEntityModule, ISpatialStateListener
    {
        private readonly IMessageBus _messageBus;

        public SpatialStatePublisherModule(IMessageBus messageBus)
        {
            _messageBus = messageBus;
        }

        /// <summary>
        /// Must be set before the first callback, because every message carries this value as its
        /// entity.
        /// </summary>
        public GameEntity Owner { get; set; }

        public void OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells)
        {
            _messageBus.Publish(new EntityMovedMessage(this, Owner));
        }

        public void OnSpatialFlipped(IEnumerable<Cell> oldOccupiedCells)
        {
            _messageBus.Publish(new EntityFlippedMessage(this, Owner));
        }

        public void OnDeformed(IEnumerable<Cell> oldOccupiedCells)
        {
            _messageBus.Publish(new EntityDeformedMessage(this, Owner));
        }
    }
}
