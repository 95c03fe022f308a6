MERGE [spexp].[BridgeEntityMap] WITH (HOLDLOCK) AS target
USING (SELECT InternalId, EntityType, EntityTypeName, Business_Central_Id FROM @DataTable) AS source
    ON target.InternalId = source.InternalId
   AND target.EntityType = source.EntityType
WHEN MATCHED THEN
    UPDATE SET
        EntityTypeName = source.EntityTypeName,
        Business_Central_Id = source.Business_Central_Id
WHEN NOT MATCHED THEN
    INSERT (InternalId, EntityType, EntityTypeName, Business_Central_Id)
    VALUES (source.InternalId, source.EntityType, source.EntityTypeName, source.Business_Central_Id);
