using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace ElviLor.Enc.Net.UI
{
    /// <summary>
    /// Dictionary that also keeps its values in insertion order so callers can take ordered slices;
    /// both stores must change together.
    /// </summary>
    public class SharedDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        private List<TValue> values = new List<TValue>();
        private Dictionary<TKey, TValue> keys = new Dictionary<TKey, TValue>();
        /// <summary>
        /// Setting an existing key replaces the first equal value in the ordered list, as Remove
        /// takes it; a new key is appended, as Add does.
        /// </summary>
        public TValue this[TKey key]
        {
            get => ((IDictionary<TKey, TValue>)keys)[key];
            set
            {
                if (keys.TryGetValue(key, out var old)) values[values.IndexOf(old)] = value;
                else values.Add(value);
                ((IDictionary<TKey, TValue>)keys)[key] = value;
            }
        }

        /// <summary>
        /// The second argument is a count from start, not an end index: Slice(10, 5) yields items
        /// 10 to 14, fewer if the list runs out.
        /// </summary>
        public IEnumerable<TValue> Slice(int start, int end)
        {
            if(values.Count == 0)
                yield break;

            // A start past the end is pulled back to Count, so the loop yields nothing instead of
            // indexing out of range.
            if (start > values.Count)
                start = values.Count;

            var s = start;
            for(var i = s; i < System.Math.Min(start + end, values.Count); i++)
            {
                yield return values[i];
            }
        }

        public ICollection<TKey> Keys => ((IDictionary<TKey, TValue>)keys).Keys;

        public ICollection<TValue> Values => ((IDictionary<TKey, TValue>)keys).Values;

        public int Count => ((ICollection<KeyValuePair<TKey, TValue>>)keys).Count;

        public bool IsReadOnly => ((ICollection<KeyValuePair<TKey, TValue>>)keys).IsReadOnly;

        public void Add(TKey key, TValue value)
        {
            ((IDictionary<TKey, TValue>)keys).Add(key, value);
            // Appending after the dictionary add means a duplicate key throws first and the
            // ordered list stays in step.
            values.Add(value);
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)keys).Add(item);
            values.Add(item.Value);
        }

        public void Clear()
        {
            values.Clear();
            ((ICollection<KeyValuePair<TKey, TValue>>)keys).Clear();
        }

        public bool Contains(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)keys).Contains(item);

        public bool ContainsKey(TKey key) => ((IDictionary<TKey, TValue>)keys).ContainsKey(key);

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => ((ICollection<KeyValuePair<TKey, TValue>>)keys).CopyTo(array, arrayIndex);

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => ((IEnumerable<KeyValuePair<TKey, TValue>>)keys).GetEnumerator();

        /// <summary>
        /// Removes the first equal value from the ordered list, which may be another key's entry
        /// when values repeat.
        /// </summary>
        public bool Remove(TKey key)
        {
            if(keys.TryGetValue(key, out var value))
            {
                values.Remove(value);
            }
            return ((IDictionary<TKey, TValue>)keys).Remove(key);
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            var removed = ((ICollection<KeyValuePair<TKey, TValue>>)keys).Remove(item);
            if (removed) values.Remove(item.Value);
            return removed;
        }

        public bool TryGetValue(TKey key, [MaybeNullWhen(false)] out TValue value) => ((IDictionary<TKey, TValue>)keys).TryGetValue(key, out value);

        IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable)keys).GetEnumerator();
    }
}
