/*
 * A keyed table that subclasses fill through AddDefinition and callers read by key. Adding an
 * existing key replaces its entry. GetEntry returns the type's default value instead of throwing
 * when the key is missing.
 */
using System.Collections.Generic;

namespace GalsaNia.Core.Resources
{
    public class Definitions<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _definitions = new Dictionary<TKey, TValue>();

        protected void AddDefinition(TKey key, TValue definition)
        {
            _definitions[key] = definition;
        }

        public bool Contains(TKey key)
        {
            return _definitions.ContainsKey(key);
        }

        public TValue GetEntry(TKey key)
        {
            TValue definition;
            _definitions.TryGetValue(key, out definition);
            // For a missing key, TryGetValue leaves definition at the default value, which is null
            // for reference types.
            return definition;
        }
    }
}
