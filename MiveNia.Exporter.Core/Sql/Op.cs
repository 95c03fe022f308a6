/*
 * SQL comparison operators and logical connectors as string constants for building WHERE clauses.
 */
namespace MiveNia.Exporter.Core.Sql;

public static class Op
{
    public const string Like = "LIKE";
    public const string NotLike = "NOT LIKE";
    public const string Equals = "=";
    public const string And = "AND";
    public const string Or = "OR";
    public const string EqualsOrGreater = ">=";
    public const string EqualsOrLess = "<=";
    public const string Greater = ">";
    public const string Less = "<";
    public const string NotEqual = "<>";
    public const string In = "IN";
    public const string NotIn = "NOT IN";
    /// <summary>
    /// IS NULL and IS NOT NULL take no right-hand operand, unlike the other comparisons here.
    /// </summary>
    public const string IsNull = "IS NULL";
    public const string IsNotNull = "IS NOT NULL";
}
