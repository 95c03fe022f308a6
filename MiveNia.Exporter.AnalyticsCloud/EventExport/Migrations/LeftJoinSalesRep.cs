/*
 * Runs two embedded SQL scripts named with its number and makes no table changes. Its number
 * places it after SingleSalesRepEmail and before SetAnsiWarningsOn.
 */
using FluentMigrator;

namespace MiveNia.Exporter.AnalyticsCloud.EventExport.Migrations
{
    [Migration(20220221091856)]
    [Tags("analytics-cloud")]
    public class LeftJoinSalesRep : Migration
    {
        public override void Up()
        {
            Execute.EmbeddedScript("20220221091856_sptSalesDocumentCloseEvent.sql");
            Execute.EmbeddedScript("20220221091856_sptSalesDocumentEvent.sql");
        }

        public override void Down()
        {
        }

    }
}
