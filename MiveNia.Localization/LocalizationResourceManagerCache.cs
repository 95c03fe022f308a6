using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace MiveNia.Localization
{
    /// <summary>
    /// One ResourceManager per assembly and type pair, shared by all localized attributes and enum
    /// helpers.
    /// </summary>
    public static class LocalizationResourceManagerCache
    {
        /// <summary>
        /// Concurrent first calls for a new key may each build a manager, but only the first one
        /// added is kept and returned.
        /// </summary>
        private static ConcurrentDictionary<string, ResourceManager> _cache = new ConcurrentDictionary<string, ResourceManager>();

        public static ResourceManager GetManager(string assemblyName, string typeName)
        {
            // Joined with ";" so that for example "A" with "B.C" and "A.B" with "C" give different
            // keys.
            var cacheKey = string.Join(";", new[] { assemblyName, typeName });
            ResourceManager rm;
            if (_cache.TryGetValue(cacheKey, out rm))
            {
                return rm;
            }

            var qualifiedTypeName = string.Format("{0}.{1}", assemblyName, typeName);
            // The resource base name is the assembly name plus the type name, so resources must
            // live under a namespace equal to the assembly name.
            rm = new ResourceManager(qualifiedTypeName, Assembly.Load(assemblyName));
            return _cache.GetOrAdd(cacheKey, rm);
        }
    }
}
