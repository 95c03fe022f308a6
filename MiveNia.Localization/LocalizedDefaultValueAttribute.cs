/*
 * Makes a property's default value come from a resource string, looked up through the shared
 * manager cache on each read of Value.
 */
using System.ComponentModel;
using System.Text;

namespace MiveNia.Localization
{
	public class LocalizedDefaultValueAttribute : DefaultValueAttribute
	{
        private readonly string resourceName;
        private readonly string assemblyName;
        private readonly string typeName;

		public LocalizedDefaultValueAttribute(string resourceName, string assemblyName = "MiveNia.Localization", string typeName = "ResourceSettings")
			: base(resourceName)
		{
            this.resourceName = resourceName;
            this.assemblyName = assemblyName;
            this.typeName = typeName;
		}

		/// <summary>
		/// Returns a string or null, never the key passed to the base, so a missing resource gives
		/// a null default.
		/// </summary>
		public override object Value
		{
			get
			{
                var manager = LocalizationResourceManagerCache.GetManager(assemblyName, typeName);
                return manager.GetString(resourceName);
			}
		}
	}
}
