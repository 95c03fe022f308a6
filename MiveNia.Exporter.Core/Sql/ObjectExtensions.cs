/*
 * Uses reflection to strip trailing spaces from every public readable and writable string property
 * of an object, changing it in place.
 */
using System.Reflection;

namespace MiveNia.Exporter.Core.Sql;

public static class ObjectExtensions
{
    public static void TrimStringProperties(this object obj)
    {
        var stringProperties = obj.GetType().GetProperties()
            .Where(prop => prop.PropertyType == typeof(string)
                           && prop is {CanRead: true, CanWrite: true});
        foreach (var property in stringProperties)
        {
            // Null values are skipped, and only trailing space characters are removed, not tabs or
            // leading whitespace.
            if (property.GetValue(obj) is string value)
            {
                property.SetValue(obj, value.TrimEnd(' '));
            }
        }
    }
}
