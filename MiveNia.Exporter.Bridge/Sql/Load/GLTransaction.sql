SELECT
    t.*,
    m.Business_Central_Id
FROM (
    SELECT
        g.JRNENTRY AS Journal_Entry,
        MIN(g.TRXDATE) AS Transaction_Date,
        CAST(MIN(g.SERIES) AS int) AS Series,
        MIN(g.REFRENCE) AS Notes
    FROM (
        SELECT JRNENTRY, TRXDATE, SERIES, REFRENCE FROM dbo.GL20000 WITH (NOLOCK)
        UNION ALL
        SELECT JRNENTRY, TRXDATE, SERIES, REFRENCE FROM dbo.GL30000 WITH (NOLOCK)
    ) AS g
    GROUP BY g.JRNENTRY
) AS t
LEFT JOIN [spexp].[BridgeEntityMap] AS m
    ON m.InternalId = CAST(t.Journal_Entry AS varchar(11))
   AND m.EntityType = 8
