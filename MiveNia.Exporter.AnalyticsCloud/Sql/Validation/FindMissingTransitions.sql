-- Open documents (SOP10100) whose batch differs from the queue of their latest recorded Created
-- or WorkflowTransition event: the move from that queue to the current batch has no event.
-- Document types are named as in DocumentTypeReport.sql, which lists every type in SOP10100.
WITH Recorded AS (
    SELECT DocumentNum, DocumentClass, Queue = StartingQueue, [TimeStamp], Id FROM spexp.DocumentCreatedEvent
    UNION ALL SELECT DocumentNum, DocumentClass, StartingQueue, [TimeStamp], Id FROM spexp.DocumentCreatedEventExported
    UNION ALL SELECT DocumentNum, DocumentClass, TargetQueue, [TimeStamp], Id FROM spexp.DocumentWorkflowTransitionEvent
    UNION ALL SELECT DocumentNum, DocumentClass, TargetQueue, [TimeStamp], Id FROM spexp.DocumentWorkflowTransitionEventExported
), Latest AS (
    SELECT DocumentNum, DocumentClass, Queue,
        RowNum = ROW_NUMBER() OVER (PARTITION BY DocumentNum, DocumentClass ORDER BY [TimeStamp] DESC, Id DESC)
    FROM Recorded
)
SELECT
    DocumentType = RTRIM(s.DOCID),
    DocumentNum = RTRIM(s.SOPNUMBE),
    SourceQueue = l.Queue,
    TargetQueue = RTRIM(s.BACHNUMB)
FROM dbo.SOP10100 s
JOIN Latest l ON l.RowNum = 1 AND l.DocumentNum = RTRIM(s.SOPNUMBE)
    AND l.DocumentClass = CHOOSE(s.SOPTYPE, 'Quote', 'Order', 'Invoice', 'Return', 'Back Order', 'Fulfillment Order')
WHERE l.Queue <> RTRIM(s.BACHNUMB)
ORDER BY DocumentType, DocumentNum;
