-- Every event recorded for one document: pending, exported and audit (history) rows of the three
-- kinds, oldest first. Only audit rows carry an AuditId, whose spAuditLog text comes with them.
SELECT
    AuditId = CAST(ISNULL(e.AuditId, 0) AS int),
    e.[TimeStamp],
    e.SourceQueue,
    e.TargetQueue,
    a.AuditText
FROM (
    SELECT AuditId = CAST(NULL AS bigint), [TimeStamp], SourceQueue = CAST(NULL AS nvarchar(15)), TargetQueue = StartingQueue
    FROM spexp.DocumentCreatedEvent WHERE DocumentNum = @documentNum
    UNION ALL SELECT NULL, [TimeStamp], NULL, StartingQueue FROM spexp.DocumentCreatedEventExported WHERE DocumentNum = @documentNum
    UNION ALL SELECT AuditId, [TimeStamp], NULL, StartingQueue FROM spexp.DocumentCreatedEventAudit WHERE DocumentNum = @documentNum
    UNION ALL SELECT NULL, [TimeStamp], SourceQueue, TargetQueue FROM spexp.DocumentWorkflowTransitionEvent WHERE DocumentNum = @documentNum
    UNION ALL SELECT NULL, [TimeStamp], SourceQueue, TargetQueue FROM spexp.DocumentWorkflowTransitionEventExported WHERE DocumentNum = @documentNum
    UNION ALL SELECT AuditId, [TimeStamp], SourceQueue, TargetQueue FROM spexp.DocumentWorkflowTransitionEventAudit WHERE DocumentNum = @documentNum
    UNION ALL SELECT NULL, [TimeStamp], FinalQueue, NULL FROM spexp.DocumentClosedEvent WHERE DocumentNum = @documentNum
    UNION ALL SELECT NULL, [TimeStamp], FinalQueue, NULL FROM spexp.DocumentClosedEventExported WHERE DocumentNum = @documentNum
    UNION ALL SELECT AuditId, [TimeStamp], FinalQueue, NULL FROM spexp.DocumentClosedEventAudit WHERE DocumentNum = @documentNum
) e
LEFT JOIN dbo.spAuditLog a ON a.AuditID = e.AuditId
ORDER BY e.[TimeStamp];
