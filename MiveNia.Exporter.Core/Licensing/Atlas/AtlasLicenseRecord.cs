/*
 * Holds one license as plain settable properties. Records are created and listed by
 * AtlasLicenseConnector, and AtlasLicenseManager reads only the expiration date and module id when
 * deciding whether a company is licensed.
 */
using System;
using MiveNia.Licensing.Bus;

namespace MiveNia.Exporter.Core.Licensing.Atlas
{
    public class AtlasLicenseRecord : ILicenseRecord
    {
        public int Id { get; set; }

        public string License { get; set; }

        public int Software_ID { get; set; }

        public int Module_ID { get; set; }

        public int Quantity { get; set; }

        /// <summary>
        /// Compared with the current UTC time on each license check, so a record whose date has
        /// passed is ignored even while cached.
        /// </summary>
        public DateTime Expiration_Date { get; set; }

        public string Version { get; set; }

        public bool Validated { get; set; }

        public string License_Key { get; set; }

        [Obsolete("This method is a requirement from ILicenseRecord but isn't actually used in Atlas code.")]
        public void Delete()
        {
            throw new NotImplementedException();
        }

        [Obsolete("This method is a requirement from ILicenseRecord but isn't actually used in Atlas code.")]
        public void Save()
        {
            throw new NotImplementedException();
        }
    }
}
