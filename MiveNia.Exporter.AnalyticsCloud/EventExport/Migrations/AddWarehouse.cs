/*
 * Adds a nullable Warehouses text column to nine spexp tables (a live, an Exported and an Audit
 * table for each of the DocumentCreated, DocumentWorkflowTransition and DocumentClosed events),
 * then runs two embedded SQL scripts. FluentMigrator applies migrations once each, in ascending
 * order of the number on the Migration attribute, and records them as applied.
 */
using System;
using FluentMigrator;

namespace MiveNia.Exporter.AnalyticsCloud.EventExport.Migrations
{
    [Migration(20220208032100)]
    [Tags("analytics-cloud")]
    public class AddWarehouse : Migration
    {
        public override void Up()
        {
            // Nullable lets the column go onto tables that already hold rows without needing a
            // default. AsCustom passes VARCHAR(MAX) to the database exactly as written.
            Alter.Table("DocumentCreatedEvent").InSchema("spexp")
                .AddColumn("Warehouses").AsCustom("VARCHAR(MAX)").Nullable();

            Alter.Table("DocumentCreatedEventExported").InSchema("spexp")
                .AddColumn("Warehouses").AsCustom("VARCHAR(MAX)").Nullable();

            Alter.Table("DocumentCreatedEventAudit").InSchema("spexp")
                .AddColumn("Warehouses").AsCustom("VARCHAR(MAX)").Nullable();

            Alter.Table("DocumentWorkflowTransitionEvent").InSchema("spexp")
                .AddColumn("Warehouses").AsCustom("VARCHAR(MAX)").Nullable();

            Alter.Table("DocumentWorkflowTransitionEventExported").InSchema("spexp")
                .AddColumn("Warehouses").AsCustom("VARCHAR(MAX)").Nullable();

            Alter.Table("DocumentWorkflowTransitionEventAudit").InSchema("spexp")
                .AddColumn("Warehouses").AsCustom("VARCHAR(MAX)").Nullable();

            Alter.Table("DocumentClosedEvent").InSchema("spexp")
                .AddColumn("Warehouses").AsCustom("VARCHAR(MAX)").Nullable();

            Alter.Table("DocumentClosedEventExported").InSchema("spexp")
                .AddColumn("Warehouses").AsCustom("VARCHAR(MAX)").Nullable();

            Alter.Table("DocumentClosedEventAudit").InSchema("spexp")
                .AddColumn("Warehouses").AsCustom("VARCHAR(MAX)").Nullable();

            // These run after all nine column additions, so the scripts see the altered tables.
            // Each resource name starts with this migration's number.
            Execute.EmbeddedScript("20220208032100_sptSalesDocumentCloseEvent.sql");
            Execute.EmbeddedScript("20220208032100_sptSalesDocumentEvent.sql");
        }

        public override void Down()
        {
        }

    }
}
