/*
 * Calls the Bridge settings gRPC service for the company selected in the web app's Fluxor state
 * and converts the protobuf DTOs through AutoMapper. The headers are built again on every call, so
 * a change of the selected company applies to the next request without recreating the client. Each
 * method awaits one RPC and returns mapped results, and an exception from the call goes straight
 * to the caller.
 */
using AutoMapper;
using Fluxor;
using Grpc.Core;
using MiveNia.Exporter.Bridge.Protobuf;
using MiveNia.Exporter.Bridge.Web.Features.Settings.Models;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;

namespace MiveNia.Exporter.Bridge.Web.Features.Settings.Clients;

/// <summary>
/// Wraps the generated settings gRPC client; every call carries the selected company in the
/// <c>company-id</c> header and maps between protobuf DTOs and web models.
/// </summary>
public class BridgeSettingsClient : IBridgeSettingsClient
{
    private readonly BridgeSettingsRpcService.BridgeSettingsRpcServiceClient _settingsClient;
    private readonly IMapper _mapper;
    private readonly IState<CompanySelectionState> _companyState;

    public BridgeSettingsClient(BridgeSettingsRpcService.BridgeSettingsRpcServiceClient settingsClient, IMapper mapper, IState<CompanySelectionState> companyState)
    {
        _settingsClient = settingsClient;
        _mapper = mapper;
        _companyState = companyState;
    }

    private Metadata Headers =>
        new()
        {
            { "company-id", _companyState.Value.SelectedCompanyName }
        };

    public async Task<(BridgeSettings bridgeSettings, List<Company> companies, List<string> warnings)> GetBridgeSettingsAsync()
    {
        var response = await _settingsClient.GetBridgeSettingsAsync(new GetBridgeSettingsRequest(), Headers).ConfigureAwait(false);

        // Warnings are copied from the repeated protobuf field into a new list, while settings and
        // companies go through the mapper.
        return (_mapper.Map<BridgeSettings>(response.Settings), _mapper.Map<List<Company>>(response.Companies), response.Warnings.ToList());
    }

    public async Task<(BridgeSettings bridgeSettings, bool hasAccessToken)> SaveBridgeSettingsAsync(BridgeSettings bridgeSettings)
    {
        var request = new SaveBridgeSettingsRequest
        {
            Settings = _mapper.Map<BridgeSettingsDTO>(bridgeSettings)
        };

        var response = await _settingsClient.SaveBridgeSettingsAsync(request, Headers).ConfigureAwait(false);

        // The settings come back as the service returned them, not as they were sent, and they are
        // paired with the service's token check.
        return (_mapper.Map<BridgeSettings>(response.Settings), response.HasValidAccessToken);
    }

    public async Task<List<Company>> GetCompaniesAsync()
    {
        var response = await _settingsClient.GetCompaniesAsync(new GetCompaniesRequest(), Headers).ConfigureAwait(false);

        return _mapper.Map<List<Company>>(response.Companies);
    }
}
