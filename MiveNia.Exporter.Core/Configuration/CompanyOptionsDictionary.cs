/*
 * Maps company names to their CompanyOptions. The Companies constant is the configuration section
 * name, "Companies".
 */
namespace MiveNia.Exporter.Core.Configuration
{
    public class CompanyOptionsDictionary : Dictionary<string, CompanyOptions>
    {
        public const string Companies = nameof(Companies);

        public CompanyOptionsDictionary() { }

        public CompanyOptionsDictionary(IEnumerable<KeyValuePair<string, CompanyOptions>> companies) : base(companies) { }
    }
}
