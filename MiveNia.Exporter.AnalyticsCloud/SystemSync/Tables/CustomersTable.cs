/*
 * Maps one customer row for GpTableSystemSyncJob, which sends the class name CustomersTable as the
 * table name. Renaming the class changes what the API receives.
 */
using MiveNia.Exporter.Core.Sql.Attributes;

namespace MiveNia.Exporter.AnalyticsCloud.SystemSync.Tables
{
    /// <summary>
    /// A GP customer (RM00101), as read by Load.CustomersTable.sql.
    /// </summary>
    public class CustomersTable
    {
        /// <summary>
        /// This is the only key, so pages are ordered by CUSTNMBR alone.
        /// </summary>
        [Key]
        public string CUSTNMBR { get; set; }

        public string CUSTNAME { get; set; }

        public string CUSTCLAS { get; set; }

        public string SLPRSNID { get; set; }

        public string SALSTERR { get; set; }

        public string CITY { get; set; }

        public string STATE { get; set; }

        public string COUNTRY { get; set; }

        public short INACTIVE { get; set; }

        public short HOLD { get; set; }

        public DateTime CREATDDT { get; set; }

        public DateTime MODIFDT { get; set; }
    }
}
