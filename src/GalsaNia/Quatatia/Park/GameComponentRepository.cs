/*
 * Definitions store for component definitions keyed by string id, with a public Add that forwards
 * to AddDefinition for the loader.
 */
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Park
{
    public class GameComponentRepository : Definitions<string, GameObjectComponentDefinition>
    {
        public GameComponentRepository()
        {

        }

        public void Add(string key, GameObjectComponentDefinition comp)
        {
            base.AddDefinition(key, comp);
        }
    }
}
