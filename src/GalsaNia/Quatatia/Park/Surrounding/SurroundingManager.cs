/*
 * SurroundingManager collects the surrounding objects of every loaded level and recomputes their
 * visibility after each level load, entity add, removal, move or flip, and park switch. Each
 * refresh checks every cell of each object's bounds against the entity manager of the park
 * currently shown.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Park.Surrounding
{
    // The scenery of the loaded levels makes room for the park: a surrounding object is hidden
    // while a placed object (a building, construction, enclosure, decoration or field) of the
    // shown park stands on one of its cells, and shown again once none does.
    public class SurroundingManager
    {
        private readonly IInstanceManager _instanceManager;
        private readonly List<SurroundingObject> _surroundings = new List<SurroundingObject>();

        public SurroundingManager(IMessageBus messageBus, IInstanceManager instanceManager)
        {
            _instanceManager = instanceManager;
            // The other subscriptions ignore their message contents and rerun a full Refresh.
            messageBus.Subscribe<LevelLoadedMessage>(OnLevelLoaded);
            messageBus.Subscribe<EntitiesAddedMessage>(message => Refresh());
            messageBus.Subscribe<EntitiesRemovedMessage>(message => Refresh());
            messageBus.Subscribe<EntityMovedMessage>(message => Refresh());
            messageBus.Subscribe<EntityFlippedMessage>(message => Refresh());
            messageBus.Subscribe<ParkSwitchedMessage>(message => Refresh());
        }

        private void OnLevelLoaded(LevelLoadedMessage message)
        {
            if (message.Level != null)
            {
                // Passing true also collects objects on inactive GameObjects. A null level adds
                // nothing but still refreshes.
                _surroundings.AddRange(message.Level.GetComponentsInChildren<SurroundingObject>(true));
            }

            Refresh();
        }

        /// <summary>
        /// The RemoveAll below relies on Unity's == reporting destroyed objects as null. With no
        /// current park, the objects keep their present visibility.
        /// </summary>
        private void Refresh()
        {
            // Objects of unloaded levels are gone.
            _surroundings.RemoveAll(each => each == null);
            var current = _instanceManager.Current;
            if (current == null)
            {
                return;
            }

            foreach (var surrounding in _surroundings)
            {
                var covered = IsCovered(surrounding.Bounds, current.EntityManager);
                // Hide and Show are called only when the visibility actually has to change.
                if (covered && surrounding.IsVisible)
                {
                    surrounding.Hide();
                }
                else if (!covered && !surrounding.IsVisible)
                {
                    surrounding.Show();
                }
            }
        }

        private static bool IsCovered(Rectangle2D bounds, IEntityManager entityManager)
        {
            // An object without bounds never counts as covered, so it is shown.
            if (bounds == null)
            {
                return false;
            }

            // X and Y are inclusive and X2 and Y2 exclusive. For X=2, X2=4, Y=5 and Y2=6, the
            // cells (2,5) and (3,5) are checked. The loop stops at the first blocking entity it
            // finds.
            for (int x = bounds.X; x < bounds.X2; x++)
            {
                for (int y = bounds.Y; y < bounds.Y2; y++)
                {
                    if (entityManager.GetNonGroundEntitiesAtOfTypes(Cell.GetCell(x, y), ConstructionPlacableModule.BlockingGameEntityTypes).Any())
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
