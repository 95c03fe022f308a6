/*
 * Sends an event-history export request over gRPC for the company currently selected in the Fluxor
 * store. The form model is mapped by AutoMapper into the protobuf request and sent with a metadata
 * header carrying the selected company name. Nothing is returned, and RPC exceptions reach the
 * caller uncaught.
 */
using AutoMapper;
using Fluxor;
using Grpc.Core;
using MiveNia.Exporter.AnalyticsCloud.Protobuf;
using MiveNia.Exporter.AnalyticsCloud.Web.Features.Export.Models;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;

namespace MiveNia.Exporter.AnalyticsCloud.Web.Features.Export.Clients;

public class EventHistoryExportClient : IEventHistoryExportClient
{
    private readonly IMapper _mapper;
    private readonly EventHistoryRpcService.EventHistoryRpcServiceClient _client;
    private readonly IState<CompanySelectionState> _companyState;

    public EventHistoryExportClient(IMapper mapper, EventHistoryRpcService.EventHistoryRpcServiceClient client, IState<CompanySelectionState> companyState)
    {
        _mapper = mapper;
        _client = client;
        _companyState = companyState;
    }

    /// <summary>
    /// Built anew on each access, so every call carries whichever company is selected at that
    /// moment rather than the one selected at construction.
    /// </summary>
    private Metadata Headers =>
        new()
        {
            { "company-id", _companyState.Value.SelectedCompanyName }
        };
    
    public async Task ExportEventHistoryAsync(EventHistory eventHistory, CancellationToken cancellationToken = default)
    {
        var request = _mapper.Map<ExportEventHistoryRequest>(eventHistory);
        
        await _client.ExportEventHistoryAsync(request, Headers, cancellationToken: cancellationToken);
    }
}
