/*
 * Drives the park's input modes through the input manager with injected pointer cells instead of
 * real input. A long press on a placed storage starts a MoveEntityInputMode, and the injected down
 * and current cells move the building by their difference. Stopping the mode either cancels or
 * commits the move and hands input back to the ParkInputComponent.
 */
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.WebServices.Batches;
using Quatatia.Tests.Support;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Park
{
    // The park's input modes under the input manager: the park view's own input as the default, a
    // building moved after a long press on it.
    [Collection(StaticState.Name)]
    public class InputModeTests
    {
        /// <summary>
        /// Returns the single non-ground entity on the cell, or null when the cell is free;
        /// SingleOrDefault throws if two stand there.
        /// </summary>
        private static GameEntity At(GalsaNia.Quatatia.Park.Instance own, int x, int y)
        {
            return own.EntityManager.GetNonGroundEntitiesAt(Cell.GetCell(x, y)).SingleOrDefault();
        }

        [Fact]
        public void AStartedModeCancelsTheRunningOneAndStoppingReturnsToTheParkView()
        {
            using (var game = new GameServices())
            {
                var own = OwnPark.Open(game);
                var input = game.Get<IInputManager>();
                // The park view component made here is what input returns to once a mode stops.
                var parkView = new GameObject("Park").AddComponent<ParkInputComponent>();
                var first = OwnPark.PlaceStorage(game, "b1", 50, 70);
                var second = OwnPark.PlaceStorage(game, "b2", 60, 70);

                Assert.True(first.GetModule<EntityPlacementModule>().EntityHeldDown());
                Assert.IsType<MoveEntityInputMode>(input.GetCurrentInputMode());
                // The move follows the pointer's offset from where it went down: (51,75) minus
                // (51,71) is (0,4), which takes the building from (50,70) to (50,74).
                input.InjectDown(Cell.GetCell(51, 71));
                input.InjectCurrentCell(Cell.GetCell(51, 75));
                Assert.Same(first, At(own, 50, 74));

                var moveSecond = new MoveEntityInputMode(second, true);
                // Starting a second mode while one runs replaces the running one rather than
                // stacking on it.
                input.StartInputMode(moveSecond);
                Assert.Same(moveSecond, input.GetCurrentInputMode());
                // The first move was cancelled: its building is back where it stood.
                Assert.Same(first, At(own, 50, 70));
                Assert.Null(At(own, 50, 74));
                Assert.Equal(GameEntityState.Usable, first.CurrentState);

                input.StopInputMode();
                Assert.Same(parkView, input.GetCurrentInputMode());
            }
        }

        [Fact]
        public void ACommittedMoveKeepsTheNewPlaceAndIsQueuedForTheServer()
        {
            using (var game = new GameServices())
            {
                var own = OwnPark.Open(game);
                var input = game.Get<IInputManager>();
                var parkView = new GameObject("Park").AddComponent<ParkInputComponent>();
                var storage = OwnPark.PlaceStorage(game, "b1", 50, 70);

                storage.GetModule<EntityPlacementModule>().EntityHeldDown();
                input.InjectDown(Cell.GetCell(51, 71));
                // A pointer offset of (4,0), from (51,71) to (55,71), moves the origin from
                // (50,70) to (54,70).
                input.InjectCurrentCell(Cell.GetCell(55, 71));
                input.StopInputMode(InputModeStop.Commit);

                Assert.Same(storage, At(own, 54, 70));
                Assert.Null(At(own, 50, 70));
                Assert.Equal(GameEntityState.Usable, storage.CurrentState);
                Assert.Same(parkView, input.GetCurrentInputMode());
                // The commit is queued in the lazy batch, not sent; Single also proves the move
                // was the only queued entry.
                var update = game.Get<IBatchManager>().LazyBatch.Entries.Single().Data;
                Assert.Equal("updateBuilding", update["command_name"]);
                Assert.Equal(new object[] { "b1", 54, 70 }, new[] { ((MongoId)update["instance_id"]).Value, update["cell_x"], update["cell_y"] });
            }
        }
    }
}
