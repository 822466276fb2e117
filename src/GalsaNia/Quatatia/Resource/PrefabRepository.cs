/*
 * Stores prefabs by name in the Definitions base. After each Add, it publishes a ResourceMessage
 * naming the prefab, which is already stored when subscribers receive it.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using UnityEngine;

namespace GalsaNia.Quatatia.Resource
{
    public class PrefabRepository : Definitions<string, GameObject>
    {
        private IMessageBus _messageBus;

        public PrefabRepository(IMessageBus messageBus)
        {
            _messageBus = messageBus;
        }

        public void Add(string name, GameObject prefab)
        {
            AddDefinition(name, prefab);
            _messageBus.Publish(new ResourceMessage(this, name));
        }
    }
}
