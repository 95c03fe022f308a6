-- Saves one token row: updates the row with @Id, or inserts a new row (with a new sequential id)
-- when none has that id.
SET NOCOUNT ON;

IF EXISTS (SELECT 1 FROM [spexp].[OAuthToken] WHERE [Id] = @Id)
BEGIN
    UPDATE [spexp].[OAuthToken]
    SET [Token] = @Token,
        [Integration] = @Integration,
        [TokenType] = @TokenType,
        [ExpirationTime] = @ExpirationTime,
        [ChangedOn] = @ChangedOn
    WHERE [Id] = @Id;
END
ELSE
BEGIN
    INSERT INTO [spexp].[OAuthToken]
        ([Token], [Integration], [TokenType], [ExpirationTime], [ChangedOn])
    VALUES
        (@Token, @Integration, @TokenType, @ExpirationTime, @ChangedOn);
END
