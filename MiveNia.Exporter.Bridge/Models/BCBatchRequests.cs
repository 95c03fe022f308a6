/*
 * Defines the JSON shapes for a batch call: a list of sub-requests, each with an HTTP method, an
 * id, a url, headers and a typed body. The body and If-Match are left out of the JSON when null.
 */
using System.Text.Json.Serialization;
using MiveNia.Exporter.Bridge.Models.Attributes;

namespace MiveNia.Exporter.Bridge.Models;

[BCEndpoint("$batch", false)]
public class BCBatchRequests<TBody>
{
	[JsonPropertyName("requests")] public List<BCBatchRequest<TBody>> Requests { get; set; } = default!;
}

public class BCBatchRequest<TBody>
{
	[JsonPropertyName("method")] public string Method { get; set; } = default!;
	[JsonPropertyName("id")] public string Id { get; set; } = default!;
	[JsonPropertyName("url")] public string Url { get; set; } = default!;
	[JsonPropertyName("headers")] public BCBatchRequestHeaders Headers { get; set; } = default!;

	/// <summary>
	/// If TBody is a value type, Body is never null, so it is always written.
	/// </summary>
	[JsonPropertyName("body")]
	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public TBody Body { get; set; } = default!;
}

public class BCBatchRequestHeaders
{
	[JsonPropertyName("content-type")] public string ContentType { get; set; } = default!;

	/// <summary>
	/// This header is written only when a value is set, so requests without one carry no If-Match.
	/// </summary>
	[JsonPropertyName("If-Match")]
	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public string? IfMatch { get; set; }
}
