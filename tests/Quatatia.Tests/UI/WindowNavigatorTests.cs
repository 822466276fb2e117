using System;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Products.Messages;
using GalsaNia.Quatatia.Modules.Navigator;
using GalsaNia.Quatatia.Modules.Navigator.Messages;
using GalsaNia.Quatatia.Modules.Repair.UI;
using Quatatia.Tests.Support;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Quatatia.Tests.UI
{
    // Windows opened and closed by Navigate messages through the navigator ServiceConfig
    // registers; there are no prefabs here, so a window is made from the blank placeholder.
    [Collection(StaticState.Name)]
    public class WindowNavigatorTests
    {
        [Fact]
        public void NavigateOpensTheNamedWindowWhichClosesItselfThroughTheNavigator()
        {
            using (var game = new GameServices())
            {
                var bus = game.Get<IMessageBus>();
                game.Get<WindowNavigator>();
                var shown = new List<Type>();
                var closed = new List<Type>();
                var warehouseClosings = 0;
                bus.Subscribe<WindowOpenedMessage>(m => shown.Add(m.WindowType));
                bus.Subscribe<WindowClosedMessage>(m => closed.Add(m.WindowType));
                bus.Subscribe<CloseWarehouseMessage>(m => warehouseClosings++);

                bus.Publish(new Navigate(this, typeof(RepairWindow), NavigateAction.Show));
                var window = Object.FindObjectOfType<RepairWindow>();
                Assert.NotNull(window);
                Assert.Equal(new[] { typeof(RepairWindow) }, shown);

                // The open window listens for the warehouse beside it closing, and closes too.
                bus.Publish(new WarehouseClosedMessage(this));
                Assert.False(window.gameObject.activeSelf);
                Assert.Equal(new[] { typeof(RepairWindow) }, closed);
                Assert.Equal(1, warehouseClosings);

                // A closed window has let go of its subscriptions.
                bus.Publish(new WarehouseClosedMessage(this));
                Assert.Equal(1, warehouseClosings);

                // It is made once and shown again.
                bus.Publish(new Navigate(this, typeof(RepairWindow), NavigateAction.Show));
                Assert.True(window.gameObject.activeSelf);
            }
        }
    }
}
