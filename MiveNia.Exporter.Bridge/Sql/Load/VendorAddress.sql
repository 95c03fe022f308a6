SELECT
    a.VENDORID AS Vendor_ID,
    a.ADRSCODE AS Address_Code,
    a.VNDCNTCT AS Contact_Person,
    a.ADDRESS1 AS Address_Line_1,
    a.ADDRESS2 AS Address_Line_2,
    a.ADDRESS3 AS Address_Line_3,
    a.CCode AS Country_Code,
    a.CITY AS City,
    a.STATE AS State,
    a.ZIPCODE AS Zip,
    a.PHNUMBR1 AS Phone_1,
    a.PHNUMBR2 AS Phone_2,
    a.PHONE3 AS Phone_3,
    a.FAXNUMBR AS Fax,
    a.SHIPMTHD AS Shipping_Method,
    a.TAXSCHID AS Tax_Schedule,
    m.Business_Central_Id
FROM dbo.PM00300 AS a WITH (NOLOCK)
LEFT JOIN [spexp].[BridgeEntityMap] AS m
    ON m.InternalId = RTRIM(a.VENDORID) + '|' + RTRIM(a.ADRSCODE)
   AND m.EntityType = 4
