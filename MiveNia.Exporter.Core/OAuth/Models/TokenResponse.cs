/*
 * JSON shape of an OAuth token endpoint response, each property bound to its snake_case field; an
 * absent expires_in leaves ExpiresIn at 0.
 */
using System.Text.Json.Serialization;

namespace MiveNia.Exporter.Core.OAuth.Models
{
    public class TokenResponse
    {
        [JsonPropertyName("token_type")]
        public string? TokenType { get; set; }

        [JsonPropertyName("scope")]
        public string? Scope { get; set; }

        [JsonPropertyName("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonPropertyName("access_token")]
        public string? AccessToken { get; set; }

        [JsonPropertyName("refresh_token")]
        public string? RefreshToken { get; set; }

    }
}
