/*
 * Migration that creates spexp.ErrorLog. Down drops it again.
 */
using FluentMigrator;

namespace MiveNia.Exporter.Core.ErrorLogs.Migrations;

[Migration(20211025075516, TransactionBehavior.Default)]
public class AddErrorLogTable : Migration
{
    public override void Up()
    {
        Create.Table("ErrorLog")
            .InSchema("spexp")
            .WithColumn("Id").AsGuid().WithDefault(SystemMethods.NewSequentialId).PrimaryKey()
            .WithColumn("Description").AsString(int.MaxValue)
            .WithColumn("Timestamp").AsDateTimeOffset().WithDefault(SystemMethods.CurrentUTCDateTime)
            .WithColumn("InternalId").AsString().Nullable()
            .WithColumn("ExternalId").AsString().Nullable()
            .WithColumn("EntityType").AsString().Nullable()
            .WithColumn("Integration").AsString();
    }

    public override void Down()
    {
        Delete.Table("ErrorLog")
            .InSchema("spexp");
    }
}
