-- The document's current state: open in SOP10100, else closed in history (SOP30200).
SELECT TOP (1) IsOpen, CustomerNum, Batch
FROM (
    SELECT IsOpen = CAST(1 AS bit), CustomerNum = RTRIM(CUSTNMBR), Batch = RTRIM(BACHNUMB)
    FROM dbo.SOP10100 WHERE SOPNUMBE = @documentNum
    UNION ALL
    SELECT CAST(0 AS bit), RTRIM(CUSTNMBR), RTRIM(BACHNUMB)
    FROM dbo.SOP30200 WHERE SOPNUMBE = @documentNum
) d
ORDER BY IsOpen DESC;
