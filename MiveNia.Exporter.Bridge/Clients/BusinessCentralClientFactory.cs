/*
 * Creates a new Business Central client for one company on every call. Each client gets a named
 * HTTP client, its own logger, a token cache and a bridge context. The injected factories are
 * stored once and shared by all the clients it creates.
 */
using System.Net.Http;
using Microsoft.Extensions.Logging;
using MiveNia.Exporter.Core.OAuth;
using MiveNia.Exporter.Core.OAuth.Models;
using MiveNia.Exporter.Core.Repositories;

namespace MiveNia.Exporter.Bridge.Clients;

public class BusinessCentralClientFactory : IBusinessCentralClientFactory
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILoggerFactory _loggerFactory;
    private readonly IBridgeContextFactory _contextFactory;
    private readonly IRepositoryFactory _repositoryFactory;

    public BusinessCentralClientFactory(
        IHttpClientFactory httpClientFactory,
        ILoggerFactory loggerFactory,
        IBridgeContextFactory contextFactory,
        IRepositoryFactory repositoryFactory)
    {
        _httpClientFactory = httpClientFactory;
        _loggerFactory = loggerFactory;
        _contextFactory = contextFactory;
        _repositoryFactory = repositoryFactory;
    }

    public IBusinessCentralClient Create(string companyName)
    {
        // The same company name selects both the OAuthToken repository behind the token cache and
        // the bridge context, so both are scoped to that company.
        return new BusinessCentralClient(
            _httpClientFactory.CreateClient(Integration.Id),
            _loggerFactory.CreateLogger<BusinessCentralClient>(),
            new AccessTokenCache(_loggerFactory.CreateLogger<AccessTokenCache>(), _repositoryFactory.Create<OAuthToken>(companyName)),
            _contextFactory.Create(companyName));
    }
}
