/*
 * Attribute carrying one integer, GpVersion, which defaults to 0; it may be placed on any target,
 * but at most once per target.
 */
using System;

namespace MiveNia.Utilities
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class RangeAttribute : Attribute
    {
        private int _gpVersion = 0;

        public RangeAttribute()
        {
        }

        public RangeAttribute(int gpVersion)
        {
            _gpVersion = gpVersion;
        }

        public int GpVersion
        {
            get { return _gpVersion; }
            set { _gpVersion = value; }
        }
    }
}
