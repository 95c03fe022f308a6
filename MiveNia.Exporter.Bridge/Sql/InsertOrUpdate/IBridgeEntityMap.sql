MERGE [spexp].[BridgeEntityMap] WITH (HOLDLOCK) AS target
USING (SELECT @InternalId AS InternalId, @EntityType AS EntityType) AS source
    ON target.InternalId = source.InternalId
   AND target.EntityType = source.EntityType
WHEN MATCHED THEN
    UPDATE SET
        EntityTypeName = @EntityTypeName,
        Business_Central_Id = @Business_Central_Id
WHEN NOT MATCHED THEN
    INSERT (InternalId, EntityType, EntityTypeName, Business_Central_Id)
    VALUES (@InternalId, @EntityType, @EntityTypeName, @Business_Central_Id);
