using System.Text;
using System.Text.Json;
using Polly.CircuitBreaker;
using System.Text.Json.Serialization;

namespace MiveNia.Exporter.Core.Http;

public class JsonHttpClient
{
    private readonly HttpClient _httpClient;

    public JsonHttpClient(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    /// <summary>
    /// Sends JSON as an HTTP Request
    /// </summary>
    /// <typeparam name="TResponse">The response type</typeparam>
    /// <param name="uri">The calling URI</param>
    /// <param name="httpMethod">The method</param>
    /// <param name="content">The content being sent to the server</param>
    /// <param name="headers">Headers added to the request</param>
    /// <param name="cancellationToken">The cancellation token</param>
    /// <exception cref="Http.HttpRequestException{TResponse}"></exception>
    public virtual async Task<TResponse?> SendAsync<TResponse>(
        Uri uri,
        HttpMethod httpMethod,
        object? content = null,
        Dictionary<string, string>? headers = null,
        CancellationToken cancellationToken = default
    ) where TResponse : class
    {
        try
        {
            using var request = new HttpRequestMessage(httpMethod, uri);

            // Add headers
            headers ??= new Dictionary<string, string>();
            // Content headers such as Content-Type are rejected here; the content type comes from
            // StringContent.
            foreach (var (key, value) in headers)
            {
                request.Headers.Add(key, value);
            }

            // Add content if it's there
            if (content is not null)
            {
                // Null properties are left out of the sent JSON.
                var contentAsString = JsonSerializer.Serialize(
                    content,
                    new JsonSerializerOptions
                    {
                        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
                    }
                );
                request.Content = new StringContent(contentAsString, Encoding.UTF8, "application/json");
            }

            // Send the request
            var httpResponse = await _httpClient.SendAsync(
                request,
                HttpCompletionOption.ResponseHeadersRead,
                cancellationToken
            ).ConfigureAwait(false);

            // Get the response content as a string
            var responseContent = await httpResponse.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            TResponse? response;
            // An empty or whitespace body yields null rather than being passed to the
            // deserializer, which throws on empty input.
            if (!string.IsNullOrWhiteSpace(responseContent))
            {
                // Default options, so JSON property names must match case-sensitively. An error body
                // that is not JSON yields null, so EnsureSuccessStatusCode reports the status.
                try
                {
                    response = JsonSerializer.Deserialize<TResponse>(responseContent);
                }
                catch (JsonException) when (!httpResponse.IsSuccessStatusCode)
                {
                    response = null;
                }
            }
            else
            {
                response = null;
            }

            // Now check the success code
            // If it fails, throw a typed exception otherwise you can't get the content passed back
            if (response is not null && !httpResponse.IsSuccessStatusCode)
            {
                // Only a non-empty error body becomes this typed exception, so callers can read
                // the deserialized reply; an empty error body falls through to
                // EnsureSuccessStatusCode.
                throw new Http.HttpRequestException<TResponse>(
                    "",
                    httpResponse.StatusCode,
                    response
                );
            }

            // One last check, not sure this will ever be hit, but...
            httpResponse.EnsureSuccessStatusCode();

            return response;
        }
        catch (BrokenCircuitException<HttpResponseMessage> e)
        {
            // The circuit was tripped by a response result, so its status and reason phrase are
            // carried on a plain HttpRequestException.
            throw new HttpRequestException(e.Result.ReasonPhrase, null, e.Result.StatusCode);
        }
        catch (BrokenCircuitException e)
        {
            // The circuit was tripped by an exception, which is rethrown in place of the
            // breaker's.
            throw e.InnerException!;
        }
    }
}
