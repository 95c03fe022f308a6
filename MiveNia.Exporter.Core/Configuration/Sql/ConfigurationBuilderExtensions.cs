/*
 * Adds a SQL-backed options provider for one options type. It collects every AutoMapper Profile
 * type in the assembly that calls AddSql and builds one mapper from them. It then registers a
 * factory that creates a SqlConfigurationProvider, with new connection, Dapper and query helpers,
 * each time the configuration is built.
 */
using System.Reflection;
using AutoMapper;
using Microsoft.Extensions.Configuration;
using MiveNia.Exporter.Core.Configuration;
using MiveNia.Exporter.Core.Repositories;
using MiveNia.Exporter.Core.Sql;
using MiveNia.Exporter.Core.Utilities;

namespace MiveNia.Exporter.Core.Configuration.Sql
{
    public static class ConfigurationBuilderExtensions
    {
        public static IConfigurationBuilder AddSql<TDb, TOpt>(
            this IConfigurationBuilder builder,
            string tag) where TDb : class where TOpt : class, new()
        {
            // Profiles are taken only from the calling assembly, so the TDb-to-TOpt map must be
            // defined there.
            var profileTypes = Assembly.GetCallingAssembly().GetTypes().Where(z => typeof(Profile).IsAssignableFrom(z));

            var mapper = new MapperConfiguration(config =>
            {
                foreach (var type in profileTypes)
                    config.AddProfile(type);
            }).CreateMapper();

            // The mapper is built once here and shared by every provider the factory creates.
            Configuration.ConfigurationBuilderExtensions.AddProvider(
                builder: builder,
                providerFactory: _ =>
                    new SqlConfigurationProvider<TDb, TOpt>(
                        tag: tag,
                        connectionFactory: new SqlConnectionFactory(),
                        policies: new SqlServerPolicies(),
                        dapper: new DapperWrapper(),
                        queryProvider: new SqlQueryProvider<TDb>(new EmbeddedResourceReader()),
                        mapper: mapper));
            return builder;
        }    
    }
}
