/*
 * Dictionary whose indexer returns default(T2) for missing keys, but only when called through this
 * type.
 */
using System.Collections.Generic;

namespace MiveNia.Utilities
{
    public class DefaultDictionary<T1, T2> : Dictionary<T1, T2>
    {
        public new T2 this[T1 key]
        {
            get
            {
                if (!ContainsKey(key)) return default(T2);
                return base[key];
            }
        }
    }
}
