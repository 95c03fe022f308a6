/*
 * Runs two embedded SQL scripts named with its number. Its number places it after AddWarehouse and
 * before LeftJoinSalesRep, and later migrations run scripts with the same base names.
 */
using FluentMigrator;

namespace MiveNia.Exporter.AnalyticsCloud.EventExport.Migrations
{
    [Migration(20220218141452)]
    [Tags("analytics-cloud")]
    public class SingleSalesRepEmail : Migration
    {
        public override void Up()
        {
            Execute.EmbeddedScript("20220218141452_sptSalesDocumentCloseEvent.sql");
            Execute.EmbeddedScript("20220218141452_sptSalesDocumentEvent.sql");
        }

        public override void Down()
        {
        }

    }
}
