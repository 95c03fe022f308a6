using System.Text.Json.Serialization;

namespace MiveNia.Exporter.AnalyticsCloud.Clients.Models
{
    /// <summary>
    /// The Analytics Cloud API's reply body; on an error it carries the service's detail message.
    /// </summary>
    public class IngressResponse
    {
        [JsonPropertyName("detail")]
        public string Detail { get; set; }
    }
}
