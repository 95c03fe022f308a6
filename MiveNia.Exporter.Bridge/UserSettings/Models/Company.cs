/*
 * JSON shape of one Business Central company read from the "companies" endpoint. Id is marked as
 * the key, and each property is bound to its camel-case JSON name.
 */
using System.Text.Json.Serialization;

using MiveNia.Exporter.Bridge.Models.Attributes;

namespace MiveNia.Exporter.Bridge.UserSettings.Models
{
    [BCEndpoint("companies", false)]
    public class Company
    {
        [BusinessCentralKey]
        [JsonPropertyName("id")]
        public Guid Id { get; set; }

        [JsonPropertyName("systemVersion")]
        public string? SystemVersion { get; set; }

        [JsonPropertyName("name")]
        public string? Name { get; set; }

        [JsonPropertyName("displayName")]
        public string? DisplayName { get; set; }
    }
}
