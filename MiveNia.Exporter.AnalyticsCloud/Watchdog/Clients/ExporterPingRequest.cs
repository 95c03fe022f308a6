/*
 * Body of a ping request: a free-form "details" object whose keys and values are serialized as
 * given.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace MiveNia.Exporter.AnalyticsCloud.Watchdog.Clients
{
    public class ExporterPingRequest
    {
        [JsonPropertyName("details")]
        public Dictionary<string, object> Details { get; set; }
    }
}
