using System;
using System.Reflection;

namespace MiveNia.Exporter.Bridge.Models.Attributes
{
	/// <summary>
	/// Marks a property that is written to its own sub-endpoint of the record after the main write.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class BCMediaEndpointAttribute : Attribute
	{
		public BCMediaEndpointAttribute(string endpoint)
		{
			Endpoint = endpoint;
		}

		public string Endpoint { get; }

		public static string GetEndpoint(PropertyInfo property)
		{
			return property.GetCustomAttribute<BCMediaEndpointAttribute>()?.Endpoint;
		}
	}
}
