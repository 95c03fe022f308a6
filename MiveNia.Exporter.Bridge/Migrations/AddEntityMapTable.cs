using FluentMigrator;
using MiveNia.Exporter.Core.FluentMigrator;

namespace MiveNia.Exporter.Bridge.Migrations
{
    /// <summary>
    /// Creates the map from exported records to their Business Central ids, and the table type
    /// that bulk saves of the map are sent through.
    /// </summary>
    [Migration(20211103101500)]
    [Tags("bridge")]
    public class AddEntityMapTable : Migration
    {
        public override void Up()
        {
            // One row per record and entity type; InternalId holds the record's key values joined
            // with '|'.
            Create
                .Table("BridgeEntityMap")
                .InSchema("spexp")
                    .WithColumn("InternalId").AsString(255).PrimaryKey("PK_BridgeEntityMap")
                    .WithColumn("EntityType").AsInt32().PrimaryKey("PK_BridgeEntityMap")
                    .WithColumn("EntityTypeName").AsString(50)
                    .WithColumn("Business_Central_Id").AsGuid();

            // The columns are in property name order, the order the bulk save fills them.
            Execute.Sql(MigrationUtils.BuildTableTypeSql(
                "[spexp].[IBridgeEntityMap]",
                "[Business_Central_Id] [uniqueidentifier] NOT NULL",
                "[EntityType] [int] NOT NULL",
                "[EntityTypeName] [nvarchar](50) NOT NULL",
                "[InternalId] [nvarchar](255) NOT NULL"));
        }

        public override void Down()
        {
            Execute.Sql(MigrationUtils.BuildDropTypeSql("[spexp].[IBridgeEntityMap]"));

            Delete
                .Table("BridgeEntityMap")
                .InSchema("spexp");
        }
    }
}
