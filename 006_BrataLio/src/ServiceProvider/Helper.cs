using System.Collections.Generic;

namespace BrataLio.ServiceProvider
{
    public static class Helper
    {
        /// <summary>
        /// Adds the value under the key, or replaces the value already there.
        /// </summary>
        public static void AddDictionaryValue<TKey, TValue>(IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }
    }
}
