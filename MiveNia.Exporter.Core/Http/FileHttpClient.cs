/*
 * Streams an HTTP GET response body into a file, throwing on a non-success status before the file
 * is created or truncated.
 */
using System.Net.Http;

namespace MiveNia.Exporter.Core.Http;

public class FileHttpClient
{
    private readonly HttpClient _httpClient;

    public FileHttpClient(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task DownloadFile(Uri uri, string path, CancellationToken cancellationToken = default)
    {
        // ResponseHeadersRead returns once headers arrive, so the body is copied to disk as it
        // downloads rather than buffered in memory first.
        using var response = await _httpClient
            .GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancellationToken)
            .ConfigureAwait(false);

        response.EnsureSuccessStatusCode();

        using var fileStream = File.Open(path, FileMode.Create);

        await response.Content.CopyToAsync(fileStream, cancellationToken).ConfigureAwait(false);
    }
}
