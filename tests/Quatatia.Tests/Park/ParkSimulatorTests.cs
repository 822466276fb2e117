/*
 * Runs the ParkSimulator with hand-made park and instance managers and counts what reaches its
 * listeners as the updater advances time. One listener is registered with the simulator directly,
 * and another sits as a module on an entity of the own park. Both get UpdateSimulation once a
 * second and AdvanceSimulation once a minute, while the bus carries a GameTickMessage and a
 * SimTickMessage at the same pace.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using Quatatia.Tests.Support;
using Xunit;

namespace Quatatia.Tests.Park
{
    // The park clock, driven by the application updater as Bootstrap.Update drives it.
    [Collection(StaticState.Name)]
    public class ParkSimulatorTests
    {
        // A loaded park needs the whole start; this one is there once Loaded is set.
        private class LoadedPark : IParkManager
        {
            /// <summary>
            /// Loaded stands for the whole start: IsInitialized reports it, and the simulator
            /// counts no time until it is set.
            /// </summary>
            public bool Loaded;
            public VOPark ParkData { get; } = new VOPark { last_sim_update = DateTime.UtcNow };
            public bool IsInitialized { get { return Loaded; } }
            public InitPriority Priority { get { return InitPriority.Normal; } }
            public int PriorityNum { get { return 3; } }
            public void Initialize() { }
            public void Initialize(Action callback) { }
            public void DeInitialize() { }
            public void Load(IGraphSerializer element) { }
            public void ExtendPark(ExtendParkResponse response) { }
            public IEnumerator LoadLevels() { yield break; }
        }

        /// <summary>
        /// Serves the one hand-made instance as both the own and the current park; Friend and
        /// FocusAndSpawnComponent stay null.
        /// </summary>
        private class Instances : IInstanceManager
        {
            public Instance Own { get; set; }
            public Instance Friend { get { return null; } }
            public Instance Current { get { return Own; } }
            public bool IsOwn { get { return true; } }
            public bool Switching { get { return false; } }
            public FocusAndSpawnComponent FocusAndSpawnComponent { get { return null; } }
        }

        /// <summary>
        /// Records calls instead of acting on them: Updates counts UpdateSimulation, and Steps
        /// keeps each ParkState passed to AdvanceSimulation in order.
        /// </summary>
        private class Listener : ISimulationListener
        {
            public int Updates;
            public readonly List<ParkState> Steps = new List<ParkState>();
            public void AdvanceSimulation(ParkState state) { Steps.Add(state); }
            public void UpdateSimulation() { Updates++; }
        }

        [Fact]
        public void EverySecondAGameTickAndEveryMinuteASimulationStepReachTheListeners()
        {
            using (var game = new GameServices())
            {
                var bus = game.Get<IMessageBus>();
                var park = new LoadedPark();
                var own = new Instance(new EntityManager(bus), park, new PathNetwork(), true);
                game.Locator.RegisterInstance<IInstanceManager>(new Instances { Own = own });
                var simulator = game.Get<ParkSimulator>();
                var updater = game.Get<IUpdater>();
                var registered = new Listener();
                simulator.RegisterSimulationListener(registered);
                var module = new Listener();
                var tree = game.Get<IGameEntityFactory>().CreateEntity("tree");
                // As an ISimulationListener module on a park entity, this listener is reached
                // through the park's entities, without RegisterSimulationListener.
                tree.AddModule(module);
                own.EntityManager.AddEntity(tree);
                var gameTicks = 0;
                var steps = new List<SimTickMessage>();
                bus.Subscribe<GameTickMessage>(m => gameTicks++);
                bus.Subscribe<SimTickMessage>(steps.Add);

                // Nothing runs before the park is loaded; the clock starts with it.
                updater.Update(90f);
                park.Loaded = true;
                // The 90 seconds of this first update after loading produce no tick: the clock
                // starts here and does not catch up on time that passed before.
                updater.Update(90f);
                Assert.Equal(0, gameTicks);

                for (var second = 1; second < 60; second++)
                {
                    updater.Update(1f);
                }
                // Fifty-nine one-second updates give fifty-nine ticks, and the module saw each of
                // them. A minute has not yet passed, so there is no step.
                Assert.Equal(59, gameTicks);
                Assert.Equal(59, module.Updates);
                Assert.Empty(steps);

                updater.Update(1f);
                // The sixtieth second brings the sixtieth update and, with it, the minute's single
                // step; the same ParkState reaches the bus, the registered listener and the
                // module.
                Assert.Equal(60, registered.Updates);
                var step = Assert.Single(steps).ParkState;
                Assert.Equal(new[] { step }, registered.Steps);
                Assert.Equal(new[] { step }, module.Steps);
                // The step went to the server as updateParkSimulation.
                Assert.True(game.Get<IBatchManager>().BatchesPending);
            }
        }
    }
}
