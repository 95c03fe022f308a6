/*
 * Describes the per-company state an operation runs against: its name, options, an open database
 * connection and version lookups. Errors holds the fixed messages returned when initialization
 * preconditions are not met.
 */
using MiveNia.Exporter.Core.Configuration;
using System.Data.Common;

namespace MiveNia.Exporter.Core.Company
{
    public interface ICompanyContext
    {
        string CompanyName { get; }
        CompanyOptions CompanyOptions { get; }
        DbConnection DbConnection { get; }
        Task<string> GetGpVersion(CancellationToken cancellationToken = default);
        Task<string> GetSqlServerVersion(CancellationToken cancellationToken = default);
    }

    public static class Errors
    {
        public const string AlreadyInitialized = "Already initialized.";
        public const string MustExistFirst = "Company connection string must exist before initialization.";
        public const string MustBeNotReady = "Company must be in 'Not Ready' status before initialization.";
        /// <summary>
        /// A format string whose {0} placeholder takes the name of the thing that failed to
        /// initialize.
        /// </summary>
        public const string InitErrorFormat = "There was an error initializing {0}.";
    }
}
