using System;
using System.Linq;
using System.Reflection;

namespace MiveNia.Exporter.Bridge.Models.Attributes
{
	/// <summary>
	/// Marks the properties that key a record in Business Central, in the given order.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class BusinessCentralKeyAttribute : Attribute
	{
		public BusinessCentralKeyAttribute(int order = 0)
		{
			Order = order;
		}

		public int Order { get; }

		public static string[] GetKeyNames(Type type)
		{
			return type
				.GetProperties()
				.Where(z => z.GetCustomAttribute<BusinessCentralKeyAttribute>() != null)
				.OrderBy(z => z.GetCustomAttribute<BusinessCentralKeyAttribute>()!.Order)
				.Select(z => z.Name)
				.ToArray();
		}
	}
}
