/*
 * Reads, writes and deletes values under named registry sub keys, with a fallback value for empty
 * reads.
 */
namespace MiveNia.Exporter.Core.Configuration.Registry
{
    public interface IRegistryService
    {
        object GetValue(string subKeyName, string name, object valueIfEmpty = null);
        void SetValue(string subKeyName, string name, object value);
        void DeleteSubKey(string subKeyName);
    }
}
