/*
 * Turns loosely typed values into typed ones by formatting the value with string.Format (null
 * becomes an empty string) and parsing that text in the current culture. A failed parse yields
 * false, zero or the lower date bound rather than an exception. Dates are clamped into the bounds
 * from DateTimeExtensions, and the last methods render dates as strings.
 */
using System;
using System.Globalization;

namespace MiveNia.Utilities
{
    // conversion methods
    public static class ConversionExtensionMethods
    {
        public static string ConvertToString(this object value)
        {
            return string.Format("{0}", value);
        }

        public static bool ConvertToBoolean(this object value)
        {
            bool output;
            // bool.TryParse accepts only true or false in any letter case, so "1" or "yes" give
            // false.
            if (bool.TryParse(string.Format("{0}", value), out output))
                return output;
            return false;
        }

        public static decimal ConvertToDecimal(this object value)
        {
            decimal output;
            // NumberStyles.Any with a null provider parses in the current culture and allows
            // currency symbols, thousands separators, exponents and parentheses; under en-US,
            // "(1,234.50)" yields -1234.50.
            if (decimal.TryParse(string.Format("{0}", value), NumberStyles.Any, null, out output))
                return output;
            return decimal.Zero;
        }

        public static double ConvertToDouble(this object value)
        {
            double output;
            if (double.TryParse(string.Format("{0}", value), NumberStyles.Any, null, out output))
                return output;
            return 0;
        }

        public static short ConvertToInt16(this object value)
        {
            short output;
            // Out-of-range text fails rather than wrapping: "70000" is above short.MaxValue, so
            // the result is 0.
            if (short.TryParse(string.Format("{0}", value), NumberStyles.Any, null, out output))
                return output;
            return 0;
        }

        public static int ConvertToInt32(this object value)
        {
            int output;
            // The TryParse result is ignored because a failed parse leaves output at 0; with
            // NumberStyles.Any, "12.0" gives 12 but "12.5" gives 0.
            int.TryParse(string.Format("{0}", value), NumberStyles.Any, null, out output);
            return output;
        }

        public static long ConvertToInt64(this object value)
        {
            long output;
            if (long.TryParse(string.Format("{0}", value), NumberStyles.Any, null, out output))
                return output;
            return 0;
        }

        public static sbyte ConvertToSByte(this object value)
        {
            sbyte output;
            if (sbyte.TryParse(string.Format("{0}", value), NumberStyles.Any, null, out output))
                return output;
            return 0;
        }

        public static float ConvertToSingle(this object value)
        {
            float output;
            if (float.TryParse(string.Format("{0}", value), NumberStyles.Any, null, out output))
                return output;
            return 0;
        }

        public static ushort ConvertToUInt16(this object value)
        {
            ushort output;
            if (ushort.TryParse(string.Format("{0}", value), NumberStyles.Any, null, out output))
                return output;
            return 0;
        }

        public static uint ConvertToUInt32(this object value)
        {
            uint output;
            if (uint.TryParse(string.Format("{0}", value), NumberStyles.Any, null, out output))
                return output;
            return 0;
        }

        public static ulong ConvertToUInt64(this object value)
        {
            ulong output;
            if (ulong.TryParse(string.Format("{0}", value), NumberStyles.Any, null, out output))
                return output;
            return 0;
        }

        public static DateTime ConvertToDateTime(this object value)
        {
            DateTime output;
            // DateTime comparison uses ticks and ignores Kind, so a parsed local or unspecified
            // time is checked as-is against the UTC-kind bounds; unparseable text and anything
            // earlier collapse to the lower bound.
            if (!DateTime.TryParse(string.Format("{0}", value), out output) || output < DateTimeExtensions.MinValue)
            {
                return DateTimeExtensions.MinValue;
            }
            if (output > DateTimeExtensions.MaxValue)
            {
                return DateTimeExtensions.MaxValue;
            }
            return output;
        }

        public static string ConvertToShortDateString(this object value)
        {
            // The value is clamped first, so the out-of-range branches of the DateTime overload
            // never fire on this path, and the bounds themselves get culture formatting.
            return ConvertToShortDateString(ConvertToDateTime(value));
        }

        public static string ConvertToShortDateString(this DateTime datetime)
        {
            // Out-of-range dates get fixed literal strings instead of culture formatting.
            if (datetime < DateTimeExtensions.MinValue)
            {
                return DateTimeExtensions.MinValueShort;
            }
            if (datetime > DateTimeExtensions.MaxValue)
            {
                return DateTimeExtensions.MaxValueShort;
            }
            return datetime.ToShortDateString();
        }

        public static string ToUniversalShortDateString(this DateTime date)
        {
            // In a custom format "/" stands for the culture's date separator, so the output varies
            // by culture.
            return string.Format("{0:yyyy/MM/dd}", date);
        }

        public static string ToLocalShortDateString(this DateTime date)
        {
            return date.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
        }

        public static string ToISODateString(this DateTime date)
        {
            // Gives eight digits (year, month, day) with no separators.
            return date.ToString("yyyyMMdd");
        }
    }
}
