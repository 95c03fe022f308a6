-- Event history export: a Closed event for each history document (SOP30200) created on or after
-- @startDate, at its last audit entry (spAuditLog), or its document date when it has none.
SELECT
        [Id] = CAST(0 AS BIGINT),
        [EventType] = 'DocumentClosed',
        [TimeStamp] = TODATETIMEOFFSET(COALESCE(la.AuditDateTime, d.DOCDATE), DATEPART(TZOFFSET, SYSDATETIMEOFFSET())),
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
        [Reason] = CASE WHEN d.VOIDSTTS <> 0 THEN 'Voided' ELSE 'History' END,
        [FinalQueue] = RTRIM(d.BACHNUMB)
    FROM dbo.SOP30200 d WITH (NOLOCK)
    LEFT JOIN dbo.RM00101 c WITH (NOLOCK) ON c.CUSTNMBR = d.CUSTNMBR
    LEFT JOIN dbo.RM00301 s WITH (NOLOCK) ON s.SLPRSNID = d.SLPRSNID
    OUTER APPLY (SELECT TOP (1) INET1 = LEFT(INET1, CHARINDEX(';', INET1 + ';') - 1) FROM dbo.SY01200 WITH (NOLOCK)
        WHERE Master_Type = 'SLP' AND Master_ID = d.SLPRSNID ORDER BY ADRSCODE) e
    OUTER APPLY (SELECT TOP (1) a.AuditDateTime FROM dbo.spAuditLog a WITH (NOLOCK)
        WHERE a.OrderNumber = d.SOPNUMBE ORDER BY a.AuditDateTime DESC) la
    WHERE d.CREATDDT >= @startDate
    ORDER BY [TimeStamp];
