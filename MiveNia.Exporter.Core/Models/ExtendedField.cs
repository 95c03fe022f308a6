/*
 * Carries one named, typed and sourced value with snake_case JSON names. The field type is written
 * as its enum name rather than a number, and the value is serialized by its runtime type.
 */
using System.Text.Json.Serialization;

namespace MiveNia.Exporter.Core.Models
{
    public class ExtendedField
    {
        public ExtendedField(string fieldName, ExtendedFieldType fieldType, string source, object value)
        {
            FieldName = fieldName;
            FieldType = fieldType;
            Source = source;
            Value = value;
        }
        [JsonPropertyName("field_name")]
        public string FieldName { get; set; }

        [JsonConverter(typeof(JsonStringEnumConverter))]
        [JsonPropertyName("field_type")]
        public ExtendedFieldType FieldType { get; set; }

        [JsonPropertyName("source")]
        public string Source { get; set; }

        [JsonPropertyName("value")]
        public object Value { get; set; }
    }
}
