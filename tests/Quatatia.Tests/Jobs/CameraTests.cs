using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;
using Quatatia.Player;
using Quatatia.Tests.Support;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class CameraTests
    {
        private readonly StartedGame _game;

        public CameraTests(StartedGame game)
        {
            _game = game;
        }

        // A focus on a cell (as a task's or the tutorial's focus asks) moves the camera rig so that the
        // middle of the view lies on that cell, once and again for a second cell.
        [Theory]
        [InlineData(82, 75), InlineData(60, 100)]
        public void AFocusOnACellMovesTheViewOntoIt(int x, int y)
        {
            _game.Get<IMessageBus>().Publish(new FocusMessage(Cell.GetCell(x, y, 0), this));

            _game.RunUntil(() => Viewed().Equals(new Vector2(x, y)));
            Host.RunUntil(() => false, System.TimeSpan.FromSeconds(0.5));
            Assert.Equal(new Vector2(x, y), Viewed());
        }

        // The cell in the middle of the main camera's view.
        private static Vector2 Viewed()
        {
            var ray = Camera.main.ViewportPointToRay(new Vector3(.5f, .5f, 0));
            var ground = ray.GetPoint(-ray.origin.y / ray.direction.y);
            return new Vector2(Mathf.FloorToInt(ground.x), Mathf.FloorToInt(-ground.z));
        }
    }
}
