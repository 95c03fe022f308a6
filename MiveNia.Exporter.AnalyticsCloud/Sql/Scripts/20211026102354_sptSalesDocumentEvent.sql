-- Writes a Created event for each new sales document (SOP10100) and a WorkflowTransition event
-- each time a document moves to another batch (its workflow queue).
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
        SourceQueue = RTRIM(d.BACHNUMB),
        TargetQueue = RTRIM(i.BACHNUMB)
    INTO #Changed
    FROM inserted i
    LEFT JOIN deleted d ON d.SOPTYPE = i.SOPTYPE AND d.SOPNUMBE = i.SOPNUMBE
    JOIN dbo.RM00101 c ON c.CUSTNMBR = i.CUSTNMBR
    JOIN dbo.RM00301 s ON s.SLPRSNID = i.SLPRSNID
    LEFT JOIN dbo.SY01200 e ON e.Master_Type = 'SLP' AND e.Master_ID = i.SLPRSNID
    WHERE d.SOPNUMBE IS NULL OR d.BACHNUMB <> i.BACHNUMB;

    INSERT INTO spexp.DocumentCreatedEvent (DocumentNum, DocumentClass, DocumentType, DocumentId,
        CustomerNum, CustomerId, CustomerName, CustomerClass, Discount, Subtotal, ExtendedCost,
        SalesRepEmail, SalesRepPhone, SalesRepName, EventType, [TimeStamp], StartingQueue)
    SELECT DocumentNum, DocumentClass, DocumentType, DocumentId,
        CustomerNum, CustomerId, CustomerName, CustomerClass, Discount, Subtotal, ExtendedCost,
        SalesRepEmail, SalesRepPhone, SalesRepName, 'DocumentCreated', SYSDATETIMEOFFSET(), TargetQueue
    FROM #Changed
    WHERE SourceQueue IS NULL;

    INSERT INTO spexp.DocumentWorkflowTransitionEvent (DocumentNum, DocumentClass, DocumentType, DocumentId,
        CustomerNum, CustomerId, CustomerName, CustomerClass, Discount, Subtotal, ExtendedCost,
        SalesRepEmail, SalesRepPhone, SalesRepName, EventType, [TimeStamp], SourceQueue, TargetQueue)
    SELECT DocumentNum, DocumentClass, DocumentType, DocumentId,
        CustomerNum, CustomerId, CustomerName, CustomerClass, Discount, Subtotal, ExtendedCost,
        SalesRepEmail, SalesRepPhone, SalesRepName, 'DocumentWorkflowTransition', SYSDATETIMEOFFSET(), SourceQueue, TargetQueue
    FROM #Changed
    WHERE SourceQueue IS NOT NULL;
END
GO
