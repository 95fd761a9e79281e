/*
 * Turns an enum-to-label dictionary into option objects, one per key, in the dictionary's
 * enumeration order. Each key becomes the Value and its label the DisplayName. A null or empty
 * dictionary gives an empty list.
 */
using Velribex.DevOps.Core.Models;
using System;

using System.Collections.Generic;

namespace System;

public static class DictionaryExtensions
{
    public static List<ComboEnumOption<T>> ToOptions<T>(this Dictionary<T, string> target)
        where T : Enum
    {
        var results = new List<ComboEnumOption<T>>();
        if (target == null || target.Keys.Count == 0) { return results; }


        foreach (var key in target.Keys)
        {
            results.Add(new ComboEnumOption<T>() { Value = key, DisplayName = target[key] });
        }

        return results;
    }
    
}
