/*
 * Prepares one company when run as a job. It waits until the company's SQL Server passes a health
 * check, then runs the company initializer, then each integration initializer, one at a time. The
 * company name comes from the injected context, so that context must already be initialized.
 */
using Microsoft.Extensions.Logging;
using Polly;
using MiveNia.Exporter.Core.Integrations;
using MiveNia.Exporter.Core.Quartz;
using MiveNia.Exporter.Core.Sql;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MiveNia.Exporter.Core.Company
{
    public class CompanyInitializationJob : BaseJob
    {
        private readonly ICompanyInitializer _companyInitializer;
        private readonly ILogger<CompanyInitializationJob> _logger;
        private readonly ICompanyContext _companyContext;
        private readonly IEnumerable<IIntegrationInitializer> _integrationInitializers;
        private readonly ISqlServerHealthCheck _sqlServerHealthCheck;

        public CompanyInitializationJob(
            ILogger<CompanyInitializationJob> logger,
            ICompanyContext companyContext,
            ICompanyInitializer companyInitializer,
            IEnumerable<IIntegrationInitializer> integrationInitializers,
            ISqlServerHealthCheck sqlServerHealthCheck)
            : base(logger)
        {
            _logger = logger;
            _companyContext = companyContext;
            _companyInitializer = companyInitializer;
            _integrationInitializers = integrationInitializers;
            _sqlServerHealthCheck = sqlServerHealthCheck;
        }

        public override async Task Execute(CancellationToken cancellationToken = default)
        {
            var companyName = _companyContext.CompanyName;

            // The policy retries only on a false result and never stops on its own. It waits
            // 2^attempt seconds, capped at 32: attempts 1 to 5 wait 2, 4, 8, 16 and 32 seconds,
            // and every later attempt waits 32. An exception from the check is not handled by this
            // policy and ends the job, as cancellation does.
            var policy = Policy.HandleResult<bool>(false)
                .WaitAndRetryForeverAsync(
                    retryAttempt => TimeSpan.FromSeconds(Math.Min(Math.Pow(2, retryAttempt), 32)),
                    (_, retryAttempt, __) =>
                    {
                        if (retryAttempt == 1) //Just log the first message
                        {
                            _logger.LogWarning($"[{companyName}] unable to connect to database. Retrying...");
                        }
                    });

            await policy
                .ExecuteAsync(async token => (bool)await _sqlServerHealthCheck.CheckHealthAsync(_companyContext.CompanyOptions.ConnectionString, token).ConfigureAwait(false), cancellationToken)
                .ConfigureAwait(false);

            await _companyInitializer.InitializeAsync(companyName, cancellationToken).ConfigureAwait(false);

            // An exception from any initializer stops the loop, so the remaining integrations are
            // skipped for this run.
            foreach (var integrationInitializer in _integrationInitializers)
            {
                await integrationInitializer.InitializeAsync(companyName, cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
