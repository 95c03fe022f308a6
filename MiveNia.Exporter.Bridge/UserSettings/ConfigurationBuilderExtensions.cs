/*
 * Adds a SQL-backed configuration source named "bridge" that pairs the BridgeSettings row type
 * with BridgeOptions and returns the same builder so calls can chain.
 */
using Microsoft.Extensions.Configuration;

using MiveNia.Exporter.Bridge.UserSettings.Models.Configuration;
using MiveNia.Exporter.Bridge.UserSettings.Models.Db;
using MiveNia.Exporter.Core.Configuration.Sql;

namespace MiveNia.Exporter.Bridge.UserSettings
{
    public static class ConfigurationBuilderExtensions
    {
        public static IConfigurationBuilder AddBridgeSettings(this IConfigurationBuilder builder)
        {
            builder.AddSql<BridgeSettings, BridgeOptions>("bridge");

            return builder;
        }
    }
}
