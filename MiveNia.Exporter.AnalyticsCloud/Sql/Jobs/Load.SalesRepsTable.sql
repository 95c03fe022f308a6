-- Salespeople for the Sales Rep Sync (RM00301).
SELECT
    s.SLPRSNID,
    s.SLPRSNFN,
    s.SPRSNSMN,
    s.SPRSNSLN,
    s.EMPLOYID,
    s.SALSTERR,
    s.PHONE1,
    [INACTIVE] = CAST(s.INACTIVE AS SMALLINT)
FROM dbo.RM00301 s WITH (NOLOCK)
