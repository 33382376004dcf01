/*
 * Lookup helpers for IDictionary. GetOrDefault returns a fallback on a miss and leaves the
 * dictionary unchanged. GetOrAdd inserts a new default-constructed value on a miss and returns it,
 * so later calls with the same key get that same instance.
 */
namespace Brivodex.AddIn.Core.Framework.Extensions
{
    using System.Collections.Generic;

    public static class DictionaryExtensions
    {
        public static TValue GetOrDefault<TKey, TValue>(
            this IDictionary<TKey, TValue> dict,
            TKey key,
            TValue defaultValue) =>
            dict.TryGetValue(key, out TValue value) ? value : defaultValue;

        public static TValue GetOrAdd<TKey, TValue>(
            this IDictionary<TKey, TValue> dict,
            TKey key)
            where TValue : new()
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
