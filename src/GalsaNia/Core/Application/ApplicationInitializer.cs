/*
 * Drives start-up. Services are registered, InitializeAll queues them, and Advance picks, starts
 * and waits for each in turn, publishing an InitializedMessage per service and an
 * AllInitializedMessage at the end. SetUpdater hooks the initializer into an updater, whose
 * TimedUpdate calls keep polling a service that finishes later. A service registered during a run
 * joins that run, and a DeInitializeApplicationMessage tears down what was started.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;

namespace GalsaNia.Core.Application
{
    // Initializes the registered services one after another: by PriorityNum, then in order of
    // registration, and a service only once its Dependencies are initialized. Each one
    // is waited for until IsInitialized, which may come frames later; the wait is polled on every
    // update.
    public class ApplicationInitializer : IInitializer, IUpdatable
    {
        private readonly IMessageBus _bus;
        private readonly List<IInitializable> _initializables = new List<IInitializable>();
        private readonly List<IInitializable> _pending = new List<IInitializable>();
        /// <summary>
        /// Every service picked so far, in pick order and each only once, kept for teardown in
        /// reverse.
        /// </summary>
        private readonly List<IInitializable> _started = new List<IInitializable>();
        private IInitializable _current;
        private bool _running;
        private bool _advancing;
        private bool _blockedReported;

        public ApplicationInitializer(IMessageBus bus)
        {
            _bus = bus;
            _bus.Subscribe<DeInitializeApplicationMessage>(OnDeInitializeApplication);
        }

        public void RegisterInitializable(IInitializable initializable)
        {
            if (_initializables.Contains(initializable))
            {
                return;
            }

            _initializables.Add(initializable);

            // A service registered outside a run waits for the next InitializeAll.
            if (_running)
            {
                _pending.Add(initializable);
            }
        }

        public void InitializeAll()
        {
            foreach (var initializable in _initializables)
            {
                // Skipping the current and pending services lets InitializeAll be called again
                // mid-run without duplicates.
                if (initializable != _current && !_pending.Contains(initializable))
                {
                    _pending.Add(initializable);
                }
            }

            _running = true;
            Advance();
        }

        public void SetUpdater(IUpdater updater)
        {
            updater.AddUpdatable(this);
        }

        public bool TimedUpdate(float dtime)
        {
            Advance();
            // Always true, so the updater never drops it; Advance returns at once when no run is
            // active.
            return true;
        }

        private void Advance()
        {
            // Initialize may publish messages whose handlers come back here.
            if (_advancing)
            {
                return;
            }

            _advancing = true;
            try
            {
                // One call can pass through several services. If A and then B complete inside
                // Initialize, the same call publishes Initialized for A, picks B and so on. It
                // stops at a service still working, at a blockage or at the end.
                while (_running)
                {
                    if (_current != null)
                    {
                        if (!_current.IsInitialized)
                        {
                            return;
                        }

                        var done = _current;
                        _current = null;
                        _bus.Publish(new InitializedMessage(this, done));
                        continue;
                    }

                    if (_pending.Count == 0)
                    {
                        _running = false;
                        _bus.Publish(new AllInitializedMessage(this));
                        return;
                    }

                    // Lower PriorityNum goes first. OrderBy is stable, so ties keep pending order,
                    // and a service with unmet dependencies is passed over for the next ready one.
                    var next = _pending
                        .OrderBy(initializable => initializable.PriorityNum)
                        .FirstOrDefault(DependenciesInitialized);
                    if (next == null)
                    {
                        // Nothing is ready, so the blockage is logged once and a later update
                        // retries.
                        ReportBlocked();
                        return;
                    }

                    _blockedReported = false;
                    _pending.Remove(next);
                    _current = next;

                    if (!_started.Contains(next))
                    {
                        _started.Add(next);
                    }

                    // A service that is already initialized, as on a second InitializeAll, is not
                    // started again. It still passes through _current and gets its
                    // InitializedMessage.
                    if (!next.IsInitialized)
                    {
                        next.Initialize();
                    }
                }
            }
            finally
            {
                _advancing = false;
            }
        }

        private static bool DependenciesInitialized(IInitializable initializable)
        {
            var service = initializable as InitializableService;
            // Only InitializableService declares dependencies; any other implementation is always
            // ready.
            return service == null || service.DependenciesInitialized;
        }

        private void ReportBlocked()
        {
            if (_blockedReported)
            {
                return;
            }

            _blockedReported = true;
            Logger.Log("[Init]Waiting for dependencies of: "
                + string.Join(", ", _pending.Select(initializable => initializable.GetType().Name).ToArray()), LogLevel.Warning);
        }

        // Stops a running initialization and de-initializes, in reverse order, every service it
        // has started, so that a later InitializeAll starts them afresh.
        private void OnDeInitializeApplication(DeInitializeApplicationMessage message)
        {
            // A running Advance loop checks _running on each pass, so it stops too. Registrations
            // are kept for the next InitializeAll.
            _running = false;
            _pending.Clear();
            _current = null;

            for (int i = _started.Count - 1; i >= 0; i--)
            {
                _started[i].DeInitialize();
            }
            _started.Clear();
        }
    }
}
