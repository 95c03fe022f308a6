/*
 * Removes the dbo.sptSalesDocumentCloseEvent trigger, then runs one embedded script.
 */
using FluentMigrator;

namespace MiveNia.Exporter.AnalyticsCloud.EventExport.Migrations
{
    [Migration(20220315150513)]
    [Tags("analytics-cloud")]
    public class MoveDocumentClosedTrigger : Migration
    {
        public override void Up()
        {
            // The DROP TRIGGER has no existence check, so Up fails if the trigger is already gone.
            Execute
                .Sql("DROP TRIGGER dbo.sptSalesDocumentCloseEvent");

            Execute.EmbeddedScript("20220315150513_sptSalesDocumentEvent.sql");
        }

        public override void Down()
        {
        }

    }
}
