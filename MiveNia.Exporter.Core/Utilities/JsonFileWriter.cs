/*
 * Rewrites a JSON file in place. It reads the whole file and parses it with Newtonsoft.Json, then
 * hands the root object to the caller's action to change. Finally it writes the result back,
 * indented, over the original text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiveNia.Exporter.Core.Utilities
{
    public class JsonFileWriter : IJsonFileWriter
    {
        public async Task WriteToFileAsync(string filePath, Action<JObject> modifyJsonObjectAction, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                // Whitespace-only paths are rejected here too, reported as a null argument.
                throw new ArgumentNullException(nameof(filePath));
            }

            if (modifyJsonObjectAction is null)
            {
                throw new ArgumentNullException(nameof(modifyJsonObjectAction));
            }

            var fileContent = await File.ReadAllTextAsync(filePath, cancellationToken).ConfigureAwait(false);
            // If the root is not a JSON object, such as an array, the cast yields null and the
            // action receives null.
            var jsonObject = (JsonConvert.DeserializeObject(fileContent)) as JObject;
            modifyJsonObjectAction(jsonObject);

            var modifiedContent = JsonConvert.SerializeObject(jsonObject, Formatting.Indented);
            await File.WriteAllTextAsync(filePath, modifiedContent, cancellationToken).ConfigureAwait(false);
        }
    }
}
