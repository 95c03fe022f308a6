using MiveNia.Licensing.Attributes;
using MiveNia.Licensing.Misc;
using MiveNia.Localization;

namespace MiveNia.Licensing.Data
{
    /// <summary>
    /// Mobile ERP module codes. Values 1 to 7 match the same-named members of
    /// MiveNiaMobileGPModules, and no member here is marked as a subscription.
    /// </summary>
    public enum MiveNiaMobileERPModules
    {
        [EnumStringValue("LIC_Core", "MiveNia.Licensing", "ResourceStrings")]
        Core = 1,
        [EnumStringValue("LIC_Alpha", "MiveNia.Licensing", "ResourceStrings")]
        Alpha = 2,
        [EnumStringValue("LIC_Beta", "MiveNia.Licensing", "ResourceStrings")]
        Beta = 3,
        /// <summary>
        /// Reuses the LIC_SPM_ display keys that the Mobile GP enum also uses, so both products
        /// show identical names.
        /// </summary>
        [EnumStringValue("LIC_SPM_SalesMonitor", "MiveNia.Licensing", "ResourceStrings")]
        SalesMonitor = 4,
        [EnumStringValue("LIC_SPM_CustomerLookup", "MiveNia.Licensing", "ResourceStrings")]
        CustomerLookup = 5,
        [EnumStringValue("LIC_SPM_InventoryLookup", "MiveNia.Licensing", "ResourceStrings")]
        InventoryLookup = 6,
        [EnumStringValue("LIC_SPM_SalesDocumentEntry", "MiveNia.Licensing", "ResourceStrings")]
        SalesDocumentEntry = 7,
    }
}
