/*
 * Reads the text of an embedded resource from the application's own assemblies and caches each
 * lookup by resource name as an AsyncLazy, so concurrent requests for the same name share one read
 * and later requests reuse its result, including a null for a missing resource.
 */
using Nito.AsyncEx;
using System.Collections.Concurrent;
using System.Reflection;

namespace MiveNia.Exporter.Core.Utilities;

public class EmbeddedResourceReader : IEmbeddedResourceReader
{
    private readonly ConcurrentDictionary<string, AsyncLazy<string>> _cache;
    private readonly IEnumerable<Assembly> _assemblies;

    /// <summary>
    /// GetAssemblies runs once here, so assemblies loaded later are not searched; only those whose
    /// full name starts with MiveNia.Exporter are kept.
    /// </summary>
    public EmbeddedResourceReader() 
        : this(AppDomain.CurrentDomain.GetAssemblies().Where(z => z.FullName.StartsWith("MiveNia.Exporter")), new())
    {
    }

    public EmbeddedResourceReader(IEnumerable<Assembly> assemblies, ConcurrentDictionary<string, AsyncLazy<string>> cache)
    {
        _assemblies = assemblies;
        _cache = cache;
    }

    public async Task<string> GetEmbeddedResourceAsync(string resourceName, string valueIfResourceNotFound = null)
    {
        var value = await _cache.GetOrAdd(resourceName, (l) => new AsyncLazy<string>(async () =>
        {
            foreach (var assembly in _assemblies)
            {
                // Matches by substring, so the first name containing resourceName in the first
                // such assembly wins.
                var name = assembly.GetManifestResourceNames().FirstOrDefault(z => z.Contains(resourceName));

                if (!string.IsNullOrWhiteSpace(name))
                {
                    using var stream = assembly.GetManifestResourceStream(name);
                    using var reader = new StreamReader(stream);

                    return await reader.ReadToEndAsync().ConfigureAwait(false);
                }
            }

            return null;
        }));

        // A missing resource is cached as null, so each caller's own fallback applies. The
        // ArgumentException is thrown only when no assembly has a match and no fallback was supplied.
        return value ?? valueIfResourceNotFound ?? throw new ArgumentException($"{resourceName} doesn't exist.");
    }
}
