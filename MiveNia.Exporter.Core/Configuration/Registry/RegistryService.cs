/*
 * Windows-only helpers that read, write and delete values under HKEY_LOCAL_MACHINE. Each call
 * opens its own key and closes it in finally.
 */
using System.Runtime.Versioning;
using Microsoft.Win32;

namespace MiveNia.Exporter.Core.Configuration.Registry
{
    public class RegistryService : IRegistryService
    {
        [SupportedOSPlatform("windows")]
        public object GetValue(string subKeyName, string name, object valueIfEmpty = null)
        {
            var parent = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKeyName);
            // A missing key returns valueIfEmpty, the same as a missing value.
            if (parent == null)
                return valueIfEmpty;

            try
            {
                return parent.GetValue(name) ?? valueIfEmpty;
            }
            finally
            {
                parent.Close();
            }
        }

        [SupportedOSPlatform("windows")]
        public void SetValue(string subKeyName, string name, object value)
        {
            // Opens the key as writable, first creating it and any missing parents.
            var parent = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(subKeyName, true);
            try
            {
                parent.SetValue(name, value);
            }
            finally
            {
                parent.Close();
            }
        }

        [SupportedOSPlatform("windows")]
        public void DeleteSubKey(string subKeyName)
        {
            // DeleteSubKey throws if the key has subkeys or does not exist.
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKey(subKeyName);
        }
    }
}
