/*
 * Registers loaded prefabs in a PrefabRepository under their object names.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Resource;
using UnityEngine;

namespace Assets.Scripts.TypeHandlers
{
    public class PrefabTypeHandler : IResourceTypeHandler
    {
        private PrefabRepository _prefabRepository;

        public PrefabTypeHandler(PrefabRepository prefabRepository)
        {
            _prefabRepository = prefabRepository;
        }

        // Takes one prefab or all prefabs of a loaded set, each under its own name.
        public IEnumerator Handle(ResourceDefinition def, object data)
        {
            // A single object is wrapped in an array. OfType then filters out null and
            // non-GameObject data, so such data adds nothing.
            var objects = data as IEnumerable<Object> ?? new[] { data as Object };
            foreach (var prefab in objects.OfType<GameObject>())
            {
                _prefabRepository.Add(prefab.name, prefab);
            }

            yield return null;
        }
    }
}
