/*
 * Builds one option for each defined value of an enum, in Enum.GetValues order. It skips any value
 * listed as excluded and shows each name with underscores replaced by spaces. For example,
 * ToOptions(PATStatus.None) gives Expiring, Expired, Ok and Invalid.
 */
using Velribex.DevOps.Core.Models;

namespace System;

public static class EnumUtils
{


    public static List<ComboEnumOption<T>> ToOptions<T>(params T[] excluded)
        where T : Enum
    {
        var results = new List<ComboEnumOption<T>>();
        foreach (var e in Enum.GetValues(typeof(T)))
        {
            if (excluded != null && excluded.Contains((T)e)) { continue; }

            var name = Enum.GetName(typeof(T), e);
            name = name.Replace("_", " ");


            results.Add(new ComboEnumOption<T>() { DisplayName = name, Value = (T)e });
        }

        return results;
    }
}
