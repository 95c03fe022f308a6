/*
 * Holds the outcome of a SQL Server health check: a connected flag, the exception behind a
 * failure, and a message. It converts implicitly to bool, so a result can be tested directly in a
 * condition.
 */
using System;

namespace MiveNia.Exporter.Core.Sql
{
    public class SqlServerHealthCheckResult
    {
        public SqlServerHealthCheckResult(bool isConnected, Exception exception = null)
        {
            IsConnected = isConnected;
            Exception = exception;
        }

        public bool IsConnected { get; set; }

        public Exception Exception { get; set; }

        public string Message { get; set; }

        public static implicit operator bool(SqlServerHealthCheckResult sqlServerHealthCheckResult)
            => sqlServerHealthCheckResult.IsConnected;
    }
}
