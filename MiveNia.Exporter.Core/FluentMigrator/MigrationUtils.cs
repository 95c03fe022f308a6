/*
 * Builds SQL Server statements that create and drop user-defined table types.
 */
namespace MiveNia.Exporter.Core.FluentMigrator
{
    public static class MigrationUtils
    {
        public static string BuildTableTypeSql(string typeName, params string[] columns)
        {
            // Columns are sorted ignoring a leading bracket, so "[Name] int" and "Id int" give "Id
            // int, [Name] int".
            return $"CREATE TYPE {typeName} AS TABLE ({string.Join(", ", columns.OrderBy(col => col.TrimStart('[')))})";
        }

        /// <summary>
        /// The TYPE_ID guard makes the drop do nothing when the type is absent.
        /// </summary>
        public static string BuildDropTypeSql(string typeName) =>
            "IF TYPE_ID(N'" + typeName + "') IS NOT NULL DROP TYPE " + typeName;
    }
}
