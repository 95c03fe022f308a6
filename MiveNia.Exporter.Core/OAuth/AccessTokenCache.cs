/*
 * Caches an OAuth access token per integration id in memory, loading each one from the token
 * repository on first request and letting a caller overwrite it with a newly obtained token. Both
 * methods share one concurrent dictionary of lazily started tasks, so a value set by
 * UpdateCacheAsync is what later reads return, without a database query.
 */
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;
using MiveNia.Exporter.Core.OAuth.Models;
using MiveNia.Exporter.Core.Repositories;
using MiveNia.Exporter.Core.Sql;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

namespace MiveNia.Exporter.Core.OAuth
{
    public class AccessTokenCache : IAccessTokenCache
    {
        private readonly ILogger<AccessTokenCache> _logger;
        private readonly IRepository<OAuthToken> _tokenRepository;
        private readonly ConcurrentDictionary<string, AsyncLazy<string>> _accessTokens;

        public AccessTokenCache(ILogger<AccessTokenCache> logger, IRepository<OAuthToken> tokenRepository)
        {
            _logger = logger;
            _tokenRepository = tokenRepository;
            _accessTokens = new ConcurrentDictionary<string, AsyncLazy<string>>();
        }

        public async Task<string?> GetAccessTokenAsync(string integrationId)
        {
            // AsyncLazy makes concurrent callers for one integration share a single database read;
            // a failed read is not kept, so the next call reads again.
            var lazyTask = _accessTokens.GetOrAdd(integrationId,
                _ => new AsyncLazy<string>(async () =>
                {
                    // Only rows for this integration whose type is Access match; if several match,
                    // FirstOrDefault takes the first row returned.
                    var where = new SqlWhere(nameof(OAuthToken.Integration), "=", integrationId).And(nameof(OAuthToken.TokenType), "=", OAuthTokenType.Access);
                    var entities = await _tokenRepository.ReadAsync(where).ConfigureAwait(false);
                    
                    var entity = entities.FirstOrDefault();

                    // A missing row yields null, not an exception, so the null result stays cached
                    // until UpdateCacheAsync replaces it.
                    return entity?.Token;
                }, AsyncLazyFlags.RetryOnFailure));

            return await lazyTask.ConfigureAwait(false);
        }

        public async Task UpdateCacheAsync(string integrationId, string accessToken)
        {
            // The entry becomes a lazy that holds the new token; awaiting it only runs that
            // already completed task.
            await _accessTokens.AddOrUpdate(integrationId, _ => new AsyncLazy<string>(() => Task.FromResult(accessToken)), (_, _) => new AsyncLazy<string>(() => Task.FromResult(accessToken))).ConfigureAwait(false);
        }
    }
}
