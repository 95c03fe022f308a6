-- Saves one settings row and returns its id: updates the row with @Id, or inserts a new row
-- (with a new sequential id) when none has that id.
SET NOCOUNT ON;

IF EXISTS (SELECT 1 FROM [spexp].[AnalyticsCloudSettings] WHERE [Id] = @Id)
BEGIN
    UPDATE [spexp].[AnalyticsCloudSettings]
    SET [Token] = @Token,
        [CompanyId] = @CompanyId,
        [ApiUrl] = @ApiUrl,
        [ApiBatchSize] = @ApiBatchSize,
        [SystemSyncIntervalSeconds] = @SystemSyncIntervalSeconds,
        [ChangedOn] = @ChangedOn
    WHERE [Id] = @Id;

    SELECT @Id;
END
ELSE
BEGIN
    DECLARE @Inserted TABLE ([Id] UNIQUEIDENTIFIER);

    INSERT INTO [spexp].[AnalyticsCloudSettings]
        ([Token], [CompanyId], [ApiUrl], [ApiBatchSize], [SystemSyncIntervalSeconds], [ChangedOn])
    OUTPUT inserted.[Id] INTO @Inserted
    VALUES
        (@Token, @CompanyId, @ApiUrl, @ApiBatchSize, @SystemSyncIntervalSeconds, @ChangedOn);

    SELECT [Id] FROM @Inserted;
END
