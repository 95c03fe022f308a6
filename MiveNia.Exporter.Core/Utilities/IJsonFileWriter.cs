/*
 * Writes a JSON file at a path, with a caller-supplied action shaping the JObject before it is
 * written.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace MiveNia.Exporter.Core.Utilities;

public interface IJsonFileWriter
{
    Task WriteToFileAsync(
        string filePath,
        Action<JObject> modifyJsonObjectAction,
        CancellationToken cancellationToken = default);
}
