/*
 * Defines ShipTo module codes 1–5 and 200. Each is tagged with a resource key. Only Core and
 * SUB_Essentials carry LicenseSubscription, and both use ConcurrentUser.
 */
using MiveNia.Licensing.Attributes;
using MiveNia.Licensing.Misc;
using MiveNia.Localization;

namespace MiveNia.Licensing.Data
{
    public enum ShipToModules
    {
        [LicenseSubscription(LicenseTypes.ConcurrentUser, false)]
        [EnumStringValue("LIC_Core", "MiveNia.Licensing", "ResourceStrings")]
        Core = 1,
        [EnumStringValue("LIC_Alpha", "MiveNia.Licensing", "ResourceStrings")]
        Alpha = 2,
        [EnumStringValue("LIC_Beta", "MiveNia.Licensing", "ResourceStrings")]
        Beta = 3,
        /// <summary>
        /// SUB_Fedex and SUB_UPS have a key but no subscription attribute.
        /// </summary>
        [EnumStringValue("LIC_SUB_Fedex", "MiveNia.Licensing", "ResourceStrings")]
        SUB_Fedex = 4,
        [EnumStringValue("LIC_SUB_UPS", "MiveNia.Licensing", "ResourceStrings")]
        SUB_UPS = 5,
        /// <summary>
        /// The value 200 and the member name match MiveNiaGPModules.SUB_Essentials, but the key
        /// here is LIC_SUB_Essentials, not LIC_SUB_COM_Essentials.
        /// </summary>
        [LicenseSubscription(LicenseTypes.ConcurrentUser, true)]
        [EnumStringValue("LIC_SUB_Essentials", "MiveNia.Licensing", "ResourceStrings")]
        SUB_Essentials = 200
    }
}
