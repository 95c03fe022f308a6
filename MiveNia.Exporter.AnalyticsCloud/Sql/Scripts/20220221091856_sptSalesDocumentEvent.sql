-- Writes a Created event for each new sales document (SOP10100) and a WorkflowTransition event
-- each time a document moves to another batch (its workflow queue). Warehouses lists the sites
-- of the document's lines (SOP10200). SalesRepEmail is one address: the first one of the sales
-- rep's Internet information (SY01200).
IF OBJECT_ID(N'dbo.sptSalesDocumentEvent', N'TR') IS NOT NULL
    DROP TRIGGER dbo.sptSalesDocumentEvent;
GO

CREATE TRIGGER dbo.sptSalesDocumentEvent ON dbo.SOP10100
AFTER INSERT, UPDATE
AS
BEGIN
    SET NOCOUNT ON;

    SELECT
        DocumentNum = RTRIM(i.SOPNUMBE),
        DocumentClass = CHOOSE(i.SOPTYPE, 'Quote', 'Order', 'Invoice', 'Return', 'Back Order', 'Fulfillment Order'),
        DocumentType = RTRIM(i.DOCID),
        DocumentId = CONVERT(nvarchar(15), i.MSTRNUMB),
        CustomerNum = RTRIM(i.CUSTNMBR),
        CustomerId = RTRIM(c.CUSTNMBR),
        CustomerName = RTRIM(c.CUSTNAME),
        CustomerClass = RTRIM(c.CUSTCLAS),
        Discount = i.ORTDISAM,
        Subtotal = i.SUBTOTAL,
        ExtendedCost = i.EXTDCOST,
        SalesRepEmail = RTRIM(e.INET1),
        SalesRepPhone = RTRIM(s.PHONE1),
        SalesRepName = LTRIM(RTRIM(s.SLPRSNFN) + ' ' + RTRIM(s.SPRSNSLN)),
        Warehouses = STUFF((SELECT DISTINCT ',' + RTRIM(l.LOCNCODE) FROM dbo.SOP10200 l
            WHERE l.SOPTYPE = i.SOPTYPE AND l.SOPNUMBE = i.SOPNUMBE
            FOR XML PATH(''), TYPE).value('.', 'varchar(max)'), 1, 1, ''),
        SourceQueue = RTRIM(d.BACHNUMB),
        TargetQueue = RTRIM(i.BACHNUMB)
    INTO #Changed
    FROM inserted i
    LEFT JOIN deleted d ON d.SOPTYPE = i.SOPTYPE AND d.SOPNUMBE = i.SOPNUMBE
    JOIN dbo.RM00101 c ON c.CUSTNMBR = i.CUSTNMBR
    LEFT JOIN dbo.RM00301 s ON s.SLPRSNID = i.SLPRSNID
    OUTER APPLY (SELECT TOP (1) INET1 = LEFT(INET1, CHARINDEX(';', INET1 + ';') - 1) FROM dbo.SY01200
        WHERE Master_Type = 'SLP' AND Master_ID = i.SLPRSNID ORDER BY ADRSCODE) e
    WHERE d.SOPNUMBE IS NULL OR d.BACHNUMB <> i.BACHNUMB;

    INSERT INTO spexp.DocumentCreatedEvent (DocumentNum, DocumentClass, DocumentType, DocumentId,
        CustomerNum, CustomerId, CustomerName, CustomerClass, Discount, Subtotal, ExtendedCost,
        SalesRepEmail, SalesRepPhone, SalesRepName, Warehouses, EventType, [TimeStamp], StartingQueue)
    SELECT DocumentNum, DocumentClass, DocumentType, DocumentId,
        CustomerNum, CustomerId, CustomerName, CustomerClass, Discount, Subtotal, ExtendedCost,
        SalesRepEmail, SalesRepPhone, SalesRepName, Warehouses, 'DocumentCreated', SYSDATETIMEOFFSET(), TargetQueue
    FROM #Changed
    WHERE SourceQueue IS NULL;

    INSERT INTO spexp.DocumentWorkflowTransitionEvent (DocumentNum, DocumentClass, DocumentType, DocumentId,
        CustomerNum, CustomerId, CustomerName, CustomerClass, Discount, Subtotal, ExtendedCost,
        SalesRepEmail, SalesRepPhone, SalesRepName, Warehouses, EventType, [TimeStamp], SourceQueue, TargetQueue)
    SELECT DocumentNum, DocumentClass, DocumentType, DocumentId,
        CustomerNum, CustomerId, CustomerName, CustomerClass, Discount, Subtotal, ExtendedCost,
        SalesRepEmail, SalesRepPhone, SalesRepName, Warehouses, 'DocumentWorkflowTransition', SYSDATETIMEOFFSET(), SourceQueue, TargetQueue
    FROM #Changed
    WHERE SourceQueue IS NOT NULL;
END
GO
