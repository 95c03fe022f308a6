using MiveNia.Exporter.Core.Sql.Attributes;

namespace MiveNia.Exporter.AnalyticsCloud.SystemSync.Tables
{
    /// <summary>
    /// A GP sales document ID setup row (SOP40200), which names the document ids and types the
    /// events carry; read by Load.SettingsTable.sql.
    /// </summary>
    public class SettingsTable
    {
        [Key(0)]
        public short SOPTYPE { get; set; }

        [Key(1)]
        public string DOCID { get; set; }

        public string USDOCID1 { get; set; }

        public string USDOCID2 { get; set; }

        public short USPFULPR { get; set; }

        public short ALLOCABY { get; set; }

        public string COMMNTID { get; set; }
    }
}
