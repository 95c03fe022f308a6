-- Event history export: a WorkflowTransition event for each audit entry (spAuditLog) on or after
-- @startDate whose batch (workflow queue) differs from the document's audit entry before it.
WITH docs AS (
    SELECT SOPTYPE, SOPNUMBE, DOCID, MSTRNUMB, CUSTNMBR, ORTDISAM, SUBTOTAL, EXTDCOST, SLPRSNID, BACHNUMB, CREATDDT, DOCDATE, VOIDSTTS FROM dbo.SOP10100 WITH (NOLOCK)
    UNION ALL
    SELECT SOPTYPE, SOPNUMBE, DOCID, MSTRNUMB, CUSTNMBR, ORTDISAM, SUBTOTAL, EXTDCOST, SLPRSNID, BACHNUMB, CREATDDT, DOCDATE, VOIDSTTS FROM dbo.SOP30200 WITH (NOLOCK)
),
audits AS (
    SELECT a.OrderNumber, a.AuditDateTime,
        Batch = RTRIM(a.Batch),
        PreviousBatch = RTRIM(LAG(a.Batch) OVER (PARTITION BY a.OrderNumber ORDER BY a.AuditDateTime))
    FROM dbo.spAuditLog a WITH (NOLOCK)
)
SELECT
        [Id] = CAST(0 AS BIGINT),
        [EventType] = 'DocumentWorkflowTransition',
        [TimeStamp] = TODATETIMEOFFSET(t.AuditDateTime, DATEPART(TZOFFSET, SYSDATETIMEOFFSET())),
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
        [SourceQueue] = t.PreviousBatch,
        [TargetQueue] = t.Batch
    FROM audits t
    JOIN docs d ON d.SOPNUMBE = t.OrderNumber
    LEFT JOIN dbo.RM00101 c WITH (NOLOCK) ON c.CUSTNMBR = d.CUSTNMBR
    LEFT JOIN dbo.RM00301 s WITH (NOLOCK) ON s.SLPRSNID = d.SLPRSNID
    OUTER APPLY (SELECT TOP (1) INET1 = LEFT(INET1, CHARINDEX(';', INET1 + ';') - 1) FROM dbo.SY01200 WITH (NOLOCK)
        WHERE Master_Type = 'SLP' AND Master_ID = d.SLPRSNID ORDER BY ADRSCODE) e
    WHERE t.AuditDateTime >= @startDate AND t.PreviousBatch IS NOT NULL AND t.PreviousBatch <> t.Batch
    ORDER BY [TimeStamp];
