using AutoMapper;
using Grpc.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using MiveNia.Exporter.AnalyticsCloud.Protobuf;
using MiveNia.Exporter.AnalyticsCloud.UserSettings.Models.Db;
using MiveNia.Exporter.Core.Repositories;
using MiveNia.Exporter.Core.Utilities;

namespace MiveNia.Exporter.AnalyticsCloud.UserSettings
{
    /// <summary>
    /// Serves the selected company's Analytics Cloud settings over gRPC: reads them, and saves
    /// them and then initializes the integration or refreshes its authentication.
    /// </summary>
    public class AnalyticsCloudSettingsRpcService : Protobuf.AnalyticsCloudSettingsRpcService.AnalyticsCloudSettingsRpcServiceBase
    {
        private readonly ILogger<AnalyticsCloudSettingsRpcService> _logger;
        private readonly IAnalyticsCloudContext _integrationContext;
        private readonly IMapper _mapper;
        private readonly IRepository<AnalyticsCloudSettings> _repo;
        private readonly IDateTimeOffsetProvider _dateTimeOffsetProvider;
        private readonly IConfiguration _configuration;
        private readonly IAnalyticsCloudInitializer _initializer;

        public AnalyticsCloudSettingsRpcService(
            ILogger<AnalyticsCloudSettingsRpcService> logger,
            IAnalyticsCloudContext integrationContext,
            IMapper mapper,
            IRepository<AnalyticsCloudSettings> repo,
            IDateTimeOffsetProvider dateTimeOffsetProvider,
            IConfiguration configuration,
            IAnalyticsCloudInitializer initializer)
        {
            _logger = logger;
            _integrationContext = integrationContext;
            _mapper = mapper;
            _repo = repo;
            _dateTimeOffsetProvider = dateTimeOffsetProvider;
            _configuration = configuration;
            _initializer = initializer;
        }

        public override Task<GetAnalyticsCloudSettingsResponse> GetAnalyticsCloudSettings(GetAnalyticsCloudSettingsRequest request, ServerCallContext context)
        {
            return Task.FromResult(new GetAnalyticsCloudSettingsResponse
            {
                Settings = _mapper.Map<AnalyticsCloudSettingsDTO>(_integrationContext.IntegrationOptions),
            });
        }

        /// <summary>
        /// The current options are mapped first and the request on top, so the row keeps its id and
        /// sync interval. After the save the configuration is reloaded; an integration that is not
        /// Ok is initialized, an Ok one has its authentication refreshed with the new values.
        /// </summary>
        public override async Task<SaveAnalyticsCloudSettingsResponse> SaveAnalyticsCloudSettings(SaveAnalyticsCloudSettingsRequest request, ServerCallContext context)
        {
            var companyName = _integrationContext.CompanyName;

            var settings = _mapper.Map<AnalyticsCloudSettings>(_integrationContext.IntegrationOptions);
            _mapper.Map(request.Settings, settings);
            settings.ChangedOn = _dateTimeOffsetProvider.UtcNow;

            await _repo.SaveAsync(settings, cancellationToken: context.CancellationToken).ConfigureAwait(false);

            ((IConfigurationRoot)_configuration).Reload();

            if (_initializer.GetStatus(companyName).StatusCode == Core.StatusCode.Ok)
            {
                await _initializer.RefreshAuthenticationAsync(companyName, context.CancellationToken).ConfigureAwait(false);
            }
            else
            {
                await _initializer.InitializeAsync(companyName, context.CancellationToken).ConfigureAwait(false);
            }

            _logger.LogInformation("Saved Analytics Cloud Settings.");

            return new SaveAnalyticsCloudSettingsResponse
            {
                Settings = _mapper.Map<AnalyticsCloudSettingsDTO>(_integrationContext.IntegrationOptions),
            };
        }
    }
}
