/*
 * Clicks each HUD menu button in the running game and checks that a window opened, that it is
 * active and that no exception or error was logged meanwhile. WindowOpenedMessage tells which
 * window type appeared. The window is then closed through a Navigate message, so the next case
 * starts from the park.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Navigator.Messages;
using Quatatia.Player;
using Quatatia.Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class HudTests
    {
        private readonly StartedGame _game;

        public HudTests(StartedGame game)
        {
            _game = game;
        }

        // The HUD's menu buttons open their windows on the scene's prefabs, with no error in the game.
        [Theory]
        [InlineData("ShowEmployees"), InlineData("ShowStoryTasks"), InlineData("ShowConstructionWindow"), InlineData("ShowShop"), InlineData("ShowBank"), InlineData("ShowSettings")]
        public void AMenuButtonOpensItsWindow(string button)
        {
            var opened = new List<Type>();
            var bus = _game.Get<IMessageBus>();
            // Records the type of every window opened while the click is handled.
            var token = bus.Subscribe<WindowOpenedMessage>(m => opened.Add(m.WindowType));
            // Log length before the click; only entries added after it are checked.
            int logged = _game.Log.Count;
            try
            {
                Host.Click(UnityEngine.Object.FindObjectsOfType<Button>().Single(b => b.name == button));
                _game.RunUntil(() => opened.Count > 0);
                // Lets the game run about 100 ms longer so that errors from the window's setup are
                // logged too.
                Host.RunUntil(() => false, TimeSpan.FromMilliseconds(100));
            }
            finally
            {
                // Unsubscribed in finally, so a failed wait leaves no handler on the shared bus.
                bus.Unsubscribe(token);
            }
            // Exactly one window type opened, and its component is active in the hierarchy.
            Assert.True(UnityEngine.Object.FindObjectOfType(opened.Single()) is Component window && window.gameObject.activeInHierarchy);
            Assert.DoesNotContain(_game.Log.Skip(logged), l => l.StartsWith("[Exception]") || l.StartsWith("[Error]"));
            bus.Publish(new Navigate(this, opened.Single(), NavigateAction.Close));
        }
    }
}
