/*
 * Makes CustomerId and CustomerNum nullable strings of length 15 in the same nine spexp tables
 * that AddWarehouse extended, then runs one embedded script. It has the highest number of these
 * migrations, so it is applied last among them.
 */
using FluentMigrator;

namespace MiveNia.Exporter.AnalyticsCloud.EventExport.Migrations
{
    [Migration(20220317155216)]
    [Tags("analytics-cloud")]
    public class SetCustomerNumNullable : Migration
    {
        public override void Up()
        {
            // AlterColumn restates the whole column definition, so the type and length 15 must be
            // given again along with Nullable. A different length here would resize the column,
            // and shrinking it below stored values makes the change fail.
            Alter.Table("DocumentCreatedEvent").InSchema("spexp")
                .AlterColumn("CustomerId").AsString(15).Nullable()
                .AlterColumn("CustomerNum").AsString(15).Nullable();

            Alter.Table("DocumentCreatedEventExported").InSchema("spexp")
                .AlterColumn("CustomerId").AsString(15).Nullable()
                .AlterColumn("CustomerNum").AsString(15).Nullable();

            Alter.Table("DocumentCreatedEventAudit").InSchema("spexp")
                .AlterColumn("CustomerId").AsString(15).Nullable()
                .AlterColumn("CustomerNum").AsString(15).Nullable();

            Alter.Table("DocumentWorkflowTransitionEvent").InSchema("spexp")
                .AlterColumn("CustomerId").AsString(15).Nullable()
                .AlterColumn("CustomerNum").AsString(15).Nullable();

            Alter.Table("DocumentWorkflowTransitionEventExported").InSchema("spexp")
                .AlterColumn("CustomerId").AsString(15).Nullable()
                .AlterColumn("CustomerNum").AsString(15).Nullable();

            Alter.Table("DocumentWorkflowTransitionEventAudit").InSchema("spexp")
                .AlterColumn("CustomerId").AsString(15).Nullable()
                .AlterColumn("CustomerNum").AsString(15).Nullable();

            Alter.Table("DocumentClosedEvent").InSchema("spexp")
                .AlterColumn("CustomerId").AsString(15).Nullable()
                .AlterColumn("CustomerNum").AsString(15).Nullable();

            Alter.Table("DocumentClosedEventExported").InSchema("spexp")
                .AlterColumn("CustomerId").AsString(15).Nullable()
                .AlterColumn("CustomerNum").AsString(15).Nullable();

            Alter.Table("DocumentClosedEventAudit").InSchema("spexp")
                .AlterColumn("CustomerId").AsString(15).Nullable()
                .AlterColumn("CustomerNum").AsString(15).Nullable();

            // This runs after all nine alterations, so the script sees the nullable columns. Like
            // MoveDocumentClosedTrigger, it runs only the sptSalesDocumentEvent script.
            Execute.EmbeddedScript("20220317155216_sptSalesDocumentEvent.sql");
        }

        public override void Down()
        {
        }

    }
}
