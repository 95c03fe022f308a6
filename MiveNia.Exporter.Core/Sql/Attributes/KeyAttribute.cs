/*
 * Marks the properties that make up an entity's key and reads them back by reflection as property
 * names sorted by each one's Order. It throws when a type marks none, so any caller can rely on at
 * least one key name.
 */
using System;
using System.Linq;
using System.Reflection;

namespace MiveNia.Exporter.Core.Sql.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class KeyAttribute : Attribute
    {
        public KeyAttribute()
        {
            Order = 0;
        }
        public KeyAttribute(int order)
        {
            Order = order;
        }
        public int Order { get; }

        public static string[] GetKeyNames(Type type)
        {
            var names = type
                .GetProperties()
                .Where(z => z.GetCustomAttributes().OfType<KeyAttribute>().Any())
                .OrderBy(z => z.GetCustomAttributes().OfType<KeyAttribute>().FirstOrDefault().Order)
                .Select(z => z.Name)
                .ToArray();
            if (names.Length == 0)
                throw new ArgumentException("Type " + type.FullName + " must have at least one property decorated with " + typeof(KeyAttribute).FullName);
            return names;
        }

        public static string[] GetKeyNames<T>()
        {
            return GetKeyNames(typeof(T));
        }

    }
}
