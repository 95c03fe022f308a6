/*
 * Runs two embedded SQL scripts named with its number. Its number places it after LeftJoinSalesRep
 * and before RevertWarehouses.
 */
using FluentMigrator;

namespace MiveNia.Exporter.AnalyticsCloud.EventExport.Migrations
{
    [Migration(20220224084737)]
    [Tags("analytics-cloud")]
    public class SetAnsiWarningsOn : Migration
    {
        public override void Up()
        {
            Execute.EmbeddedScript("20220224084737_sptSalesDocumentCloseEvent.sql");
            Execute.EmbeddedScript("20220224084737_sptSalesDocumentEvent.sql");
        }

        public override void Down()
        {
        }

    }
}
