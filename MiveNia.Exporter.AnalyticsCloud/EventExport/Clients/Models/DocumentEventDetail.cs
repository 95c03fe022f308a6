using System.Text.Json.Serialization;

namespace MiveNia.Exporter.AnalyticsCloud.EventExport.Clients.Models
{
    /// <summary>
    /// The columns every event table shares (WithDefaultEventColumns and Warehouses). Id, EventType
    /// and TimeStamp are read with the row and sent on the event itself, not in its detail.
    /// </summary>
    public abstract class DocumentEventDetail
    {
        [JsonIgnore]
        public long Id { get; set; }

        [JsonIgnore]
        public string EventType { get; set; }

        [JsonIgnore]
        public DateTimeOffset TimeStamp { get; set; }

        [JsonPropertyName("document_num")]
        public string DocumentNum { get; set; }

        [JsonPropertyName("document_class")]
        public string DocumentClass { get; set; }

        [JsonPropertyName("document_type")]
        public string DocumentType { get; set; }

        [JsonPropertyName("document_id")]
        public string DocumentId { get; set; }

        [JsonPropertyName("customer_num")]
        public string CustomerNum { get; set; }

        [JsonPropertyName("customer_id")]
        public string CustomerId { get; set; }

        [JsonPropertyName("customer_class")]
        public string CustomerClass { get; set; }

        [JsonPropertyName("customer_name")]
        public string CustomerName { get; set; }

        [JsonPropertyName("discount")]
        public decimal? Discount { get; set; }

        [JsonPropertyName("subtotal")]
        public decimal Subtotal { get; set; }

        [JsonPropertyName("extended_cost")]
        public decimal? ExtendedCost { get; set; }

        [JsonPropertyName("sales_rep_email")]
        public string SalesRepEmail { get; set; }

        [JsonPropertyName("sales_rep_phone")]
        public string SalesRepPhone { get; set; }

        [JsonPropertyName("sales_rep_name")]
        public string SalesRepName { get; set; }

        [JsonPropertyName("warehouses")]
        public string Warehouses { get; set; }

        /// <summary>
        /// Wraps this row as the event posted to the ingress API.
        /// </summary>
        public Event<T> ToEvent<T>() where T : DocumentEventDetail
        {
            return new Event<T> { Id = Id, EventType = EventType, TimeStamp = TimeStamp, Detail = (T)this };
        }
    }

    /// <summary>
    /// A row of spexp.DocumentCreatedEvent.
    /// </summary>
    public class DocumentCreatedEventDetail : DocumentEventDetail
    {
        [JsonPropertyName("starting_queue")]
        public string StartingQueue { get; set; }
    }

    /// <summary>
    /// A row of spexp.DocumentWorkflowTransitionEvent.
    /// </summary>
    public class DocumentWorkflowTransitionEventDetail : DocumentEventDetail
    {
        [JsonPropertyName("source_queue")]
        public string SourceQueue { get; set; }

        [JsonPropertyName("target_queue")]
        public string TargetQueue { get; set; }
    }

    /// <summary>
    /// A row of spexp.DocumentClosedEvent.
    /// </summary>
    public class DocumentClosedEventDetail : DocumentEventDetail
    {
        [JsonPropertyName("reason")]
        public string Reason { get; set; }

        [JsonPropertyName("final_queue")]
        public string FinalQueue { get; set; }
    }
}
