SELECT
    d.Sales_Doc_Num,
    d.Sales_Doc_Type,
    d.Customer_Num,
    d.Customer_Name,
    d.Doc_Date,
    d.Posting_Date,
    d.Req_Ship_Date,
    d.Subtotal,
    d.Total,
    d.Freight,
    d.Tax,
    d.Shipping_Method,
    d.Payment_Terms,
    d.Address_Line_1,
    d.City,
    d.State,
    d.Zip,
    i.INET1 AS Email,
    d.Ship_To_Address_Code,
    d.Bill_To_Address_Code,
    d.Currency,
    d.Exchange_Rate,
    d.Warehouse_Code,
    r.ACTNUMST AS Receivable_Account,
    COALESCE(ro.CURTRXAM, rh.CURTRXAM, 0) AS Amount_Remaining_On_Invoice,
    m.Business_Central_Id
FROM (
    SELECT
        h.SOPTYPE,
        h.SOPNUMBE AS Sales_Doc_Num,
        CASE h.SOPTYPE
            WHEN 1 THEN 'Quote'
            WHEN 2 THEN 'Order'
            WHEN 3 THEN 'Invoice'
            WHEN 4 THEN 'Return'
            WHEN 5 THEN 'Back Order'
            WHEN 6 THEN 'Fulfillment Order'
        END AS Sales_Doc_Type,
        h.CUSTNMBR AS Customer_Num,
        h.CUSTNAME AS Customer_Name,
        h.DOCDATE AS Doc_Date,
        h.GLPOSTDT AS Posting_Date,
        h.ReqShipDate AS Req_Ship_Date,
        h.SUBTOTAL AS Subtotal,
        h.DOCAMNT AS Total,
        h.FRTAMNT AS Freight,
        h.TAXAMNT AS Tax,
        h.SHIPMTHD AS Shipping_Method,
        h.PYMTRMID AS Payment_Terms,
        h.ADDRESS1 AS Address_Line_1,
        h.CITY AS City,
        h.STATE AS State,
        h.ZIPCODE AS Zip,
        h.PRSTADCD AS Ship_To_Address_Code,
        h.PRBTADCD AS Bill_To_Address_Code,
        h.CURNCYID AS Currency,
        h.XCHGRATE AS Exchange_Rate,
        h.LOCNCODE AS Warehouse_Code
    FROM dbo.SOP10100 AS h WITH (NOLOCK)
    UNION ALL
    SELECT
        h.SOPTYPE,
        h.SOPNUMBE,
        CASE h.SOPTYPE
            WHEN 1 THEN 'Quote'
            WHEN 2 THEN 'Order'
            WHEN 3 THEN 'Invoice'
            WHEN 4 THEN 'Return'
            WHEN 5 THEN 'Back Order'
            WHEN 6 THEN 'Fulfillment Order'
        END,
        h.CUSTNMBR,
        h.CUSTNAME,
        h.DOCDATE,
        h.GLPOSTDT,
        h.ReqShipDate,
        h.SUBTOTAL,
        h.DOCAMNT,
        h.FRTAMNT,
        h.TAXAMNT,
        h.SHIPMTHD,
        h.PYMTRMID,
        h.ADDRESS1,
        h.CITY,
        h.STATE,
        h.ZIPCODE,
        h.PRSTADCD,
        h.PRBTADCD,
        h.CURNCYID,
        h.XCHGRATE,
        h.LOCNCODE
    FROM dbo.SOP30200 AS h WITH (NOLOCK)
) AS d
LEFT JOIN dbo.SY01200 AS i WITH (NOLOCK)
    ON i.Master_Type = 'CUS'
   AND i.Master_ID = d.Customer_Num
   AND i.ADRSCODE = d.Ship_To_Address_Code
OUTER APPLY (
    SELECT TOP 1 g.ACTNUMST
    FROM dbo.SOP10102 AS s WITH (NOLOCK)
    JOIN dbo.GL00105 AS g WITH (NOLOCK) ON g.ACTINDX = s.ACTINDX
    WHERE s.SOPTYPE = d.SOPTYPE
      AND s.SOPNUMBE = d.Sales_Doc_Num
      AND s.DISTTYPE = 2
    ORDER BY s.SEQNUMBR
) AS r
LEFT JOIN dbo.RM20101 AS ro WITH (NOLOCK)
    ON ro.RMDTYPAL = CASE d.SOPTYPE WHEN 3 THEN 1 WHEN 4 THEN 8 END
   AND ro.DOCNUMBR = d.Sales_Doc_Num
LEFT JOIN dbo.RM30101 AS rh WITH (NOLOCK)
    ON rh.RMDTYPAL = CASE d.SOPTYPE WHEN 3 THEN 1 WHEN 4 THEN 8 END
   AND rh.DOCNUMBR = d.Sales_Doc_Num
LEFT JOIN [spexp].[BridgeEntityMap] AS m
    ON m.InternalId = RTRIM(d.Sales_Doc_Num) + '|' + d.Sales_Doc_Type
   AND m.EntityType = 5
