/*
 * Maps a purchase document, keyed by voucher number, with its lines nested under
 * purchaseDocumentLines.
 */
using MiveNia.Exporter.Bridge.Models.Attributes;
using MiveNia.Exporter.Core.Sql.Attributes;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace MiveNia.Exporter.Bridge.Models
{
    [BCEndpoint("purchaseDocuments", true)]
    public class PurchaseDocument : BusinessCentralEntity
    {
        [Key, BusinessCentralKey, JsonPropertyName("voucherNumber")]
        public string Voucher_Number { get; set; }

        /// <summary>
        /// JsonIgnore keeps this filter date out of JSON in both directions, so it stays
        /// DateTime.MinValue unless other code assigns it.
        /// </summary>
        [FilterDate, JsonIgnore]
        public DateTime GL_Posting_Date { get; set; }

        [JsonPropertyName("purchaseDocumentLines")]
        public List<PurchaseDocumentLine> PurchaseDocumentLines { get; set; }
    }
}
