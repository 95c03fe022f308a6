/*
 * Reads company connection strings from the subkeys of a key under HKEY_LOCAL_MACHINE and exposes
 * each one as Companies:<name>:ConnectionString. That layout binds to CompanyOptionsDictionary.
 * Load clears earlier data first, so a reload drops companies that were removed from the registry.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Win32;

namespace MiveNia.Exporter.Core.Configuration.Registry;

public class CompanyConfigurationProvider : ConfigurationProvider
{
    private readonly string _subKey;

    public CompanyConfigurationProvider(string subKey) => _subKey = subKey;

    public override void Load()
    {
        Data.Clear();

        // Off Windows the provider stays empty instead of failing.
        if (!OperatingSystem.IsWindows())
            return;

        // Any registry error is swallowed, and companies added before the error stay in Data.
        try
        {
            using var companiesRoot = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(_subKey);
            if (companiesRoot != null)
            {
                var companies = companiesRoot.GetSubKeyNames();
                foreach (var company in companies)
                {
                    using var companyOptions = companiesRoot.OpenSubKey(company);
                    // A company without a ConnectionString value is skipped, not the ones after it.
                    if (companyOptions?.GetValue("ConnectionString") is { } connectionString)
                        Data.Add(
                            "Companies:" + company + ":ConnectionString",
                            connectionString.ToString());        
                }
            }
        }
        catch { }
    }
}
