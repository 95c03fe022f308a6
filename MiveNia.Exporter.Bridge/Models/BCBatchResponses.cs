/*
 * Defines the JSON shapes for reading a batch reply: a list of per-request responses, each with
 * its id, status, headers and typed body. It also holds the error shape, which nests a code and a
 * message under an "error" key.
 */
using System.Net;
using System.Text.Json.Serialization;

namespace MiveNia.Exporter.Bridge.Models;

public class BCBatchResponses<TBody>
{
	[JsonPropertyName("responses")] public List<BCBatchResponse<TBody>> Responses { get; set; } = default!;
}

public class BCBatchResponse<TBody>
{
	[JsonPropertyName("id")] public string Id { get; set; } = default!;
	/// <summary>
	/// System.Text.Json reads a numeric status straight into the enum by default, so 201 becomes
	/// HttpStatusCode.Created.
	/// </summary>
	[JsonPropertyName("status")] public HttpStatusCode Status { get; set; }
	[JsonPropertyName("headers")] public BCBatchResponseHeaders Headers { get; set; } = default!;
	[JsonPropertyName("body")] public TBody Body { get; set; } = default!;
}

public class BCBatchResponseHeaders
{
	[JsonPropertyName("content-type")] public string ContentType { get; set; } = default!;
	[JsonPropertyName("odata-version")] public string ODataVersion { get; set; } = default!;
}

public class BCError
{
	[JsonPropertyName("code")] public string Code { get; set; } = default!;
	[JsonPropertyName("message")] public string Message { get; set; } = default!;
}

/// <summary>
/// Matches the error payload, where the code and message sit inside an "error" object rather than
/// at the top level.
/// </summary>
public class BCErrorWrapper
{
	[JsonPropertyName("error")] public BCError Error { get; set; } = default!;
}
