/*
 * Declares the Licensed policy name, whose value is its own identifier via nameof.
 */
namespace MiveNia.Exporter.Web.Core.Auth;

public static class Policies
{
    public const string Licensed = nameof(Licensed);
}
