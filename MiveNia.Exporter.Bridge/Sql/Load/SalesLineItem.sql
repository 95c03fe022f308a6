SELECT
    d.*,
    m.Business_Central_Id
FROM (
    SELECT
        l.SOPNUMBE AS Sales_Doc_Num,
        CASE l.SOPTYPE
            WHEN 1 THEN 'Quote'
            WHEN 2 THEN 'Order'
            WHEN 3 THEN 'Invoice'
            WHEN 4 THEN 'Return'
            WHEN 5 THEN 'Back Order'
            WHEN 6 THEN 'Fulfillment Order'
        END AS Sales_Doc_Type,
        l.LNITMSEQ AS Line_Num,
        l.ITEMNMBR AS Item_Number,
        l.ITEMDESC AS Item_Description,
        l.QUANTITY AS Quantity,
        l.UOFM AS UofM,
        l.UNITPRCE AS Unit_Price,
        l.XTNDPRCE AS Extended_Price,
        l.UNITCOST AS Unit_Cost,
        l.TAXAMNT AS Tax_Amount,
        l.LOCNCODE AS Warehouse_Code
    FROM dbo.SOP10200 AS l WITH (NOLOCK)
    WHERE l.CMPNTSEQ = 0
    UNION ALL
    SELECT
        l.SOPNUMBE,
        CASE l.SOPTYPE
            WHEN 1 THEN 'Quote'
            WHEN 2 THEN 'Order'
            WHEN 3 THEN 'Invoice'
            WHEN 4 THEN 'Return'
            WHEN 5 THEN 'Back Order'
            WHEN 6 THEN 'Fulfillment Order'
        END,
        l.LNITMSEQ,
        l.ITEMNMBR,
        l.ITEMDESC,
        l.QUANTITY,
        l.UOFM,
        l.UNITPRCE,
        l.XTNDPRCE,
        l.UNITCOST,
        l.TAXAMNT,
        l.LOCNCODE
    FROM dbo.SOP30300 AS l WITH (NOLOCK)
    WHERE l.CMPNTSEQ = 0
) AS d
LEFT JOIN [spexp].[BridgeEntityMap] AS m
    ON m.InternalId = RTRIM(d.Sales_Doc_Num) + '|' + d.Sales_Doc_Type + '|' + CAST(d.Line_Num AS varchar(11))
   AND m.EntityType = 6
