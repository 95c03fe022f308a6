-- Moves the rows of spexp.DocumentWorkflowTransitionEvent whose ids are in @Ids (a spexp.IEvent table of accepted
-- events) to spexp.DocumentWorkflowTransitionEventExported, in one transaction.
SET NOCOUNT ON;
SET XACT_ABORT ON;

BEGIN TRANSACTION;

INSERT INTO [spexp].[DocumentWorkflowTransitionEventExported]
    ([DocumentNum], [DocumentClass], [CustomerClass], [CustomerName], [Discount], [CustomerNum], [DocumentType], [DocumentId], [Subtotal], [ExtendedCost], [CustomerId], [EventType], [SalesRepEmail], [SalesRepPhone], [SalesRepName], [TimeStamp], [Warehouses], [SourceQueue], [TargetQueue])
SELECT [DocumentNum], [DocumentClass], [CustomerClass], [CustomerName], [Discount], [CustomerNum], [DocumentType], [DocumentId], [Subtotal], [ExtendedCost], [CustomerId], [EventType], [SalesRepEmail], [SalesRepPhone], [SalesRepName], [TimeStamp], [Warehouses], [SourceQueue], [TargetQueue]
FROM [spexp].[DocumentWorkflowTransitionEvent]
WHERE [Id] IN (SELECT [Id] FROM @Ids);

DELETE FROM [spexp].[DocumentWorkflowTransitionEvent]
WHERE [Id] IN (SELECT [Id] FROM @Ids);

COMMIT TRANSACTION;
