/*
 * Attaches purchase lines to a purchase document before export, querying the lines whose
 * Voucher_Number equals the document's and ordering them by Line_Num ascending.
 */
using MiveNia.Exporter.Bridge.Models;
using MiveNia.Exporter.Bridge.Repositories;
using MiveNia.Exporter.Core.Sql;

namespace MiveNia.Exporter.Bridge.Exporters.Lines
{
    public class PurchaseDocumentLineLoader : ITransactionLineLoader<PurchaseDocument>
    {
        private readonly IEntityMapRepository<PurchaseDocumentLine> _purchaseLineRepository;

        public PurchaseDocumentLineLoader(IEntityMapRepository<PurchaseDocumentLine> purchaseLineRepository)
        {
            _purchaseLineRepository = purchaseLineRepository;
        }

        /// <summary>
        /// The document has only one line kind, so loading all lines passes straight to the
        /// purchase-line query.
        /// </summary>
        public Task LoadAllLinesAsync(PurchaseDocument entity, CancellationToken cancellationToken = default)
        {
            return LoadPurchaseLinesAsync(entity, cancellationToken);
        }

        public async Task LoadPurchaseLinesAsync(PurchaseDocument purchaseDoc, CancellationToken cancellationToken = default)
        {
            var sqlWhere = new SqlWhere("Voucher_Number", "=", purchaseDoc.Voucher_Number);

            // The assignment overwrites any PurchaseDocumentLines already on the document, so
            // calling this twice does not duplicate lines.
            purchaseDoc.PurchaseDocumentLines = await _purchaseLineRepository.ReadAsync(sqlWhere, orderBy: "Line_Num asc", cancellationToken: cancellationToken).ConfigureAwait(false);
        }
    }
}
