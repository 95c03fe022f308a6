/*
 * Opens write streams to Azure block blobs and serializes objects into them as JSON. A blob is
 * addressed either by a SAS URI, which GetBlobUploadUri issues, or by a connection string plus
 * container and blob name. Both paths share the private stream opener and JSON writer. When the
 * URI host or connection string contains "dryrun.com", the stream goes to a local file under
 * Logs\MiveNia.Exporter instead, and nothing reaches storage.
 */
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Azure.Storage.Blobs.Specialized;
using Azure.Storage.Sas;
using MiveNia.Exporter.Core.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MiveNia.Exporter.Core.Storage
{
    public class AzureStorageClient : IBlobStorageClient
    {
        public async Task<Uri> GetBlobUploadUri(string connectionString, string container, string blob, CancellationToken cancellationToken = default)
        {
            var client = new BlockBlobClient(connectionString, container, blob);

            //Ensure the container exists, otherwise generating the SaS URI will fail.
            await client.GetParentBlobContainerClient()
                .CreateIfNotExistsAsync(cancellationToken: cancellationToken)
                .ConfigureAwait(false);

            // The issued URI lets its holder write, create and append blocks to this one blob for
            // one day from now, but not read or delete it.
            var builder = new BlobSasBuilder(BlobSasPermissions.Write | BlobSasPermissions.Create | BlobSasPermissions.Add, DateTimeOffset.Now.AddDays(1));
            return client.GenerateSasUri(builder);
        }

        public virtual async Task<Stream> OpenBlobUploadStream(Uri blobUri, CancellationToken cancellationToken = default)
        {
            if (blobUri.Host.Contains("dryrun.com", StringComparison.OrdinalIgnoreCase))
            {
                // Takes the first query segment containing "query_time" and parses the text after
                // its '=' as a DateTimeOffset. It then renders that value down to microseconds
                // with underscores, so each query time gets its own file name. First throws if no
                // segment matches.
                var timestamp = DateTimeOffset.Parse(blobUri.Query.Split('&').First(z => z.Contains("query_time")).Split('=')[1]).ToString("yyyy_MM_dd_HH_mm_ss_ffffff");
                // The last segment of the URI path names the folder. The resulting path is
                // relative, so it resolves against the current working directory.
                var containerName = blobUri.AbsolutePath.Split('/').Last();
                var path = $"Logs\\MiveNia.Exporter\\{containerName}\\{timestamp}.json";
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // File.Create replaces any file already at that path.
                return File.Create(path);
            }

            var client = new BlockBlobClient(blobUri);
            return await OpenBlobUploadStream(client, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Any connection string containing dryrun.com writes to
        /// Logs\MiveNia.Exporter\{container}\{blob} instead of blob storage.
        /// </summary>
        public virtual async Task<Stream> OpenBlobUploadStream(string connectionString, string container, string blob, CancellationToken cancellationToken = default)
        {
            if (connectionString.Contains("dryrun.com", StringComparison.OrdinalIgnoreCase))
            {
                var path = $"Logs\\MiveNia.Exporter\\{container}\\{blob}";
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                return File.Create(path);
            }

            var client = new BlockBlobClient(connectionString, container, blob);
            return await OpenBlobUploadStream(client, cancellationToken).ConfigureAwait(false);
        }

        public async Task UploadBlobAsJson<T>(Uri blobUri, T payload, JsonSerializerOptions serializerOptions = null, CancellationToken cancellationToken = default)
        {
            // Disposing the stream at the end of this method completes the upload, so nothing is
            // committed until serialization has finished.
            using var blobStream = await OpenBlobUploadStream(blobUri, cancellationToken)
                .ConfigureAwait(false);

            await UploadBlobAsJson(blobStream, payload, serializerOptions, cancellationToken)
                .ConfigureAwait(false);
        }

        public async Task UploadBlobAsJson<T>(string connectionString, string container, string blobName, T payload, JsonSerializerOptions serializerOptions = null, CancellationToken cancellationToken = default)
        {
            // Same disposal rule as the URI overload. In dry-run mode, disposal closes the local
            // file instead.
            using var blobStream = await OpenBlobUploadStream(connectionString, container, blobName, cancellationToken)
                .ConfigureAwait(false);
            
            await UploadBlobAsJson(blobStream, payload, serializerOptions, cancellationToken)
                .ConfigureAwait(false);
        }

        private async Task<Stream> OpenBlobUploadStream(BlockBlobClient client, CancellationToken cancellationToken)
        {
            // With overwrite set, an existing blob of the same name is replaced. The new content
            // is committed when the returned stream is disposed.
            return await client.OpenWriteAsync(overwrite: true, cancellationToken: cancellationToken).ConfigureAwait(false);
        }

        private async Task UploadBlobAsJson<T>(Stream stream, T payload, JsonSerializerOptions serializerOptions, CancellationToken cancellationToken)
        {
            // Without caller options, every property is written, including nulls, and enums are
            // written as their names. Caller-supplied options replace these defaults entirely,
            // converters included.
            await JsonSerializer.SerializeAsync(stream, payload, serializerOptions ?? new JsonSerializerOptions
            {
                DefaultIgnoreCondition = JsonIgnoreCondition.Never,
                Converters =
                {
                    new TrimConverter(),
                    new JsonStringEnumConverter()
                }
            }, cancellationToken)
            .ConfigureAwait(false);
        }
    }
}
