SELECT
    d.*,
    m.Business_Central_Id
FROM (
    SELECT
        r.CUSTNMBR AS Customer_Num,
        r.DOCNUMBR AS Document_Number,
        CAST(r.RMDTYPAL AS int) AS Document_Type_Num,
        CASE r.RMDTYPAL
            WHEN 1 THEN 'Invoice'
            WHEN 3 THEN 'Debit Memo'
            WHEN 4 THEN 'Finance Charge'
            WHEN 5 THEN 'Service Repair'
            WHEN 6 THEN 'Warranty'
            WHEN 7 THEN 'Credit Memo'
            WHEN 8 THEN 'Return'
            WHEN 9 THEN 'Payment'
        END AS Document_Type,
        CAST(o.CSHRCTYP AS int) AS Cash_Receipt_Type,
        o.BCHSOURC AS Batch_Source,
        o.ORTRXAMT AS Original_Transaction_Amount,
        o.CURTRXAM AS Current_Transaction_Amount,
        CAST(r.POSTED AS bit) AS Posted,
        CAST(r.DISTTYPE AS int) AS Distribution_Type_Num,
        CASE r.DISTTYPE
            WHEN 1 THEN 'CASH'
            WHEN 2 THEN 'TAKEN'
            WHEN 3 THEN 'RECV'
            WHEN 4 THEN 'WRITEOFF'
            WHEN 5 THEN 'AVAIL'
            WHEN 6 THEN 'GST'
            WHEN 7 THEN 'PPS'
            WHEN 8 THEN 'OTHER'
            WHEN 9 THEN 'SALES'
            WHEN 10 THEN 'TRADE'
            WHEN 11 THEN 'FREIGHT'
            WHEN 12 THEN 'MISC'
            WHEN 13 THEN 'TAXES'
            WHEN 14 THEN 'COGS'
            WHEN 15 THEN 'INV'
            WHEN 16 THEN 'FNCHG'
            WHEN 17 THEN 'RETURNS'
            WHEN 18 THEN 'DRMEMO'
            WHEN 19 THEN 'CRMEMO'
            WHEN 20 THEN 'SERVICE'
            WHEN 21 THEN 'WRNTYEXP'
            WHEN 22 THEN 'WRNTYSALES'
            WHEN 23 THEN 'COMMEXP'
            WHEN 24 THEN 'COMMPAY'
        END AS Distribution_Type,
        r.SEQNUMBR AS Sequence_Num,
        r.DSTINDX AS Account_Index,
        g.ACTNUMST AS Account_Number,
        r.DEBITAMT AS Debit_Amount,
        r.CRDTAMNT AS Credit_Amount
    FROM dbo.RM10101 AS r WITH (NOLOCK)
    LEFT JOIN dbo.RM20101 AS o WITH (NOLOCK)
        ON o.RMDTYPAL = r.RMDTYPAL
       AND o.DOCNUMBR = r.DOCNUMBR
    LEFT JOIN dbo.GL00105 AS g WITH (NOLOCK)
        ON g.ACTINDX = r.DSTINDX
    UNION ALL
    SELECT
        r.CUSTNMBR,
        r.DOCNUMBR,
        CAST(r.RMDTYPAL AS int),
        CASE r.RMDTYPAL
            WHEN 1 THEN 'Invoice'
            WHEN 3 THEN 'Debit Memo'
            WHEN 4 THEN 'Finance Charge'
            WHEN 5 THEN 'Service Repair'
            WHEN 6 THEN 'Warranty'
            WHEN 7 THEN 'Credit Memo'
            WHEN 8 THEN 'Return'
            WHEN 9 THEN 'Payment'
        END,
        CAST(o.CSHRCTYP AS int),
        o.BCHSOURC,
        o.ORTRXAMT,
        o.CURTRXAM,
        CAST(1 AS bit),
        CAST(r.DISTTYPE AS int),
        CASE r.DISTTYPE
            WHEN 1 THEN 'CASH'
            WHEN 2 THEN 'TAKEN'
            WHEN 3 THEN 'RECV'
            WHEN 4 THEN 'WRITEOFF'
            WHEN 5 THEN 'AVAIL'
            WHEN 6 THEN 'GST'
            WHEN 7 THEN 'PPS'
            WHEN 8 THEN 'OTHER'
            WHEN 9 THEN 'SALES'
            WHEN 10 THEN 'TRADE'
            WHEN 11 THEN 'FREIGHT'
            WHEN 12 THEN 'MISC'
            WHEN 13 THEN 'TAXES'
            WHEN 14 THEN 'COGS'
            WHEN 15 THEN 'INV'
            WHEN 16 THEN 'FNCHG'
            WHEN 17 THEN 'RETURNS'
            WHEN 18 THEN 'DRMEMO'
            WHEN 19 THEN 'CRMEMO'
            WHEN 20 THEN 'SERVICE'
            WHEN 21 THEN 'WRNTYEXP'
            WHEN 22 THEN 'WRNTYSALES'
            WHEN 23 THEN 'COMMEXP'
            WHEN 24 THEN 'COMMPAY'
        END,
        r.SEQNUMBR,
        r.DSTINDX,
        g.ACTNUMST,
        r.DEBITAMT,
        r.CRDTAMNT
    FROM dbo.RM30301 AS r WITH (NOLOCK)
    LEFT JOIN dbo.RM30101 AS o WITH (NOLOCK)
        ON o.RMDTYPAL = r.RMDTYPAL
       AND o.DOCNUMBR = r.DOCNUMBR
    LEFT JOIN dbo.GL00105 AS g WITH (NOLOCK)
        ON g.ACTINDX = r.DSTINDX
) AS d
LEFT JOIN [spexp].[BridgeEntityMap] AS m
    ON m.InternalId = CAST(d.Document_Type_Num AS varchar(11)) + '|' + RTRIM(d.Document_Number) + '|' + CAST(d.Sequence_Num AS varchar(11))
   AND m.EntityType = 7
