/*
 * Single module of the AnalyticsCloud product, which Map loads as number 1 with the name "Vision".
 */
using MiveNia.Localization;

namespace MiveNia.Licensing.Data
{
    public enum AnalyticsCloudModules
    {
        #region AnalyticsCloud

        [EnumStringValue("LIC_Process_Performance", "MiveNia.Licensing", "ResourceStrings")]
        Vision = 1

        #endregion
    }
}
