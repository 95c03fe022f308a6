/*
 * Gives the current company's Bridge options by looking them up by company name in a monitored
 * options dictionary.
 */
using Microsoft.Extensions.Options;
using MiveNia.Exporter.Bridge.UserSettings.Models.Configuration;
using MiveNia.Exporter.Core.Company;
using MiveNia.Exporter.Core.Integrations;

namespace MiveNia.Exporter.Bridge;

public class BridgeContext : IntegrationContext<BridgeOptions>, IBridgeContext
{
    private readonly IOptionsMonitor<BridgeOptionsDictionary> _options;
    private readonly ICompanyContext _companyContext;

    public BridgeContext(ICompanyContext companyContext, IOptionsMonitor<BridgeOptionsDictionary> options)
        : base(companyContext)
    {
        _options = options;
        _companyContext = companyContext;
    }

    /// <summary>
    /// CurrentValue is read on every access, so a reloaded options dictionary is seen without
    /// creating a new context.
    /// </summary>
    public override BridgeOptions IntegrationOptions => _options.CurrentValue[_companyContext.CompanyName];
}
