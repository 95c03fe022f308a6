/*
 * Defines ShipCenter module codes 1 to 3. Each carries the shared LIC_Core, LIC_Alpha or LIC_Beta
 * resource key, and none has a LicenseSubscription attribute.
 */
using MiveNia.Licensing.Attributes;
using MiveNia.Licensing.Misc;
using MiveNia.Localization;

namespace MiveNia.Licensing.Data
{
    public enum ShipCenterModules
    {
        [EnumStringValue("LIC_Core", "MiveNia.Licensing", "ResourceStrings")]
        Core = 1,
        [EnumStringValue("LIC_Alpha", "MiveNia.Licensing", "ResourceStrings")]
        Alpha = 2,
        [EnumStringValue("LIC_Beta", "MiveNia.Licensing", "ResourceStrings")]
        Beta = 3,
    }
}
