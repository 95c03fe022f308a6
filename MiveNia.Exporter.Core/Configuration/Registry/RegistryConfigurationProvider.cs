/*
 * Copies each value directly under a HKLM subkey into configuration data, as text. Off Windows, or
 * when the subkey is absent, the provider stays empty.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Win32;

namespace MiveNia.Exporter.Core.Configuration.Registry;

public class RegistryConfigurationProvider : ConfigurationProvider
{
    private readonly string _subKey;

    public RegistryConfigurationProvider(string subKey) => _subKey = subKey;

    /// <summary>
    /// Value names become configuration keys exactly as written, with no section prefix.
    /// </summary>
    public override void Load()
    {
        // Clearing first means a reload drops values that were removed from the registry since the
        // last load.
        Data.Clear();

        if (!OperatingSystem.IsWindows())
            return;

        try
        {
            using var parent = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(_subKey);
            if (parent != null)
            {
                var keys = parent.GetValueNames();
                // An exception here ends the loop and is swallowed below, so the values added
                // before it are kept.
                foreach (var key in keys)
                    Data.Add(key, parent.GetValue(key).ToString());    
            }
        }
        catch { }
    }
}
