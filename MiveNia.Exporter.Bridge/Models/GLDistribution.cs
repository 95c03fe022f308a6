/*
 * Maps one general ledger distribution line for the glDistributions endpoint. The journal entry
 * and row id form the two-part key.
 */
using System.Text.Json.Serialization;
using MiveNia.Exporter.Bridge.Models.Attributes;
using MiveNia.Exporter.Core.Sql.Attributes;

namespace MiveNia.Exporter.Bridge.Models
{
	[BCEndpoint("glDistributions", true)]
	public class GLDistribution : BusinessCentralEntity
	{
		/// <summary>
		/// Both keys are ints. GPKeyValues turns them into text, so entry 5012 row 3 gives
		/// "5012|3", while BCKeyValues keeps them as boxed ints.
		/// </summary>
		[Key(0)]
		[BusinessCentralKey(0)]
		[JsonPropertyName("journalEntry")]
		public int Journal_Entry { get; set; }

		[Key(1)]
		[BusinessCentralKey(1)]
		[JsonPropertyName("rowId")]
		public int Row_Id { get; set; }

		[JsonPropertyName("accountNumber")]
		public string Account_Number { get; set; } = default!;

		/// <summary>
		/// The decimal amounts are written as JSON numbers.
		/// </summary>
		[JsonPropertyName("creditAmount")]
		public decimal Credit_Amount { get; set; }

		[JsonPropertyName("debitAmount")]
		public decimal Debit_Amount { get; set; }

		[JsonPropertyName("exchangeRate")]
		public decimal Exchange_Rate { get; set; }

		[JsonPropertyName("isoCurrency")]
		public string ISO_Currency { get; set; } = default!;

		[JsonPropertyName("originatingDocumentNumber")]
		public string Originating_Document_Number { get; set; } = default!;

		[JsonPropertyName("originatingTransactionType")]
		public int Originating_Transaction_Type { get; set; }
	}
}
