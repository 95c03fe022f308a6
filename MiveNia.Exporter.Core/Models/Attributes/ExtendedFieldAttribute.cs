/*
 * Attaches a field name, field type and source to a property. The attribute is sealed, allowed on
 * properties only, and its values are fixed once constructed.
 */
using System;

namespace MiveNia.Exporter.Core.Models.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ExtendedFieldAttribute : Attribute
    {
        public string FieldName { get; }

        public ExtendedFieldType FieldType { get; }

        public string Source { get; }

        /// <summary>
        /// Source is "MiveNia" unless the caller passes another value.
        /// </summary>
        public ExtendedFieldAttribute(string fieldName, ExtendedFieldType fieldType, string source = "MiveNia")
        {
            FieldName = fieldName;
            FieldType = fieldType;
            Source = source;
        }
    }
}
