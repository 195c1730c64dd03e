using System.Collections.Generic;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// A repository of loaded things by key.
    /// </summary>
    public class Definitions<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _definitions = new Dictionary<TKey, TValue>();

        public bool Contains(TKey key)
        {
            return _definitions.ContainsKey(key);
        }

        /// <summary>
        /// The entry, or the default value (null) when there is none.
        /// </summary>
        public TValue GetEntry(TKey key)
        {
            TValue value;
            _definitions.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// Adds or replaces the entry.
        /// </summary>
        public void AddDefinition(TKey key, TValue value)
        {
            _definitions[key] = value;
        }
    }
}
