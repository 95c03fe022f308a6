-- Saves one error log row and returns its id: updates the row with @Id, or inserts a new row
-- (with a new sequential id) when none has that id.
SET NOCOUNT ON;

IF EXISTS (SELECT 1 FROM [spexp].[ErrorLog] WHERE [Id] = @Id)
BEGIN
    UPDATE [spexp].[ErrorLog]
    SET [Description] = @Description,
        [Timestamp] = @Timestamp,
        [InternalId] = @InternalId,
        [ExternalId] = @ExternalId,
        [EntityType] = @EntityType,
        [Integration] = @Integration
    WHERE [Id] = @Id;

    SELECT @Id;
END
ELSE
BEGIN
    DECLARE @Inserted TABLE ([Id] UNIQUEIDENTIFIER);

    INSERT INTO [spexp].[ErrorLog]
        ([Description], [Timestamp], [InternalId], [ExternalId], [EntityType], [Integration])
    OUTPUT inserted.[Id] INTO @Inserted
    VALUES
        (@Description, @Timestamp, @InternalId, @ExternalId, @EntityType, @Integration);

    SELECT [Id] FROM @Inserted;
END
