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
        /// A plain Dictionary with no locking, so concurrent first calls for a new key can race on
        /// Add.
        /// </summary>
        private static Dictionary<string, ResourceManager> _cache = new Dictionary<string, ResourceManager>();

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
            _cache.Add(cacheKey, rm);

            return rm;
        }
    }
}
