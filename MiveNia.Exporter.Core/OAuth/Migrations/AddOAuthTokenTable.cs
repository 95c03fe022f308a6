/*
 * Creates the spexp.OAuthToken table, whose Id defaults to a database-generated sequential GUID
 * and whose token and expiration may be null. Down drops the table along with every stored token.
 */
using FluentMigrator;

namespace MiveNia.Exporter.Core.OAuth.Migrations
{
    [Migration(20211025091152)]
    public class AddOAuthTokenTable : Migration
    {
        public override void Up()
        {
            // Token is capped at 8000 characters, while Integration uses the migrator's default
            // string length.
            Create.Table("OAuthToken")
                .InSchema("spexp")
                .WithColumn("Id").AsGuid().WithDefault(SystemMethods.NewSequentialId).PrimaryKey()
                .WithColumn("Token").AsString(8000).Nullable()
                .WithColumn("Integration").AsString().NotNullable()
                .WithColumn("TokenType").AsInt32().NotNullable()
                .WithColumn("ExpirationTime").AsDateTimeOffset().Nullable()
                .WithColumn("ChangedOn")
                .AsDateTimeOffset()
                .NotNullable();
        }

        public override void Down()
        {
            Delete.Table("OAuthToken").InSchema("spexp");
        }
    }
}
