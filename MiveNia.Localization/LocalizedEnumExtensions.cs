/*
 * Turns enum values into display text, either by a resource key named after each value or by an
 * EnumStringValueAttribute on its field, and falls back to ToString() when no text is found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Text;

namespace MiveNia.Localization
{
	public static class LocalizedEnumExtensions
	{
		/// <summary>
		/// Runs lazily: the manager is fetched on the first enumeration, then there is one lookup
		/// per item.
		/// </summary>
		public static IEnumerable<string> GetLocalizedNames(this IEnumerable enumValues, string assemblyName = "MiveNia.Localization", string typeName = "ResourceSettingDesc")
		{
			var rm = LocalizationResourceManagerCache.GetManager(assemblyName, typeName);
			foreach (var item in enumValues)
			{
				var displayName = rm.GetString(item.ToString());
				if (String.IsNullOrEmpty(displayName))
					yield return item.ToString();
				else
					yield return displayName;
			}
		}

		/// <summary>
		/// T must be a reference type, so enums arrive boxed; a combined flags value such as "A, B"
		/// matches no member and returns its ToString().
		/// </summary>
		public static string GetStringValue<T>(this T enumerationValue) where T:class
		{
			var type = enumerationValue.GetType();
			if(!type.IsEnum)
			{
				throw new ArgumentException("Enumeration Value Must Be Enum Type", "enumerationValue");
			}

			var memberInfo = type.GetMember(enumerationValue.ToString());

			if(memberInfo == null || memberInfo.Length == 0)
			{
				return enumerationValue.ToString();
			}

            var values = memberInfo[0].GetCustomAttributes(typeof(EnumStringValueAttribute), false);
			if (values == null || values.Length == 0)
			{
				return enumerationValue.ToString();
			}

            var stringValue = ((EnumStringValueAttribute)values[0]).Value;
			if(String.IsNullOrEmpty(stringValue))
			{
				return enumerationValue.ToString();
			}

			return stringValue;
		}
	}
}
