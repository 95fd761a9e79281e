// Replacement for Microsoft.VisualStudio.Services.Common (not served by any registry): the
// collection helper the program uses.
using System.Collections.Generic;

namespace Microsoft.VisualStudio.Services.Common
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds each of the values to the collection, entries to a dictionary among them.
        /// </summary>
        public static TCollection AddRange<T, TCollection>(this TCollection collection, IEnumerable<T> values) where TCollection : ICollection<T>
        {
            foreach (var value in values)
            {
                collection.Add(value);
            }
            return collection;
        }
    }
}
