-- Moves the rows of spexp.DocumentClosedEvent whose ids are in @Ids (a spexp.IEvent table of accepted
-- events) to spexp.DocumentClosedEventExported, in one transaction.
SET NOCOUNT ON;
SET XACT_ABORT ON;

BEGIN TRANSACTION;

INSERT INTO [spexp].[DocumentClosedEventExported]
    ([DocumentNum], [DocumentClass], [CustomerClass], [CustomerName], [Discount], [CustomerNum], [DocumentType], [DocumentId], [Subtotal], [ExtendedCost], [CustomerId], [EventType], [SalesRepEmail], [SalesRepPhone], [SalesRepName], [TimeStamp], [Warehouses], [Reason], [FinalQueue])
SELECT [DocumentNum], [DocumentClass], [CustomerClass], [CustomerName], [Discount], [CustomerNum], [DocumentType], [DocumentId], [Subtotal], [ExtendedCost], [CustomerId], [EventType], [SalesRepEmail], [SalesRepPhone], [SalesRepName], [TimeStamp], [Warehouses], [Reason], [FinalQueue]
FROM [spexp].[DocumentClosedEvent]
WHERE [Id] IN (SELECT [Id] FROM @Ids);

DELETE FROM [spexp].[DocumentClosedEvent]
WHERE [Id] IN (SELECT [Id] FROM @Ids);

COMMIT TRANSACTION;
