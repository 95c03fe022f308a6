/*
 * Extends company initialization with duplicate checks by name or by connection details, saving of
 * the connection string, and a reset that returns an error message string.
 */
using Microsoft.Data.SqlClient;
using MiveNia.Exporter.Core.Configuration;

namespace MiveNia.Exporter.Core.Company
{
    public interface ICompanyInitializer : IInitializer
    {
        bool Exists(string companyName);
        bool Exists(SqlConnectionStringBuilder connectionString);
        Task SaveConnectionStringAsync(string companyName, SqlConnectionStringBuilder connectionString, CancellationToken cancellationToken = default);
        /// <summary>
        /// Callers treat a null result as no error message.
        /// </summary>
        Task<string> ResetAsync(string companyName, bool deleteData = false, CancellationToken cancellationToken = default);
    }
}
