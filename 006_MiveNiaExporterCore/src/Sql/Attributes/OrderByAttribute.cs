using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MiveNia.Exporter.Core.Sql.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class OrderByAttribute : Attribute
    {
        public OrderByAttribute()
        {
            Order = 0;
        }
        public OrderByAttribute(int order, Sort sort)
        {
            Order = order;
            Sort = sort;
        }
        public int Order { get; }

        public Sort Sort { get; }

        public static SortedDictionary<string, Sort> GetOrderByDictionary<T>()
        {
            return GetOrderByDictionary(typeof(T));
        }

        public static SortedDictionary<string, Sort> GetOrderByDictionary(Type type)
        {
            var dic = new SortedDictionary<string, Sort>();
            var list = type
                .GetProperties()
                .SelectMany(property => property.GetCustomAttributes<OrderByAttribute>().OrderBy(l => l.Order), (property, attribute) => new KeyValuePair<string, Sort>(property.Name, attribute.Sort));
            foreach (var orderBy in list)
            {
                dic.Add(orderBy.Key, orderBy.Value);
            }
            return dic;
        }

    }
}
