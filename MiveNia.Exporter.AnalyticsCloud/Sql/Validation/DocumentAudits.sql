-- The audit log rows (spAuditLog) of one document, oldest first.
SELECT
    AuditId = CAST(AuditID AS int),
    AuditDateTime = TODATETIMEOFFSET(AuditDateTime, DATEPART(TZOFFSET, SYSDATETIMEOFFSET())),
    Batch = RTRIM(Batch),
    AuditText
FROM dbo.spAuditLog
WHERE OrderNumber = @documentNum
ORDER BY AuditDateTime, AuditID;
