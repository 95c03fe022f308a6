using MiveNia.Exporter.Bridge.Models;
using MiveNia.Exporter.Core;
using MiveNia.Exporter.Core.OAuth.Models;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MiveNia.Exporter.Bridge.Clients
{
    /// <summary>
    /// Every call is made for the company the client was created for, and tokens are kept per
    /// company.
    /// </summary>
    public interface IBusinessCentralClient
    {
        /// <summary>
        /// Adds an entity to Business Central.
        /// </summary>
        /// <typeparam name="T">Any class that implements <see cref="IBusinessCentralEntity"/>.</typeparam>
        /// <param name="entity">The entity to add.</param>
        Task<OperationResult<T>> CreateAsync<T>(
            T entity,
            CancellationToken cancellationToken = default) where T : IBusinessCentralEntity;

        /// <summary>
        /// Updates an existing entity in Business Central.
        /// </summary>
        /// <typeparam name="T">Any class that implements <see cref="IBusinessCentralEntity"/>.</typeparam>
        /// <param name="entity">The entity to update. This must include the <c>Business_Central_Id</c> property.</param>
        Task<OperationResult<T>> UpdateAsync<T>(
            T entity,
            CancellationToken cancellationToken = default) where T : IBusinessCentralEntity;

        /// <summary>
        /// The outer result covers the whole batch, and each inner result reports one entity, so
        /// one entity can fail while others succeed.
        /// </summary>
        Task<OperationResult<List<OperationResult<TEntity>>>> BatchUpsertAsync<TEntity>(
            List<TEntity> entities,
            CancellationToken cancellationToken = default) where TEntity : IBusinessCentralEntity;

        /// <summary>
        /// Retrieves a record from Business Central.
        /// </summary>
        /// <typeparam name="T">Any class that implements <see cref="IBusinessCentralEntity"/>.</typeparam>
        /// <param name="columnNames">The column names to return for each record.</param>
        /// <param name="skip">The number of records to skip.</param>
        /// <param name="top">The maximum number of rows to return.</param>
        Task<OperationResult<List<T>>> ReadAsync<T>(
            IEnumerable<string>? columnNames = default,
            int? skip = default,
            int? top = default,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Posts a transaction to Business Central.
        /// </summary>
        /// <typeparam name="TEntity">A class that implements <see cref="IBusinessCentralEntity"/></typeparam>
        /// <param name="entity">The entity to post.</param>
        Task<OperationResult> PostTransactionAsync<TEntity>(
            TEntity entity,
            CancellationToken cancellationToken = default) where TEntity : IBusinessCentralEntity;

        /// <summary>
        /// Same shape as BatchUpsertAsync: check the outer result first, then each entity's own
        /// result.
        /// </summary>
        Task<OperationResult<List<OperationResult<TEntity>>>> BatchPostTransactionAsync<TEntity>(
            List<TEntity> entities,
            CancellationToken cancellationToken = default) where TEntity : IBusinessCentralEntity;

        /// <summary>
        /// Requests an access token.
        /// </summary>
        Task<OperationResult<TokenResponse>> GetAccessTokenAsync(
            string authCode,
            string redirectUrl,
            string codeVerifier,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Requests a new access token using the <paramref name="refreshToken"/>. This is only for Business Central.
        /// </summary>
        Task<OperationResult<TokenResponse>> RefreshAccessTokenAsync(
            string refreshToken,
            CancellationToken cancellationToken = default);
    }
}
