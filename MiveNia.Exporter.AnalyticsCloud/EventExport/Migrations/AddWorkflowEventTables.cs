/*
 * Creates the export schema for three document event kinds (created, workflow transition, closed)
 * in schema spexp, with a base table, an Exported table and an Audit table for each kind, plus one
 * user-defined table type per Audit table and a single-column IEvent type. Every event table
 * starts from the shared columns added by TableExtensions.WithDefaultEventColumns, and the local
 * BuildEventAuditTableTypeSql repeats that list as SQL column definitions, so the two must be
 * changed together. Up then adds covering indexes to three dbo tables and runs two embedded
 * scripts whose names match the triggers Down drops.
 */
using System.Collections.Generic;
using FluentMigrator;
using MiveNia.Exporter.Core.FluentMigrator;
using static FluentMigrator.SqlServer.SqlServerExtensions;

namespace MiveNia.Exporter.AnalyticsCloud.EventExport.Migrations;

/// <summary>
/// The analytics-cloud tag means the runner selects this migration only when that tag is requested,
/// and its version number orders it before RemoveAuditIdIndex and FixDocumentIdLength, which change
/// the tables and types created here.
/// </summary>
[Migration(20211026102354, TransactionBehavior.Default), Tags("analytics-cloud")]
public class AddWorkflowEventTables : Migration
{
    public override void Up()
    {
        // Event-specific columns such as StartingQueue are NOT NULL, because FluentMigrator
        // columns are non-nullable unless marked Nullable().
        this.Create.Table("DocumentCreatedEvent")
            .InSchema("spexp")
            .WithDefaultEventColumns()
            .WithColumn("StartingQueue")
                .AsString(15);

        this.Create.Table("DocumentCreatedEventExported")
            .InSchema("spexp")
            .WithDefaultEventColumns()
            .WithColumn("StartingQueue")
                .AsString(15);

        // SQL Server scopes index names to their table, so ix_DocKey can be reused on several
        // tables. The key order, DocumentNum then DocumentClass, serves lookups by document number
        // alone or by both columns.
        this.Create.Index("ix_DocKey")
            .OnTable("DocumentCreatedEventExported")
            .InSchema("spexp")
            .OnColumn("DocumentNum").Ascending()
            .OnColumn("DocumentClass").Ascending();

        // The audit table has the same columns as the base table, plus AuditId.
        this.Create.Table("DocumentCreatedEventAudit")
            .InSchema("spexp")
            .WithDefaultEventColumns()
            .WithColumn("StartingQueue")
                .AsString(15)
            .WithColumn("AuditId").AsInt64();

        // This unique index makes an insert fail when its AuditId already exists in the table;
        // RemoveAuditIdIndex later drops this index on all three audit tables.
        this.Create.Index("ix_AuditId")
            .OnTable("DocumentCreatedEventAudit")
            .InSchema("spexp")
            .OnColumn("AuditId")
                .Ascending()
            .WithOptions()
                .Unique()
            .WithOptions()
                .NonClustered();

        this.Create.Index("ix_DocKey")
            .OnTable("DocumentCreatedEventAudit")
            .InSchema("spexp")
            .OnColumn("DocumentNum").Ascending()
            .OnColumn("DocumentClass").Ascending();

        // Builds a table type that mirrors the audit table column for column, including Id and
        // AuditId, so that a table-valued parameter of this type holds whole audit rows.
        this.Execute.Sql(BuildEventAuditTableTypeSql(
            "[spexp].[DocumentCreatedEventAudit]",
            "[StartingQueue] [nvarchar](15)"));

        // A transition event stores two required queue columns instead of one.
        this.Create.Table("DocumentWorkflowTransitionEvent")
            .InSchema("spexp")
            .WithDefaultEventColumns()
            .WithColumn("SourceQueue")
                .AsString(15)
            .WithColumn("TargetQueue")
                .AsString(15);

        this.Create.Table("DocumentWorkflowTransitionEventExported")
            .InSchema("spexp")
            .WithDefaultEventColumns()
            .WithColumn("SourceQueue")
                .AsString(15)
            .WithColumn("TargetQueue")
                .AsString(15);

        this.Create.Table("DocumentWorkflowTransitionEventAudit")
            .InSchema("spexp")
            .WithDefaultEventColumns()
            .WithColumn("SourceQueue")
                .AsString(15)
            .WithColumn("TargetQueue")
                .AsString(15)
            .WithColumn("AuditId").AsInt64();

        this.Create.Index("ix_AuditId")
            .OnTable("DocumentWorkflowTransitionEventAudit")
            .InSchema("spexp")
            .OnColumn("AuditId")
                .Ascending()
            .WithOptions()
                .Unique()
            .WithOptions()
                .NonClustered();

        this.Execute.Sql(BuildEventAuditTableTypeSql(
            "[spexp].[DocumentWorkflowTransitionEventAudit]",
            "[SourceQueue] [nvarchar](15)",
            "[TargetQueue] [nvarchar](15)"));

        // Reason is the only nullable event-specific column in this migration.
        this.Create.Table("DocumentClosedEvent")
            .InSchema("spexp")
            .WithDefaultEventColumns()
            .WithColumn("Reason")
                .AsString(15).Nullable()
            .WithColumn("FinalQueue")
                .AsString(15);

        this.Create.Table("DocumentClosedEventExported")
            .InSchema("spexp")
            .WithDefaultEventColumns()
            .WithColumn("Reason")
                .AsString(15).Nullable()
            .WithColumn("FinalQueue")
                .AsString(15);

        this.Create.Index("ix_DocKey")
            .OnTable("DocumentClosedEventExported")
            .InSchema("spexp")
            .OnColumn("DocumentNum").Ascending()
            .OnColumn("DocumentClass").Ascending();

        this.Create.Table("DocumentClosedEventAudit")
            .InSchema("spexp")
            .WithDefaultEventColumns()
            .WithColumn("Reason")
                .AsString(15).Nullable()
            .WithColumn("FinalQueue")
                .AsString(15)
            .WithColumn("AuditId").AsInt64();

        this.Create.Index("ix_AuditId")
            .OnTable("DocumentClosedEventAudit")
            .InSchema("spexp")
            .OnColumn("AuditId")
                .Ascending()
            .WithOptions()
                .Unique()
            .WithOptions()
                .NonClustered();

        this.Create.Index("ix_DocKey")
            .OnTable("DocumentClosedEventAudit")
            .InSchema("spexp")
            .OnColumn("DocumentNum").Ascending()
            .OnColumn("DocumentClass").Ascending();

        this.Execute.Sql(BuildEventAuditTableTypeSql(
            "[spexp].[DocumentClosedEventAudit]",
            "[Reason] [nvarchar](15)",
            "[FinalQueue] [nvarchar](15)"));

        // IEvent holds only a bigint Id and is built without the common audit column list.
        this.Execute.Sql(MigrationUtils.BuildTableTypeSql(
            "[spexp].[IEvent]",
            "[Id] [bigint] NOT NULL"));

        // This is a local function, so the statements after it still run as part of Up. It starts
        // from 18 column definitions that match WithDefaultEventColumns plus AuditId, then appends
        // the event-specific ones. For example, the closed audit type gets 20 columns, ending with
        // Reason and FinalQueue.
        static string BuildEventAuditTableTypeSql(
            string typeName,
            params string[] additionalColumns)
        {
            // Lengths follow the table columns: AsString() without a length appears as
            // nvarchar(255), and AsDecimal() appears as decimal(19, 5). DocumentId is nvarchar(15)
            // here, and FixDocumentIdLength rebuilds it at 21.
            List<string> columns = new()
            {
                "[Id] [bigint] NOT NULL",
                "[DocumentNum] [nvarchar](21) NOT NULL",
                "[DocumentClass] [nvarchar](20) NOT NULL",
                "[CustomerClass] [nvarchar](15)",
                "[CustomerName] [nvarchar](65)",
                "[Discount] [decimal](19, 5)",
                "[CustomerNum] [nvarchar](15) NOT NULL",
                "[DocumentType] [nvarchar](20) NOT NULL",
                "[DocumentId] [nvarchar](15) NOT NULL",
                "[Subtotal] [decimal](19, 5) NOT NULL",
                "[ExtendedCost] [decimal](19, 5)",
                "[CustomerId] [nvarchar](15) NOT NULL",
                "[EventType] [nvarchar](50) NOT NULL",
                "[SalesRepEmail] [nvarchar](255)",
                "[SalesRepPhone] [nvarchar](255)",
                "[SalesRepName] [nvarchar](255)",
                "[TimeStamp] datetimeoffset NOT NULL",
                "[AuditId] [bigint] NOT NULL"
            };

            // Appending keeps the shared columns first and the event-specific ones last.
            columns.AddRange(additionalColumns);

            return MigrationUtils.BuildTableTypeSql(
                typeName, columns.ToArray());
        }

        // SOPTYPE and CREATDDT form the key, so a query can filter by type and creation date
        // range. Including SOPNUMBE lets the query return the number from the index without
        // reading the base rows.
        this.Create.Index("ix_Exporter_Date")
            .OnTable("SOP10100")
            .InSchema("dbo")
            .OnColumn("SOPTYPE")
                .Ascending()
            .OnColumn("CREATDDT")
                .Ascending()
            .WithOptions()
                .NonClustered()
            .Include("SOPNUMBE");

        // Only SOPTYPE is the key here. The included columns let a read of these fields for one
        // SOPTYPE be answered from the index alone.
        this.Create.Index("ix_Exporter_Date")
            .OnTable("SOP30200")
            .InSchema("dbo")
            .OnColumn("SOPTYPE")
                .Ascending()
            .WithOptions()
                .NonClustered()
            .Include("SOPNUMBE")
            .Include("DOCID")
            .Include("BACHNUMB")
            .Include("CUSTNMBR")
            .Include("ORTDISAM")
            .Include("TRDISPCT")
            .Include("SUBTOTAL")
            .Include("SLPRSNID")
            .Include("CREATDDT");

        // The key is document type then AuditDateTime, for range reads by audit time within one
        // type. OrderNumber and Batch are carried in the index leaf.
        this.Create.Index("ix_Exporter_AuditDateTime")
            .OnTable("spAuditLog")
            .InSchema("dbo")
            .OnColumn("Sales_Doc_Type")
                .Ascending()
            .OnColumn("AuditDateTime")
                .Ascending()
            .Include("OrderNumber")
            .Include("Batch");

        // These scripts run last, so every table, type and index above already exists when they
        // execute.
        this.Execute.EmbeddedScript("20211026102354_sptSalesDocumentEvent.sql");
        this.Execute.EmbeddedScript("20211026102354_sptSalesDocumentCloseEvent.sql");
    }

    /// <summary>
    /// Each audit table type is dropped right after its three tables, then IEvent, and finally the
    /// three dbo indexes that Up added.
    /// </summary>
    public override void Down()
    {
        // Both triggers are removed before the tables and types below are dropped. The close
        // trigger is gone already after MoveDocumentClosedTrigger, so it is dropped if present.
        this.Execute.Sql("DROP TRIGGER dbo.sptSalesDocumentEvent");
        this.Execute.Sql("IF OBJECT_ID(N'dbo.sptSalesDocumentCloseEvent', N'TR') IS NOT NULL "
            + "DROP TRIGGER dbo.sptSalesDocumentCloseEvent");

        this.Delete.Table("DocumentCreatedEvent").InSchema("spexp");
        this.Delete.Table("DocumentCreatedEventExported").InSchema("spexp");
        this.Delete.Table("DocumentCreatedEventAudit").InSchema("spexp");
        this.Execute.Sql(MigrationUtils.BuildDropTypeSql(
            "[spexp].[DocumentCreatedEventAudit]"));

        this.Delete.Table("DocumentWorkflowTransitionEvent").InSchema("spexp");
        this.Delete.Table("DocumentWorkflowTransitionEventExported")
            .InSchema("spexp");
        this.Delete.Table("DocumentWorkflowTransitionEventAudit")
            .InSchema("spexp");
        this.Execute.Sql(MigrationUtils.BuildDropTypeSql(
            "[spexp].[DocumentWorkflowTransitionEventAudit]"));

        this.Delete.Table("DocumentClosedEvent").InSchema("spexp");
        this.Delete.Table("DocumentClosedEventExported").InSchema("spexp");
        this.Delete.Table("DocumentClosedEventAudit").InSchema("spexp");
        this.Execute.Sql(MigrationUtils.BuildDropTypeSql(
            "[spexp].[DocumentClosedEventAudit]"));

        this.Execute.Sql(MigrationUtils.BuildDropTypeSql(
            "[spexp].[IEvent]"));

        this.Delete.Index("ix_Exporter_Date").OnTable("SOP10100")
            .InSchema("dbo");
        this.Delete.Index("ix_Exporter_Date").OnTable("SOP30200")
            .InSchema("dbo");
        this.Delete.Index("ix_Exporter_AuditDateTime").OnTable("spAuditLog")
            .InSchema("dbo");
    }
}

/// <summary>
/// Holds the common column set that every event table in this document starts with.
/// </summary>
internal static class TableExtensions
{
    /// <summary>
    /// Adds the shared columns in a fixed order. Id is a bigint identity primary key, so SQL Server
    /// assigns it on insert. String and decimal columns without Nullable() are NOT NULL. It returns
    /// the builder so that callers can chain event-specific columns after it.
    /// </summary>
    public static FluentMigrator.Builders.Create.Table.ICreateTableWithColumnSyntax
        WithDefaultEventColumns(
            this
                FluentMigrator.Builders.Create.Table
                .ICreateTableWithColumnSyntax
                table) => table
        .WithColumn("Id")
            .AsInt64()
            .PrimaryKey()
            .Identity()
        .WithColumn("DocumentNum")
            .AsString(21)
        .WithColumn("DocumentClass")
            .AsString(20)
        .WithColumn("CustomerClass")
            .AsString(15)
            .Nullable()
        .WithColumn("CustomerName")
            .AsString(65)
            .Nullable()
        .WithColumn("Discount")
            .AsDecimal()
            .Nullable()
        .WithColumn("CustomerNum")
            .AsString(15)
        .WithColumn("DocumentType")
            .AsString(20)
        .WithColumn("DocumentId")
            .AsString(15)
        .WithColumn("Subtotal")
            .AsDecimal()
        .WithColumn("ExtendedCost")
            .AsDecimal()
            .Nullable()
        .WithColumn("CustomerId")
            .AsString(15)
        .WithColumn("EventType")
            .AsString(50)
        .WithColumn("SalesRepEmail")
            .AsString()
            .Nullable()
        .WithColumn("SalesRepPhone")
            .AsString()
            .Nullable()
        .WithColumn("SalesRepName")
            .AsString()
            .Nullable()
        .WithColumn("TimeStamp")
            .AsDateTimeOffset();
}
