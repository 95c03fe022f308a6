/*
 * Defines the date bounds the conversion helpers clamp to, plus fixed literal short strings for
 * them; each getter builds a new UTC-kind DateTime on every call.
 */
using System;

namespace MiveNia.Utilities
{
    public static class DateTimeExtensions
    {
        public static DateTime MinValue
        {
            get
            {
                return DateTime.SpecifyKind(new DateTime(1900, 1, 1), DateTimeKind.Utc);
            }
        }

        public static string MinValueShort
        {
            get
            {
                return "1900/1/1";
            }
        }

        public static DateTime MaxValue
        {
            get
            {
                // Includes 23:59, so later times on that day exceed it.
                return new DateTime(2079, 6, 6, 23, 59, 00, DateTimeKind.Utc);
            }
        }

        public static string MaxValueShort
        {
            get
            {
                return "2079/6/6";
            }
        }
    }
}
