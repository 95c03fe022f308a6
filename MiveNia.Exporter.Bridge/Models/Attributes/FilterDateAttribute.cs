using System;
using System.Linq;
using System.Reflection;

namespace MiveNia.Exporter.Bridge.Models.Attributes
{
	/// <summary>
	/// Marks the date column that the transaction export compares with StartDate.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class FilterDateAttribute : Attribute
	{
		public static string GetFilterDateColumnName<T>()
		{
			return typeof(T)
				.GetProperties()
				.FirstOrDefault(z => z.GetCustomAttribute<FilterDateAttribute>() != null)?.Name
				?? throw new ArgumentException("Type " + typeof(T).FullName + " must have a property decorated with " + typeof(FilterDateAttribute).FullName);
		}
	}
}
