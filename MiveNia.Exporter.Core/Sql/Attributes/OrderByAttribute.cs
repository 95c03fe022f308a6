/*
 * Marks the properties that set a paging sort order, each with a position and a direction, and
 * gathers them into a dictionary keyed by property name. The dictionary enumerates in declared
 * position order, and the query provider builds its ORDER BY clause and seek predicate from it.
 */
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
            // Properties without the attribute drop out of SelectMany, and because OrderBy is
            // stable, equal Order values keep the order GetProperties returned.
            var list = type
                .GetProperties()
                .SelectMany(property => property.GetCustomAttributes<OrderByAttribute>(), (property, attribute) => (property.Name, attribute))
                .OrderBy(l => l.attribute.Order)
                .Select(l => new KeyValuePair<string, Sort>(l.Name, l.attribute.Sort))
                .ToList();
            // The keys sort by their declared Order, not by property name.
            var dic = new SortedDictionary<string, Sort>(Comparer<string>.Create((x, y) => list.FindIndex(l => l.Key == x).CompareTo(list.FindIndex(l => l.Key == y))));
            // Every added key is already in list, so each FindIndex lookup in the comparer
            // succeeds. For example, A with Order 2 and B with Order 1 enumerate as B, A.
            foreach (var orderBy in list)
            {
                dic.Add(orderBy.Key, orderBy.Value);
            }
            return dic;
        }

    }
}
