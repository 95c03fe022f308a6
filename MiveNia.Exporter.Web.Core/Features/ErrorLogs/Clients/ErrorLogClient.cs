/*
 * Fetches one page of error logs for an integration over gRPC, tagging every call with the company
 * name currently selected in the store, then maps the reply into the web layer's error log models
 * together with the reply's total count.
 */
using AutoMapper;
using Fluxor;
using MiveNia.Exporter.Protobuf;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;
using ErrorLog = MiveNia.Exporter.Web.Core.Features.ErrorLogs.Models.ErrorLog;

namespace MiveNia.Exporter.Web.Core.Features.ErrorLogs.Clients;

public class ErrorLogClient : IErrorLogClient
{
	private readonly ErrorLogRpcService.ErrorLogRpcServiceClient _client;
	private readonly IState<CompanySelectionState> _state;
	private readonly IMapper _mapper;

	public ErrorLogClient(ErrorLogRpcService.ErrorLogRpcServiceClient client,
		IState<CompanySelectionState> state,
		IMapper mapper)
	{
		_client = client;
		_state = state;
		_mapper = mapper;
	}

	private Grpc.Core.Metadata Headers
	{
		get
		{
			var headers = new Grpc.Core.Metadata();
			// The header is rebuilt on each access, so a call made after a new company selection
			// already carries the new name.
			headers.Add("company-id", _state.Value.SelectedCompanyName);

			return headers;
		}
	}

	public async Task<(IEnumerable<ErrorLog>, int)> ListErrorLogsAsync(string integrationId,
		string searchString,
		string sortColumn,
		bool sortAscending,
		int pageSize,
		int startIndex,
		CancellationToken cancellationToken = default)
	{
		var request = new ListErrorLogsRequest
        {
            Integration = integrationId,
			SearchString = searchString,
			SortColumn = sortColumn,
			SortAscending = sortAscending,
			PageSize = pageSize,
			StartIndex = startIndex
        };

        var response = await _client.ListErrorLogsAsync(request, Headers, cancellationToken: cancellationToken);

		var output = _mapper.Map<IEnumerable<ErrorLog>>(response.ErrorLogs);

		// Returns the reply's TotalSize alongside the page instead of counting the mapped logs.
		return (output, response.TotalSize);
	}
}
