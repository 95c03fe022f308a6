/*
 * Converts DateTime values to and from date-only year-month-day strings in the invariant culture,
 * so any time of day is dropped on write.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MiveNia.Exporter.Core.Models.Converters
{
    public class EdmDateConverter : JsonConverter<DateTime>
    {
        private const string Edm_Date_Format = "yyyy-MM-dd";
        public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var styles = DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeLocal;
            // Leading, trailing and inner whitespace is tolerated, and a parsed value is treated
            // as local time. A string that doesn't fit, such as "abc", reads as 1900-01-01 instead
            // of throwing.
            if (DateTime.TryParseExact(reader.GetString(), Edm_Date_Format, CultureInfo.InvariantCulture, styles, out DateTime value))
            {
                return value;
            }
            return new DateTime(1900, 01, 01);
        }

        public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString(Edm_Date_Format, CultureInfo.InvariantCulture));
        }
    }
}
