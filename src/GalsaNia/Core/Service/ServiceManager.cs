using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using GalsaNia.Core.Utils;

namespace GalsaNia.Core.Service
{
    /// <summary>
    /// A reflection-based container. A type is registered as a fixed instance, a lazily created
    /// singleton, a per-request type or an alias of another type. GetService resolves it
    /// recursively, filling constructor parameters from the registrations and detecting cycles
    /// through _creating. Each new instance is announced through Activated.
    /// </summary>
    public class ServiceManager : IServiceLocator
    {
        /// <summary>
        /// Holds registered instances and singletons that have already been created, and is checked
        /// first on every lookup.
        /// </summary>
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();
        private readonly Dictionary<Type, Type> _singletons = new Dictionary<Type, Type>();
        private readonly Dictionary<Type, Type> _perRequest = new Dictionary<Type, Type>();
        private readonly Dictionary<Type, Type> _aliases = new Dictionary<Type, Type>();
        /// <summary>
        /// The order of registration, which LoadServices follows when it creates singletons.
        /// </summary>
        private readonly List<Type> _singletonOrder = new List<Type>();
        /// <summary>
        /// Types whose constructors are being built right now, used to detect a dependency cycle.
        /// </summary>
        private readonly HashSet<Type> _creating = new HashSet<Type>();

        public event Action<object> Activated;

        public void RegisterSingleton<TService, TImplementation>()
        {
            // Forget clears every table first, so a type lives in only one of them. The last
            // registration wins, and a re-registered singleton is created again on its next use.
            Forget(typeof(TService));
            _singletons[typeof(TService)] = typeof(TImplementation);
            _singletonOrder.Add(typeof(TService));
        }

        public void RegisterPerRequest<TService, TImplementation>()
        {
            Forget(typeof(TService));
            _perRequest[typeof(TService)] = typeof(TImplementation);
        }

        public void RegisterAlias<TAlias, TService>()
        {
            Forget(typeof(TAlias));
            // The alias is followed at lookup time, so it sees whatever the target is registered
            // as at that moment.
            _aliases[typeof(TAlias)] = typeof(TService);
        }

        public void RegisterInstance<TService>(TService instance)
        {
            Forget(typeof(TService));
            _instances[typeof(TService)] = instance;
        }

        // The name only labels the registration; services are looked up by type.
        public void RegisterInstance<TService>(string name, TService instance)
        {
            RegisterInstance(instance);
        }

        public T GetService<T>()
        {
            // An unregistered reference type yields null, after an error is logged in Resolve.
            return (T)Resolve(typeof(T));
        }

        // Creates every singleton that has not been asked for yet, in the order of registration.
        public void LoadServices()
        {
            // Iterates a copy, so Activated handlers may register new singletons while the loop
            // runs without breaking it.
            foreach (var service in _singletonOrder.ToArray())
            {
                // Skips singletons that already exist, including those created earlier in this
                // loop as dependencies.
                if (!_instances.ContainsKey(service))
                {
                    Resolve(service);
                }
            }
        }

        private void Forget(Type service)
        {
            _instances.Remove(service);
            _singletons.Remove(service);
            _perRequest.Remove(service);
            _aliases.Remove(service);
            _singletonOrder.Remove(service);
        }

        private bool IsRegistered(Type service)
        {
            return _instances.ContainsKey(service) || _singletons.ContainsKey(service)
                || _perRequest.ContainsKey(service) || _aliases.ContainsKey(service);
        }

        private object Resolve(Type service)
        {
            object instance;
            if (_instances.TryGetValue(service, out instance))
            {
                return instance;
            }

            Type target;
            if (_aliases.TryGetValue(service, out target))
            {
                return Resolve(target);
            }

            if (_singletons.TryGetValue(service, out target))
            {
                instance = Create(service, target);
                // Stored before Activated is raised, so its handlers already get this instance.
                _instances[service] = instance;
                OnActivated(instance);
                return instance;
            }

            if (_perRequest.TryGetValue(service, out target))
            {
                // A per-request service is built anew on every call and never stored, and
                // Activated fires each time.
                instance = Create(service, target);
                OnActivated(instance);
                return instance;
            }

            // Returns null rather than throwing, and the caller receives that null.
            Logger.Log("[Services]No service registered for " + service.FullName, LogLevel.Error);
            return null;
        }

        private object Create(Type service, Type implementation)
        {
            // Add returns false when the type is already being built. If A needs B and B needs A,
            // the second request for A ends here.
            if (!_creating.Add(service))
            {
                throw new InvalidOperationException("[Services]Circular dependency while creating " + service.FullName);
            }

            try
            {
                // The constructor with the most parameters is chosen. Among constructors with
                // equal counts, the first in GetConstructors order wins.
                var constructor = implementation.GetConstructors()
                    .OrderByDescending(c => c.GetParameters().Length)
                    .FirstOrDefault();
                if (constructor == null)
                {
                    throw new InvalidOperationException("[Services]" + implementation.FullName + " has no public constructor");
                }

                // Every parameter is resolved first, so dependent singletons are already stored
                // before this constructor runs.
                var arguments = constructor.GetParameters().Select(ResolveParameter).ToArray();
                try
                {
                    return constructor.Invoke(arguments);
                }
                catch (TargetInvocationException e)
                {
                    // Rethrows the constructor's own exception with its original stack trace. The
                    // throw after it only satisfies the compiler, since Throw never returns.
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
            }
            finally
            {
                // The type is removed even on failure, so a later attempt is not mistaken for a
                // cycle.
                _creating.Remove(service);
            }
        }

        private object ResolveParameter(ParameterInfo parameter)
        {
            var type = parameter.ParameterType;
            // A registration takes priority over a default value the parameter declares.
            if (IsRegistered(type))
            {
                return Resolve(type);
            }

            if (parameter.HasDefaultValue)
            {
                return parameter.DefaultValue;
            }

            if (type.IsValueType)
            {
                // Value types get their zero value, such as 0 for an int or false for a bool.
                return Activator.CreateInstance(type);
            }

            // A string parameter is a plain value, not a service; it gets null.
            if (type != typeof(string))
            {
                Logger.Log("[Services]No service registered for " + type.FullName + " (parameter '"
                    + parameter.Name + "' of " + parameter.Member.DeclaringType.FullName + ")", LogLevel.Error);
            }

            return null;
        }

        private void OnActivated(object instance)
        {
            // Copied to a local so a handler that unsubscribes between the check and the call
            // cannot cause a null call.
            var handler = Activated;
            if (handler != null)
            {
                handler(instance);
            }
        }
    }
}
