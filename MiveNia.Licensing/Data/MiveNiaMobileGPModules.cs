/*
 * Defines the mobile GP module codes 1 to 10, each tagged with a resource key through
 * EnumStringValue. No member carries LicenseSubscription. Core, Alpha and Beta reuse the LIC_Core,
 * LIC_Alpha and LIC_Beta keys found in the other module enums.
 */
using MiveNia.Licensing.Attributes;
using MiveNia.Licensing.Misc;
using MiveNia.Localization;

namespace MiveNia.Licensing.Data
{
    public enum MiveNiaMobileGPModules
    {
        [EnumStringValue("LIC_Core", "MiveNia.Licensing", "ResourceStrings")]
        Core = 1,
        [EnumStringValue("LIC_Alpha", "MiveNia.Licensing", "ResourceStrings")]
        Alpha = 2,
        [EnumStringValue("LIC_Beta", "MiveNia.Licensing", "ResourceStrings")]
        Beta = 3,
        [EnumStringValue("LIC_SPM_SalesMonitor", "MiveNia.Licensing", "ResourceStrings")]
        SalesMonitor = 4,
        [EnumStringValue("LIC_SPM_CustomerLookup", "MiveNia.Licensing", "ResourceStrings")]
        CustomerLookup = 5,
        [EnumStringValue("LIC_SPM_InventoryLookup", "MiveNia.Licensing", "ResourceStrings")]
        InventoryLookup = 6,
        [EnumStringValue("LIC_SPM_SalesDocumentEntry", "MiveNia.Licensing", "ResourceStrings")]
        SalesDocumentEntry = 7,
        /// <summary>
        /// Members 1–7 match MiveNiaMobileERPModules in both value and key. Values 8–10 exist only
        /// here, so converting one of them to the ERP enum by number yields a value with no named
        /// member.
        /// </summary>
        [EnumStringValue("LIC_SPM_SalesDocumentLookup", "MiveNia.Licensing", "ResourceStrings")]
        SalesDocumentLookup = 8,
        [EnumStringValue("LIC_SPM_PurchaseOrderLookup", "MiveNia.Licensing", "ResourceStrings")]
        PurchaseOrderLookup = 9,
        [EnumStringValue("LIC_SPM_VendorLookup", "MiveNia.Licensing", "ResourceStrings")]
        VendorLookup = 10,
    }
}
