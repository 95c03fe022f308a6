/*
 * Contract that creates an ISqlQueryProvider for any reference type T.
 */
namespace MiveNia.Exporter.Core.Sql;

public interface ISqlQueryProviderFactory
{
    ISqlQueryProvider<T> Create<T>() where T : class;
}
