/*
 * Lists the kinds of mapped entity; Unknown comes first, so it is the default zero value.
 */
namespace MiveNia.Exporter.Bridge.Models
{
    public enum EntityType
    {
        Unknown,
        Customer,
        CustomerAddress,
        Vendor,
        VendorAddress,
        SalesDocument,
        SalesLineItem,
        SalesDocumentGLLine,
        GLTransaction,
        GLDistribution,
        PurchaseDocument,
        PurchaseDocumentLine
    }
}
