/*
 * Declares the string constant used as the claim type for authorized integrations.
 */
namespace MiveNia.Exporter.Web.Core.Auth;

public static class ClaimTypes
{
    public const string AuthorizedIntegration = "authorized_integration";
}
