-- Writes a Created event for each new sales document (SOP10100), a WorkflowTransition event
-- each time a document moves to another batch (its workflow queue), and a Closed event for each
-- document that leaves SOP10100: moved to history (SOP30200) when posted or transferred, voided,
-- or deleted. SalesRepEmail is one address: the first one of the sales rep's Internet
-- information (SY01200).
IF OBJECT_ID(N'dbo.sptSalesDocumentEvent', N'TR') IS NOT NULL
    DROP TRIGGER dbo.sptSalesDocumentEvent;
GO

CREATE TRIGGER dbo.sptSalesDocumentEvent ON dbo.SOP10100
AFTER INSERT, UPDATE, DELETE
AS
BEGIN
    SET NOCOUNT ON;
    -- GP's own connections run with ANSI_WARNINGS OFF.
    SET ANSI_WARNINGS ON;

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
    LEFT JOIN dbo.RM00301 s ON s.SLPRSNID = i.SLPRSNID
    OUTER APPLY (SELECT TOP (1) INET1 = LEFT(INET1, CHARINDEX(';', INET1 + ';') - 1) FROM dbo.SY01200
        WHERE Master_Type = 'SLP' AND Master_ID = i.SLPRSNID ORDER BY ADRSCODE) e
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
    LEFT JOIN dbo.SOP30200 h ON h.SOPTYPE = d.SOPTYPE AND h.SOPNUMBE = d.SOPNUMBE
    WHERE NOT EXISTS (SELECT 1 FROM inserted i WHERE i.SOPTYPE = d.SOPTYPE AND i.SOPNUMBE = d.SOPNUMBE);
END
GO
