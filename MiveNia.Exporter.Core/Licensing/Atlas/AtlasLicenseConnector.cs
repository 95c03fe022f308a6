/*
 * Collects license records in memory so they can be filled and then read back. Each AddNewRecord
 * call appends a fresh record and hands it out to be populated, and both enumerators walk the same
 * LicenseRecords list in insertion order.
 */
using MiveNia.Licensing.Bus;
using MiveNia.Licensing.Misc;
using System.Collections.Generic;

namespace MiveNia.Exporter.Core.Licensing.Atlas
{
    public class AtlasLicenseConnector : ILicenseRecord_Collection
    {
        public AtlasLicenseConnector()
        {
            LicenseRecords = new List<AtlasLicenseRecord>();
        }

        public List<AtlasLicenseRecord> LicenseRecords { get; }

        public void Load(string siteID, int softwareID, int moduleID = -1)
        {
        }

        /// <summary>
        /// The record joins the list before it is filled, so anything set on it afterwards shows up
        /// in LicenseRecords.
        /// </summary>
        public ILicenseRecord AddNewRecord()
        {
            var record = new AtlasLicenseRecord();
            LicenseRecords.Add(record);
            return record;
        }

        public void Save()
        {
        }

        public void Delete(string siteID, int softwareID, int moduleID = -1)
        {
        }

        public IEnumerator<ILicenseRecord> GetEnumerator()
        {
            return LicenseRecords.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return LicenseRecords.GetEnumerator();
        }
    }
}
