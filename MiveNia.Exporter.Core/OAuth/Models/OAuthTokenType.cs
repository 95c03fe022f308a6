/*
 * Kinds of OAuth token, with Unknown as the default value 0.
 */
namespace MiveNia.Exporter.Core.OAuth.Models
{
    public enum OAuthTokenType
    {
        Unknown,
        Access,
        Refresh
    }
}
