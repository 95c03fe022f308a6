SELECT
    d.*,
    m.Business_Central_Id
FROM (
    SELECT
        h.VCHRNMBR AS Voucher_Number,
        h.PSTGDATE AS GL_Posting_Date
    FROM dbo.PM20000 AS h WITH (NOLOCK)
    WHERE h.DOCTYPE < 6
    UNION ALL
    SELECT
        h.VCHRNMBR,
        h.PSTGDATE
    FROM dbo.PM30200 AS h WITH (NOLOCK)
    WHERE h.DOCTYPE < 6
) AS d
LEFT JOIN [spexp].[BridgeEntityMap] AS m
    ON m.InternalId = RTRIM(d.Voucher_Number)
   AND m.EntityType = 10
