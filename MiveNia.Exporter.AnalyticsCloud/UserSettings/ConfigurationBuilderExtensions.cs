using System.Runtime.CompilerServices;
using Microsoft.Extensions.Configuration;
using MiveNia.Exporter.AnalyticsCloud.UserSettings.Models.Configuration;
using MiveNia.Exporter.AnalyticsCloud.UserSettings.Models.Db;
using MiveNia.Exporter.Core.Configuration.Sql;

namespace MiveNia.Exporter.AnalyticsCloud.UserSettings
{
    /// <summary>
    /// Adds the Analytics Cloud settings source to the service's configuration.
    /// </summary>
    public static class ConfigurationBuilderExtensions
    {
        /// <summary>
        /// Loads each company's saved settings row as AnalyticsCloudOptions. The tag equals
        /// AnalyticsCloudInitializer.Id, which reloads this source after its migrations. Not inlined:
        /// AddSql takes its mapping profiles from the assembly that calls it, which must be this one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IConfigurationBuilder AddAnalyticsCloudSettings(this IConfigurationBuilder builder)
        {
            builder.AddSql<AnalyticsCloudSettings, AnalyticsCloudOptions>("analytics-cloud");

            return builder;
        }
    }
}
