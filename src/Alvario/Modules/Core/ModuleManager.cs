using System.Collections.Generic;

namespace Alvario.Modules.Core
{
    /// <summary>
    /// Registry of the Alvario modules, one module per registered type. A module is told
    /// OnRegister when it is registered and Dispose when it is unregistered.
    /// </summary>
    public static class ModuleManager
    {
        private static readonly Dictionary<System.Type, IModule> _modules = new Dictionary<System.Type, IModule>();

        /// <summary>
        /// Registers the module under T, replacing the module registered under T before. A null
        /// module is ignored.
        /// </summary>
        public static void RegisterModule<T>(T module) where T : IModule
        {
            if (module == null)
            {
                return;
            }

            _modules[typeof(T)] = module;
            module.OnRegister();
        }

        /// <summary>
        /// The module registered under T, else the first registered module that is a T, else
        /// null.
        /// </summary>
        public static T GetModule<T>() where T : class, IModule
        {
            IModule module;
            if (_modules.TryGetValue(typeof(T), out module))
            {
                return module as T;
            }

            foreach (var entry in _modules.Values)
            {
                if (entry is T)
                {
                    return (T)entry;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes and disposes every module registered under T or being a T.
        /// </summary>
        public static void UnregisterModule<T>() where T : IModule
        {
            var removed = new List<System.Type>();
            foreach (var entry in _modules)
            {
                if (entry.Key == typeof(T) || entry.Value is T)
                {
                    removed.Add(entry.Key);
                }
            }

            foreach (var key in removed)
            {
                var module = _modules[key];
                _modules.Remove(key);
                module.Dispose();
            }
        }
    }
}
