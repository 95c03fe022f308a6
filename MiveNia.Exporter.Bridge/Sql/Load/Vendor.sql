SELECT
    v.VENDORID AS Vendor_ID,
    v.VENDNAME AS Vendor_Name,
    v.VNDCHKNM AS Check_Name,
    v.VADDCDPR AS Primary_Addr_Code,
    v.VADCDPAD AS Purchase_Addr_Code,
    v.VADCDTRO AS Remit_To_Addr_Code,
    v.VADCDSFR AS Ship_From_Addr_Code,
    v.VNDCLSID AS Vendor_Class,
    v.PYMTRMID AS Payment_Terms,
    v.SHIPMTHD AS Shipping_Method,
    v.TAXSCHID AS Tax_Schedule,
    v.TXRGNNUM AS Tax_Registration_Num,
    v.COMMENT1 AS Comment_1,
    v.COMMENT2 AS Comment_2,
    CAST(CASE WHEN v.VENDSTTS = 2 THEN 1 ELSE 0 END AS bit) AS Inactive,
    CAST(v.HOLD AS bit) AS On_Hold,
    m.Business_Central_Id
FROM dbo.PM00200 AS v WITH (NOLOCK)
LEFT JOIN [spexp].[BridgeEntityMap] AS m
    ON m.InternalId = RTRIM(v.VENDORID)
   AND m.EntityType = 3
