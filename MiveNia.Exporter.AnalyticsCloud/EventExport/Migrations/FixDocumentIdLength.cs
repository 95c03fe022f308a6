/*
 * Widens DocumentId from 15 to 21 characters in all nine event tables and rebuilds the three audit
 * table types to match. SQL Server cannot alter a user-defined table type, so each type is dropped
 * and created again. The new column list differs from the one in AddWorkflowEventTables only in
 * DocumentId.
 */
using System.Collections.Generic;
using FluentMigrator;
using MiveNia.Exporter.Core.FluentMigrator;

namespace MiveNia.Exporter.AnalyticsCloud.EventExport.Migrations;

/// <summary>
/// Its version number is higher than those of AddWorkflowEventTables and RemoveAuditIdIndex, so it
/// runs after both.
/// </summary>
[Migration(20220120113959, TransactionBehavior.Default), Tags("analytics-cloud")]
public class FixDocumentIdLength : Migration
{
    public override void Up()
    {
        // Widening from 15 to 21 keeps every stored value, because none can be longer than the old
        // limit.
        this.Alter.Column("DocumentId")
            .OnTable("DocumentCreatedEvent").InSchema("spexp")
            .AsString(21);

        this.Alter.Column("DocumentId")
            .OnTable("DocumentCreatedEventExported").InSchema("spexp")
            .AsString(21);

        this.Alter.Column("DocumentId")
            .OnTable("DocumentCreatedEventAudit").InSchema("spexp")
            .AsString(21);

        this.Alter.Column("DocumentId")
            .OnTable("DocumentWorkflowTransitionEvent").InSchema("spexp")
            .AsString(21);

        this.Alter.Column("DocumentId")
            .OnTable("DocumentWorkflowTransitionEventExported")
            .InSchema("spexp")
            .AsString(21);

        this.Alter.Column("DocumentId")
            .OnTable("DocumentWorkflowTransitionEventAudit")
            .InSchema("spexp")
            .AsString(21);

        this.Alter.Column("DocumentId")
            .OnTable("DocumentClosedEvent").InSchema("spexp")
            .AsString(21);

        this.Alter.Column("DocumentId")
            .OnTable("DocumentClosedEventExported").InSchema("spexp")
            .AsString(21);

        this.Alter.Column("DocumentId")
            .OnTable("DocumentClosedEventAudit").InSchema("spexp")
            .AsString(21);

        // All three types are dropped before any is recreated, because CREATE TYPE fails when the
        // name already exists. DROP TYPE also fails while any module still references the type.
        this.Execute.Sql(MigrationUtils
            .BuildDropTypeSql("[spexp].[DocumentCreatedEventAudit]"));

        this.Execute.Sql(MigrationUtils
            .BuildDropTypeSql("[spexp].[DocumentWorkflowTransitionEventAudit]"));

        this.Execute.Sql(MigrationUtils
            .BuildDropTypeSql("[spexp].[DocumentClosedEventAudit]"));

        // The event-specific columns are the same as in the original types; only the common list
        // changed.
        this.Execute.Sql(BuildEventAuditTableTypeSql(
            "[spexp].[DocumentCreatedEventAudit]",
            "[StartingQueue] [nvarchar](15)"));

        this.Execute.Sql(BuildEventAuditTableTypeSql(
            "[spexp].[DocumentWorkflowTransitionEventAudit]",
            "[SourceQueue] [nvarchar](15)",
            "[TargetQueue] [nvarchar](15)"));

        this.Execute.Sql(BuildEventAuditTableTypeSql(
            "[spexp].[DocumentClosedEventAudit]",
            "[Reason] [nvarchar](15)",
            "[FinalQueue] [nvarchar](15)"));

        // This is a copy of the builder in AddWorkflowEventTables with DocumentId at nvarchar(21).
        // Because each migration has its own copy, editing one leaves the other's output
        // unchanged. The common list of 18 columns plus the appended ones gives 19 columns for the
        // created type and 20 for the other two.
        static string BuildEventAuditTableTypeSql(
            string typeName,
            params string[] additionalColumns)
        {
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
                "[DocumentId] [nvarchar](21) NOT NULL",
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

            columns.AddRange(additionalColumns);

            return MigrationUtils.BuildTableTypeSql(
                typeName, columns.ToArray());
        }
    }

    public override void Down()
    {
    }
}
