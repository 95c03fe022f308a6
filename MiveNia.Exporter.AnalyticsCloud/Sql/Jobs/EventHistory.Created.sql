-- Event history export: a Created event for each sales document, open (SOP10100) or history
-- (SOP30200), created on or after @startDate. Its starting queue is the batch of the document's
-- first audit entry (spAuditLog), or its current batch when it has none.
WITH docs AS (
    SELECT SOPTYPE, SOPNUMBE, DOCID, MSTRNUMB, CUSTNMBR, ORTDISAM, SUBTOTAL, EXTDCOST, SLPRSNID, BACHNUMB, CREATDDT, DOCDATE, VOIDSTTS FROM dbo.SOP10100 WITH (NOLOCK) WHERE CREATDDT >= @startDate
    UNION ALL
    SELECT SOPTYPE, SOPNUMBE, DOCID, MSTRNUMB, CUSTNMBR, ORTDISAM, SUBTOTAL, EXTDCOST, SLPRSNID, BACHNUMB, CREATDDT, DOCDATE, VOIDSTTS FROM dbo.SOP30200 WITH (NOLOCK) WHERE CREATDDT >= @startDate
)
SELECT
        [Id] = CAST(0 AS BIGINT),
        [EventType] = 'DocumentCreated',
        [TimeStamp] = TODATETIMEOFFSET(COALESCE(fa.AuditDateTime, d.CREATDDT), DATEPART(TZOFFSET, SYSDATETIMEOFFSET())),
        [DocumentNum] = RTRIM(d.SOPNUMBE),
        [DocumentClass] = CHOOSE(d.SOPTYPE, 'Quote', 'Order', 'Invoice', 'Return', 'Back Order', 'Fulfillment Order'),
        [DocumentType] = RTRIM(d.DOCID),
        [DocumentId] = CONVERT(nvarchar(15), d.MSTRNUMB),
        [CustomerNum] = NULLIF(RTRIM(d.CUSTNMBR), ''),
        [CustomerId] = RTRIM(c.CUSTNMBR),
        [CustomerName] = RTRIM(c.CUSTNAME),
        [CustomerClass] = RTRIM(c.CUSTCLAS),
        [Discount] = d.ORTDISAM,
        [Subtotal] = d.SUBTOTAL,
        [ExtendedCost] = d.EXTDCOST,
        [SalesRepEmail] = RTRIM(e.INET1),
        [SalesRepPhone] = RTRIM(s.PHONE1),
        [SalesRepName] = LTRIM(RTRIM(s.SLPRSNFN) + ' ' + RTRIM(s.SPRSNSLN)),
        [StartingQueue] = COALESCE(RTRIM(fa.Batch), RTRIM(d.BACHNUMB))
    FROM docs d
    LEFT JOIN dbo.RM00101 c WITH (NOLOCK) ON c.CUSTNMBR = d.CUSTNMBR
    LEFT JOIN dbo.RM00301 s WITH (NOLOCK) ON s.SLPRSNID = d.SLPRSNID
    OUTER APPLY (SELECT TOP (1) INET1 = LEFT(INET1, CHARINDEX(';', INET1 + ';') - 1) FROM dbo.SY01200 WITH (NOLOCK)
        WHERE Master_Type = 'SLP' AND Master_ID = d.SLPRSNID ORDER BY ADRSCODE) e
    OUTER APPLY (SELECT TOP (1) a.AuditDateTime, a.Batch FROM dbo.spAuditLog a WITH (NOLOCK)
        WHERE a.OrderNumber = d.SOPNUMBE ORDER BY a.AuditDateTime) fa
    ORDER BY [TimeStamp];
