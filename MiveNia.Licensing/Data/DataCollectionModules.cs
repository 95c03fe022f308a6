/*
 * Module numbers for the DataCollection product, loaded by Map under SPSoftware.DataCollection;
 * the numbers need not be contiguous, because LoadEnum keys each entry by its own value.
 */
using MiveNia.Localization;

namespace MiveNia.Licensing.Data
{
    public enum DataCollectionModules
    {
        #region MiveNia

        [EnumStringValue("LIC_Core", "MiveNia.Licensing", "ResourceStrings")]
        Core = 1,
        [EnumStringValue("LIC_Alpha", "MiveNia.Licensing", "ResourceStrings")]
        Alpha = 2,
        [EnumStringValue("LIC_Beta", "MiveNia.Licensing", "ResourceStrings")]
        Beta = 3,
        [EnumStringValue("LIC_DC_Mobile", "MiveNia.Licensing", "ResourceStrings")]
        Mobile = 4,
        [EnumStringValue("LIC_DC_Console", "MiveNia.Licensing", "ResourceStrings")]
        Console = 5,
        [EnumStringValue("LIC_DC_AdvancedConsole", "MiveNia.Licensing", "ResourceStrings")]
        AdvancedConsole=6,
        /// <summary>
        /// Map stores the member name WarehouseManagement for 7, even though its localization key
        /// says ExtendedWarehouse.
        /// </summary>
        [EnumStringValue("LIC_DC_ExtendedWarehouse", "MiveNia.Licensing", "ResourceStrings")]
        WarehouseManagement = 7,
        [EnumStringValue("LIC_DC_Desktop", "MiveNia.Licensing", "ResourceStrings")]
        Desktop = 8,

        /// <summary>
        /// The SUB_ members sit apart at 11 and 200, leaving 9, 10 and 12 to 199 unassigned.
        /// </summary>
        [EnumStringValue("LIC_DC_SUB_Warehouse", "MiveNia.Licensing", "ResourceStrings")]
        SUB_Warehouse = 11,

        [EnumStringValue("LIC_DC_SUB_Essentials", "MiveNia.Licensing", "ResourceStrings")]
        SUB_Essentials = 200
        #endregion
    }
}
