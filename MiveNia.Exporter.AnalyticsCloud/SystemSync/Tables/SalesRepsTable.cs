/*
 * Maps one salesperson row for GpTableSystemSyncJob, which sends the class name as the table name.
 * SLPRSNID, the only key, sets the page order.
 */
using MiveNia.Exporter.Core.Sql.Attributes;

namespace MiveNia.Exporter.AnalyticsCloud.SystemSync.Tables
{
    /// <summary>
    /// A GP salesperson (RM00301), as read by Load.SalesRepsTable.sql.
    /// </summary>
    public class SalesRepsTable
    {
        [Key]
        public string SLPRSNID { get; set; }

        public string SLPRSNFN { get; set; }

        public string SPRSNSMN { get; set; }

        public string SPRSNSLN { get; set; }

        public string EMPLOYID { get; set; }

        public string SALSTERR { get; set; }

        public string PHONE1 { get; set; }

        public short INACTIVE { get; set; }
    }
}
