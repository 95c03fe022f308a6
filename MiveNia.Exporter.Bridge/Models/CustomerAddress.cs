/*
 * Maps a customer address for the customerAddresses endpoint. The customer number and the address
 * code together form a two-part key, used for both GP and BC. InternalId joins the two, so
 * customer C100 with address BILLTO gives "C100|BILLTO". The remaining properties are sent as
 * strings, apart from two booleans.
 */
using System.Text.Json.Serialization;
using MiveNia.Exporter.Bridge.Models.Attributes;
using MiveNia.Exporter.Core.Sql.Attributes;

namespace MiveNia.Exporter.Bridge.Models
{
	[BCEndpoint("customerAddresses", true)]
	public class CustomerAddress : BusinessCentralEntity
	{
		/// <summary>
		/// Index 0 places the customer number first in both key lists.
		/// </summary>
		[Key(0)]
		[BusinessCentralKey(0)]
		[JsonPropertyName("customerNo")]
		public string Customer_Num { get; set; } = default!;

		/// <summary>
		/// Index 1 places the address code second, so it follows the customer number in InternalId.
		/// </summary>
		[Key(1)]
		[BusinessCentralKey(1)]
		[JsonPropertyName("code")]
		public string Address_Code { get; set; } = default!;

		[JsonPropertyName("salesPersonID")]
		public string Sales_Person_ID { get; set; } = default!;

		[JsonPropertyName("shipmentMethodCode")]
		public string Shipping_Method { get; set; } = default!;

		[JsonPropertyName("taxSchedule")]
		public string Tax_Schedule { get; set; } = default!;

		/// <summary>
		/// Alt_Company_Name is what is sent as the address's name field.
		/// </summary>
		[JsonPropertyName("name")]
		public string Alt_Company_Name { get; set; } = default!;

		[JsonPropertyName("contact")]
		public string Contact_Person { get; set; } = default!;

		[JsonPropertyName("address")]
		public string Address_Line_1 { get; set; } = default!;

		[JsonPropertyName("address2")]
		public string Address_Line_2 { get; set; } = default!;

		[JsonPropertyName("addressLine3")]
		public string Address_Line_3 { get; set; } = default!;

		[JsonPropertyName("country")]
		public string Country_Code { get; set; } = default!;

		[JsonPropertyName("city")]
		public string City { get; set; } = default!;

		[JsonPropertyName("state")]
		public string State { get; set; } = default!;

		[JsonPropertyName("zip")]
		public string Zip { get; set; } = default!;

		[JsonPropertyName("phoneNo")]
		public string Phone_1 { get; set; } = default!;

		[JsonPropertyName("phone2")]
		public string PHone_2 { get; set; } = default!;

		[JsonPropertyName("phone3")]
		public string Phone_3 { get; set; } = default!;

		[JsonPropertyName("faxNo")]
		public string Fax { get; set; } = default!;

		[JsonPropertyName("email")]
		public string Email { get; set; } = default!;

		/// <summary>
		/// Both flags default to false when they are not set.
		/// </summary>
		[JsonPropertyName("dontMail")]
		public bool Dont_Email { get; set; }

		[JsonPropertyName("dontText")]
		public bool Dont_Text { get; set; }
	}
}
