/*
 * Loads a definition synchronously from Unity's Resources folders at its location. A missing
 * object logs an error and marks the definition Failed without calling its handler.
 */
using GalsaNia.Core.Resources;
using GalsaNia.Core.Utils;
using UnityEngine;
using Logger = GalsaNia.Core.Utils.Logger;

    public class ResourcesResourceLoader : MonoBehaviour, IResourceLoader
    {
        public void LoadResource(ResourceDefinition def)
        {
            Object data = Resources.Load(def.location);
            if (data == null)
            {
                Logger.Log("Resource " + def.name + " not found at " + def.location, LogLevel.Error);
                def.state = ResourceState.Failed;
                return;
            }

            var handler = def.typeHandler.Handle(def, data);
            // Draining the enumerator runs every step of the type handler within this call, before
            // the definition is marked Loaded.
            while (handler.MoveNext())
            {
            }

            def.state = ResourceState.Loaded;
        }
    }
