/*
 * Hands out query providers for any reference type, each sharing one embedded-resource reader. A
 * new provider is built on every call, so Key and OrderBy metadata is read again each time.
 */
using MiveNia.Exporter.Core.Utilities;

namespace MiveNia.Exporter.Core.Sql
{
    public class SqlQueryProviderFactory : ISqlQueryProviderFactory
    {
        private readonly IEmbeddedResourceReader _embeddedResourceReader;

        public SqlQueryProviderFactory(IEmbeddedResourceReader embeddedResourceReader)
        {
            _embeddedResourceReader = embeddedResourceReader;
        }

        public ISqlQueryProvider<T> Create<T>()
            where T : class
        {
            return new SqlQueryProvider<T>(_embeddedResourceReader);
        }
    }
}
