/*
 * Contract for Azure Blob Storage. One method gets an upload URI for a named blob in a container,
 * and the result may be null. The other two serialize a payload to JSON and upload it, either to
 * such a URI or to a blob named by connection string, container and blob name.
 */
using System;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Azure.Storage.Blobs;

namespace MiveNia.Exporter.Core.Storage
{
    public interface IBlobStorageClient
    {
        /// <summary>
        /// The result is nullable, so check it before passing it to the Uri overload.
        /// </summary>
        Task<Uri?> GetBlobUploadUri(
            string connectionString,
            string container,
            string blob,
            CancellationToken cancellationToken = default);

        Task UploadBlobAsJson<T>(
            Uri blobUri,
            T payload,
            JsonSerializerOptions? serializerOptions = null,
            CancellationToken cancellationToken = default);

        Task UploadBlobAsJson<T>(
            string connectionString,
            string container,
            string blobName,
            T payload,
            JsonSerializerOptions? serializerOptions = null,
            CancellationToken cancellationToken = default);
    }
}
