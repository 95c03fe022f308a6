/*
 * Defines SB module codes 1 to 3. Each is tagged with the shared LIC_Core, LIC_Alpha or LIC_Beta
 * resource key.
 */
using MiveNia.Localization;

namespace MiveNia.Licensing.Data
{
    public enum MiveNiaSBModules
    {
        [EnumStringValue("LIC_Core", "MiveNia.Licensing", "ResourceStrings")]
        Core = 1,
        [EnumStringValue("LIC_Alpha", "MiveNia.Licensing", "ResourceStrings")]
        Alpha = 2,
        [EnumStringValue("LIC_Beta", "MiveNia.Licensing", "ResourceStrings")]
        Beta = 3
    }
}
