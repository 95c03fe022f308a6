/*
 * Drops the unique ix_AuditId index from the three audit tables, so they accept repeated AuditId
 * values. Its version number runs it after AddWorkflowEventTables and before FixDocumentIdLength.
 */
using FluentMigrator;
using MiveNia.Exporter.Core.FluentMigrator;

namespace MiveNia.Exporter.AnalyticsCloud.EventExport.Migrations;

[Migration(20220110113501, TransactionBehavior.Default), Tags("analytics-cloud")]
public class RemoveAuditIdIndex : Migration
{
    public override void Up()
    {
        this.Delete.Index("ix_AuditId")
            .OnTable("DocumentCreatedEventAudit")
            .InSchema("spexp");

        this.Delete.Index("ix_AuditId")
            .OnTable("DocumentWorkflowTransitionEventAudit")
            .InSchema("spexp");

        this.Delete.Index("ix_AuditId")
            .OnTable("DocumentClosedEventAudit")
            .InSchema("spexp");
    }

    public override void Down()
    {
    }
}
