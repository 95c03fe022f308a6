/*
 * Checks that the SQL configuration provider reads a settings row for each configured company from
 * a fake connection. It maps the row through AutoMapper from the settings entity to the options
 * type, and publishes each property under a key of the form OptionsName:company:Property.
 */
using System.Data;
using AutoMapper;
using MiveNia.Exporter.Core.Configuration;
using MiveNia.Exporter.Core.Configuration.Sql;
using MiveNia.Exporter.Core.Repositories;
using MiveNia.Exporter.Core.Sql;
using MiveNia.Exporter.Core.Sql.Attributes;
using MiveNia.Exporter.Core.Utilities;
using Xunit;

namespace MiveNia.Exporter.Tests.Core;

public class SqlConfigurationProviderTests
{
    /// <summary>
    /// Table entity for the provider. The query asserted below reads from a table named after this
    /// type, and Key marks Id.
    /// </summary>
    public class TestSettings
    {
        [Key]
        public Guid Id { get; set; }
        public string ApiUrl { get; set; }
        public int BatchSize { get; set; }
        public DateTime? StartDate { get; set; }
    }

    /// <summary>
    /// Defaults that the row's values must override. StartDate has no default, so the published key
    /// exists with a null value.
    /// </summary>
    public class TestOptions
    {
        public string ApiUrl { get; set; } = "https://default";
        public int BatchSize { get; set; } = 100;
        public DateTime? StartDate { get; set; }
    }

    [Fact]
    public void Load_PublishesEachCompanysSettingsRowUnderItsOptionsName()
    {
        var db = new FakeDbConnectionFactory();
        db.Connection.Answer = _ =>
        {
            var table = new DataTable();
            table.Columns.Add("ApiUrl", typeof(string));
            table.Columns.Add("BatchSize", typeof(int));
            table.Columns.Add("StartDate", typeof(DateTime));
            // StartDate is DBNull, standing for a nullable column with no value.
            table.Rows.Add("https://tenant", 25, DBNull.Value);
            return table;
        };
        var mapper = new MapperConfiguration(z => z.CreateMap<TestSettings, TestOptions>()).CreateMapper();
        var provider = new SqlConfigurationProvider<TestSettings, TestOptions>("test", db, new SqlServerPolicies(), new DapperWrapper(),
            new SqlQueryProvider<TestSettings>(new EmbeddedResourceReader()), mapper)
        {
            Companies = new CompanyOptionsDictionary { ["acme"] = new CompanyOptions { ConnectionString = "Server=sql1" } },
        };

        provider.Load();

        // One configured company gives exactly one query.
        Assert.Contains("FROM spexp.TestSettings WITH (NOLOCK)", db.Connection.Commands.Single());
        Assert.True(provider.TryGet("TestOptions:acme:ApiUrl", out var url));
        Assert.Equal("https://tenant", url);
        Assert.True(provider.TryGet("TestOptions:acme:BatchSize", out var size));
        // Values are published as strings, so the int 25 is read back as "25".
        Assert.Equal("25", size);
        // A nullable column left empty is published without a value.
        Assert.True(provider.TryGet("TestOptions:acme:StartDate", out var startDate));
        Assert.Null(startDate);
    }
}
