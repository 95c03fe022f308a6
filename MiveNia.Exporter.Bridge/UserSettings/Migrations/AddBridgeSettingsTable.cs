/*
 * A FluentMigrator migration that creates the spexp.BridgeSettings table with one column per
 * BridgeSettings property; Down drops the whole table, so its data is lost on rollback.
 */
using FluentMigrator;

namespace MiveNia.Exporter.Bridge.UserSettings.Migrations
{
    /// <summary>
    /// The number orders this migration among the others. The "bridge" tag lets a runner filtered
    /// by tags include or skip it.
    /// </summary>
    [Migration(20211102141040)]
    [Tags("bridge")]
    public class AddBridgeSettingsTable : Migration
    {
        public override void Up()
        {
            // The database fills Id with a sequential GUID and ChangedOn with the current UTC time
            // when an insert leaves them out. StartDate is the only nullable column, matching
            // DateTime? on the entity.
            Create
                .Table("BridgeSettings")
                .InSchema("spexp")
                    .WithColumn("Id").AsGuid().WithDefault(SystemMethods.NewSequentialId).PrimaryKey()
                    .WithColumn("Scheme").AsString()
                    .WithColumn("HostName").AsString()
                    .WithColumn("ApiVersion").AsString()
                    .WithColumn("ConnectorPath").AsString()
                    .WithColumn("ConnectorVersion").AsString()
                    .WithColumn("CompanyId").AsString()
                    .WithColumn("TenantId").AsString()
                    .WithColumn("Environment").AsString()
                    .WithColumn("ClientId").AsString()
                    .WithColumn("ClientSecret").AsString()
                    .WithColumn("OAuthScheme").AsString()
                    .WithColumn("OAuthHostName").AsString()
                    .WithColumn("OAuthPath").AsString()
                    .WithColumn("PageSize").AsInt16()
                    .WithColumn("BatchSize").AsInt16()
                    .WithColumn("StartDate").AsDateTime().Nullable()
                    .WithColumn("ChangedOn").AsDateTimeOffset().WithDefault(SystemMethods.CurrentUTCDateTime);
        }

        public override void Down()
        {
            // Removes the table created by Up, along with its rows.
            Delete
                .Table("BridgeSettings")
                .InSchema("spexp");
        }
    }
}
