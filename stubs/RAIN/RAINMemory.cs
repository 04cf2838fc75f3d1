// Stand-in for RAIN's working memory (RAIN.Memory): a key/value store per AI, the whole interface between src/ and the AI.
using System.Collections.Generic;

namespace RAIN.Memory
{
    public class RAINMemory
    {
        private readonly Dictionary<string, object> items = new Dictionary<string, object>();

        public void SetItem<T>(string itemName, T value)
        {
            items[itemName] = value;
        }

        /// <summary>
        /// The stored value, or default(T) when the key is missing or holds another type.
        /// </summary>
        public T GetItem<T>(string itemName)
        {
            object value;
            if (itemName != null && items.TryGetValue(itemName, out value) && value is T)
            {
                return (T)value;
            }
            return default(T);
        }

        internal void CopyFrom(RAINMemory other)
        {
            items.Clear();
            foreach (KeyValuePair<string, object> pair in other.items)
            {
                items[pair.Key] = pair.Value;
            }
        }
    }

    /// <summary>
    /// A remembered object (written as null by the game to forget its target).
    /// </summary>
    public class MemoryObject
    {
    }
}
