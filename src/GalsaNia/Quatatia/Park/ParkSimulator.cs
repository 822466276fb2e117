using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.Simulation;

namespace GalsaNia.Quatatia.Park
{
    // The clock of the park, running once the own park is loaded. Every second is a game tick:
    // the simulation listeners (the registered ones and the modules of the shown park's entities)
    // update, then GameTickMessage goes out. Every minute is a simulation tick, the first one a
    // minute after the park data is there, so that its objects are in place: PreSimTickMessage,
    // UpdateParkSimulationCommand works out what the time since the last step adds up to (the
    // first step covers the time the player was away), the registered listeners and the own
    // park's entity modules advance by it, then SimTickMessage goes out.
    public class ParkSimulator : IUpdatable
    {
        private const float GameTickSeconds = 1f;
        private const float SimTickSeconds = 60f;

        private readonly IMessageBus _messageBus;
        private readonly IInstanceManager _instanceManager;
        private readonly List<ISimulationListener> _listeners = new List<ISimulationListener>();
        private ParkState _parkState;
        private float _sinceGameTick;
        private float _sinceSimTick;

        public ParkSimulator(IMessageBus messageBus, IInstanceManager instanceManager, IUpdater updater)
        {
            _messageBus = messageBus;
            _instanceManager = instanceManager;
            _messageBus.Subscribe<DeInitializeApplicationMessage>(OnDeInitializeApplication);
            SetUpdater(updater);
        }

        // Seconds since the last simulation tick.
        public float TimeSinceLastTick
        {
            get { return _sinceSimTick; }
        }

        public void RegisterSimulationListener(ISimulationListener listener)
        {
            if (!_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }
        }

        public void DeregisterSimulationListener(ISimulationListener listener)
        {
            _listeners.Remove(listener);
        }

        public void SetUpdater(IUpdater updater)
        {
            updater.AddUpdatable(this);
        }

        public bool TimedUpdate(float dtime)
        {
            var own = _instanceManager.Own;
            if (own == null || !own.ParkManager.IsInitialized || own.ParkManager.ParkData == null)
            {
                return true;
            }

            if (_parkState == null)
            {
                _parkState = new ParkState
                {
                    LastSimUpdate = own.ParkManager.ParkData.last_sim_update,
                    LastSimTick = own.ParkManager.ParkData.last_sim_tick
                };
                _sinceGameTick = 0;
                _sinceSimTick = 0;
            }
            else
            {
                _sinceGameTick += dtime;
                _sinceSimTick += dtime;
            }

            if (_sinceSimTick >= SimTickSeconds)
            {
                _sinceSimTick = 0;
                SimTick();
            }

            if (_sinceGameTick >= GameTickSeconds)
            {
                _sinceGameTick = 0;
                GameTick();
            }

            return true;
        }

        private void GameTick()
        {
            foreach (var listener in _listeners.ToList())
            {
                listener.UpdateSimulation();
            }

            foreach (var listener in EntityListeners(_instanceManager.Current))
            {
                listener.UpdateSimulation();
            }

            _messageBus.Publish(new GameTickMessage(this));
        }

        private void SimTick()
        {
            _messageBus.Publish(new PreSimTickMessage(this));

            // A step too short to count leaves no data behind, so nothing advances twice.
            _parkState.ParkStateData = null;
            new UpdateParkSimulationCommand(_parkState).Execute();

            foreach (var listener in _listeners.ToList())
            {
                listener.AdvanceSimulation(_parkState);
            }

            foreach (var listener in EntityListeners(_instanceManager.Own))
            {
                listener.AdvanceSimulation(_parkState);
            }

            _messageBus.Publish(new SimTickMessage(this, _parkState));
        }

        private static IEnumerable<ISimulationListener> EntityListeners(Instance instance)
        {
            if (instance == null)
            {
                return Enumerable.Empty<ISimulationListener>();
            }

            return instance.EntityManager.GetEntities().SelectMany(each => each.GetModules<ISimulationListener>()).ToList();
        }

        // A new session starts from the park data it loads.
        private void OnDeInitializeApplication(DeInitializeApplicationMessage message)
        {
            _parkState = null;
        }
    }
}
