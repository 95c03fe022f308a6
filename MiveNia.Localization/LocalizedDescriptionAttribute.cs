/*
 * Supplies a member description from a resource string instead of fixed text, looked up on each
 * read through the shared manager cache.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace MiveNia.Localization
{
	public class LocalizedDescriptionAttribute : DescriptionAttribute
	{
        private readonly string resourceName;
        private readonly string assemblyName;
        private readonly string typeName;

		public LocalizedDescriptionAttribute(string resourceName, string assemblyName = "MiveNia.Localization", string typeName = "ResourceSettingDesc")
		{
            this.resourceName = resourceName;
            this.assemblyName = assemblyName;
            this.typeName = typeName;
		}

		/// <summary>
		/// Replaces the base description entirely; a key absent from the resources gives null.
		/// </summary>
		public override String Description
		{
			get
			{
                var manager = LocalizationResourceManagerCache.GetManager(assemblyName, typeName);
                return manager.GetString(resourceName);
			}
		}
	}
}
