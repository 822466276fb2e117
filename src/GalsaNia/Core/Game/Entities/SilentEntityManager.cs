using System.Collections.Generic;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities
{
    // The entity manager of a park that is not the player's own: it keeps the same books but
    // announces nothing, so the own park's listeners never see a visited park's entities.
    public class SilentEntityManager : EntityManager
    {
        public SilentEntityManager(IMessageBus messageBus) : base(messageBus)
        {
        }

        protected override void PublishAdded(GameEntity entity)
        {
        }

        protected override void PublishRemoved(IEnumerable<GameEntity> entities)
        {
        }
    }
}
