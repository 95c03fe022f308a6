/*
 * Maps one GL line of a sales document to JSON. The line is identified by three parts: document
 * type, document number and sequence line. It also carries the customer, transaction amounts,
 * posting flag, distribution type and account.
 */
using MiveNia.Exporter.Bridge.Models.Attributes;
using MiveNia.Exporter.Core.Sql.Attributes;
using System.Text.Json.Serialization;

namespace MiveNia.Exporter.Bridge.Models
{
    public class SalesDocumentGLLine : BusinessCentralEntity
    {
        [JsonPropertyName("customerNum")]
        public string Customer_Num { get; set; }

        /// <summary>
        /// The two key sets differ. Key orders the numeric type (0), the document number (1) and
        /// the sequence (2), while BusinessCentralKey orders the document number (0), the text type
        /// (1) and the sequence (2).
        /// </summary>
        [Key(1), BusinessCentralKey(0), JsonPropertyName("documentNumber")]
        public string Document_Number { get; set; }

        [Key(0), JsonPropertyName("documentTypeNum")]
        public int Document_Type_Num { get; set; }

        [BusinessCentralKey(1), JsonPropertyName("documentType")]
        public string Document_Type { get; set; }

        [JsonPropertyName("cashReceiptType")]
        public int Cash_Receipt_Type { get; set; }

        [JsonPropertyName("batchSource")]
        public string Batch_Source { get; set; }

        [JsonPropertyName("originalTransactionAmount")]
        public decimal Original_Transaction_Amount { get; set; }

        [JsonPropertyName("currentTransactionAmount")]
        public decimal Current_Transaction_Amount { get; set; }

        /// <summary>
        /// Posted is a plain bool, so an absent member reads as false.
        /// </summary>
        [JsonPropertyName("posted")]
        public bool Posted { get; set; }

        [JsonPropertyName("distributionTypeNum")]
        public int Distribution_Type_Num { get; set; }

        [JsonPropertyName("distributionType")]
        public string Distribution_Type { get; set; }

        [Key(2), BusinessCentralKey(2), JsonPropertyName("sequenceLine")]
        public int Sequence_Num { get; set; }

        [JsonPropertyName("accountIndex")]
        public int Account_Index { get; set; }

        [JsonPropertyName("accountNumber")]
        public string Account_Number { get; set; }

        /// <summary>
        /// Debit and credit are kept as two separate decimal amounts rather than one signed value.
        /// </summary>
        [JsonPropertyName("debitAmount")]
        public decimal Debit_Amount { get; set; }

        [JsonPropertyName("creditAmount")]
        public decimal Credit_Amount { get; set; }
    }
}
