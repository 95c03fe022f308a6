/*
 * Supplies GL transactions to the transaction exporter together with their distribution rows, read
 * by matching Journal_Entry and ordered by Row_Id ascending.
 */
using MiveNia.Exporter.Bridge.Models;
using MiveNia.Exporter.Bridge.Repositories;
using MiveNia.Exporter.Core.Sql;

namespace MiveNia.Exporter.Bridge.Exporters.Lines
{
    public class GLTransactionLineLoader : ITransactionLineLoader<GLTransaction>
    {
        private readonly IEntityMapRepository<GLDistribution> _distributionRepository;

        public GLTransactionLineLoader(
            IEntityMapRepository<GLDistribution> distributionRepository)
        {
            _distributionRepository = distributionRepository;
        }

        /// <summary>
        /// Distributions are the only line kind, so loading all lines is just this one query.
        /// </summary>
        public Task LoadAllLinesAsync(GLTransaction entity, CancellationToken cancellationToken = default)
        {
            return LoadDistributionsAsync(entity, cancellationToken);
        }

        public async Task LoadDistributionsAsync(GLTransaction transaction, CancellationToken cancellationToken = default)
        {
            var sqlWhere = new SqlWhere("Journal_Entry", "=", transaction.Journal_Entry);

            // Replaces the transaction's GLDistributions list with the query result instead of
            // appending to it, so a repeated call does not duplicate rows.
            transaction.GLDistributions = await _distributionRepository.ReadAsync(sqlWhere, orderBy: "Row_Id asc", cancellationToken: cancellationToken).ConfigureAwait(false);
        }
    }
}
