-- The pending rows of spexp.DocumentClosedEvent, oldest first, for the Workflow Event Sync.
SELECT [Id], [DocumentNum], [DocumentClass], [CustomerClass], [CustomerName], [Discount], [CustomerNum], [DocumentType], [DocumentId], [Subtotal], [ExtendedCost], [CustomerId], [EventType], [SalesRepEmail], [SalesRepPhone], [SalesRepName], [TimeStamp], [Warehouses], [Reason], [FinalQueue]
FROM [spexp].[DocumentClosedEvent]
ORDER BY [Id];
