/*
 * Wraps an OData JSON reply: the context, the optional "@odata.count" total (0 when absent) and
 * the entities of type T under "value".
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace MiveNia.Exporter.Bridge.Models
{
    public class OdataResponse<T>
    {
        [JsonPropertyName("@odata.context")]
        public string Context { get; set; }


        [JsonPropertyName("@odata.count")]
        public int Count { get; set; }

        [JsonPropertyName("value")]
        public List<T> Value { get; set; }
    }
}
