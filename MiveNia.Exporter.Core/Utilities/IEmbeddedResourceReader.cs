/*
 * Contract that reads an embedded resource as text, returning valueIfResourceNotFound when the
 * resource is missing.
 */
using System.Threading.Tasks;

namespace MiveNia.Exporter.Core.Utilities;

public interface IEmbeddedResourceReader
{
    Task<string> GetEmbeddedResourceAsync(string resourceName, string? valueIfResourceNotFound = null);
}
