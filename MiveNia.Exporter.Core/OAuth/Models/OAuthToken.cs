/*
 * Database row for a stored OAuth token, keyed by Id; AccessTokenCache looks rows up by
 * Integration and TokenType.
 */
using MiveNia.Exporter.Core.Models;
using MiveNia.Exporter.Core.Sql.Attributes;

namespace MiveNia.Exporter.Core.OAuth.Models
{
    public class OAuthToken : Entity
    {
        [Key]
        public Guid Id { get; set; }

        public string? Token { get; set; }
        public string? Integration { get; set; }

        public OAuthTokenType TokenType { get; set; }

        public DateTimeOffset? ExpirationTime { get; set; }

        public DateTimeOffset ChangedOn { get; set; }
    }
}
