/*
 * Holds the shared names used across the exporter, for example as the SQL connection
 * ApplicationName and as registry sub key paths built by compile-time string concatenation.
 */
namespace MiveNia.Exporter.Core
{
    public static class App
    {
        public const string ApplicationName = "MiveNia Exporter";
        public const string RegistryKey = "MiveNia.Exporter";
        public const string DllPrefix = "MiveNia.Exporter";
        public const string Schema = "spexp";

        public const string CompanySubKey = "SOFTWARE\\" + RegistryKey;
        public const string InstallerSubKey = "SOFTWARE\\Garveno\\" + ApplicationName;
    }
}
