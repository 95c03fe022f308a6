/*
 * Treats a null Guid? and Guid.Empty alike, returning true for both.
 */
using System;

namespace MiveNia.Utilities
{
    public static class GuidExtensions
    {
        public static bool IsNullOrEmpty(this Guid? guid)
        {
            return guid.GetValueOrDefault() == Guid.Empty;
        }
    }
}
