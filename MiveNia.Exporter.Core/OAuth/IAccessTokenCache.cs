/*
 * Stores and returns an access token per integration id.
 */
namespace MiveNia.Exporter.Core.OAuth
{
    public interface IAccessTokenCache
    {
        Task<string> GetAccessTokenAsync(string integrationId);
        Task UpdateCacheAsync(string integrationId, string accessToken);
    }
}
