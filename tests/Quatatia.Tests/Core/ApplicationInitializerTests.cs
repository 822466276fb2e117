/*
 * Checks that ApplicationInitializer starts registered services one at a time, lowest PriorityNum
 * first, and holds back any service whose dependencies are not yet done. Each service's
 * InitializeSelf only logs its name. Arrive marks the service done later, and the initializer
 * notices that only on the next ApplicationUpdater.Update. The bus records every
 * InitializedMessage and counts AllInitializedMessage, which must come exactly once, after the
 * last service.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using Xunit;

namespace Quatatia.Tests.Core
{
    public class ApplicationInitializerTests
    {
        // A service whose data arrives later, as a server answer would.
        private class Service : InitializableService
        {
            private readonly int _num;
            private readonly List<string> _log;
            /// <summary>
            /// Services that must be initialized before this one; paintings passes products here.
            /// </summary>
            private readonly IInitializable[] _dependencies;
            public readonly string Name;

            public Service(IMessageBus bus, string name, int num, List<string> log, params IInitializable[] dependencies) : base(bus)
            {
                Name = name;
                _num = num;
                _log = log;
                _dependencies = dependencies;
            }

            public override int PriorityNum { get { return _num; } }
            protected override IEnumerable<IInitializable> Dependencies { get { return _dependencies; } }
            protected override void InitializeSelf() { _log.Add(Name); }
            protected override void DeInitializeSelf() { }
            /// <summary>
            /// Marks the service done, as the arrival of its data would; InitializeSelf alone does
            /// not do that.
            /// </summary>
            public void Arrive() { IsInitializedSelf = true; }
        }

        [Fact]
        public void InitializesByPriorityWaitingForEachAndAnnouncesAll()
        {
            var bus = new MessageBus();
            var log = new List<string>();
            var initialized = new List<IInitializable>();
            var all = 0;
            bus.Subscribe<InitializedMessage>(m => initialized.Add(m.InitializedObject));
            bus.Subscribe<AllInitializedMessage>(m => all++);
            var updater = new ApplicationUpdater();
            var initializer = new ApplicationInitializer(bus);
            initializer.SetUpdater(updater);

            var products = new Service(bus, "products", 3, log);
            var park = new Service(bus, "park", 4, log);
            var paintings = new Service(bus, "paintings", 2, log, products);
            var user = new Service(bus, "user", 2, log);
            // Registered out of priority order, so the asserts show that registration order does
            // not decide the start order.
            foreach (var s in new[] { park, paintings, products, user }) initializer.RegisterInitializable(s);

            // Of the two services at PriorityNum 2, paintings waits for products, so only user
            // starts and everything else waits for user to arrive.
            initializer.InitializeAll();
            Assert.Equal(new[] { "user" }, log);

            user.Arrive();
            updater.Update(0.1f);
            // paintings has the better PriorityNum but waits for its dependency.
            Assert.Equal(new[] { "user", "products" }, log);

            products.Arrive();
            updater.Update(0.1f);
            paintings.Arrive();
            updater.Update(0.1f);
            Assert.Equal(new[] { "user", "products", "paintings", "park" }, log);
            // park has started but not arrived, so no AllInitializedMessage is sent yet.
            Assert.Equal(0, all);

            park.Arrive();
            updater.Update(0.1f);
            Assert.Equal(1, all);
            // InitializedMessage follows arrival order, which here is the same as the start order.
            Assert.Equal(new IInitializable[] { user, products, paintings, park }, initialized);
        }
    }
}
