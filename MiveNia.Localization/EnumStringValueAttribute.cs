/*
 * Attaches a resource key to an enum field; GetStringValue in LocalizedEnumExtensions reads Value
 * to get the localized text for that field.
 */
using System;
using System.Resources;
using System.Text;

namespace MiveNia.Localization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class EnumStringValueAttribute : Attribute
	{
		public EnumStringValueAttribute(string resourceName, string assemblyName = "MiveNia.Localization", string typeName = "ResourceStrings")
		{
			this.resourceName = resourceName;
			this.assemblyName = assemblyName;
			this.typeName = typeName;
		}

		public string Value
		{
			get
			{
                // Looked up on every read and never stored, so the text follows the current UI
                // culture.
                var manager = LocalizationResourceManagerCache.GetManager(assemblyName, typeName);
                return manager.GetString(resourceName);
			}
		}

        private readonly string resourceName;
        private readonly string assemblyName;
        private readonly string typeName;
	}

}
