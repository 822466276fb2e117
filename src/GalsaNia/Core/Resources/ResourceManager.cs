/*
 * Reads resource definitions from a graph and loads them on demand or at once when they are marked
 * preload. Loading needs a loader registered under the definition's loader name and a type handler
 * registered under its type. Missing either marks the resource Failed. Otherwise the definition
 * goes to the loader in the Loading state, and the manager never marks it Loaded itself.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Utils;

namespace GalsaNia.Core.Resources
{
    public class ResourceManager : IResourceManager
    {
        private readonly Dictionary<string, IResourceLoader> _loaders = new Dictionary<string, IResourceLoader>();
        private readonly Dictionary<string, IResourceTypeHandler> _typeHandlers = new Dictionary<string, IResourceTypeHandler>();
        /// <summary>
        /// Holds one definition per name, and its state field is the only record of loading
        /// progress.
        /// </summary>
        private readonly Dictionary<string, ResourceDefinition> _definitions = new Dictionary<string, ResourceDefinition>();

        // A preload resource that failed counts as done: its error is logged and the start goes on.
        public bool IsPreloadDone
        {
            get
            {
                // The result is true when no definitions are known, and also before Load has read
                // any manifest.
                return _definitions.Values.All(def => !def.preload
                    || def.state == ResourceState.Loaded
                    || def.state == ResourceState.Failed);
            }
        }

        public void AddResourceLoader(string name, IResourceLoader loader)
        {
            _loaders[name] = loader;
        }

        public void AddResourceTypeHandler(string type, IResourceTypeHandler handler)
        {
            _typeHandlers[type] = handler;
        }

        public void Load(IGraphSerializer element)
        {
            var preloads = new List<ResourceDefinition>();
            // Every resource child is read before any loading starts.
            foreach (var node in element.GetChildNodes("resource"))
            {
                var def = new ResourceDefinition
                {
                    name = node.GetAttribute("name", string.Empty),
                    type = node.GetAttribute("type", string.Empty),
                    loader = node.GetAttribute("loader", string.Empty),
                    location = node.GetAttribute("location", string.Empty),
                    preload = node.GetAttribute("preload", "false") == "true"
                };

                ResourceDefinition known;
                // A name that is already loading, loaded or failed keeps its definition, so
                // reading a manifest again never restarts it. A NotLoaded entry is replaced by the
                // newer node.
                if (_definitions.TryGetValue(def.name, out known) && known.state != ResourceState.NotLoaded)
                {
                    continue;
                }

                _definitions[def.name] = def;
                if (def.preload)
                {
                    preloads.Add(def);
                }
            }

            // Preloads start only after the whole manifest is registered, so a loader that asks
            // for another resource from the same manifest can find it.
            foreach (var def in preloads)
            {
                Load(def);
            }
        }

        public void LoadResource(string name)
        {
            ResourceDefinition def;
            if (!_definitions.TryGetValue(name, out def))
            {
                // An unknown name is logged and ignored, not thrown.
                Logger.Log("Unknown resource: " + name, LogLevel.Warning);
                return;
            }

            // Only NotLoaded resources are started, so resources that are loading, loaded or
            // failed are never retried here.
            if (def.state == ResourceState.NotLoaded)
            {
                Load(def);
            }
        }

        private void Load(ResourceDefinition def)
        {
            IResourceLoader loader;
            if (!_loaders.TryGetValue(def.loader, out loader))
            {
                Logger.Log("No resource loader '" + def.loader + "' for resource " + def.name, LogLevel.Error);
                def.state = ResourceState.Failed;
                return;
            }

            // When the handler is found, it is stored on the definition for the loader to use.
            // When it is missing, TryGetValue sets the field to null.
            if (!_typeHandlers.TryGetValue(def.type, out def.typeHandler))
            {
                Logger.Log("No resource type handler '" + def.type + "' for resource " + def.name, LogLevel.Error);
                def.state = ResourceState.Failed;
                return;
            }

            // Set before calling the loader, so a second request during loading is ignored. The
            // loader is left to set Loaded or Failed.
            def.state = ResourceState.Loading;
            loader.LoadResource(def);
        }
    }
}
