/*
 * Loads every asset under a definition's Resources location, passes them to the definition's type
 * handler, and marks the definition Loaded once the handler's enumerator is finished.
 */
using GalsaNia.Core.Resources;
using UnityEngine;

    public class AllResourcesResourceLoader : MonoBehaviour, IResourceLoader
    {
        private float _progress;
        private bool _loading;

        public bool Loading
        {
            get { return _loading; }
        }

        public float Progress
        {
            get { return _progress; }
        }

        public void LoadResource(ResourceDefinition def)
        {
            _loading = true;
            _progress = 0;
            Object[] all = Resources.LoadAll(def.location);
            
            // Stepping the enumerator with an empty loop does all of the handler's work inside
            // this call, so none of it is left for later frames.
            var hi = def.typeHandler.Handle(def, all);
            while (hi.MoveNext())
            {
                
            };
            
            _progress = 100;
            _loading = false;
            def.state = ResourceState.Loaded;
        }
    }
