-- The pending rows of spexp.DocumentCreatedEvent, oldest first, for the Workflow Event Sync.
SELECT [Id], [DocumentNum], [DocumentClass], [CustomerClass], [CustomerName], [Discount], [CustomerNum], [DocumentType], [DocumentId], [Subtotal], [ExtendedCost], [CustomerId], [EventType], [SalesRepEmail], [SalesRepPhone], [SalesRepName], [TimeStamp], [Warehouses], [StartingQueue]
FROM [spexp].[DocumentCreatedEvent]
ORDER BY [Id];
