-- One row per document type (DOCID): documents open in SOP10100 against those whose Created
-- event has no Closed event, and the number of events of each kind (pending and exported).
WITH Created AS (
    SELECT DocumentType, DocumentNum, DocumentClass FROM spexp.DocumentCreatedEvent
    UNION ALL SELECT DocumentType, DocumentNum, DocumentClass FROM spexp.DocumentCreatedEventExported
), Transitions AS (
    SELECT DocumentType FROM spexp.DocumentWorkflowTransitionEvent
    UNION ALL SELECT DocumentType FROM spexp.DocumentWorkflowTransitionEventExported
), Closed AS (
    SELECT DocumentType, DocumentNum, DocumentClass FROM spexp.DocumentClosedEvent
    UNION ALL SELECT DocumentType, DocumentNum, DocumentClass FROM spexp.DocumentClosedEventExported
), Types AS (
    SELECT DocumentType = RTRIM(DOCID) FROM dbo.SOP10100
    UNION SELECT DocumentType FROM Created
    UNION SELECT DocumentType FROM Transitions
    UNION SELECT DocumentType FROM Closed
)
SELECT
    t.DocumentType,
    ActualTotalOpen = (SELECT COUNT(*) FROM dbo.SOP10100 s WHERE RTRIM(s.DOCID) = t.DocumentType),
    ExpectedTotalOpen = (SELECT COUNT(*) FROM (SELECT DISTINCT c.DocumentNum, c.DocumentClass FROM Created c
        WHERE c.DocumentType = t.DocumentType AND NOT EXISTS (SELECT 1 FROM Closed x
            WHERE x.DocumentNum = c.DocumentNum AND x.DocumentClass = c.DocumentClass)) o),
    TotalCreatedEvents = (SELECT COUNT(*) FROM Created c WHERE c.DocumentType = t.DocumentType),
    TotalTransitionEvents = (SELECT COUNT(*) FROM Transitions x WHERE x.DocumentType = t.DocumentType),
    TotalClosedEvents = (SELECT COUNT(*) FROM Closed x WHERE x.DocumentType = t.DocumentType)
FROM Types t
ORDER BY t.DocumentType;
