/*
 * Tells FluentMigrator to record applied migrations in spexp.VersionInfo. OwnsSchema lets the
 * runner create the spexp schema. The UC_Version unique index keeps versions unique instead of a
 * primary key.
 */
using FluentMigrator.Runner.VersionTableInfo;

namespace MiveNia.Exporter.Core.FluentMigrator
{
    public class VersionTableMetadata : IVersionTableMetaData
    {
        public string SchemaName => "spexp";
        public object ApplicationContext { get; set; }
        public bool OwnsSchema => true;
        public string TableName => "VersionInfo";
        public string ColumnName => "Version";
        public string DescriptionColumnName => "Description";
        public string UniqueIndexName => "UC_Version";
        public string AppliedOnColumnName => "AppliedOn";
        public bool CreateWithPrimaryKey => false;
    }
}
