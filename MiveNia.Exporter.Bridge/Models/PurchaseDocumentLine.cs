/*
 * Maps one purchase document line to JSON. A line is identified by voucher number and line number,
 * which hold positions 0 and 1 in both the Key and BusinessCentralKey sets. Each line also carries
 * vendor, account, distribution and currency details.
 */
using MiveNia.Exporter.Bridge.Models.Attributes;
using MiveNia.Exporter.Core.Sql.Attributes;
using System;
using System.Text.Json.Serialization;

namespace MiveNia.Exporter.Bridge.Models
{
    public class PurchaseDocumentLine
    {
        [Key(0), BusinessCentralKey(0), JsonPropertyName("voucherNumber")]
        public string Voucher_Number { get; set; }

        [Key(1), BusinessCentralKey(1), JsonPropertyName("lineNo")]
        public int Line_Num { get; set; }

        [JsonPropertyName("vendorId")]
        public string Vendor_ID { get; set; }

        [JsonPropertyName("paymentTerms")]
        public string Payment_Terms { get; set; }

        [JsonPropertyName("vendorName")]
        public string Vendor_Name { get; set; }

        [JsonPropertyName("documentNumber")]
        public string Document_Number { get; set; }

        /// <summary>
        /// Both dates go through EdmDateConverter; because they are non-nullable DateTime, they
        /// hold DateTime.MinValue when the JSON omits them.
        /// </summary>
        [JsonPropertyName("glPostingDate"), JsonConverter(typeof(Core.Models.Converters.EdmDateConverter))]
        public DateTime GL_Posting_Date { get; set; }

        [JsonPropertyName("documentDate"), JsonConverter(typeof(Core.Models.Converters.EdmDateConverter))]
        public DateTime Document_Date { get; set; }

        [JsonPropertyName("documentType")]
        public string Document_Type { get; set; }

        [JsonPropertyName("accountNumber")]
        public string Account_Number { get; set; }

        [JsonPropertyName("accountName")]
        public string Account_Name { get; set; }

        [JsonPropertyName("category")]
        public string Category { get; set; }

        [JsonPropertyName("distributionType")]
        public string Distribution_Type { get; set; }

        /// <summary>
        /// This is a non-nullable int sent alongside the Distribution_Type text, so a JSON null
        /// here makes System.Text.Json throw.
        /// </summary>
        [JsonPropertyName("distributionTypeNum")]
        public int Distribution_Type_Num { get; set; }

        /// <summary>
        /// The amount and exchange rate are decimal, so JSON numbers keep their exact decimal
        /// digits.
        /// </summary>
        [JsonPropertyName("amount")]
        public decimal Amount { get; set; }

        /// <summary>
        /// The C# name differs from the JSON name: currencyID is read into ISO_Currency.
        /// </summary>
        [JsonPropertyName("currencyID")]
        public string ISO_Currency { get; set; }

        [JsonPropertyName("exchangeRate")]
        public decimal Exchange_Rate { get; set; }
    }
}
