using MiveNia.Exporter.Core.Sql.Attributes;

namespace MiveNia.Exporter.AnalyticsCloud.SystemSync.Tables
{
    /// <summary>
    /// A GP sales document, open (SOP10100) or history (SOP30200), as read by
    /// Load.SalesDocumentsTable.sql.
    /// </summary>
    public class SalesDocumentsTable
    {
        [Key(0)]
        public short SOPTYPE { get; set; }

        [Key(1)]
        public string SOPNUMBE { get; set; }

        public string DOCID { get; set; }

        public DateTime DOCDATE { get; set; }

        public string CUSTNMBR { get; set; }

        public string CUSTNAME { get; set; }

        public string SLPRSNID { get; set; }

        public string BACHNUMB { get; set; }

        public decimal SUBTOTAL { get; set; }

        public decimal DOCAMNT { get; set; }

        public DateTime CREATDDT { get; set; }

        public short VOIDSTTS { get; set; }

        /// <summary>
        /// True for a document of SOP10100, false for one of SOP30200.
        /// </summary>
        public bool IsOpen { get; set; }
    }
}
