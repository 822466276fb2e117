using System.Collections.Generic;

namespace GalsaNia.Core.Resources
{
    public class LoaderCollection
    {
        private readonly List<KeyValuePair<string, IGraphLoader>> _loaders = new List<KeyValuePair<string, IGraphLoader>>();

        public void AddLoader(string elementName, IGraphLoader loader)
        {
            _loaders.Add(new KeyValuePair<string, IGraphLoader>(elementName, loader));
        }

        public void Load(IGraphSerializer root)
        {
            // Loaders run in the order they were added, each on every element of its name.
            foreach (var entry in _loaders)
            {
                foreach (var element in root.GetChildNodes(entry.Key))
                {
                    entry.Value.Load(element);
                }
            }
        }
    }
}
