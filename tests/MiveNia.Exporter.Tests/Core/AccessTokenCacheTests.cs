/*
 * Checks that a failed token read is not remembered: after the repository throws once, the next
 * request for the same integration reads the repository again and returns the token it now gives.
 */
using Microsoft.Extensions.Logging.Abstractions;
using MiveNia.Exporter.Core.OAuth;
using MiveNia.Exporter.Core.OAuth.Models;
using MiveNia.Exporter.Core.Repositories;
using NSubstitute;
using Xunit;

namespace MiveNia.Exporter.Tests.Core;

public class AccessTokenCacheTests
{
    [Fact]
    public async Task GetAccessTokenAsync_ReadsAgain_AfterAFailedRead()
    {
        var tokens = Substitute.For<IRepository<OAuthToken>>();
        // With two factories, the first call fails with a timeout, and NSubstitute repeats the
        // last factory for every later call, which returns one token, token-1.
        tokens.ReadAsync(default).ReturnsForAnyArgs(
            _ => Task.FromException<List<OAuthToken>>(new TimeoutException("database busy")),
            _ => Task.FromResult(new List<OAuthToken> { new() { Token = "token-1" } }));
        var cache = new AccessTokenCache(NullLogger<AccessTokenCache>.Instance, tokens);

        await Assert.ThrowsAsync<TimeoutException>(() => cache.GetAccessTokenAsync("bridge"));

        Assert.Equal("token-1", await cache.GetAccessTokenAsync("bridge"));
    }
}
