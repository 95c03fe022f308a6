/*
 * Describes one vendor record as a BusinessCentralEntity whose fields are read from and written to
 * JSON by System.Text.Json. Each JsonPropertyName attribute sets the JSON field name, so the C#
 * names and the JSON names differ throughout. Vendor_ID is the single property marked with both
 * key attributes.
 */
using System.Text.Json.Serialization;
using MiveNia.Exporter.Bridge.Models.Attributes;
using MiveNia.Exporter.Core.Sql.Attributes;

namespace MiveNia.Exporter.Bridge.Models
{
	/// <summary>
	/// Vendor card; like Customer, the vendor id is both the local key and the remote key.
	/// </summary>
	[BCEndpoint("vendors", true)]
	public class Vendor : BusinessCentralEntity
	{
		/// <summary>
		/// Vendor_ID carries both key attributes with no index, unlike VendorAddress, which numbers
		/// the two parts of its key.
		/// </summary>
		[Key]
		[BusinessCentralKey]
		[JsonPropertyName("no")]
		public string Vendor_ID { get; set; } = default!;

		/// <summary>
		/// The default! initializer only silences the nullable warning, so every string property
		/// starts as null, and stays null when its JSON field is missing.
		/// </summary>
		[JsonPropertyName("name")]
		public string Vendor_Name { get; set; } = default!;

		[JsonPropertyName("checkName")]
		public string Check_Name { get; set; } = default!;

		[JsonPropertyName("primaryAddrCode")]
		public string Primary_Addr_Code { get; set; } = default!;

		[JsonPropertyName("purchaseAddrCode")]
		public string Purchase_Addr_Code { get; set; } = default!;

		[JsonPropertyName("remitToAddrCode")]
		public string Remit_To_Addr_Code { get; set; } = default!;

		[JsonPropertyName("shipFromAddrCode")]
		public string Ship_From_Addr_Code { get; set; } = default!;

		[JsonPropertyName("vendorClass")]
		public string Vendor_Class { get; set; } = default!;

		[JsonPropertyName("paymentTermsCode")]
		public string Payment_Terms { get; set; } = default!;

		[JsonPropertyName("shipmentMethodCode")]
		public string Shipping_Method { get; set; } = default!;

		[JsonPropertyName("taxSchedule")]
		public string Tax_Schedule { get; set; } = default!;

		[JsonPropertyName("taxRegistrationNo")]
		public string Tax_Registration_Num { get; set; } = default!;

		[JsonPropertyName("comment1")]
		public string Comment_1 { get; set; } = default!;

		[JsonPropertyName("comment2")]
		public string Comment_2 { get; set; } = default!;

		/// <summary>
		/// A bool left out of the JSON keeps its default of false, so a missing field reads as
		/// active.
		/// </summary>
		[JsonPropertyName("inactive")]
		public bool Inactive { get; set; }

		/// <summary>
		/// "onhold" is all lower case, unlike the other names. System.Text.Json matches names
		/// case-sensitively by default, so the JSON field must be spelled exactly this way.
		/// </summary>
		[JsonPropertyName("onhold")]
		public bool On_Hold { get; set; }
	}
}
