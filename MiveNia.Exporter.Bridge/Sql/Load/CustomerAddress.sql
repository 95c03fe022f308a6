SELECT
    a.CUSTNMBR AS Customer_Num,
    a.ADRSCODE AS Address_Code,
    a.SLPRSNID AS Sales_Person_ID,
    a.SHIPMTHD AS Shipping_Method,
    a.TAXSCHID AS Tax_Schedule,
    a.ShipToName AS Alt_Company_Name,
    a.CNTCPRSN AS Contact_Person,
    a.ADDRESS1 AS Address_Line_1,
    a.ADDRESS2 AS Address_Line_2,
    a.ADDRESS3 AS Address_Line_3,
    a.CCode AS Country_Code,
    a.CITY AS City,
    a.STATE AS State,
    a.ZIP AS Zip,
    a.PHONE1 AS Phone_1,
    a.PHONE2 AS PHone_2,
    a.PHONE3 AS Phone_3,
    a.FAX AS Fax,
    i.INET1 AS Email,
    m.Business_Central_Id
FROM dbo.RM00102 AS a WITH (NOLOCK)
LEFT JOIN dbo.SY01200 AS i WITH (NOLOCK)
    ON i.Master_Type = 'CUS'
   AND i.Master_ID = a.CUSTNMBR
   AND i.ADRSCODE = a.ADRSCODE
LEFT JOIN [spexp].[BridgeEntityMap] AS m
    ON m.InternalId = RTRIM(a.CUSTNMBR) + '|' + RTRIM(a.ADRSCODE)
   AND m.EntityType = 2
