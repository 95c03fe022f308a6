using System;
using System.Reflection;

namespace MiveNia.Exporter.Bridge.Models.Attributes
{
	/// <summary>
	/// Names the Business Central endpoint of a model; company-scoped endpoints sit under
	/// companies({id})/.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class BCEndpointAttribute : Attribute
	{
		public BCEndpointAttribute(string endpoint, bool isCompanyScoped)
		{
			Endpoint = endpoint;
			IsCompanyScoped = isCompanyScoped;
		}

		public string Endpoint { get; }

		public bool IsCompanyScoped { get; }

		public static BCEndpointAttribute GetAttribute<T>()
		{
			return typeof(T).GetCustomAttribute<BCEndpointAttribute>()
				?? throw new ArgumentException("Type " + typeof(T).FullName + " must be decorated with " + typeof(BCEndpointAttribute).FullName);
		}
	}
}
