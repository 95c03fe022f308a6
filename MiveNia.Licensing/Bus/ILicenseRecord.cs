/*
 * Contracts for a license record that saves or deletes itself, and for a collection of such
 * records that loads, deletes and saves them by site ID and software ID.
 */
using System;
using System.Collections.Generic;

namespace MiveNia.Licensing.Bus
{
    public interface ILicenseRecord
    {
        string License { get; set; }
        int Software_ID { get; set; }
        int Module_ID { get; set; }
        int Quantity { get; set; }
        DateTime Expiration_Date { get; set; }
        string Version { get; set; }
        bool Validated { get; set; }
        string License_Key { get; set; }

        void Delete();
        void Save();

    }

    /// <summary>
    /// Enumerating the collection yields ILicenseRecord items, so it works directly with foreach
    /// and LINQ.
    /// </summary>
    public interface ILicenseRecord_Collection:IEnumerable<ILicenseRecord>
    {
        void Load(string siteID, int softwareID, int moduleID = -1);
        void Delete(string siteID, int softwareID, int moduleID = -1);

        void Save();

        ILicenseRecord AddNewRecord();
    }
}
