/*
 * Wraps the generated company RPC client so callers work with the app's company models instead of
 * protobuf messages. Each method builds one request, mapping inputs to DTOs with AutoMapper where
 * needed. It then awaits a single RPC and either maps the reply back to a model or returns its
 * fields as a tuple. No state is shared between calls beyond the injected client, mapper and
 * logger, so the methods can be called in any order.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using MiveNia.Exporter.Protobuf;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Models;

namespace MiveNia.Exporter.Web.Core.Features.CompanySelection.Clients;

public class CompanyClient : ICompanyClient
{
    private readonly CompanyRpcService.CompanyRpcServiceClient _companyClient;
    private readonly IMapper _mapper;
    private readonly ILogger<CompanyClient> _logger;

    public CompanyClient(
        ILogger<CompanyClient> logger,
        IMapper mapper,
        CompanyRpcService.CompanyRpcServiceClient companyClient)
    {
        _companyClient = companyClient;
        _mapper = mapper;
        _logger = logger;
    }

    /// <summary>
    /// Returns the reply's connected flag and error message as they are, without interpreting them.
    /// </summary>
    public async Task<(bool connected, string errorMessage)> TestConnectionAsync(NewCompany company)
    {
        var request = new TestConnectionRequest
        {
            Company = _mapper.Map<NewCompanyDTO>(company)
        };

        var response = await _companyClient.TestConnectionAsync(request);

        return (response.Connected, response.ErrorMessage);
    }

    public async Task<Company?> CreateCompanyAsync(NewCompany company)
    {
        var request = new CreateCompanyRequest
        {
            NewCompany = _mapper.Map<NewCompanyDTO>(company)
        };

        var response = await _companyClient.CreateCompanyAsync(request);

        // Mapping to a nullable Company lets a reply with no company come back as null.
        return _mapper.Map<Company?>(response.Company);
    }

    public async Task<IEnumerable<Company>> ListCompaniesAsync(CancellationToken cancellationToken = default)
    {
        _logger.LogDebug("Fetching companies...");
        var request = new ListCompaniesRequest();

        // Only this call forwards a cancellation token to the RPC.
        var response = await _companyClient.ListCompaniesAsync(request, cancellationToken: cancellationToken);

        return _mapper.Map<IEnumerable<Company>>(response.Companies);
    }

    public async Task<Company?> RefreshLicensesAsync(string companyName)
    {
        var request = new RefreshLicensesRequest
        {
            CompanyName = companyName,
        };
        var response = await _companyClient.RefreshLicensesAsync(request);
        return _mapper.Map<Company?>(response.Company);
    }

    public async Task<(string companyName, string errorMessage)> RemoveCompanyAsync(RemoveCompany company)
    {
        // Unlike the other methods, the whole request is mapped from the model, so the mapper
        // configuration must define how RemoveCompany becomes RemoveCompanyRequest.
        var request = _mapper.Map<RemoveCompanyRequest>(company);
        var response = await _companyClient.RemoveCompanyAsync(request);

        return (response.CompanyName, response.ErrorMessage);
    }

    public async Task<Company?> ReinitializeCompany(string companyName)
    {
        var request = new ReinitializeCompanyRequest
        {
            CompanyName = companyName,
        };

        var response = await _companyClient.ReinitializeCompanyAsync(request);

        return _mapper.Map<Company?>(response.Company);
    }
}
