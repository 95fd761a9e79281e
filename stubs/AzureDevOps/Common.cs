// Replacement for Microsoft.VisualStudio.Services.Common (not served by any registry): the
// dictionary helper the program uses.
using System.Collections.Generic;

namespace Microsoft.VisualStudio.Services.Common
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Adds or replaces each of the source's entries in the target.
        /// </summary>
        public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> target, IEnumerable<KeyValuePair<TKey, TValue>> source)
        {
            foreach (var pair in source)
            {
                target[pair.Key] = pair.Value;
            }
        }
    }
}
