/*
 * Migration that indexes spexp.ErrorLog by Timestamp descending, then by Integration. This fits
 * the list query's newest-first sort within one integration. Down drops the index by name.
 */
using FluentMigrator;
using MiveNia.Exporter.Core.ErrorLogs.Models;

namespace MiveNia.Exporter.Core.ErrorLogs.Migrations;

[Migration(20220322134640, TransactionBehavior.Default)]
public class AddErrorLogIndex : Migration
{
    public override void Up()
    {
        Create.Index("ix_Timestamp_Integration")
            .OnTable("ErrorLog")
            .InSchema("spexp")
            .OnColumn(nameof(ErrorLog.Timestamp)).Descending()
            .OnColumn(nameof(ErrorLog.Integration)).Ascending();
    }

    public override void Down()
    {
        Delete.Index("ix_Timestamp_Integration")
            .OnTable("ErrorLog")
            .InSchema("spexp");
    }
}
