/*
 * Creates and drops the spexp.AnalyticsCloudSettings table, under the same "analytics-cloud" tag
 * that AddAnalyticsCloudSettings registers its SQL source with.
 */
using FluentMigrator;

namespace MiveNia.Exporter.AnalyticsCloud.UserSettings.Migrations
{
    /// <summary>
    /// The table the Analytics Cloud settings source reads and the settings service saves.
    /// </summary>
    [Migration(20211026102000)]
    [Tags("analytics-cloud")]
    public class AddAnalyticsCloudSettingsTable : Migration
    {
        public override void Up()
        {
            // Id defaults to a new sequential GUID and ChangedOn to the current UTC time, so an
            // insert that leaves them out still gets values; Token has no length limit.
            Create
                .Table("AnalyticsCloudSettings")
                .InSchema("spexp")
                    .WithColumn("Id").AsGuid().WithDefault(SystemMethods.NewSequentialId).PrimaryKey()
                    .WithColumn("Token").AsString(int.MaxValue)
                    .WithColumn("CompanyId").AsString()
                    .WithColumn("ApiUrl").AsString()
                    .WithColumn("ApiBatchSize").AsInt32()
                    .WithColumn("SystemSyncIntervalSeconds").AsInt32()
                    .WithColumn("ChangedOn").AsDateTimeOffset().WithDefault(SystemMethods.CurrentUTCDateTime);
        }

        public override void Down()
        {
            // Rolling back removes the table along with every stored settings row.
            Delete
                .Table("AnalyticsCloudSettings")
                .InSchema("spexp");
        }
    }
}
