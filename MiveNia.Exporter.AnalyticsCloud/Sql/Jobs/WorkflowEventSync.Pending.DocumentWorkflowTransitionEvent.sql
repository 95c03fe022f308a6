-- The pending rows of spexp.DocumentWorkflowTransitionEvent, oldest first, for the Workflow Event Sync.
SELECT [Id], [DocumentNum], [DocumentClass], [CustomerClass], [CustomerName], [Discount], [CustomerNum], [DocumentType], [DocumentId], [Subtotal], [ExtendedCost], [CustomerId], [EventType], [SalesRepEmail], [SalesRepPhone], [SalesRepName], [TimeStamp], [Warehouses], [SourceQueue], [TargetQueue]
FROM [spexp].[DocumentWorkflowTransitionEvent]
ORDER BY [Id];
