/*
 * Turns a resource key into a component category name, passing the key to the base as its raw
 * category text.
 */
using System.ComponentModel;
using System.Text;

namespace MiveNia.Localization
{
	public class LocalizedCategoryAttribute : CategoryAttribute
	{
        private readonly string resourceName;
        private readonly string assemblyName;
        private readonly string typeName;

		public LocalizedCategoryAttribute(string resourceName, string assemblyName = "MiveNia.Localization", string typeName = "ResourceSettingCategory")
			: base(resourceName)
		{
            this.resourceName = resourceName;
            this.assemblyName = assemblyName;
            this.typeName = typeName;
		}

		/// <summary>
		/// Ignores value and looks up the stored key instead; a null result leaves the base showing
		/// resourceName itself.
		/// </summary>
		protected override string GetLocalizedString(string value)
		{
            var manager = LocalizationResourceManagerCache.GetManager(assemblyName, typeName);
            return manager.GetString(resourceName);
		}
	}
}
