/*
 * Runs two embedded SQL scripts named with its number. Its number sorts after SetAnsiWarningsOn's,
 * so it is applied after that migration whatever the file order.
 */
using FluentMigrator;

namespace MiveNia.Exporter.AnalyticsCloud.EventExport.Migrations
{
    [Migration(20220225122238)]
    [Tags("analytics-cloud")]
    public class RevertWarehouses : Migration
    {
        public override void Up()
        {
            Execute.EmbeddedScript("20220225122238_sptSalesDocumentCloseEvent.sql");
            Execute.EmbeddedScript("20220225122238_sptSalesDocumentEvent.sql");
        }

        public override void Down()
        {
        }

    }
}
