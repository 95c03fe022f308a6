/*
 * Exposes a tag and the settable set of company options loaded from SQL.
 */
namespace MiveNia.Exporter.Core.Configuration.Sql
{
    public interface ISqlConfigurationProvider
    {
        string Tag { get; }
        CompanyOptionsDictionary Companies { get; set; }
    }
}
