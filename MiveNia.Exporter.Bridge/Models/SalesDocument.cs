/*
 * Maps a sales document header to JSON together with two nested lists, one of item lines and one
 * of GL lines. The document is identified by its number and type, but Key and BusinessCentralKey
 * give those two parts opposite positions. The header also carries the customer, three dates,
 * amounts, shipping and billing details, and currency.
 */
using MiveNia.Exporter.Bridge.Models.Attributes;
using MiveNia.Exporter.Core.Sql.Attributes;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace MiveNia.Exporter.Bridge.Models
{
    [BCEndpoint("salesDocuments", true)]
    public class SalesDocument : BusinessCentralEntity
    {
        /// <summary>
        /// Key puts the number first (0) and the type second (1), while BusinessCentralKey reverses
        /// this with the type at 0 and the number at 1, so changing either index alters only one of
        /// the two orders.
        /// </summary>
        [Key(0), BusinessCentralKey(1), JsonPropertyName("salesDocNum")]
        public string Sales_Doc_Num { get; set; }

        [Key(1), BusinessCentralKey(0), JsonPropertyName("salesDocType")]
        public string Sales_Doc_Type { get; set; }

        [JsonPropertyName("customerNum")]
        public string Customer_Num { get; set; }

        [JsonPropertyName("customerName")]
        public string Customer_Name { get; set; }

        [JsonPropertyName("docDate"), JsonConverter(typeof(Core.Models.Converters.EdmDateConverter))]
        public DateTime Doc_Date { get; set; }

        /// <summary>
        /// Of the three dates, only the posting date is tagged FilterDate; all three use
        /// EdmDateConverter.
        /// </summary>
        [FilterDate, JsonPropertyName("postingDate"), JsonConverter(typeof(Core.Models.Converters.EdmDateConverter))]
        public DateTime Posting_Date { get; set; }

        [JsonPropertyName("reqShipDate"), JsonConverter(typeof(Core.Models.Converters.EdmDateConverter))]
        public DateTime Req_Ship_Date { get; set; }

        /// <summary>
        /// Subtotal, total, freight and tax are each read on their own, and this class does not
        /// check that the total matches the others.
        /// </summary>
        [JsonPropertyName("subtotal")]
        public decimal Subtotal { get; set; }

        [JsonPropertyName("total")]
        public decimal Total { get; set; }

        [JsonPropertyName("freight")]
        public decimal Freight { get; set; }

        [JsonPropertyName("tax")]
        public decimal Tax { get; set; }

        [JsonPropertyName("shippingMethod")]
        public string Shipping_Method { get; set; }

        [JsonPropertyName("paymentTerms")]
        public string Payment_Terms { get; set; }

        [JsonPropertyName("addressLine1")]
        public string Address_Line_1 { get; set; }

        [JsonPropertyName("city")]
        public string City { get; set; }

        [JsonPropertyName("state")]
        public string State { get; set; }

        [JsonPropertyName("zip")]
        public string Zip { get; set; }

        [JsonPropertyName("email")]
        public string Email { get; set; }

        [JsonPropertyName("shippingAddressCode")]
        public string Ship_To_Address_Code { get; set; }

        [JsonPropertyName("billingAddressCode")]
        public string Bill_To_Address_Code { get; set; }

        [JsonPropertyName("currency")]
        public string Currency { get; set; }

        [JsonPropertyName("exchangeRate")]
        public decimal Exchange_Rate { get; set; }

        [JsonPropertyName("warehouseCode")]
        public string Warehouse_Code { get; set; }

        /// <summary>
        /// The JSON member accountNo fills Receivable_Account, whose name differs from its JSON
        /// key.
        /// </summary>
        [JsonPropertyName("accountNo")]
        public string Receivable_Account { get; set; }

        /// <summary>
        /// JsonIgnore keeps this value out of JSON reading and writing, so it stays 0 unless other
        /// code sets it.
        /// </summary>
        [JsonIgnore]
        public decimal Amount_Remaining_On_Invoice { get; set; }

        /// <summary>
        /// Each nested list is null, not empty, when its JSON member is absent.
        /// </summary>
        [JsonPropertyName("salesDocumentItemLines")]
        public List<SalesLineItem> LineItems { get; set; }

        [JsonPropertyName("salesDocumentGLLines")]
        public List<SalesDocumentGLLine> GLLines { get; set; }
    }
}
