/*
 * Places storages in the own park and checks which cells they take and how paths run around them.
 * The asserts imply that a storage covers three by three cells from the cell it is placed at.
 * Moving or removing it frees those cells at once, and the path network follows.
 */
using System.Collections.Generic;
using System.Linq;
using Algorithms;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using Quatatia.Tests.Support;
using Xunit;

namespace Quatatia.Tests.Park
{
    // Entities of the own park, made by the game's factories, and the cells and paths they take.
    [Collection(StaticState.Name)]
    public class ParkTests
    {
        [Fact]
        public void AnEntityTakesItsCellsWhereverItStandsUntilRemoved()
        {
            using (var game = new GameServices())
            {
                var own = OwnPark.Open(game);
                var removed = new List<EntitiesRemovedMessage>();
                game.Get<IMessageBus>().Subscribe<EntitiesRemovedMessage>(removed.Add);
                var entities = own.EntityManager;

                var storage = OwnPark.PlaceStorage(game, "b1", 50, 70);
                // Placed at (50,70), the storage covers up to (52,72), and (53,72) is already
                // outside.
                Assert.Equal(new[] { storage }, entities.GetNonGroundEntitiesAt(Cell.GetCell(52, 72)));
                Assert.Empty(entities.GetNonGroundEntitiesAt(Cell.GetCell(53, 72)));

                storage.Spatial.MoveTo(Cell.GetCell(52, 70));
                Assert.Empty(entities.GetNonGroundEntitiesAt(Cell.GetCell(51, 71)));
                // After the move to (52,70) the covered cells are x 52 to 54 and y 70 to 72:
                // (51,71) is free again and (54,72) is taken.
                Assert.Equal(new[] { storage }, entities.GetNonGroundEntitiesAt(Cell.GetCell(54, 72)));

                entities.RemoveEntity(storage);
                Assert.Empty(entities.GetNonGroundEntitiesAt(Cell.GetCell(53, 71)));
                Assert.Empty(entities.GetEntities());
                Assert.Single(removed);
            }
        }

        [Fact]
        public void APathGoesAroundAPlacedBuildingAndStraightOnceItIsGone()
        {
            using (var game = new GameServices())
            {
                var own = OwnPark.Open(game);
                var from = Cell.GetCell(45, 71);
                var to = Cell.GetCell(55, 71);
                // At (49,70) the storage covers x 49 to 51 on row 71, right across the straight
                // line from (45,71) to (55,71).
                var storage = OwnPark.PlaceStorage(game, "b1", 49, 70);

                var around = own.PathNetwork.FindPath(from, to, PathNetwork.PathGroups.AllDudes);
                Assert.DoesNotContain(around, node => storage.Spatial.Occupies(Cell.GetCell(node.X, node.Y)));
                // The path starts at the target, x 55, and ends at the start, x 45.
                Assert.Equal(new[] { 55, 45 }, new[] { around.First().X, around.Last().X });

                // A character the building was placed on walks off it by the next free cell.
                Assert.True(WalkJob.HasPath(own.PathNetwork, Cell.GetCell(50, 71), to, PathNetwork.PathGroups.UnassignedDudes));

                // Outside the unlocked area nothing can be reached.
                Assert.Empty(own.PathNetwork.FindPath(from, Cell.GetCell(30, 71), PathNetwork.PathGroups.AllDudes));

                own.EntityManager.RemoveEntity(storage);
                var straight = own.PathNetwork.FindPath(from, to, PathNetwork.PathGroups.AllDudes);
                // Cells 45 through 55 on row 71 make eleven nodes, so the path is the straight row
                // with no detour.
                Assert.Equal(11, straight.Count);
                Assert.All(straight, node => Assert.Equal(71, node.Y));
            }
        }
    }
}
