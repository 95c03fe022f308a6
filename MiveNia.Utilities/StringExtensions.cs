/*
 * Case-insensitive matching helpers plus enum parsing, an email pattern check and truncation. The
 * sp-prefixed methods return true when source matches newString or any of the extra strings, using
 * current-culture case-insensitive rules.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace MiveNia.Utilities
{
    public static class StringExtensions
    {
        public static TEnum ToEnum<TEnum>(this string s)
        {
            // Enum.Parse is case-sensitive here and throws on an unknown name; numeric text such
            // as "3" is accepted.
            return (TEnum)Enum.Parse(typeof(TEnum), s);
        }

        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            if (string.IsNullOrEmpty(toCheck))
            {
                return true;
            }
            return source.IndexOf(toCheck, comp) >= 0;
        }

        public static bool spEquals(this string source, string newString, params string[] orStrings)
        {
            if (orStrings.Length == 0)
            {
                return source.Equals(newString, StringComparison.CurrentCultureIgnoreCase);
            }
            return source.Equals(newString, StringComparison.CurrentCultureIgnoreCase)
                || orStrings.Any(s => source.Equals(s, StringComparison.CurrentCultureIgnoreCase));
        }

        public static bool spContains(this string source, string newString, params string[] orStrings)
        {
            // Only newString is trimmed, so a blank newString becomes empty and makes the call
            // true through the Contains overload above; orStrings are used untrimmed.
            newString = newString.Trim();
            if (orStrings.Length == 0)
            {
                return source.Contains(newString, StringComparison.CurrentCultureIgnoreCase);
            }
            return source.Contains(newString, StringComparison.CurrentCultureIgnoreCase)
                || orStrings.Any(s => source.Contains(s, StringComparison.CurrentCultureIgnoreCase));
        }

        public static bool spEndsWith(this string source, string newString, params string[] orStrings)
        {
            if (orStrings.Length == 0)
            {
                return source.EndsWith(newString, StringComparison.CurrentCultureIgnoreCase);
            }
            return source.EndsWith(newString, StringComparison.CurrentCultureIgnoreCase)
                || orStrings.Any(s => source.EndsWith(s, StringComparison.CurrentCultureIgnoreCase));
        }

        public static bool IsValidEmailFormat(this string inputEmail)
        {
            var rx = new Regex(@"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
            return rx.IsMatch(inputEmail);
        }

        public static string Truncate(this string str, int length)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            else if (str.Length <= length)
            {
                return str;
            }
            // A negative length makes Substring throw ArgumentOutOfRangeException.
            return str.Substring(0, length);
        }
    }
}
