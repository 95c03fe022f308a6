/*
 * Fills a sales document with its item lines and its GL lines before export by running the two
 * repository reads at the same time. Each read gets its own connection, opened from the company
 * connection string, and both connections stay open until both reads finish. Item lines are read
 * only for a fixed set of document types, while GL lines are read for every type, matched on
 * document number and type.
 */
using MiveNia.Exporter.Bridge.Models;
using MiveNia.Exporter.Bridge.Repositories;
using MiveNia.Exporter.Core.Company;
using MiveNia.Exporter.Core.Sql;
using MiveNia.Utilities;

namespace MiveNia.Exporter.Bridge.Exporters.Lines
{
    public class SalesDocumentLineLoader : ITransactionLineLoader<SalesDocument>
    {
        private readonly IEntityMapRepository<SalesLineItem> _salesLineItemRepository;
        private readonly IEntityMapRepository<SalesDocumentGLLine> _glLineRepository;
        private readonly IDbConnectionFactory _dbConnectionFactory;
        private readonly ICompanyContext _companyContext;

        public SalesDocumentLineLoader(
            IEntityMapRepository<SalesLineItem> salesLineItemRepository,
            IEntityMapRepository<SalesDocumentGLLine> glLineRepository,
            IDbConnectionFactory dbConnectionFactory,
            ICompanyContext companyContext)
        {
            _salesLineItemRepository = salesLineItemRepository;
            _glLineRepository = glLineRepository;
            _dbConnectionFactory = dbConnectionFactory;
            _companyContext = companyContext;
        }

        public async Task LoadAllLinesAsync(SalesDocument entity, CancellationToken cancellationToken = default)
        {
            // Giving each read its own connection keeps the two concurrent queries from sharing
            // one connection.
            using var sqlLineItemConnection = await _dbConnectionFactory.OpenConnectionAsync(_companyContext.CompanyOptions.ConnectionString, cancellationToken).ConfigureAwait(false);

            var salesLineItemTask = LoadSalesLineItemsAsync(entity, sqlLineItemConnection, cancellationToken);

            // The item-line read may already be running while this second connection opens; the
            // using declarations dispose both connections only after WhenAll below completes, in
            // reverse order.
            using var glLineConnection = await _dbConnectionFactory.OpenConnectionAsync(_companyContext.CompanyOptions.ConnectionString, cancellationToken).ConfigureAwait(false);

            var glLineTask = LoadGLLinesAsync(entity, glLineConnection, cancellationToken);

            await Task.WhenAll(salesLineItemTask, glLineTask).ConfigureAwait(false);
        }

        public async Task LoadSalesLineItemsAsync(SalesDocument salesDocument, System.Data.IDbConnection? connection = null, CancellationToken cancellationToken = default)
        {
            // Other document types skip the query and get an empty list.
            if (salesDocument.Sales_Doc_Type.spEquals("Invoice", "Return", "Order", "Quote"))
            {
                // Matching on both number and type keeps, for example, an Invoice and a Return
                // that share a Sales_Doc_Num from mixing their lines.
                var sqlWhere = new SqlWhere("Sales_Doc_Num", "=", salesDocument.Sales_Doc_Num)
                    .And("Sales_Doc_Type", "=", salesDocument.Sales_Doc_Type);

                salesDocument.LineItems = await _salesLineItemRepository.ReadAsync(sqlWhere, orderBy: "Line_Num asc", connection: connection, cancellationToken: cancellationToken).ConfigureAwait(false);
            }
            else
            {
                salesDocument.LineItems = new();
            }
        }

        public async Task LoadGLLinesAsync(SalesDocument salesDocument, System.Data.IDbConnection? connection = null, CancellationToken cancellationToken = default)
        {
            var sqlWhere = new SqlWhere("Document_Number", "=", salesDocument.Sales_Doc_Num)
                .And("Document_Type", "=", salesDocument.Sales_Doc_Type);

            // GL lines come back ordered by Sequence_Num ascending and replace any existing
            // GLLines list.
            salesDocument.GLLines = await _glLineRepository.ReadAsync(sqlWhere, orderBy: "Sequence_Num asc", connection: connection, cancellationToken: cancellationToken).ConfigureAwait(false);
        }
    }
}
