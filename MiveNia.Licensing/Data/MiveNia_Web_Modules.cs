/*
 * Defines web module codes 1 to 3 with the shared LIC_Core, LIC_Alpha and LIC_Beta keys. No member
 * is marked with LicenseSubscription.
 */
using MiveNia.Licensing.Misc;
using MiveNia.Localization;

namespace MiveNia.Licensing.Data
{
    public enum MiveNia_Web_Modules
    {
        [EnumStringValue("LIC_Core", "MiveNia.Licensing", "ResourceStrings")]
        Core = 1,
        [EnumStringValue("LIC_Alpha", "MiveNia.Licensing", "ResourceStrings")]
        Alpha = 2,
        [EnumStringValue("LIC_Beta", "MiveNia.Licensing", "ResourceStrings")]
        Beta = 3,
    }
}
