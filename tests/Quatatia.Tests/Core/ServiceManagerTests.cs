/*
 * Builds a ServiceManager registered as ServiceConfig would register it, and checks how it
 * resolves. Singletons are built once, per-request registrations are built anew on every
 * GetService, and constructor arguments come from other registrations. The Activated event reports
 * each object the manager creates, and the tests collect those objects to count constructions.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Sound;
using Quatatia.Modules.CavePaintings;
using Xunit;

namespace Quatatia.Tests.Core
{
    // Registrations as ServiceConfig makes them: constructor injection from what is registered.
    public class ServiceManagerTests
    {
        /// <summary>
        /// Shared registrations: three singletons, with CavePartsRepository built from the bus and
        /// the resource manager, plus SoundRepository per request.
        /// </summary>
        private static ServiceManager Locator(List<object> activated)
        {
            var locator = new ServiceManager();
            // Every created object is added to the caller's list, so the tests see what was built
            // and how often.
            locator.Activated += activated.Add;
            locator.RegisterSingleton<IMessageBus, MessageBus>();
            locator.RegisterSingleton<IResourceManager, ResourceManager>();
            locator.RegisterSingleton<CavePartsRepository, CavePartsRepository>();
            locator.RegisterPerRequest<SoundRepository, SoundRepository>();
            return locator;
        }

        [Fact]
        public void SingletonIsBuiltOnceWithItsDependenciesAndActivated()
        {
            var activated = new List<object>();
            var locator = Locator(activated);

            var repository = locator.GetService<CavePartsRepository>();

            Assert.Same(repository, locator.GetService<CavePartsRepository>());
            Assert.Contains(locator.GetService<IMessageBus>(), activated);
            Assert.Contains(locator.GetService<IResourceManager>(), activated);
            // Although it was resolved twice, the repository was activated only once.
            Assert.Single(activated, o => o is CavePartsRepository);
        }

        [Fact]
        public void PerRequestGivesANewObjectEachTime()
        {
            var activated = new List<object>();
            var locator = Locator(activated);
            Assert.NotSame(locator.GetService<SoundRepository>(), locator.GetService<SoundRepository>());
            // Two requests give two activations.
            Assert.Equal(2, activated.FindAll(o => o is SoundRepository).Count);
        }

        [Fact]
        public void AliasAndInstanceResolveToTheRegisteredObject()
        {
            var locator = Locator(new List<object>());
            var bus = new MessageBus();
            locator.RegisterInstance<IMessageBus>("Bus", bus);
            // Asking for MessageBus follows the alias to IMessageBus and yields the instance
            // registered just above, not a new singleton.
            locator.RegisterAlias<MessageBus, IMessageBus>();
            Assert.Same(bus, locator.GetService<MessageBus>());
        }

        [Fact]
        public void LoadServicesCreatesEverySingleton()
        {
            var activated = new List<object>();
            Locator(activated).LoadServices();
            // Three objects: the bus, the resource manager and the repository singletons; the
            // per-request SoundRepository is not built ahead of time.
            Assert.Equal(3, activated.Count);
        }
    }
}
