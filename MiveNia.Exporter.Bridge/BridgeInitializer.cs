/*
 * Registers the Bridge integration under the id "bridge" and manages its OAuth token lifecycle and
 * recurring jobs for each company. RefreshAuthenticationImplAsync reads the company's stored
 * tokens filtered by this id and exchanges the refresh token through the Business Central client.
 * It then saves the new access and refresh tokens and schedules the next refresh through
 * ScheduleAuthRefreshJobAsync. That helper replaces any pending AuthRefreshJob for the company
 * before scheduling a new one. ScheduleJobsAsync sets up the Bridge jobs on fixed intervals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using Quartz;

using MiveNia.Exporter.Bridge.Clients;
using MiveNia.Exporter.Bridge.Quartz;
using MiveNia.Exporter.Bridge.UserSettings.Models.Configuration;
using MiveNia.Exporter.Core;
using MiveNia.Exporter.Core.Configuration;
using MiveNia.Exporter.Core.FluentMigrator;
using MiveNia.Exporter.Core.Integrations;
using MiveNia.Exporter.Core.Licensing;
using MiveNia.Exporter.Core.OAuth.Models;
using MiveNia.Exporter.Core.Quartz;
using MiveNia.Exporter.Core.Repositories;
using MiveNia.Exporter.Core.Sql;
using MiveNia.Exporter.Core.Utilities;

namespace MiveNia.Exporter.Bridge;

public class BridgeInitializer : IntegrationInitializer, IBridgeInitializer
{
    private readonly IOptionsMonitor<BridgeOptionsDictionary> _optionsDictionary;
    private readonly IRepositoryFactory _repositoryFactory;
    private readonly IBusinessCentralClientFactory _clientFactory;
    private readonly IDateTimeOffsetProvider _dateTimeOffsetProvider;

    public BridgeInitializer(
        ILogger<IntegrationInitializer> logger,
        IOptionsMonitor<CompanyOptionsDictionary> companies,
        IMigrationRunnerFactory migrationRunnerFactory,
        IConfiguration configuration,
        ISchedulerFactory schedulerFactory,
        IOptionsMonitor<BridgeOptionsDictionary> optionsDictionary,
        ILicenseManager licenseManager,
        IRepositoryFactory repositoryFactory,
        IBusinessCentralClientFactory clientFactory,
        IDateTimeOffsetProvider dateTimeOffsetProvider)
        : base(logger, companies, migrationRunnerFactory, configuration, schedulerFactory, licenseManager)
    {
        _optionsDictionary = optionsDictionary;
        _repositoryFactory = repositoryFactory;
        _clientFactory = clientFactory;
        _dateTimeOffsetProvider = dateTimeOffsetProvider;
    }

    /// <summary>
    /// This id filters the OAuth token rows, is stamped on newly created tokens and forms part of
    /// every job group name, so changing it orphans existing tokens and jobs.
    /// </summary>
    public override string Id => "bridge";

    public override string DisplayName => "Bridge";

    public override Task<Dictionary<string, object>> GetHealthCheckData(string companyName)
    {
        // No health data is reported for this integration; callers receive a completed task
        // holding null.
        return Task.FromResult<Dictionary<string, object>>(null);
    }

    protected override async Task<OperationResult<StatusCode>> RefreshAuthenticationImplAsync(string companyName, CancellationToken cancellationToken = default)
    {
        try
        {
            var tokenRepo = _repositoryFactory.Create<OAuthToken>(companyName);
            var bcClient = _clientFactory.Create(companyName);

            var by = new SqlWhere("Integration", "=", Id);
            var tokens = await tokenRepo.ReadAsync(by, cancellationToken: cancellationToken).ConfigureAwait(false);
            // With no refresh token stored, the method returns NotAuthenticated and schedules no
            // retry.
            var refreshToken = tokens.Find(token => token.TokenType == OAuthTokenType.Refresh);

            if (refreshToken == null)
            {
                return OperationResult.GetFailureResult(
                    StatusCode.NotAuthenticated,
                    message: null);
            }

            var result = await bcClient.RefreshAccessTokenAsync(refreshToken.Token, cancellationToken).ConfigureAwait(false);
            if (!result.Succeeded)
            {
                // An "invalid_grant" message returns without rescheduling, so refreshing stops
                // until a new refresh token is stored.
                if (!result.Message.Contains("invalid_grant"))
                {
                    // The refresh token is still valid, but some other error occurred.
                    // Schedule another try.
                    await ScheduleAuthRefreshJobAsync(companyName, cancellationToken: cancellationToken).ConfigureAwait(false);
                }

                return OperationResult.GetFailureResult(
                    StatusCode.NotAuthenticated,
                    message: null);
            }

            var authResponse = result.Result;

            var utcNow = _dateTimeOffsetProvider.UtcNow;
            // If no access token row exists yet, a new one is built for this integration, and the
            // save below adds it.
            var accessToken = tokens.Find(token => token.TokenType == OAuthTokenType.Access) ?? new OAuthToken
            {
                Integration = Id,
                TokenType = OAuthTokenType.Access,
            };

            accessToken.Token = authResponse.AccessToken;
            // ExpiresIn is in seconds; for example, 3600 at 12:00 UTC gives an expiration of 13:00
            // UTC.
            accessToken.ExpirationTime = utcNow.AddSeconds(authResponse.ExpiresIn);
            accessToken.ChangedOn = utcNow;
            
            refreshToken.Token = authResponse.RefreshToken;
            // The refresh token is stored with no expiration time; only the access token expiry
            // drives scheduling.
            refreshToken.ExpirationTime = null;
            refreshToken.ChangedOn = utcNow;
            
            await tokenRepo.SaveAsync(accessToken, cancellationToken: cancellationToken).ConfigureAwait(false);
            await tokenRepo.SaveAsync(refreshToken, cancellationToken: cancellationToken).ConfigureAwait(false);

            // Refresh with a 10-minute leeway before the access token expires.
            await ScheduleAuthRefreshJobAsync(companyName, accessToken.ExpirationTime.Value.AddMinutes(-10), cancellationToken).ConfigureAwait(false);

            return OperationResult.GetSuccessResult(StatusCode.Ok);
        }
        catch (Exception exception)
        {
            // Schedule another try.
            await ScheduleAuthRefreshJobAsync(companyName, cancellationToken: cancellationToken).ConfigureAwait(false);

            return OperationResult.GetResultForException(StatusCode.NotAuthenticated, exception);
        }
    }

    /// <summary>
    /// The job key is reused for each company and integration pair, so scheduling is preceded by
    /// deleting any existing job with that key. Deleting it also removes its trigger, which
    /// prevents a duplicate-key failure.
    /// </summary>
    private async Task ScheduleAuthRefreshJobAsync(string companyName, DateTimeOffset? preferredStartTime = default, CancellationToken cancellationToken = default)
    {
        var scheduler = await _schedulerFactory.GetFirstSchedulerAsync(cancellationToken).ConfigureAwait(false);
        var refreshKey = new JobKey("AuthRefreshJob", $"{companyName}:{Id}");
        var existingJob = await scheduler.CheckExists(refreshKey, cancellationToken).ConfigureAwait(false);
        if (existingJob)
        {
            await scheduler.DeleteJob(refreshKey, cancellationToken).ConfigureAwait(false);
        }

        var utcNow = _dateTimeOffsetProvider.UtcNow;
        // The preferred time is used only if it is strictly after now; null or past values become
        // now plus one minute.
        var startTime = preferredStartTime is { } preferred && preferred > utcNow
            ? preferred
            : utcNow.AddMinutes(1);

        var job = JobBuilder.Create<AuthRefreshJob>()
            .WithIdentity(refreshKey)
            .UsingJobData("displayName", "Auth Refresh")
            .StoreDurably()
            .Build();

        // The trigger shares the job's name and group, and a simple schedule with no repeat count
        // fires exactly once at startTime.
        var trigger = TriggerBuilder.Create()
            .WithIdentity("AuthRefreshJob", $"{companyName}:{Id}")
            .WithSimpleSchedule()
            .StartAt(startTime)
            .Build();

        await scheduler.ScheduleJob(job, trigger, cancellationToken).ConfigureAwait(false);
    }

    protected override async Task ScheduleJobsAsync(IScheduler scheduler, string companyName, CancellationToken cancellationToken = default)
    {
        // The company's options entry is only looked up here and its value is discarded, so any
        // failure of that lookup stops scheduling before any job is created.
        _ = _optionsDictionary.CurrentValue[companyName];

        // Both schedules repeat forever, one every 10 minutes and one every 60 seconds, under the
        // same company and integration group used by the refresh job.
        await scheduler.ScheduleBridgeJobs(
            $"{companyName}:{Id}",
            config => config.WithIntervalInMinutes(10).RepeatForever(),
            config => config.WithIntervalInSeconds(60).RepeatForever(),
            cancellationToken).ConfigureAwait(false);
    }
}
