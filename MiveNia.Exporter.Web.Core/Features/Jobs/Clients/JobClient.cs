/*
 * Sends job list, pause and resume requests through the generated gRPC client and maps the
 * protobuf jobs to web models with AutoMapper. Every call reads the selected company from the
 * Fluxor CompanySelectionState at the moment it is made, so the client never has to be rebuilt
 * when the selection changes. Any RPC failure is thrown to the caller, which is JobEffects.
 */
using AutoMapper;
using Fluxor;
using MiveNia.Exporter.Protobuf;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;
using Job = MiveNia.Exporter.Web.Core.Features.Jobs.Models.Job;

namespace MiveNia.Exporter.Web.Core.Features.Jobs.Clients;

/// <summary>
/// Wraps the generated gRPC job client; every call names the selected company in the
/// "company-id" header.
/// </summary>
public class JobClient : IJobClient
{
    private readonly JobRpcService.JobRpcServiceClient _client;
    private readonly IState<CompanySelectionState> _state;
    private readonly IMapper _mapper;

    public JobClient(JobRpcService.JobRpcServiceClient client,
        IState<CompanySelectionState> state,
        IMapper mapper)
    {
        _client = client;
        _state = state;
        _mapper = mapper;
    }

    /// <summary>
    /// A new Metadata is built on each read, so each call carries the company selected at that
    /// moment. If nothing has been selected yet, the value sent is whatever SelectedCompanyName
    /// holds.
    /// </summary>
    private Grpc.Core.Metadata Headers => new Grpc.Core.Metadata { { "company-id", _state.Value.SelectedCompanyName } };

    public async Task<IEnumerable<Job>> ListJobsAsync(string integrationId, CancellationToken cancellationToken = default)
    {
        var response = await _client.ListJobsAsync(new ListJobsRequest { IntegrationId = integrationId }, Headers, cancellationToken: cancellationToken);

        // Maps the repeated protobuf field to Job models. JobGrid's FormatTime shows a missing
        // fire time as "-".
        return _mapper.Map<IEnumerable<Job>>(response.Jobs);
    }

    public async Task PauseJobAsync(string name, string group, CancellationToken cancellationToken = default)
    {
        // The response is discarded. Only a thrown exception signals failure.
        await _client.PauseJobAsync(new PauseJobRequest { Name = name, Group = group }, Headers, cancellationToken: cancellationToken);
    }

    public async Task ResumeJobAsync(string name, string group, CancellationToken cancellationToken = default)
    {
        await _client.ResumeJobAsync(new ResumeJobRequest { Name = name, Group = group }, Headers, cancellationToken: cancellationToken);
    }
}
