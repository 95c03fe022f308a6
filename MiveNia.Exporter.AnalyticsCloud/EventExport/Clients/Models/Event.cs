using System.Text.Json.Serialization;

namespace MiveNia.Exporter.AnalyticsCloud.EventExport.Clients.Models
{
    /// <summary>
    /// One workflow event as posted to the ingress API: the event row's id, type and time around
    /// its detail.
    /// </summary>
    public class Event<T>
    {
        [JsonPropertyName("id")]
        public long Id { get; set; }

        [JsonPropertyName("event_type")]
        public string EventType { get; set; }

        [JsonPropertyName("timestamp")]
        public DateTimeOffset TimeStamp { get; set; }

        [JsonPropertyName("detail")]
        public T Detail { get; set; }
    }
}
