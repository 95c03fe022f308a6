/*
 * Represents a SQL WHERE condition as a binary tree: a leaf holds a column name or a literal
 * value, and an inner node joins a left and right side with an operator. ToString renders the tree
 * as SQL text with literals inlined, single quotes doubled and column names bracketed. And and Or
 * grow the tree in place and return the same instance for chaining. GetColumnValues walks the tree
 * to collect the values compared against a column.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiveNia.Exporter.Core.Sql
{
    public class SqlWhere
    {
        public SqlWhere()
        {
        }

        public SqlWhere(object val)
        {
            Val = val;
        }

        public SqlWhere(string columnName)
        {
            ColumnName = columnName;
        }

        /// <summary>
        /// Left becomes a column leaf and right a value leaf, so ("Status", "=", 2) renders
        /// "[Status] = 2".
        /// </summary>
        public SqlWhere(string left, string sqlop, object right, SqlLike sqlLike = SqlLike.NotSet)
        {
            LS = new SqlWhere(left);
            OP = sqlop;
            RS = new SqlWhere(right);
            SqlLike = sqlLike;
        }

        public SqlWhere(SqlWhere left, string sqlop, SqlWhere right, SqlLike sqlLike = SqlLike.NotSet)
        {
            LS = left;
            OP = sqlop;
            RS = right;
            SqlLike = sqlLike;
        }

        public string ColumnName { get; private set; }

        public object Val { get; private set; }

        public string OP { get; private set; }

        public SqlWhere LS { get; private set; }

        public SqlWhere RS { get; private set; }

        public SqlLike SqlLike { get; private set; }

        /// <summary>
        /// SqlLike is not checked, so a default-constructed instance counts as empty.
        /// </summary>
        public bool IsEmpty => string.IsNullOrWhiteSpace(ColumnName) &&
                               Val == null &&
                               string.IsNullOrWhiteSpace(OP) &&
                               LS == null &&
                               RS == null;

        /// <summary>
        /// Renders a value as a LIKE pattern. Full and NotSet wrap it in % and turn spaces into %,
        /// End appends %, Start prepends %, and any other setting quotes it as is. For example, "a
        /// b" under Full becomes '%a%b%'. Non-string values are formatted without quotes.
        /// </summary>
        private string ToString(string fmt, SqlLike sqlLike)
        {
            if (Val is string str)
            {
                if (sqlLike is SqlLike.Full or SqlLike.NotSet)
                    return string.Format("'%" + fmt + "%'", str.Replace("'", "''").Replace(" ", "%"));

                if (sqlLike is SqlLike.End)
                    return string.Format("'" + fmt + "%'", str.Replace("'", "''"));

                if (sqlLike is SqlLike.Start)
                    return string.Format("'%" + fmt + "'", str.Replace("'", "''"));

                return string.Format("'" + fmt + "'", str.Replace("'", "''"));
            }
            return string.Format(fmt, Val);
        }

        public override string ToString()
        {
            return ToString(SqlLike);
        }

        /// <summary>
        /// sqlLike is passed down the left side and into LIKE patterns, while the right side of
        /// other operators renders with its own SqlLike.
        /// </summary>
        public string ToString(SqlLike sqlLike)
        {
            // In a leaf, ColumnName takes precedence over Val. A leaf with neither renders as an
            // empty string, which the query provider treats as no WHERE clause.
            if (OP is null)
            {
                if (!string.IsNullOrWhiteSpace(ColumnName))
                    return string.Format("[{0}]", ColumnName.Replace("]", "]]"));
                if (Val is null)
                    return string.Empty;
                if (Val.GetType().IsEnum)
                {
                    return ((int)Val).ToString();
                }
                if (Val is bool)
                {
                    var boolVal = (bool)Val;
                    if (!boolVal)
                        return "0";
                    return "1";
                }
                if (Val is Guid)
                {
                    return string.Format("N'{0}'", Val);
                }
                if (Val is string value)
                {
                    return string.Format("'{0}'", value.Replace("'", "''"));
                }
                if (Val is DateTime dtVal)
                    return string.Format("'{0}'", dtVal.ToString("yyyy-MM-dd HH:mm:ss.fff").Replace("'", "''"));
                if (Val is DateTimeOffset dtOVal)
                    return string.Format("'{0}'", dtOVal.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz").Replace("'", "''"));
                return Val.ToString();
            }

            if (OP is "LIKE" or "NOT LIKE")
                return string.Format("({0} {1} {2})", LS.ToString(sqlLike), OP, RS.ToString("{0}", sqlLike));

            if (!string.IsNullOrWhiteSpace(LS.ColumnName))
            {
                if (OP is "IN" or "NOT IN")
                {
                    // A value that already starts with "(" or ends with ")", such as BuildIn
                    // output, is inserted unchanged; anything else gets parentheses added around
                    // it.
                    if (RS.Val is string value &&
                        (value.StartsWith("(") || value.EndsWith(")")))
                        return string.Format("[{0}] {1} {2}", LS.ColumnName.Replace("]", "]]"), OP, RS.Val);
                    return string.Format("[{0}] {1} ({2})", LS.ColumnName.Replace("]", "]]"), OP, RS.Val);
                }
            }
            // Sides joined by AND or OR are parenthesized so grouping survives rendering; (A OR B)
            // AND C renders as "(... OR ...) AND ...".
            if (LS.OP is "AND" or "OR")
            {
                if (RS.OP is "AND" or "OR")
                    return string.Format("({0}) {1} ({2})", LS.ToString(sqlLike), OP, RS.ToString());
            }
            if (LS.OP is "AND" or "OR")
                return string.Format("({0}) {1} {2}", LS.ToString(sqlLike), OP, RS.ToString());
            if (RS.OP is "AND" or "OR")
                return string.Format("{0} {1} ({2})", LS.ToString(sqlLike), OP, RS.ToString());
            return string.Format("{0} {1} {2}", LS.ToString(sqlLike), OP, RS.ToString());
        }

        public SqlWhere Clone()
        {
            return Clone(this);
        }

        /// <summary>
        /// The clone gets new nodes for the whole tree, but Val is assigned directly, so both trees
        /// share the same value objects.
        /// </summary>
        public static SqlWhere Clone(SqlWhere sqlWhere)
        {
            var clone = new SqlWhere();
            if (sqlWhere.LS is not null)
                clone.LS = sqlWhere.LS.Clone();
            if (sqlWhere.RS is not null)
                clone.RS = sqlWhere.RS.Clone();
            clone.ColumnName = sqlWhere.ColumnName;
            clone.Val = sqlWhere.Val;
            clone.OP = sqlWhere.OP;
            clone.SqlLike = sqlWhere.SqlLike;
            return clone;
        }

        /// <summary>
        /// When this condition is empty, it takes over sqlw's sides and operator. Otherwise the
        /// current condition moves into a new left node and sqlw becomes the right side. new
        /// SqlWhere().And("A", "=", 1).And("B", "=", 2) renders "[A] = 1 AND [B] = 2".
        /// </summary>
        public SqlWhere And(SqlWhere sqlw)
        {
            if (IsEmpty)
            {
                LS = sqlw.LS;
                OP = sqlw.OP;
                RS = sqlw.RS;
                return this;
            }

            LS = new SqlWhere(LS, OP, RS, SqlLike.NotSet);
            OP = "AND";
            RS = sqlw;
            return this;
        }

        public SqlWhere And(string left, string sqlop, object right)
        {
            if (IsEmpty)
            {
                LS = new SqlWhere(left);
                OP = sqlop;
                RS = new SqlWhere(right);
                return this;
            }
            // The new comparison inherits this instance's SqlLike.
            return And(new SqlWhere(left, sqlop, right, SqlLike));
        }

        public SqlWhere Or(SqlWhere sqlw)
        {
            if (IsEmpty)
            {
                LS = sqlw.LS;
                OP = sqlw.OP;
                RS = sqlw.RS;
                return this;
            }

            LS = new SqlWhere(LS, OP, RS, SqlLike.NotSet);
            OP = "OR";
            RS = sqlw;
            return this;
        }

        public SqlWhere Or(string left, string sqlop, object right)
        {
            if (IsEmpty)
            {
                LS = new SqlWhere(left);
                OP = sqlop;
                RS = new SqlWhere(right);
                return this;
            }
            return Or(new SqlWhere(left, sqlop, right, SqlLike));
        }

        public List<object> GetColumnValues(string columnName)
        {
            var values = new List<object>();
            GetColumnValues(columnName, values);
            return values;
        }

        /// <summary>
        /// Searches depth-first, left before right. At a node whose left column matches
        /// case-insensitively and whose right side holds a value, that value is collected and the
        /// node's children are not searched further.
        /// </summary>
        private void GetColumnValues(string columnName, List<object> values)
        {
            if (LS?.ColumnName is not null && RS?.Val is not null &&
                LS.ColumnName.Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
            {
                values.Add(RS.Val);
                return;
            }

            LS?.GetColumnValues(columnName, values);
            RS?.GetColumnValues(columnName, values);
        }

        public static SqlWhere BuildIn(string left, IEnumerable<string> elements)
        {
            return BuildIn(left, elements, "IN");
        }

        public static SqlWhere BuildNotIn(string left, IEnumerable<string> elements)
        {
            return BuildIn(left, elements, "NOT IN");
        }

        private static SqlWhere BuildIn(string left, IEnumerable<string> elements, string inOperator)
        {
            // Each element is single-quoted with inner quotes doubled, so "x" and "o'k" give
            // "('x','o''k')".
            return new SqlWhere(left, inOperator, string.Format("({0})", string.Join(",", elements.Select(str => string.Format("'{0}'", str.Replace("'", "''"))))));
        }
    }
}
