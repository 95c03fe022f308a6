-- Customers for the Customer Sync (RM00101).
SELECT
    c.CUSTNMBR,
    c.CUSTNAME,
    c.CUSTCLAS,
    c.SLPRSNID,
    c.SALSTERR,
    c.CITY,
    c.STATE,
    c.COUNTRY,
    [INACTIVE] = CAST(c.INACTIVE AS SMALLINT),
    [HOLD] = CAST(c.HOLD AS SMALLINT),
    c.CREATDDT,
    c.MODIFDT
FROM dbo.RM00101 c WITH (NOLOCK)
