/*
 * Lists the software products as SPSoftware and builds, on first use, a lookup from each product
 * to its modules' numbers and names. Mappings fills a static dictionary once and returns that same
 * instance on every later read, so any change a caller makes to it is seen by all callers.
 * LoadEnum supplies each inner dictionary by reading one enum's members.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MiveNia.Licensing.Data
{
    /// <summary>
    /// The values are not contiguous: 6, 13 to 20 and 26 to 28 are unassigned.
    /// </summary>
    public enum SPSoftware
    {
        MiveNiaGP = 1,
        MiveNiaSB = 2,

        DataCollection = 3,
        ShipTo = 4,
        CardControl = 5,

        MiveNiaMobileGP = 7,
        OutlookAddinGP = 8,
        OutlookAddinERP = 9,
        ShipCenter = 10,
        MobileBoards = 11,
        Additions = 12,

        MiveNiaMobileERP = 21,
        MiveNia_Web_GP = 22,
        MiveNia_Web_ERP = 23,
        Automation_Agent = 24,
        MiveNia_API_GP = 25,
        AnalyticsCloud = 29,
        Bridge = 30
    }

    public static class Map
    {
        #region Mappings

        /// <summary>
        /// Null until Mappings is first read; after that it holds the cached product-to-module
        /// table.
        /// </summary>
        private static Dictionary<SPSoftware, Dictionary<int, string>> _mappings;

        public static Dictionary<SPSoftware, Dictionary<int, string>> Mappings
        {
            get
            {
                if (_mappings != null)
                    return _mappings;

                // ShipTo and MiveNia_Web_GP/ERP share module enums with others; a product with no
                // entry here makes an indexer lookup throw KeyNotFoundException.
                _mappings = new Dictionary<SPSoftware, Dictionary<int, string>>();

                // Each of the 18 SPSoftware members is added exactly once; Dictionary.Add throws
                // ArgumentException if the same product is added twice.
                _mappings.Add(SPSoftware.MiveNiaGP,            LoadEnum<MiveNiaGPModules>());
                _mappings.Add(SPSoftware.MiveNiaSB,            LoadEnum<MiveNiaSBModules>());
                _mappings.Add(SPSoftware.DataCollection,        LoadEnum<DataCollectionModules>());
                _mappings.Add(SPSoftware.CardControl,           LoadEnum<CardControlModules>());
                _mappings.Add(SPSoftware.ShipTo,                LoadEnum<ShipToModules>());
                _mappings.Add(SPSoftware.MiveNiaMobileGP,      LoadEnum<MiveNiaMobileGPModules>());
                _mappings.Add(SPSoftware.MiveNiaMobileERP,     LoadEnum<MiveNiaMobileERPModules>());
                _mappings.Add(SPSoftware.OutlookAddinGP,        LoadEnum<OutlookAddinGPModules>());
                _mappings.Add(SPSoftware.OutlookAddinERP,       LoadEnum<OutlookAddinERPModules>());
                _mappings.Add(SPSoftware.ShipCenter,            LoadEnum<ShipCenterModules>());
                _mappings.Add(SPSoftware.MobileBoards,          LoadEnum<MobileBoardsModules>());
                _mappings.Add(SPSoftware.Additions,             LoadEnum<AdditionsModules>());
                // Both web products call LoadEnum separately, so they get equal but distinct inner
                // dictionaries.
                _mappings.Add(SPSoftware.MiveNia_Web_GP,       LoadEnum<MiveNia_Web_Modules>());
                _mappings.Add(SPSoftware.MiveNia_Web_ERP,      LoadEnum<MiveNia_Web_Modules>());
                _mappings.Add(SPSoftware.Automation_Agent,      LoadEnum<AutomationAgentModules>());
                _mappings.Add(SPSoftware.MiveNia_API_GP,       LoadEnum<MiveNiaAPIGPModules>());
                _mappings.Add(SPSoftware.AnalyticsCloud,        LoadEnum<AnalyticsCloudModules>());
                _mappings.Add(SPSoftware.Bridge,                LoadEnum<BridgeModules>());

                return _mappings;
            }
        }

        /// <summary>
        /// Builds a dictionary from each member's numeric value to its name; for example,
        /// DataCollectionModules.SUB_Essentials maps 200 to "SUB_Essentials". The constraint also
        /// admits non-enum types such as int, but Enum.GetValues then throws ArgumentException, and
        /// two members that share a value make Add throw.
        /// </summary>
        private static Dictionary<int, string> LoadEnum<T>() where T :  IComparable, IFormattable, IConvertible
        {
            var retval = new Dictionary<int, string>();

            Enum.GetValues(typeof(T)).Cast<T>().ToList()
                .ForEach(v => retval.Add(v.ToInt32(CultureInfo.CurrentCulture), v.ToString()));

            return retval;
        }
        #endregion
    }
}
