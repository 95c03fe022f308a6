/*
 * Supplies a display name from a resource string, by default from the ResourceSettings resources,
 * fetched through the shared manager cache on every read.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace MiveNia.Localization
{
	public class LocalizedDisplayNameAttribute : DisplayNameAttribute
	{
        private readonly string resourceName;
        private readonly string assemblyName;
        private readonly string typeName;

		public LocalizedDisplayNameAttribute(string resourceName, string assemblyName = "MiveNia.Localization", string typeName = "ResourceSettings")
		{
            this.resourceName = resourceName;
            this.assemblyName = assemblyName;
            this.typeName = typeName;
		}

		/// <summary>
		/// Replaces the empty base name entirely; an absent key gives null, not resourceName.
		/// </summary>
		public override String DisplayName
		{
			get
			{
                var manager = LocalizationResourceManagerCache.GetManager(assemblyName, typeName);
                return manager.GetString(resourceName);
			}
		}
	}
}
