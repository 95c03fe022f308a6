/*
 * Defines an async Polly retry policy for SQL Server calls. A SqlException whose error number is
 * in the transient set is retried twice, after waits of 2 and then 4 seconds, giving at most three
 * attempts before the exception propagates. Other exceptions are not retried.
 */
using Microsoft.Data.SqlClient;
using Polly;
using Polly.Retry;
using System;

namespace MiveNia.Exporter.Core.Sql
{
    // https://learn.microsoft.com/en-us/dotnet/framework/data/adonet/sql/configure-retry-logic-sqlconnection
    // https://learn.microsoft.com/en-us/aspnet/core/grpc/retries?view=aspnetcore-8.0#configure-a-retry-policy
    public class SqlServerPolicies : ISqlServerPolicies
    {
        private readonly AsyncRetryPolicy _retryPolicy;

        public SqlServerPolicies()
        {
            _retryPolicy = Policy.Handle<SqlException>(ex => IsTransientError(ex.Number))
                .WaitAndRetryAsync(
                    new[] { TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(4) }
                );
        }

        public AsyncPolicy RetryTransient => _retryPolicy;

        /// <summary>
        /// Being public and static, it classifies error numbers against the SqlErrorCodes constants
        /// without needing a policy instance.
        /// </summary>
        public static bool IsTransientError(int errorCode)
            => errorCode == SqlErrorCodes.Timeout ||
               errorCode == SqlErrorCodes.ErrorPleaseTryAgain ||
               errorCode == SqlErrorCodes.CurrentlyBusy ||
               errorCode == SqlErrorCodes.DatabaseNotCurrentlyAvailable ||
               errorCode == SqlErrorCodes.NotEnoughResources ||
               errorCode == SqlErrorCodes.TooManyCreateOrUpdateOperations ||
               errorCode == SqlErrorCodes.TooManyOperations;
    }
}
