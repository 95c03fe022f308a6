/*
 * Reads and saves Analytics Cloud settings over gRPC for the company selected in the Fluxor store.
 * Every call attaches a company-id header taken from that state, and AutoMapper converts between
 * the web model and the protobuf DTO in both directions. Get sends an empty request and maps the
 * returned settings; Save wraps the mapped input in a request and returns the server's reply
 * mapped back. No exceptions are caught here, so RPC failures reach the caller.
 */
using AutoMapper;
using Fluxor;
using Grpc.Core;
using Microsoft.Extensions.Logging;
using MiveNia.Exporter.AnalyticsCloud.Protobuf;
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Models;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;

namespace MiveNia.Exporter.AnalyticsCloud.Web.Features.Settings.Clients;

public class AnalyticsCloudSettingsClient : IAnalyticsCloudSettingsClient
{
    private readonly AnalyticsCloudSettingsRpcService.AnalyticsCloudSettingsRpcServiceClient _settingsClient;
    private readonly ILogger<AnalyticsCloudSettingsClient> _logger;
    private readonly IMapper _mapper;
    private readonly IState<CompanySelectionState> _companyState;

    public AnalyticsCloudSettingsClient(ILogger<AnalyticsCloudSettingsClient> logger, AnalyticsCloudSettingsRpcService.AnalyticsCloudSettingsRpcServiceClient settingsClient, IMapper mapper, IState<CompanySelectionState> companyState)
    {
        _settingsClient = settingsClient;
        _logger = logger;
        _mapper = mapper;
        _companyState = companyState;
    }

    /// <summary>
    /// Rebuilt on every access so a change of selected company applies to the next call.
    /// </summary>
    private Metadata Headers =>
        new()
        {
            { "company-id", _companyState.Value.SelectedCompanyName }
        };

    public async Task<AnalyticsCloudSettings> GetAnalyticsCloudSettingsAsync(CancellationToken cancellationToken = default)
    {
        _logger.LogDebug("Fetching AC settings...");
        
        var response = await _settingsClient.GetAnalyticsCloudSettingsAsync(new GetAnalyticsCloudSettingsRequest(), Headers, cancellationToken: cancellationToken);

        return _mapper.Map<AnalyticsCloudSettings>(response.Settings);
    }
    
    public async Task<AnalyticsCloudSettings> SaveAnalyticsCloudSettingsAsync(AnalyticsCloudSettings settings, CancellationToken cancellationToken = default)
    {
        var request = new SaveAnalyticsCloudSettingsRequest
        {
            Settings = _mapper.Map<AnalyticsCloudSettingsDTO>(settings)
        };
        
        var response = await _settingsClient.SaveAnalyticsCloudSettingsAsync(request, Headers, cancellationToken: cancellationToken);
        
        // Returns the settings the server sends back, not the input, so callers see the stored
        // result.
        return _mapper.Map<AnalyticsCloudSettings>(response.Settings);
    }
}
