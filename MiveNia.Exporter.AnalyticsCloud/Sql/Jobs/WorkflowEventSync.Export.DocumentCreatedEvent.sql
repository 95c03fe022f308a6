-- Moves the rows of spexp.DocumentCreatedEvent whose ids are in @Ids (a spexp.IEvent table of accepted
-- events) to spexp.DocumentCreatedEventExported, in one transaction.
SET NOCOUNT ON;
SET XACT_ABORT ON;

BEGIN TRANSACTION;

INSERT INTO [spexp].[DocumentCreatedEventExported]
    ([DocumentNum], [DocumentClass], [CustomerClass], [CustomerName], [Discount], [CustomerNum], [DocumentType], [DocumentId], [Subtotal], [ExtendedCost], [CustomerId], [EventType], [SalesRepEmail], [SalesRepPhone], [SalesRepName], [TimeStamp], [Warehouses], [StartingQueue])
SELECT [DocumentNum], [DocumentClass], [CustomerClass], [CustomerName], [Discount], [CustomerNum], [DocumentType], [DocumentId], [Subtotal], [ExtendedCost], [CustomerId], [EventType], [SalesRepEmail], [SalesRepPhone], [SalesRepName], [TimeStamp], [Warehouses], [StartingQueue]
FROM [spexp].[DocumentCreatedEvent]
WHERE [Id] IN (SELECT [Id] FROM @Ids);

DELETE FROM [spexp].[DocumentCreatedEvent]
WHERE [Id] IN (SELECT [Id] FROM @Ids);

COMMIT TRANSACTION;
