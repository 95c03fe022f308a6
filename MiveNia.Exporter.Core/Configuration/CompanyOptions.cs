/*
 * Per-company settings: a database connection string and a page size that defaults to 10000.
 */
namespace MiveNia.Exporter.Core.Configuration
{
    public class CompanyOptions
    {
        public string ConnectionString { get; set; } = string.Empty;
        public int PageSize { get; set; } = 10000;
    }
}
