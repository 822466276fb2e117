using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities.Modules;

namespace GalsaNia.Core.Game.Entities
{
    // An object of the park: a spatial part (where it is and which cells it covers), a renderer
    // part, a state, and any number of modules, which are looked up by type.
    public class GameEntity
    {
        private readonly List<object> _modules = new List<object>();
        private IRenderModule _renderer;
        private GameEntityState _currentState;

        public ISpatialModule Spatial { get; set; }

        public IRenderModule Renderer
        {
            get { return _renderer; }
            set
            {
                _renderer = value;
                if (value != null)
                {
                    value.Owner = this;
                }
            }
        }

        // Set by the entity manager the entity is added to; it stays set after removal.
        public IEntityManager EntityManager { get; internal set; }

        // Every assignment is reported to the state listener modules, even when the state stays
        // the same, so a listener can apply a state again.
        public GameEntityState CurrentState
        {
            get { return _currentState; }
            set
            {
                var oldState = _currentState;
                _currentState = value;
                foreach (var listener in GetModules<IGameEntityStateListener>())
                {
                    listener.OnEntityStateChanged(oldState, value);
                }
            }
        }

        // Any object can be a module; entity modules get this entity as their owner. Adding the
        // same module twice keeps one.
        public void AddModule(object module)
        {
            if (module == null || _modules.Contains(module))
            {
                return;
            }

            _modules.Add(module);
            var entityModule = module as IGameEntityModule;
            if (entityModule != null)
            {
                entityModule.Owner = this;
            }
        }

        // The first module added that is a T, or the default of T when there is none.
        public T GetModule<T>()
        {
            foreach (var module in _modules)
            {
                if (module is T)
                {
                    return (T)module;
                }
            }

            return default(T);
        }

        // A copy, so modules may be added or removed while the result is walked.
        public IEnumerable<T> GetModules<T>()
        {
            return _modules.OfType<T>().ToList();
        }

        public bool HasModule<T>()
        {
            return _modules.Any(each => each is T);
        }

        public bool HasModule(Type type)
        {
            return _modules.Any(type.IsInstanceOfType);
        }

        public void RemoveModules<T>()
        {
            _modules.RemoveAll(each => each is T);
        }
    }
}
