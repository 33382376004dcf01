/*
 * Lookup helpers for any IDictionary. GetOrDefault returns the caller's fallback for a missing key
 * and leaves the dictionary unchanged. GetOrAdd stores a newly constructed value under a missing
 * key and returns it.
 */
using System.Collections.Generic;

namespace Brivodex.AddIn.Core.Extensions
{
    public static class DictionaryExtensions
    {
        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue defaultValue)
            => dict.TryGetValue(key, out TValue value) ? value : defaultValue;

        /// <summary>
        /// Needs a parameterless constructor, and the instance it returns is the one stored, so
        /// changes to a reference-type value show up through the dictionary.
        /// </summary>
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key) where TValue : new()
        {
            if (dict.TryGetValue(key, out TValue value))
            {
                return value;
            }

            value = new TValue();
            dict.Add(key, value);
            return value;
        }
    }
}
