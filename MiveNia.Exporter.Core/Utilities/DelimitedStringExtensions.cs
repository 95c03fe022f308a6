/*
 * String helpers that split on an exact delimiter, keeping empty tokens, and join the tokens back
 * with the same delimiter.
 */
using System;
using System.Linq;

namespace MiveNia.Exporter.Core.Utilities;

public static class DelimitedStringExtensions
{
    public static string Alphabetize(this string delimitedStr, string delimiter = ",", bool trimWhenAlphabatizing = true)
    {
        var tokens = delimitedStr.Split(delimiter, StringSplitOptions.None);
        // Sorts by the trimmed token but outputs the originals: " b,a" becomes "a, b".
        return string.Join(delimiter, tokens.OrderBy(w => trimWhenAlphabatizing ? w.Trim() : w));
    }

    public static string RemoveDuplicates(this string delimitedStr, string delimiter = ",")
    {
        var tokens = delimitedStr.Split(delimiter, StringSplitOptions.None);
        // Comparison is exact, so "a" and " a" both remain.
        return string.Join(delimiter, tokens.Distinct());
    }
}
