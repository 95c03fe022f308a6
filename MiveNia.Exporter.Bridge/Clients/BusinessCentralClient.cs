/*
 * Sends entities, reads and posting actions to the Business Central API, and exchanges or
 * refreshes OAuth tokens. Every call ends in SendRequestAsync, which sets a cached bearer token on
 * the shared HttpClient and returns the raw response body or a failure message.
 * ProcessRequestAsync turns that body into a typed result. BuildUri turns the integration options
 * and the type's endpoint attribute into each address. Single and batch writes that succeed are
 * followed by separate PATCH calls for any media-link properties. Batch calls are resent in passes
 * until every request has an answer.
 */
using Polly;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.Client;
using Microsoft.Extensions.Logging;
using MiveNia.Exporter.Bridge.Models;
using MiveNia.Exporter.Bridge.Models.Attributes;
using MiveNia.Exporter.Core;
using MiveNia.Exporter.Core.Http;
using MiveNia.Exporter.Core.OAuth;
using MiveNia.Exporter.Core.OAuth.Models;
using TokenResponse = MiveNia.Exporter.Core.OAuth.Models.TokenResponse;

namespace MiveNia.Exporter.Bridge.Clients;

public class BusinessCentralClient : IBusinessCentralClient
{
    /// <summary>
    /// Space-separated scope list sent unchanged in both the authorization-code and the
    /// refresh-token requests.
    /// </summary>
    private const string Scopes = "https://api.financials.dynamics.com/user_impersonation https://api.financials.dynamics.com/Financials.ReadWrite.All";
    /// <summary>
    /// Shared by all calls; SendRequestAsync sets the bearer token on this client's default headers
    /// before every request, so the header always holds the most recently fetched token.
    /// </summary>
    private readonly HttpClient _client;
    private readonly ILogger<BusinessCentralClient> _logger;
    private readonly IAccessTokenCache _accessTokenCache;
    private readonly IBridgeContext _bridgeContext;

    public BusinessCentralClient(HttpClient client, ILogger<BusinessCentralClient> logger, IAccessTokenCache accessTokenCache, IBridgeContext bridgeContext)
    {
        _client = client;
        _logger = logger;
        _accessTokenCache = accessTokenCache;
        _bridgeContext = bridgeContext;
    }

    /// <summary>
    /// POSTs the serialized entity to the collection address, which has no key segment. If that
    /// succeeds, media properties are patched using the keys of the entity that was passed in, not
    /// the one the service returned. The returned result is the POST result even if a media PATCH
    /// fails.
    /// </summary>
    public async Task<OperationResult<T>> CreateAsync<T>(T entity, CancellationToken cancellationToken = default)
        where T : IBusinessCentralEntity
    {
        var createResult = await ProcessRequestAsync<T>(BuildUri<T>(), HttpMethod.Post, entity, cancellationToken).ConfigureAwait(false);
        if (!createResult.Succeeded)
        {
            return createResult;
        }

        await UpdateMediaLinksAsync(entity, cancellationToken).ConfigureAwait(false);
        return createResult;
    }

    public async Task<OperationResult<T>> UpdateAsync<T>(T entity, CancellationToken cancellationToken = default)
        where T : IBusinessCentralEntity
    {
        // PATCH to the entity's keyed address; the entity overload of ProcessRequestAsync adds
        // If-Match: * because the method is PATCH.
        var updateResult = await ProcessRequestAsync<T>(BuildUri<T>(entity.BCKeyValues), HttpMethod.Patch, entity, cancellationToken).ConfigureAwait(false);
        if (!updateResult.Succeeded)
        {
            return updateResult;
        }

        await UpdateMediaLinksAsync(entity, cancellationToken).ConfigureAwait(false);
        return updateResult;
    }

    /// <summary>
    /// Sends all entities in one batch, choosing POST or PATCH for each, then patches media for the
    /// entities whose batch item succeeded. Each entity's InternalId is its request Id and its key
    /// in the lookup used to match answers.
    /// </summary>
    public async Task<OperationResult<List<OperationResult<TEntity>>>> BatchUpsertAsync<TEntity>(List<TEntity> entities,
        CancellationToken cancellationToken = default)
        where TEntity : IBusinessCentralEntity
    {
        var requests = new List<BCBatchRequest<TEntity>>();
        var internalIdToOriginalEntityDictionary = new Dictionary<string, TEntity>();

        foreach (var entity in entities)
        {
            var request = new BCBatchRequest<TEntity>
            {
                Id = entity.InternalId,
                Headers = new BCBatchRequestHeaders
                {
                    ContentType = "application/json"
                },
                Body = entity
            };

            Uri uri;
            // An empty Business_Central_Id is taken to mean the record does not exist yet, so it
            // is created; any other value updates the record addressed by BCKeyValues.
            if (entity.Business_Central_Id == Guid.Empty)
            {
                request.Method = HttpMethod.Post.ToString();
                uri = BuildUri<TEntity>();
            }
            else
            {
                request.Method = HttpMethod.Patch.ToString();
                // The wildcard ETag lets the PATCH apply whatever the record's current version is.
                request.Headers.IfMatch = "*";
                uri = BuildUri<TEntity>(entity.BCKeyValues);
            }

            // Batch items take a path relative to the batch endpoint. For example,
            // ".../companies(abc)/items(1)?x" becomes "companies(abc)/items(1)?x", because
            // PathAndQuery keeps the query.
            request.Url = uri.PathAndQuery.Substring(uri.PathAndQuery.IndexOf("companies"));

            requests.Add(request);
            // Dictionary.Add throws ArgumentException if two entities share an InternalId, before
            // anything is sent.
            internalIdToOriginalEntityDictionary.Add(entity.InternalId, entity);
        }

        var batchResult = await ProcessBatchRequestAsync(requests, internalIdToOriginalEntityDictionary, cancellationToken: cancellationToken).ConfigureAwait(false);
        if (!batchResult.Succeeded)
        {
            return batchResult;
        }

        // Successful results are matched back to the input entities through the InternalId carried
        // by each result.
        var updatedEntityInternalIds = batchResult.Result.Where(r => r.Succeeded).Select(r => r.Result!.InternalId).ToHashSet();
        foreach (var entity in entities)
        {
            if (!updatedEntityInternalIds.Contains(entity.InternalId))
            {
                continue;
            }

            await UpdateMediaLinksAsync(entity, cancellationToken).ConfigureAwait(false);
        }

        return batchResult;
    }

    private async Task UpdateMediaLinksAsync<TEntity>(TEntity entity,
        CancellationToken cancellationToken = default)
        where TEntity : IBusinessCentralEntity
    {
        // Every public property marked with BCMediaEndpointAttribute is sent separately, because
        // it has its own sub-endpoint under the entity's address.
        var mediaLinkProperties = typeof(TEntity).GetProperties().Where(z => z.GetCustomAttribute<BCMediaEndpointAttribute>() != null);
        foreach (var prop in mediaLinkProperties)
        {
            // For example, an entity at ".../items(1)" whose property names the endpoint "picture"
            // is patched at ".../items(1)/picture".
            var uri = new Uri($"{BuildUri<TEntity>(entity.BCKeyValues).AbsoluteUri}/{BCMediaEndpointAttribute.GetEndpoint(prop)}");
            // A null property means no media is set, so nothing is sent for it. Media failures are
            // only logged, and the create or update still reports success.
            var value = prop.GetValue(entity);
            if (value == null)
            {
                continue;
            }

            // The value is sent as its ToString() text in a StringContent, which by default is
            // labelled text/plain in UTF-8.
            var content = new StringContent(value.ToString()!);
            var headers = new Dictionary<string, string> { { "If-Match", "*" } };
            var result = await SendRequestAsync(uri, HttpMethod.Patch, content, headers, cancellationToken).ConfigureAwait(false);
            if (!result.Succeeded)
            {
                _logger.LogError(result.Ex, $"Unable to set property {prop.Name} for {typeof(TEntity)}: {result.Message}.");
            }
        }
    }


    /// <summary>
    /// Builds a GET with optional $select, $skip and $top, reads the OData envelope and returns
    /// only its value list. On failure the success flag and message come from the request, and
    /// Result is null.
    /// </summary>
    public async Task<OperationResult<List<T>>> ReadAsync<T>(IEnumerable<string>? columnNames = null, int? skip = null, int? top = null, CancellationToken cancellationToken = default)
    {
        var uri = BuildUri<T>(columnNames: columnNames, skip: skip, top: top);
        var response = await ProcessRequestAsync<OdataResponse<T>>(uri, HttpMethod.Get, cancellationToken: cancellationToken).ConfigureAwait(false);
        var result = OperationResult.FromOperationResult<List<T>>(response);
        result.Result = response.Result?.Value;
        return result;
    }

    /// <summary>
    /// Calls the bound action by POSTing to the keyed address with "/Microsoft.NAV.process"
    /// appended and no body. The raw response text is returned without deserialization.
    /// </summary>
    public async Task<OperationResult> PostTransactionAsync<TEntity>(TEntity entity, CancellationToken cancellationToken = default)
        where TEntity : IBusinessCentralEntity
    {
        var uri = BuildUri<TEntity>(entity.BCKeyValues, process: true);
        return await SendRequestAsync(uri, HttpMethod.Post, cancellationToken: cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Batch form of PostTransactionAsync. Items carry no body, and responseHasUpdatedEntity is
    /// false, so every success result holds the original entity rather than a response body.
    /// </summary>
    public Task<OperationResult<List<OperationResult<TEntity>>>> BatchPostTransactionAsync<TEntity>(List<TEntity> entities,
        CancellationToken cancellationToken = default) where TEntity : IBusinessCentralEntity
    {
        var requests = new List<BCBatchRequest<TEntity>>();
        var internalIdToOriginalEntityDictionary = new Dictionary<string, TEntity>();

        foreach (var entity in entities)
        {
            var uri = BuildUri<TEntity>(entity.BCKeyValues, process: true);
            requests.Add(new BCBatchRequest<TEntity>
            {
                Method = HttpMethod.Post.ToString(),
                Id = entity.InternalId,
                Url = uri.PathAndQuery.Substring(uri.PathAndQuery.IndexOf("companies")),
                Headers = new BCBatchRequestHeaders
                {
                    ContentType = "application/json"
                }
            });

            internalIdToOriginalEntityDictionary.Add(entity.InternalId, entity);
        }

        return ProcessBatchRequestAsync(requests, internalIdToOriginalEntityDictionary, false, cancellationToken);
    }


    /// <summary>
    /// Exchanges an authorization code for tokens with a form-encoded POST to
    /// {OAuthScheme}://{OAuthHostName}/{TenantId}/{OAuthPath}. The code_verifier must match the
    /// challenge used when the code was issued. Like every call here, it passes through
    /// SendRequestAsync, which first reads the "bridge" token from the cache.
    /// </summary>
    public Task<OperationResult<TokenResponse>> GetAccessTokenAsync(string authCode, string redirectUrl, string codeVerifier, CancellationToken cancellationToken = default)
    {
        var options = _bridgeContext.IntegrationOptions;

        var requestUrl = new UriBuilder(options.OAuthScheme, options.OAuthHostName);
        requestUrl.Path = $"{options.TenantId}/{options.OAuthPath}";

        var content = new Dictionary<string, string>
        {
            { "client_id", options.ClientId },
            { "scope", Scopes },
            { "code", authCode },
            { "redirect_uri", redirectUrl },
            { "grant_type", "authorization_code" },
            { "code_verifier", codeVerifier },
            { "client_secret", options.ClientSecret }
        };

        return ProcessRequestAsync<TokenResponse>(requestUrl.Uri, HttpMethod.Post, new FormUrlEncodedContent(content), cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Same endpoint and client credentials as GetAccessTokenAsync, but uses the refresh_token
    /// grant to get a new token set.
    /// </summary>
    public Task<OperationResult<TokenResponse>> RefreshAccessTokenAsync(string refreshToken, CancellationToken cancellationToken = default)
    {
        var options = _bridgeContext.IntegrationOptions;

        var requestUrl = new UriBuilder(options.OAuthScheme, options.OAuthHostName);
        requestUrl.Path = $"{options.TenantId}/{options.OAuthPath}";

        var content = new Dictionary<string, string>
        {
            { "client_id", options.ClientId },
            { "scope", Scopes },
            { "refresh_token", refreshToken },
            { "grant_type", "refresh_token" },
            { "client_secret", options.ClientSecret }
        };

        return ProcessRequestAsync<TokenResponse>(requestUrl.Uri, HttpMethod.Post, new FormUrlEncodedContent(content), cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Builds the full address. For example, columnNames ["Name"] with Name mapped by
    /// JsonPropertyName to "displayName", skip 20 and top 10 give
    /// "$select=displayName&amp;$skip=20&amp;$top=10". The path is
    /// "{ApiVersion}/{TenantId}/{Environment}/{ConnectorPath}/{ConnectorVersion}/", then
    /// "companies({CompanyId})/" if company-scoped, then the endpoint, the key segment and the
    /// action.
    /// </summary>
    private Uri BuildUri<T>(object[]? ids = null, IEnumerable<string>? columnNames = null, int? skip = null, int? top = null, bool count = false, bool process = false)
    {
        var queryString = new List<string>();

        // Query String Parts
        {
            // An empty column list adds no $select, so the service returns every field.
            if (columnNames is not null && columnNames.ToList().Count > 0)
            {
                var currentQueryPart = "$select=";
                var columnQueryNames = new List<string>();
                foreach (var columnName in columnNames)
                {
                    // A name that does not match a property of T, or a property without a JSON
                    // name, is used exactly as given.
                    var prop = typeof(T).GetProperty(columnName);
                    if (prop != null)
                    {
                        var attribute = prop.GetCustomAttributes(true).OfType<System.Text.Json.Serialization.JsonPropertyNameAttribute>().FirstOrDefault();
                        if (attribute != null)
                        {
                            columnQueryNames.Add(attribute.Name);
                        }
                        else
                        {
                            columnQueryNames.Add(columnName);
                        }
                    }
                    else
                    {
                        columnQueryNames.Add(columnName);
                    }
                }
                currentQueryPart += string.Join(',', columnQueryNames);
                queryString.Add(currentQueryPart);
            }

            if (skip is not null)
            {
                queryString.Add($"$skip={skip}");
            }

            if (top is not null)
            {
                queryString.Add($"$top={top}");
            }

            if (count)
            {
                queryString.Add($"$count=true");
            }
        }

        var queryStringJoined = string.Join('&', queryString);

        // URL Parts
        {
            var endpointAttr = BCEndpointAttribute.GetAttribute<T>();

            var options = _bridgeContext.IntegrationOptions;
            var builder = new UriBuilder($"{options.Scheme}", options.HostName);

            var path = new StringBuilder($"{options.ApiVersion}/{options.TenantId}/{options.Environment}/{options.ConnectorPath}/{options.ConnectorVersion}/");

            if (endpointAttr.IsCompanyScoped)
            {
                path.Append($"companies({options.CompanyId})/");
            }

            path.Append(endpointAttr.Endpoint);

            // String keys become quoted OData literals with inner quotes doubled, while other keys
            // use their default text. For example, ids ["O'Neil", 5] give "('O''Neil',5)".
            if (ids is not null && ids.Length > 0)
            {
                for (int i = 0; i < ids.Length; i++)
                {
                    if (ids[i] is string str)
                    {
                        ids[i] = $"'{str.Replace("'", "''")}'";
                    }
                }
                path.Append('(').Append(string.Join(",", ids)).Append(')');
            }

            // Appended after the key segment, so the action is bound to that single record.
            if (process)
            {
                path.Append("/Microsoft.NAV.process");
            }

            builder.Path = path.ToString();

            // The query is only set when some part was added, so the address then has no trailing
            // "?".
            if (!string.IsNullOrWhiteSpace(queryStringJoined))
            {
                builder.Query = queryStringJoined;
            }


            return builder.Uri;
        }
    }


    /// <summary>
    /// Posts the requests to the batch endpoint in passes. Each pass sends every request that has
    /// no answer yet and records each answer by Id. Answered requests are dropped and the loop
    /// repeats, so a response that answers only part of the list triggers another pass. An empty
    /// request list returns success with an empty list and makes no call.
    /// </summary>
    public async Task<OperationResult<List<OperationResult<TEntity>>>> ProcessBatchRequestAsync<TEntity>(List<BCBatchRequest<TEntity>> requests,
        Dictionary<string, TEntity> internalIdToOriginalEntityDictionary, bool responseHasUpdatedEntity = true,
        CancellationToken cancellationToken = default)
        where TEntity : IBusinessCentralEntity
    {
        var batchUri = BuildUri<BCBatchRequests<TEntity>>();
        var remainingRequests = requests.ToList();
        var results = new Dictionary<string, OperationResult<TEntity>>();

        while (remainingRequests.Count > 0)
        {
            // New content is built every pass because sending disposes the request along with its
            // content.
            var content = new StringContent(JsonSerializer.Serialize(new BCBatchRequests<TEntity>() { Requests = remainingRequests }), Encoding.UTF8, "application/json");
            content.Headers.Remove("Content-Type");
            // The media type carries the OData IEEE754Compatible=true parameter.
            // TryAddWithoutValidation sets the header text exactly as written, without parsing.
            content.Headers.TryAddWithoutValidation("Content-Type", "application/json;IEEE754Compatible=true");

            var response = await SendRequestAsync(batchUri, HttpMethod.Post, content: content, cancellationToken: cancellationToken).ConfigureAwait(false);
            // A failed pass returns only that failure, and answers recorded in earlier passes are
            // dropped.
            if (!response.Succeeded)
            {
                return OperationResult.FromOperationResult<List<OperationResult<TEntity>>>(response);
            }

            var responseContent = response.Result;
            var batchResponse = JsonSerializer.Deserialize<BCBatchResponses<TEntity>>(responseContent);

            // An empty answer list fails at once. Otherwise nothing would be removed from the
            // remaining list and the loop would never end.
            if (batchResponse.Responses.Count == 0)
            {
                return OperationResult.GetFailureResult<List<OperationResult<TEntity>>>("Batch response is empty.");
            }

            for (var i = 0; i < batchResponse.Responses.Count; i++)
            {
                var batchResponseItem = batchResponse.Responses[i];

                if (batchResponseItem.Status.IsSuccessStatusCode())
                {
                    // An Id that was not sent makes the whole batch fail, even if other items
                    // succeeded.
                    if (internalIdToOriginalEntityDictionary.ContainsKey(batchResponseItem.Id))
                    {
                        // Depending on the flag, a success holds either the entity the service
                        // returned or the original one sent.
                        var entity = responseHasUpdatedEntity ? batchResponseItem.Body : internalIdToOriginalEntityDictionary[batchResponseItem.Id];
                        results.Add(batchResponseItem.Id, OperationResult.GetSuccessResult<TEntity>(entity));
                    }
                    else
                    {
                        return OperationResult.GetFailureResult<List<OperationResult<TEntity>>>($"Batch response contained an invalid ID: {batchResponseItem.Id}");
                    }
                }
                else
                {
                    // Deserialize error message from response
                    var errorResponse = JsonSerializer.Deserialize<BCBatchResponses<BCErrorWrapper>>(responseContent);
                    // Reads the error by re-parsing the same response text with error bodies and
                    // taking the item at the same index; the message may be null.
                    var message = errorResponse!.Responses[i].Body?.Error?.Message;

                    // A failed item may come back without an Id. Its request is then found by
                    // position in the list sent this pass, which assumes responses keep request order.
                    var responseId = string.IsNullOrWhiteSpace(batchResponseItem.Id) ? remainingRequests[i].Id : batchResponseItem.Id;
                    // The failure result still carries the original entity so that callers can
                    // tell which item failed.
                    var result = OperationResult.GetFailureResult<TEntity>(message);
                    if (internalIdToOriginalEntityDictionary.TryGetValue(responseId, out var value))
                    {
                        result.Result = value;
                    }
                    else
                    {
                        return OperationResult.GetFailureResult<List<OperationResult<TEntity>>>($"Batch response contained an invalid ID: {batchResponseItem.Id}");
                    }
                    results.Add(responseId, result);
                }
            }

            // For example, five requests with three answered leave two for the next pass.
            remainingRequests = remainingRequests.Where(request => !results.ContainsKey(request.Id)).ToList();
        }

        return OperationResult.GetSuccessResult(results.Values.ToList());
    }

    /// <summary>
    /// Serializes the entity to UTF-8 JSON, adds If-Match: * only for PATCH, and deserializes the
    /// reply as the same type. Calls that pass an HttpContent bind to the overload below instead.
    /// Cancellation is rethrown; any other exception becomes a failure result.
    /// </summary>
    private async Task<OperationResult<TEntity>> ProcessRequestAsync<TEntity>(Uri uri, HttpMethod method, TEntity entity,
        CancellationToken cancellationToken = default)
    {
        try
        {
            var headers = new Dictionary<string, string>();
            if (method == HttpMethod.Patch)
            {
                headers.Add("If-Match", "*");
            }

            var jsonContent = JsonSerializer.Serialize(entity);
            var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

            return await ProcessRequestAsync<TEntity>(uri, method, content, headers, cancellationToken).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            return OperationResult.GetResultForException<TEntity>(ex);
        }
    }

    /// <summary>
    /// Sends the request and deserializes a successful body into TResult. A failed send is copied
    /// into a TResult failure with its message and exception. JSON errors become failure results,
    /// while cancellation is rethrown.
    /// </summary>
    private async Task<OperationResult<TResult>> ProcessRequestAsync<TResult>(Uri uri, HttpMethod method, HttpContent? content = null, Dictionary<string,string>? headers = null, CancellationToken cancellationToken = default)
    {
        try
        {
            var response = await SendRequestAsync(uri, method, content, headers, cancellationToken).ConfigureAwait(false);
            if (!response.Succeeded)
            {
                return OperationResult.FromOperationResult<TResult>(response);
            }

            var deserializedResult = JsonSerializer.Deserialize<TResult>(response.Result);

            return OperationResult.GetSuccessResult<TResult>(deserializedResult);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            return OperationResult.GetResultForException<TResult>(ex);
        }
    }

    /// <summary>
    /// Fetches the "bridge" token from the cache and sets it on the shared client, then sends with
    /// the extra headers. On success it returns the body text; on failure it returns a message. The
    /// message is the status text if the body is empty, the error.message field if the body starts
    /// like a Business Central error object, and otherwise the whole body.
    /// </summary>
    private async Task<OperationResult<string>> SendRequestAsync(Uri uri, HttpMethod method, HttpContent? content = null, Dictionary<string, string>? headers = null, CancellationToken cancellationToken = default)
    {
        try
        {
            var token = await _accessTokenCache.GetAccessTokenAsync("bridge").ConfigureAwait(false);
            _client.SetBearerToken(token);

            // Disposing the request also disposes the content passed in, so that content cannot be
            // reused by the caller.
            using var request = new HttpRequestMessage(method, uri);
            if (headers is not null)
            {
                foreach (var kvp in headers)
                {
                    request.Headers.Add(kvp.Key, kvp.Value);
                }
            }

            request.Content = content;

            var response = await _client.SendAsync(request, cancellationToken).ConfigureAwait(false);

            // The body is read before the status is checked, so that a failing reply's text can be
            // used as the error message.
            var jsonResult = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);


            if (!response.IsSuccessStatusCode)
            {
                // Attempt to display detailed error message
                string errorMessage;
                if (string.IsNullOrWhiteSpace(jsonResult))
                {
                    // For example, an empty 404 reply gives "Business Central request failed with
                    // HTTP status code 404 (Not Found)".
                    errorMessage = $"Business Central request failed with HTTP status code {(int)response.StatusCode} ({response.ReasonPhrase})";
                }
                else if (jsonResult.StartsWith("{\"error\":{\"code\":"))
                {
                    errorMessage = JsonSerializer.Deserialize<BCErrorWrapper>(jsonResult)?.Error?.Message;
                    // If the error object has no message, the whole body is used, so the failure
                    // still says something.
                    if (string.IsNullOrWhiteSpace(errorMessage))
                    {
                        errorMessage = jsonResult;
                    }
                }
                else
                {
                    errorMessage = jsonResult;
                }
                return OperationResult.GetFailureResult<string>(errorMessage);
            }
            return OperationResult.GetSuccessResult<string>(jsonResult);
        }
        catch (OperationCanceledException)
        {
            _logger.LogDebug("Request Cancelled");
            throw;
        }
        catch (Polly.CircuitBreaker.BrokenCircuitException bex)
        {
            return OperationResult.GetResultForException<string>(bex.InnerException);
        }
        catch (Exception ex)
        {
            return OperationResult.GetResultForException<string>(ex);
        }
    }
}
