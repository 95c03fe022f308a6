SELECT
    d.*,
    m.Business_Central_Id
FROM (
    SELECT
        g.JRNENTRY AS Journal_Entry,
        CAST(ROW_NUMBER() OVER (PARTITION BY g.JRNENTRY ORDER BY g.SEQNUMBR, g.DEX_ROW_ID) AS int) AS Row_Id,
        a.ACTNUMST AS Account_Number,
        g.CRDTAMNT AS Credit_Amount,
        g.DEBITAMT AS Debit_Amount,
        g.XCHGRATE AS Exchange_Rate,
        c.ISOCURRC AS ISO_Currency,
        g.ORDOCNUM AS Originating_Document_Number,
        CAST(g.ORTRXTYP AS int) AS Originating_Transaction_Type
    FROM (
        SELECT JRNENTRY, SEQNUMBR, DEX_ROW_ID, ACTINDX, CRDTAMNT, DEBITAMT, XCHGRATE, CURNCYID, ORDOCNUM, ORTRXTYP FROM dbo.GL20000 WITH (NOLOCK)
        UNION ALL
        SELECT JRNENTRY, SEQNUMBR, DEX_ROW_ID, ACTINDX, CRDTAMNT, DEBITAMT, XCHGRATE, CURNCYID, ORDOCNUM, ORTRXTYP FROM dbo.GL30000 WITH (NOLOCK)
    ) AS g
    LEFT JOIN dbo.GL00105 AS a WITH (NOLOCK)
        ON a.ACTINDX = g.ACTINDX
    LEFT JOIN DYNAMICS.dbo.MC40200 AS c WITH (NOLOCK)
        ON c.CURNCYID = g.CURNCYID
) AS d
LEFT JOIN [spexp].[BridgeEntityMap] AS m
    ON m.InternalId = CAST(d.Journal_Entry AS varchar(11)) + '|' + CAST(d.Row_Id AS varchar(11))
   AND m.EntityType = 9
