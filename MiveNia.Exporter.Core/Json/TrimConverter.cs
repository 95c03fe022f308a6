using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MiveNia.Exporter.Core.Json
{
    /// <summary>
    /// Extends the System.Text.Json <see cref="JsonConverter{T}"/> type to allow
    /// custom handling of string properties by trimming values during serialization and deserialization.
    /// </summary>
    public class TrimConverter : JsonConverter<string>
    {
        /// <inheritdoc/>
        public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return reader.GetString()?.Trim();
        }

        /// <inheritdoc/>
        public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value?.Trim());
        }
    }
}
