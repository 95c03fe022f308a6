using MiveNia.Exporter.Bridge.Web.Features.OAuth.Models;

namespace MiveNia.Exporter.Bridge.Web.Features.OAuth.Clients;

/// <summary>
/// Completes a Business Central sign-in on the service with the authorization code.
/// </summary>
public interface IOAuthClient
{
    Task<OAuthResult> ProcessBusinessCentralOAuthLoginAsync(string authCode, string redirectUrl, string codeVerifier);
}
