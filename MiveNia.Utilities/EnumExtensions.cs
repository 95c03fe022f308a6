/*
 * Reads a TAttribute from an enum value's field, or returns a newly constructed TAttribute when
 * none is applied.
 */
using System;

namespace MiveNia.Utilities
{
    public static class EnumExtensions
    {
        public static TAttribute GetAttribute<TAttribute>(this Enum e) where TAttribute : class, new()
        {
            var attributes = e.GetType().GetField(e.ToString()).GetCustomAttributes(typeof(TAttribute), true);
            if (attributes.Length == 0)
                return new TAttribute();
            return attributes[0] as TAttribute;
        }
    }
}
