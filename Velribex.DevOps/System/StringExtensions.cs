/*
 * String helpers that wrap text in start and end characters, for one string or a whole collection,
 * and that split a full name at its first space.
 */
using System;

using System.Collections.Generic;

namespace System;

public static class StringExtensions
{
    public static string Encapsulate(this string target, char startChar, char endChar)
    {
        return $"{startChar}{target}{endChar}";
    }


    /// <summary>
    /// Builds a new collection of the same type and leaves the source unchanged, so ["a","b"] with
    /// '[' and ']' gives ["[a]","[b]"].
    /// </summary>
    public static T Encapsulate<T>(this T target, char startChar, char endChar)
        where T : ICollection<string>, new()
    {
        var results = new T();
        foreach (var item in target)
        {
            results.Add(item.Encapsulate(startChar, endChar));
        }

        return results;
    }

    public static string[] ToFirstLastName(this string target)
    {
        if (string.IsNullOrWhiteSpace(target)) { return new string[] { }; }



        // "Mary Ann Lee" gives "Mary" and "Ann Lee". A single word has no space, so IndexOf
        // returns -1, Substring throws, and the catch returns an empty array.
        try
        {
            var index = target.IndexOf(" ");
            var first = target.Substring(0, index).Trim();
            var last = target.Substring(index).Trim();

            return new string[] { first, last };

        }
        catch (Exception)
        {
            return new string[] { };

        }
    }
}
