/*
 * Key names used to store values in a Quartz job data map.
 */
namespace MiveNia.Exporter.Core.Quartz
{
    public static class JobDataMapKeys
    {
        public const string Args = "args";
        public const string DisplayName = "displayName";
    }
}
