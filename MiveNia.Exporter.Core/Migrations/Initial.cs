/*
 * Hands ownership of the spexp schema to dbo. Down reverses nothing, so a rollback leaves
 * ownership as it is.
 */
using FluentMigrator;

namespace MiveNia.Exporter.Core.Migrations
{
    [Migration(20211022115410)]
    public class Initial : Migration
    {
        public override void Up()
        {
            Execute.Sql("ALTER AUTHORIZATION ON SCHEMA::spexp TO dbo");
        }

        public override void Down()
        {
        }
    }
}
