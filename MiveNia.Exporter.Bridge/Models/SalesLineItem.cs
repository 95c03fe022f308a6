/*
 * Defines how one sales document line is keyed, both locally and in Business Central, and which
 * JSON names its fields use.
 */
using MiveNia.Exporter.Bridge.Models.Attributes;
using MiveNia.Exporter.Core.Sql.Attributes;
using System.Text.Json.Serialization;

namespace MiveNia.Exporter.Bridge.Models
{
    /// <summary>
    /// Item line of a sales document, sent nested in salesDocumentItemLines. Keys follow
    /// SalesDocument (number then type locally, type then number remotely) plus the line number.
    /// </summary>
    public class SalesLineItem : BusinessCentralEntity
    {
        /// <summary>
        /// Key sets the local order (number, type, line) and BusinessCentralKey the remote one;
        /// GetKeyNames sorts by Order, so for this type it returns Sales_Doc_Type, Sales_Doc_Num,
        /// Line_Num.
        /// </summary>
        [Key(0), BusinessCentralKey(1), JsonPropertyName("salesDocNum")]
        public string Sales_Doc_Num { get; set; }

        [Key(1), BusinessCentralKey(0), JsonPropertyName("salesDocType")]
        public string Sales_Doc_Type { get; set; }

        [Key(2), BusinessCentralKey(2), JsonPropertyName("lineNum")]
        public int Line_Num { get; set; }

        [JsonPropertyName("itemNumber")]
        public string Item_Number { get; set; }

        /// <summary>
        /// The JSON name "description" differs from the property name Item_Description, and the
        /// JSON name is the one that gets serialized.
        /// </summary>
        [JsonPropertyName("description")]
        public string Item_Description { get; set; }

        [JsonPropertyName("quantity")]
        public decimal Quantity { get; set; }

        [JsonPropertyName("unitOfMeasure")]
        public string UofM { get; set; }

        [JsonPropertyName("unitPrice")]
        public decimal Unit_Price { get; set; }

        [JsonPropertyName("extendedPrice")]
        public decimal Extended_Price { get; set; }

        [JsonPropertyName("unitCost")]
        public decimal Unit_Cost { get; set; }

        [JsonPropertyName("taxAmount")]
        public decimal Tax_Amount { get; set; }

        [JsonPropertyName("warehouseCode")]
        public string Warehouse_Code { get; set; }
    }
}
