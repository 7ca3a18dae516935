/*
 * Keeps key-value pairs in a dictionary and, beside it, the values in a list in the order they
 * were added, so Slice can read a range of values by position. Each add, set, remove and clear
 * updates both stores; lookups, enumeration, Keys, Values and Count read the dictionary alone, so
 * their order is not the list's. The list is tied to keys only by value equality: when two keys
 * hold equal values, replacing or removing one changes the first equal item in the list, which may
 * be the other key's.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace ElviLor.Enc.Net.UI
{
    public class SharedDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        private List<TValue> values = new List<TValue>();
        private Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();
        /// <summary>
        /// Setting an existing key replaces the first equal value in the ordered list, as Remove
        /// takes it; a new key is appended, as Add does.
        /// </summary>
        public TValue this[TKey key]
        {
            get => dictionary[key];
            set
            {
                if (dictionary.TryGetValue(key, out var old)) values[values.IndexOf(old)] = value;
                else values.Add(value);
                dictionary[key] = value;
            }
        }

        /// <summary>
        /// Slice(10, 5) yields items 10 to 14, fewer if the list runs out.
        /// </summary>
        public IEnumerable<TValue> Slice(int start, int count)
        {
            if(values.Count == 0)
                yield break;

            if (start > values.Count)
                start = values.Count;

            // start is clamped only from above, so it must not be negative; a count of zero or
            // less yields nothing, and nothing runs until the result is enumerated.
            for(var i = start; i < System.Math.Min(start + count, values.Count); i++)
            {
                yield return values[i];
            }
        }

        public ICollection<TKey> Keys => dictionary.Keys;

        public ICollection<TValue> Values => dictionary.Values;

        public int Count => dictionary.Count;

        public bool IsReadOnly => ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).IsReadOnly;

        public void Add(TKey key, TValue value)
        {
            // The dictionary is added to first, so a duplicate key throws before the list changes
            // and the two stay in step.
            dictionary.Add(key, value);
            values.Add(value);
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).Add(item);
            values.Add(item.Value);
        }

        public void Clear()
        {
            values.Clear();
            dictionary.Clear();
        }

        public bool Contains(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).Contains(item);

        public bool ContainsKey(TKey key) => dictionary.ContainsKey(key);

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).CopyTo(array, arrayIndex);

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => dictionary.GetEnumerator();

        public bool Remove(TKey key)
        {
            // Only a present key touches the list, so a missing key leaves it as it is and Remove
            // returns false.
            if(dictionary.TryGetValue(key, out var value))
            {
                values.Remove(value);
            }
            return dictionary.Remove(key);
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            var removed = ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).Remove(item);
            if (removed) values.Remove(item.Value);
            return removed;
        }

        public bool TryGetValue(TKey key, [MaybeNullWhen(false)] out TValue value) => dictionary.TryGetValue(key, out value);

        IEnumerator IEnumerable.GetEnumerator() => dictionary.GetEnumerator();
    }
}
