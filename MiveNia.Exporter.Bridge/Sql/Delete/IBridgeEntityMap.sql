DELETE FROM [spexp].[BridgeEntityMap]
WHERE InternalId = @InternalId
  AND EntityType = @EntityType;
