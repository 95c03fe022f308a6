/*
 * Handles the OAuth login call. It trades the authorization code, redirect URL and code verifier
 * for tokens through the Business Central client. On failure it returns the client's message and
 * changes nothing. On success it reuses or creates the stored access and refresh token rows for
 * the "bridge" integration, sets their values and times, saves both, and then asks the initializer
 * to refresh authentication for the current company.
 */
using System;
using System.Threading.Tasks;
using Grpc.Core;
using Microsoft.Extensions.Logging;
using MiveNia.Exporter.Bridge.Clients;
using MiveNia.Exporter.Bridge.Protobuf;
using MiveNia.Exporter.Core.Company;
using MiveNia.Exporter.Core.OAuth.Models;
using MiveNia.Exporter.Core.Repositories;
using MiveNia.Exporter.Core.Sql;
using MiveNia.Exporter.Core.Utilities;

namespace MiveNia.Exporter.Bridge.OAuth;

public class OAuthService : Protobuf.OAuthService.OAuthServiceBase
{
	private readonly ILogger<OAuthService> _logger;
	private readonly IBusinessCentralClient _bcClient;
	private readonly IRepository<OAuthToken> _tokenRepository;
	private readonly IDateTimeOffsetProvider _dateTimeOffsetProvider;
	private readonly IBridgeInitializer _initializer;
	private readonly IBridgeContext _bridgeContext;

	public OAuthService(ILogger<OAuthService> logger,
		IBusinessCentralClient bcClient,
		IRepository<OAuthToken> tokenRepository,
		IDateTimeOffsetProvider dateTimeOffsetProvider,
		IBridgeInitializer initializer,
		IBridgeContext bridgeContext)
	{
		_logger = logger;
		_bcClient = bcClient;
		_tokenRepository = tokenRepository;
		_dateTimeOffsetProvider = dateTimeOffsetProvider;
		_initializer = initializer;
		_bridgeContext = bridgeContext;
	}

	public override async Task<ProcessBusinessCentralOAuthLoginResponse> ProcessBusinessCentralOAuthLogin(
		ProcessBusinessCentralOAuthLoginRequest request, ServerCallContext context)
	{
		var accessTokenResponse = await _bcClient.GetAccessTokenAsync(request.AuthCode,
			request.RedirectUrl, request.CodeVerifier).ConfigureAwait(false);
		// Nothing is read or saved when the exchange fails.
		if (!accessTokenResponse.Succeeded)
		{
			return new ProcessBusinessCentralOAuthLoginResponse
			{
				Successful = false,
				Message = accessTokenResponse.Message
			};
		}

		var response = accessTokenResponse.Result!;
		var now = _dateTimeOffsetProvider.UtcNow;
		// Token rows are filtered by Integration = "bridge", the same value given to any new row
		// below.
		var where = new SqlWhere("Integration", "=", "bridge");
		var tokens = await _tokenRepository.ReadAsync(where).ConfigureAwait(false);
		// Find takes the first Access row, so if there are duplicates, only one is updated.
		var accessToken = tokens.Find(token => token.TokenType == OAuthTokenType.Access);
		if (accessToken == null)
		{
			accessToken = new OAuthToken
			{
				Integration = "bridge",
				TokenType = OAuthTokenType.Access
			};
		}

		accessToken.Token = response.AccessToken;
		// The expiry is counted from one shared timestamp: at 12:00:00 with ExpiresIn 3600, it
		// becomes 13:00:00.
		accessToken.ExpirationTime = now.AddSeconds(response.ExpiresIn);
		accessToken.ChangedOn = now;
		var refreshToken = tokens.Find(token => token.TokenType == OAuthTokenType.Refresh);
		if (refreshToken == null)
		{
			refreshToken = new OAuthToken
			{
				Integration = "bridge",
				TokenType = OAuthTokenType.Refresh
			};
		}

		refreshToken.Token = response.RefreshToken;
		// The refresh token is stored with no expiry time.
		refreshToken.ExpirationTime = null;
		refreshToken.ChangedOn = now;
		// Both rows are saved before authentication is refreshed for the company.
		await _tokenRepository.SaveAsync(accessToken).ConfigureAwait(false);
		await _tokenRepository.SaveAsync(refreshToken).ConfigureAwait(false);
		await _initializer.RefreshAuthenticationAsync(_bridgeContext.CompanyName, context.CancellationToken).ConfigureAwait(false);

		return new ProcessBusinessCentralOAuthLoginResponse
		{
			Successful = true
		};
	}
}
