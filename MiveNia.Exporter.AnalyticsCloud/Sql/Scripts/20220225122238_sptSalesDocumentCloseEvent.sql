-- Writes a Closed event for each sales document that leaves SOP10100: moved to history
-- (SOP30200) when posted or transferred, voided, or deleted. SalesRepEmail is one address: the
-- first one of the sales rep's Internet information (SY01200).
IF OBJECT_ID(N'dbo.sptSalesDocumentCloseEvent', N'TR') IS NOT NULL
    DROP TRIGGER dbo.sptSalesDocumentCloseEvent;
GO

CREATE TRIGGER dbo.sptSalesDocumentCloseEvent ON dbo.SOP10100
AFTER DELETE
AS
BEGIN
    SET NOCOUNT ON;
    -- GP's own connections run with ANSI_WARNINGS OFF.
    SET ANSI_WARNINGS ON;

    INSERT INTO spexp.DocumentClosedEvent (DocumentNum, DocumentClass, DocumentType, DocumentId,
        CustomerNum, CustomerId, CustomerName, CustomerClass, Discount, Subtotal, ExtendedCost,
        SalesRepEmail, SalesRepPhone, SalesRepName, EventType, [TimeStamp], Reason, FinalQueue)
    SELECT
        RTRIM(d.SOPNUMBE),
        CHOOSE(d.SOPTYPE, 'Quote', 'Order', 'Invoice', 'Return', 'Back Order', 'Fulfillment Order'),
        RTRIM(d.DOCID),
        CONVERT(nvarchar(15), d.MSTRNUMB),
        RTRIM(d.CUSTNMBR),
        RTRIM(c.CUSTNMBR),
        RTRIM(c.CUSTNAME),
        RTRIM(c.CUSTCLAS),
        d.ORTDISAM,
        d.SUBTOTAL,
        d.EXTDCOST,
        RTRIM(e.INET1),
        RTRIM(s.PHONE1),
        LTRIM(RTRIM(s.SLPRSNFN) + ' ' + RTRIM(s.SPRSNSLN)),
        'DocumentClosed',
        SYSDATETIMEOFFSET(),
        CASE WHEN h.SOPNUMBE IS NULL THEN 'Deleted' WHEN h.VOIDSTTS <> 0 THEN 'Voided' ELSE 'History' END,
        RTRIM(d.BACHNUMB)
    FROM deleted d
    JOIN dbo.RM00101 c ON c.CUSTNMBR = d.CUSTNMBR
    LEFT JOIN dbo.RM00301 s ON s.SLPRSNID = d.SLPRSNID
    OUTER APPLY (SELECT TOP (1) INET1 = LEFT(INET1, CHARINDEX(';', INET1 + ';') - 1) FROM dbo.SY01200
        WHERE Master_Type = 'SLP' AND Master_ID = d.SLPRSNID ORDER BY ADRSCODE) e
    LEFT JOIN dbo.SOP30200 h ON h.SOPTYPE = d.SOPTYPE AND h.SOPNUMBE = d.SOPNUMBE;
END
GO
