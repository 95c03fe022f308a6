/*
 * Edits the application's appsettings JSON to add or remove a company's connection string under a
 * top-level "Companies" object. Each public method wraps an edit of the JObject and passes it,
 * with the chosen file path, to the JSON file writer, which does the file access.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MiveNia.Exporter.Core.Utilities;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MiveNia.Exporter.Core.Configuration.Json
{
    public class AppSettingsJsonWriterService : IAppSettingsJsonWriterService
    {
        private readonly ILogger<AppSettingsJsonWriterService> _logger;
        private readonly IHostEnvironment _hostEnvironment;
        private readonly IJsonFileWriter _jsonFileWriter;

        public AppSettingsJsonWriterService(
            ILogger<AppSettingsJsonWriterService> logger,
            IHostEnvironment hostEnvironment,
            IJsonFileWriter jsonFileWriter)
        {
            _logger = logger;
            _hostEnvironment = hostEnvironment;
            _jsonFileWriter = jsonFileWriter;
        }

        private async Task ModifyAppSettingsAsync(Action<JObject> modifyAppSettingsAction, CancellationToken cancellationToken = default)
        {
            // In Development the environment-specific file is edited, for example
            // appsettings.Development.json; otherwise appsettings.json is edited. Either way the
            // path is under AppContext.BaseDirectory, not the current directory.
            var appSettingsFile = _hostEnvironment.IsDevelopment()
                ? "appsettings." + _hostEnvironment.EnvironmentName + ".json"
                : "appsettings.json";
            var appSettingsJsonPath = System.IO.Path.Combine(AppContext.BaseDirectory, appSettingsFile);

            await _jsonFileWriter.WriteToFileAsync(
                    appSettingsJsonPath,
                    modifyAppSettingsAction,
                    cancellationToken)
                .ConfigureAwait(false);
        }

        public Task SaveConnectionStringAsync(string companyName, string connectionString, CancellationToken cancellationToken = default)
        {
            return ModifyAppSettingsAsync(jsonObject =>
            {
                SetConnectionString(jsonObject, companyName, connectionString);
            }, cancellationToken);
        }

        private void SetConnectionString(JObject jsonObject, string companyName, string connectionString)
        {
            // Missing levels are created, so an empty object {} becomes
            // {"Companies":{"X":{"ConnectionString":"..."}}} for company X. An existing value is
            // overwritten, and other keys under the company are kept.
            if (jsonObject["Companies"] == null)
            {
                jsonObject.Add("Companies", new JObject());
            }
            
            if (jsonObject["Companies"][companyName] == null)
            {
                ((JObject)jsonObject["Companies"]).Add(companyName, new JObject());
            }

            jsonObject["Companies"][companyName]["ConnectionString"] = connectionString;
        }

        public Task RemoveCompanyAsync(string companyName, CancellationToken cancellationToken = default)
        {
            return ModifyAppSettingsAsync(jsonObject =>
            {
                RemoveCompany(jsonObject, companyName);
            }, cancellationToken);
        }

        private void RemoveCompany(JObject jsonObject, string companyName)
        {
            // Removing an absent company does nothing. When the company is present, its whole
            // object goes, including any keys besides ConnectionString. Names are matched
            // case-sensitively.
            if (jsonObject["Companies"] != null && jsonObject["Companies"][companyName] != null)
            {
                ((JObject)jsonObject["Companies"]).Remove(companyName);
            }
        }
    }
}
