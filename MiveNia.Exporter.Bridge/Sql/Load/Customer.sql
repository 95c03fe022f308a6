SELECT
    c.CUSTNMBR AS Customer_Num,
    c.CUSTNAME AS Customer_Name,
    c.CPRCSTNM AS Corporate_Customer_Num,
    c.STMTNAME AS Statement_Name,
    c.ADRSCODE AS Primary_Addr_Code,
    c.PRBTADCD AS Primary_Bill_To_Addr_Code,
    c.PRSTADCD AS Primary_Ship_To_Addr_Code,
    c.STADDRCD AS Statement_To_Addr_Code,
    c.SLPRSNID AS Sales_Person_ID,
    c.SALSTERR AS Sales_Territory,
    c.PYMTRMID AS Payment_Terms,
    c.SHIPMTHD AS Shipping_Method,
    c.PRCLEVEL AS Price_Level,
    c.TAXEXMT1 AS Tax_Exempt_1,
    c.TAXEXMT2 AS Tax_Exempt_2,
    c.TXRGNNUM AS Tax_Registration_Num,
    c.COMMENT1 AS Comment_1,
    c.COMMENT2 AS Comment_2,
    CAST(c.SHIPCOMPLETE AS int) AS Ship_Complete,
    CAST(c.INACTIVE AS bit) AS Inactive,
    CAST(c.HOLD AS bit) AS On_Hold,
    m.Business_Central_Id
FROM dbo.RM00101 AS c WITH (NOLOCK)
LEFT JOIN [spexp].[BridgeEntityMap] AS m
    ON m.InternalId = RTRIM(c.CUSTNMBR)
   AND m.EntityType = 1
