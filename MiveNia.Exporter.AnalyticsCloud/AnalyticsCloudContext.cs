/*
 * Exposes the Analytics Cloud settings for one company, taking the company name from the supplied
 * company context and reading the per-company options dictionary from the options monitor.
 */
using MiveNia.Exporter.AnalyticsCloud.UserSettings.Models.Configuration;
using MiveNia.Exporter.Core.Company;
using MiveNia.Exporter.Core.Integrations;
using Microsoft.Extensions.Options;

namespace MiveNia.Exporter.AnalyticsCloud
{
    public class AnalyticsCloudContext : IntegrationContext<AnalyticsCloudOptions>, IAnalyticsCloudContext
    {
        private readonly IOptionsMonitor<AnalyticsCloudOptionsDictionary> _options;
        private readonly ICompanyContext _companyContext;

        public AnalyticsCloudContext(ICompanyContext companyContext, IOptionsMonitor<AnalyticsCloudOptionsDictionary> options) : base(companyContext)
        {
            _options = options;
            _companyContext = companyContext;
        }

        /// <summary>
        /// The lookup runs on every read, so it follows configuration reloads rather than a value
        /// captured at construction.
        /// </summary>
        public override AnalyticsCloudOptions IntegrationOptions => _options.CurrentValue[_companyContext.CompanyName];
    }
}
