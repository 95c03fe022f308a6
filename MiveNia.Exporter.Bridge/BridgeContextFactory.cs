/*
 * Builds a Bridge context for a named company by pairing a company context from the company
 * context factory with the shared options monitor; the context itself looks up the options later.
 */
using Microsoft.Extensions.Options;
using MiveNia.Exporter.Bridge.UserSettings.Models.Configuration;
using MiveNia.Exporter.Core.Company;

namespace MiveNia.Exporter.Bridge;

public class BridgeContextFactory : IBridgeContextFactory
{
    private readonly ICompanyContextFactory _companyContextFactory;
    private readonly IOptionsMonitor<BridgeOptionsDictionary> _options;

    public BridgeContextFactory(ICompanyContextFactory companyContextFactory, IOptionsMonitor<BridgeOptionsDictionary> options)
    {
        _companyContextFactory = companyContextFactory;
        _options = options;
    }

    public IBridgeContext Create(string companyName)
    {
        // Each call returns a new context; nothing is cached per company here.
        return new BridgeContext(_companyContextFactory.Create(companyName), _options);
    }
}
