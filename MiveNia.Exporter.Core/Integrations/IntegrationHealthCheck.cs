/*
 * Builds one health report across all configured companies and their integrations. For each
 * company in the current options, it records the company initializer's status under the company
 * name. It records each integration's status and health data under "company:integrationId". The
 * whole map is returned as the result data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using Microsoft.Extensions.Options;
using MiveNia.Exporter.Core.Company;
using MiveNia.Exporter.Core.Configuration;

namespace MiveNia.Exporter.Core.Integrations
{

    public class IntegrationHealthCheck : IHealthCheck
    {
        private readonly ICompanyInitializer _companyInitializer;
        private readonly IEnumerable<IIntegrationInitializer> _integrationInitializers;
        private readonly IOptionsMonitor<CompanyOptionsDictionary> _companies;

        public IntegrationHealthCheck(IOptionsMonitor<CompanyOptionsDictionary> companies, ICompanyInitializer companyInitializer, IEnumerable<IIntegrationInitializer> integrationInitializers)
        {
            this._companyInitializer = companyInitializer;
            this._integrationInitializers = integrationInitializers;
            this._companies = companies;
        }

        public async Task<HealthCheckResult> CheckHealthAsync(HealthCheckContext context, CancellationToken cancellationToken = default)
        {
            var dict = new Dictionary<string, object>();

            // Reads CurrentValue on each check, so companies added or removed by an options reload
            // appear on the next check. With no companies, the report is Healthy with empty data.
            foreach (var (companyName, _) in this._companies.CurrentValue)
            {
                var status = this._companyInitializer.GetStatus(companyName);
                if (status.StatusCode != StatusCode.Ok)
                {
                    dict.Add(companyName, HealthCheckResult.Unhealthy(status.StatusCode.ToString()));
                }
                else
                {
                    dict.Add(companyName, HealthCheckResult.Healthy());
                }

                foreach (var integration in this._integrationInitializers)
                {
                    var intStatus = integration.GetStatus(companyName);
                    // Integrations are queried one after another. Their data is fetched even when
                    // the status is not Ok, so the report still carries it.
                    var data = await integration.GetHealthCheckData(companyName).ConfigureAwait(false);

                    // A failing integration is recorded only as Degraded. For example, an
                    // integration never initialized for this company reports NotReady, and that
                    // alone does not make the overall result Unhealthy.
                    if (intStatus.StatusCode != StatusCode.Ok)
                    {
                        dict.Add($"{companyName}:{integration.Id}", HealthCheckResult.Degraded(intStatus.StatusCode.ToString(), data: data));
                    }
                    else
                    {
                        dict.Add($"{companyName}:{integration.Id}", HealthCheckResult.Healthy(data: data));
                    }
                }
            }

            // Only company-level failures were recorded as Unhealthy, so the overall status turns
            // Unhealthy exactly when some company's status is not Ok. Degraded entries leave it
            // Healthy.
            if (dict.Values.Any(z => ((HealthCheckResult)z).Status == HealthStatus.Unhealthy))
            {
                return HealthCheckResult.Unhealthy(data: dict);
            }

            return HealthCheckResult.Healthy(data: dict);
        }
    }
}
