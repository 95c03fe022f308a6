using Fluxor;
using Grpc.Core;
using MiveNia.Exporter.Bridge.Protobuf;
using MiveNia.Exporter.Bridge.Web.Features.OAuth.Models;
using MiveNia.Exporter.Web.Core.Features.CompanySelection.Store;

namespace MiveNia.Exporter.Bridge.Web.Features.OAuth.Clients;

/// <summary>
/// Wraps the generated OAuth gRPC client; the call carries the selected company in the
/// <c>company-id</c> header.
/// </summary>
public class OAuthClient : IOAuthClient
{
    private readonly OAuthService.OAuthServiceClient _oAuthClient;
    private readonly IState<CompanySelectionState> _companyState;

    public OAuthClient(OAuthService.OAuthServiceClient oAuthClient, IState<CompanySelectionState> companyState)
    {
        _oAuthClient = oAuthClient;
        _companyState = companyState;
    }

    public async Task<OAuthResult> ProcessBusinessCentralOAuthLoginAsync(string authCode, string redirectUrl, string codeVerifier)
    {
        var request = new ProcessBusinessCentralOAuthLoginRequest
        {
            AuthCode = authCode,
            // A tab that never started the sign-in has neither stored value; the service then
            // answers with its own failure.
            RedirectUrl = redirectUrl ?? string.Empty,
            CodeVerifier = codeVerifier ?? string.Empty
        };
        var headers = new Metadata { { "company-id", _companyState.Value.SelectedCompanyName } };

        var response = await _oAuthClient.ProcessBusinessCentralOAuthLoginAsync(request, headers).ConfigureAwait(false);

        return new OAuthResult { Succeeded = response.Successful, Message = response.Message };
    }
}
