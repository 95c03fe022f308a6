/*
 * Maps a customer record for the customers endpoint, pairing each property with its JSON field
 * name. Customer_Num is the only GP key and the only BC key, so InternalId is just the customer
 * number, such as "C100", and BCKeyValues holds that one string. All other fields go out as plain
 * strings or booleans, except Ship_Complete, which is written as text.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using MiveNia.Exporter.Bridge.Models.Attributes;
using MiveNia.Exporter.Core.Sql.Attributes;

namespace MiveNia.Exporter.Bridge.Models
{
	[BCEndpoint("customers", true)]
	public class Customer : BusinessCentralEntity
	{
		/// <summary>
		/// Marked as both the GP key and the BC key, so no order index is needed here.
		/// </summary>
		[Key]
		[BusinessCentralKey]
		[JsonPropertyName("no")]
		public string Customer_Num { get; set; } = default!;

		[JsonPropertyName("name")]
		public string Customer_Name { get; set; } = default!;

		[JsonPropertyName("corpCustNumber")] 
		public string Corporate_Customer_Num { get; set; } = default!;

		[JsonPropertyName("statementName")]
		public string Statement_Name { get; set; } = default!;

		[JsonPropertyName("primaryAddrCode")]
		public string Primary_Addr_Code { get; set; } = default!;

		[JsonPropertyName("primaryBillToAddrCode")]
		public string Primary_Bill_To_Addr_Code { get; set; } = default!;

		[JsonPropertyName("primaryShipToAddrCode")]
		public string Primary_Ship_To_Addr_Code { get; set; } = default!;

		[JsonPropertyName("statementToAddrCode")]
		public string Statement_To_Addr_Code { get; set; } = default!;

		/// <summary>
		/// CustomerAddress writes the same GP field under salesPersonID, so the JSON name differs
		/// between the two endpoints.
		/// </summary>
		[JsonPropertyName("salespersonCode")]
		public string Sales_Person_ID { get; set; } = default!;

		[JsonPropertyName("territoryCode")]
		public string Sales_Territory { get; set; } = default!;

		[JsonPropertyName("paymentTermsCode")]
		public string Payment_Terms { get; set; } = default!;

		[JsonPropertyName("shipmentMethodCode")]
		public string Shipping_Method { get; set; } = default!;

		[JsonPropertyName("priceLevel")]
		public string Price_Level { get; set; } = default!;

		[JsonPropertyName("taxExemptionNo")]
		public string Tax_Exempt_1 { get; set; } = default!;

		[JsonPropertyName("taxExempt2")]
		public string Tax_Exempt_2 { get; set; } = default!;

		[JsonPropertyName("taxRegistrationNo")]
		public string Tax_Registration_Num { get; set; } = default!;

		[JsonPropertyName("comment1")]
		public string Comment_1 { get; set; } = default!;

		[JsonPropertyName("comment2")]
		public string Comment_2 { get; set; } = default!;

		/// <summary>
		/// Written as the ShipComplete member name rather than its number, because of the string
		/// enum converter.
		/// </summary>
		[JsonPropertyName("shippingAdvice")]
		[JsonConverter(typeof(JsonStringEnumConverter))]
		public ShipComplete Ship_Complete { get; set; }

		/// <summary>
		/// Inactive and On_Hold go out as JSON true or false and default to false.
		/// </summary>
		[JsonPropertyName("inactive")]
		public bool Inactive { get; set; }

		[JsonPropertyName("onhold")]
		public bool On_Hold { get; set; }
	}
}
