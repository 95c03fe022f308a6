/*
 * Serves gRPC calls that read and save the bridge settings and list Business Central companies.
 * Each call reads the shared integration context and asks the initializer for the company's
 * status. Saving runs in a fixed order: revoke authentication if credentials changed, merge the
 * stored row, current options and request, save, reload configuration, then initialize if the
 * status is not Ok. The reload comes before initialization, so initialization runs with the new
 * values. Company lists come from the Business Central client through one private helper.
 */
using AutoMapper;

using Grpc.Core;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

using MiveNia.Exporter.Bridge.Clients;
using MiveNia.Exporter.Bridge.Protobuf;
using MiveNia.Exporter.Bridge.UserSettings.Models;
using MiveNia.Exporter.Bridge.UserSettings.Models.Db;
using MiveNia.Exporter.Core.Repositories;
using MiveNia.Exporter.Core.Sql;
using MiveNia.Exporter.Core.Utilities;

namespace MiveNia.Exporter.Bridge.UserSettings
{
    public class BridgeSettingsRpcService : Protobuf.BridgeSettingsRpcService.BridgeSettingsRpcServiceBase
    {
        private readonly IBridgeContext _integrationContext;
        private readonly IMapper _mapper;
        private readonly IBusinessCentralClient _client;
        private readonly IRepository<BridgeSettings> _repo;
        private readonly IDateTimeOffsetProvider _dateTimeOffsetProvider;
        private readonly IConfiguration _configuration;
        private readonly ILogger<BridgeSettingsRpcService> _logger;
        private readonly IBridgeInitializer _initializer;

        public BridgeSettingsRpcService(
            ILogger<BridgeSettingsRpcService> logger,
            IBridgeContext integrationContext,
            IMapper mapper,
            IBusinessCentralClient client,
            IRepository<BridgeSettings> repo,
            IDateTimeOffsetProvider dateTimeOffsetProvider,
            IConfiguration configuration,
            IBridgeInitializer initializer)
        {
            _integrationContext = integrationContext;
            _mapper = mapper;
            _client = client;
            _repo = repo;
            _dateTimeOffsetProvider = dateTimeOffsetProvider;
            _configuration = configuration;
            _logger = logger;
            _initializer = initializer;
        }

        /// <summary>
        /// Settings are always returned. Companies are added only when the status allows calling
        /// Business Central.
        /// </summary>
        public override async Task<GetBridgeSettingsResponse> GetBridgeSettings(GetBridgeSettingsRequest request, ServerCallContext context)
        {
            var response = new GetBridgeSettingsResponse
            {
                Settings = _mapper.Map<BridgeSettingsDTO>(_integrationContext.IntegrationOptions),
            };

            // NotReady and NotAuthenticated skip the company call. Every other status code, Ok
            // included, falls to default and tries it.
            switch (_initializer.GetStatus(_integrationContext.CompanyName).StatusCode)
            {
                case Core.StatusCode.NotReady:
                case Core.StatusCode.NotAuthenticated:
                    break;

                default:
                    try
                    {
                        foreach (var company in await GetCompaniesAsync(context.CancellationToken).ConfigureAwait(false))
                        {
                            response.Companies.Add(_mapper.Map<BusinessCentralCompanyDTO>(company));
                        }
                    }
                    catch (Exception ex)
                    {
                        response.Warnings.Add("Failed to load companies.");

                        _logger.LogWarning(ex, "Failed to load companies.");
                    }
                    break;
            }

            return response;
        }

        public override async Task<SaveBridgeSettingsResponse> SaveBridgeSettings(SaveBridgeSettingsRequest request, ServerCallContext context)
        {
            // Captured before anything changes, so the comparisons below use the old tenant even
            // after the revoke and the save.
            var currentTenantId = _integrationContext.IntegrationOptions.TenantId;

            // Revoke runs only when the status is currently Ok and any one of tenant, client id or
            // secret differs. For example, the same tenant and client with a new secret still
            // revokes.
            if (_initializer.GetStatus(_integrationContext.CompanyName).StatusCode == Core.StatusCode.Ok)
            {
                var currentClientId = _integrationContext.IntegrationOptions.ClientId;
                var currentClientSecret = _integrationContext.IntegrationOptions.ClientSecret;

                if (currentTenantId != request.Settings.TenantId || currentClientId != request.Settings.ClientId || currentClientSecret != request.Settings.ClientSecret)
                {
                    await _initializer.RevokeAuthenticationAsync(_integrationContext.CompanyName, context.CancellationToken).ConfigureAwait(false);
                }
            }

            var settings = new BridgeSettings();

            // Guid.Parse throws FormatException for text that is not a GUID. When the Id equals
            // the default Guid, the lookup is skipped and the new instance is used.
            if (Guid.Parse(request.Settings.Id) != default)
            {
                var sqlWhere = new SqlWhere("Id", "=", request.Settings.Id);

                // If no row matches the Id, the fresh instance is kept.
                settings = (await _repo.ReadAsync(sqlWhere).ConfigureAwait(false)).FirstOrDefault() ?? settings;
            }

            // Order matters: current options fill every field first, then the request overwrites
            // them. The profile ignores Scheme, HostName, ApiVersion, ConnectorPath,
            // ConnectorVersion and ChangedOn from the request, so those keep the option values.
            _mapper.Map(_integrationContext.IntegrationOptions, settings);
            _mapper.Map(request.Settings, settings);

            // A tenant change clears CompanyId, so a company picked under the previous tenant is
            // not carried over.
            if (currentTenantId != request.Settings.TenantId)
            {
                settings.CompanyId = string.Empty;
            }

            settings.ChangedOn = _dateTimeOffsetProvider.UtcNow;

            // Saved before the configuration reload on the next statement.
            await _repo.SaveAsync(settings).ConfigureAwait(false);

            ((IConfigurationRoot)_configuration).Reload();

            // Status is read again here: it is not Ok after a revoke or on first setup,
            // so initialization runs with the reloaded settings.
            if (_initializer.GetStatus(_integrationContext.CompanyName).StatusCode != Core.StatusCode.Ok)
            {
                await _initializer.InitializeAsync(_integrationContext.CompanyName, context.CancellationToken).ConfigureAwait(false);
            }

            _logger.LogInformation("Saved Intelligence Settings.");

            // HasValidAccessToken reads the status after any initialization above, so it shows
            // whether that initialization reached Ok.
            var response = new SaveBridgeSettingsResponse
            {
                Settings = _mapper.Map<BridgeSettingsDTO>(_integrationContext.IntegrationOptions),
                HasValidAccessToken = _initializer.GetStatus(_integrationContext.CompanyName).StatusCode == Core.StatusCode.Ok,
            };

            return response;
        }

        public override async Task<GetCompaniesResponse> GetCompanies(GetCompaniesRequest request, ServerCallContext context)
        {
            var response = new GetCompaniesResponse();

            // Unlike GetBridgeSettings, there is no status check or catch here, so a client
            // failure reaches the gRPC caller as an exception.
            foreach (var company in await GetCompaniesAsync(context.CancellationToken).ConfigureAwait(false))
            {
                response.Companies.Add(_mapper.Map<BusinessCentralCompanyDTO>(company));
            }

            return response;
        }

        private async Task<List<Company>> GetCompaniesAsync(CancellationToken cancellationToken = default)
        {
            // Only these three fields are requested, so SystemVersion stays null on the returned
            // companies.
            var select = new string[]
            {
                "Id",
                "Name",
                "DisplayName",
            };

            var companies = await _client
                .ReadAsync<Company>(select, cancellationToken: cancellationToken)
                .ConfigureAwait(false);

            // Throw is called on failure, so Result is returned only from a successful read.
            if (!companies.Succeeded)
            {
                companies.Throw();
            }

            return companies.Result;
        }
    }
}
