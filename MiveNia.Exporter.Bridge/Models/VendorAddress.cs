/*
 * Describes one vendor address as a BusinessCentralEntity that is serialized by System.Text.Json
 * under the names its JsonPropertyName attributes give. Its key has two ordered parts, the vendor
 * id and the address code, marked the same way for both key attributes. One vendor can therefore
 * have many addresses, told apart by code.
 */
using System.Text.Json.Serialization;
using MiveNia.Exporter.Bridge.Models.Attributes;
using MiveNia.Exporter.Core.Sql.Attributes;

namespace MiveNia.Exporter.Bridge.Models
{
	/// <summary>
	/// Vendor address keyed by vendor id then address code, e.g. InternalId "V100|REMIT".
	/// </summary>
	[BCEndpoint("vendorAddresses", true)]
	public class VendorAddress : BusinessCentralEntity
	{
		/// <summary>
		/// Index 0 puts the vendor id first in the composite key. On its own it does not identify
		/// an address.
		/// </summary>
		[Key(0)]
		[BusinessCentralKey(0)]
		[JsonPropertyName("vendorNo")]
		public string Vendor_ID { get; set; } = default!;

		/// <summary>
		/// Index 1 makes the address code the second key part, so only the pair of vendor id and
		/// code identifies an address.
		/// </summary>
		[Key(1)]
		[BusinessCentralKey(1)]
		[JsonPropertyName("code")]
		public string Address_Code { get; set; } = default!;

		/// <summary>
		/// Like every string here, this stays null when the JSON lacks the field, because default!
		/// does not assign a value.
		/// </summary>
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
		public string Phone_2 { get; set; } = default!;

		[JsonPropertyName("phone3")]
		public string Phone_3 { get; set; } = default!;

		[JsonPropertyName("faxNo")]
		public string Fax { get; set; } = default!;

		[JsonPropertyName("shipmentMethodCode")]
		public string Shipping_Method { get; set; } = default!;

		[JsonPropertyName("taxSchedule")]
		public string Tax_Schedule { get; set; } = default!;
	}
}
