/*
 * Builds Analytics Cloud contexts for a named company outside a dependency-injection scope,
 * pairing a freshly created company context with the shared options monitor.
 */
using MiveNia.Exporter.AnalyticsCloud.UserSettings.Models.Configuration;
using MiveNia.Exporter.Core.Company;
using Microsoft.Extensions.Options;

namespace MiveNia.Exporter.AnalyticsCloud
{
    public class AnalyticsCloudContextFactory : IAnalyticsCloudContextFactory
    {
        private readonly IOptionsMonitor<AnalyticsCloudOptionsDictionary> _options;
        private readonly ICompanyContextFactory _contextFactory;

        public AnalyticsCloudContextFactory(IOptionsMonitor<AnalyticsCloudOptionsDictionary> options, ICompanyContextFactory contextFactory)
        {
            _options = options;
            _contextFactory = contextFactory;
        }

        public IAnalyticsCloudContext Create(string companyName)
        {
            // Each call returns a new context and nothing is cached, so repeated calls for one
            // company give separate instances.
            return new AnalyticsCloudContext(_contextFactory.Create(companyName), _options);
        }
    }
}
