/*
 * Wraps a list of extended fields under a "fields" JSON property. The given list is kept by
 * reference, not copied.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace MiveNia.Exporter.Core.Models
{
    public class ExtendedFieldsCollection
    {
        public ExtendedFieldsCollection(List<ExtendedField> extendedFields)
        {
            Fields = extendedFields;
        }

        [JsonPropertyName("fields")]
        public List<ExtendedField> Fields { get; set; }
    }
}
