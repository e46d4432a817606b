-- zenlaFen's stored procedures, as PostgreSQL functions with the same names and argument order
-- (the SQL Server stand-in turns "EXEC proc a, b" into "SELECT proc(a, b)").

-- UPDATE_ITEM_STK_BAL item, company, batch: recomputes the stock balances of M_ITEM_STK_DET, one
-- row per department, item, company and batch, from the opening stock and every stock-moving
-- document line. NULL means every item, company or batch; item 0 means none.
-- In: purchase challans, and purchase bills, sales returns and credit notes (T_PUR_BILL).
-- Out: sales challans, and sales bills, purchase returns and debit notes (T_SAL_BILL).
-- A bill line made from a challan line moved its stock with the challan. A sales line with a
-- second item (ITEM2_ID) takes its pieces (QTY1) from that item and the rest from ITEM_ID.
CREATE OR REPLACE FUNCTION @YEAR.UPDATE_ITEM_STK_BAL(p_item_id integer, p_comp_id integer, p_batch text)
    RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    IF p_item_id = 0 THEN
        RETURN;
    END IF;

    DELETE FROM @YEAR.M_ITEM_STK_DET s
    WHERE (p_item_id IS NULL OR s.ITEM_ID = p_item_id)
      AND (p_comp_id IS NULL OR COALESCE(s.ITEM_COMP_ID, 0) = p_comp_id)
      AND (p_batch IS NULL OR COALESCE(s.ITEM_BATCH_NO, '') = p_batch);

    INSERT INTO @YEAR.M_ITEM_STK_DET (DEPT_ID, ITEM_ID, UNIT_ID, ITEM_COMP_ID, ITEM_BATCH_NO, ITEM_SERIAL_NO,
                                      MFG_DATE, EXP_DATE, BAL_QTY1, BAL_QTY2, BAL_QTY3)
    SELECT m.DEPT_ID, m.ITEM_ID, MAX(i.UNIT_ID), NULLIF(m.COMP, 0), NULLIF(m.BATCH, ''), MAX(m.SERIAL),
           MAX(m.MFG), MAX(m.EXP), NULLIF(SUM(m.Q1), 0), SUM(m.Q2), SUM(m.Q3)
    FROM (
        SELECT o.DEPT_ID, o.ITEM_ID, COALESCE(o.ITEM_COMP_ID, 0) AS COMP, COALESCE(o.ITEM_BATCH_NO, '') AS BATCH,
               o.ITEM_SERIAL_NO AS SERIAL, o.MFG_DATE AS MFG, o.EXP_DATE AS EXP,
               COALESCE(o.OPEN_QTY1, 0) AS Q1, COALESCE(o.OPEN_QTY2, 0) AS Q2, COALESCE(o.OPEN_QTY3, 0) AS Q3
        FROM @YEAR.M_ITEM_OPEN_STOCK o
        UNION ALL
        SELECT h.DEPARTMENT_ID, d.ITEM_ID, COALESCE(d.ITEM_COMP_ID, 0), COALESCE(d.ITEM_BATCH_NO, ''),
               d.ITEM_SERIAL_NO, d.MFG_DATE, d.EXP_DATE, COALESCE(d.QTY1, 0), COALESCE(d.QTY2, 0), COALESCE(d.QTY3, 0)
        FROM @YEAR.T_PUR_CHLN_DET d JOIN @YEAR.T_PUR_CHLN h ON h.ID = d.PUR_CHLN_ID
        UNION ALL
        SELECT h.DEPARTMENT_ID, d.ITEM_ID, COALESCE(d.ITEM_COMP_ID, 0), COALESCE(d.ITEM_BATCH_NO, ''),
               d.ITEM_SERIAL_NO, d.MFG_DATE, d.EXP_DATE, COALESCE(d.QTY1, 0), COALESCE(d.QTY2, 0), COALESCE(d.QTY3, 0)
        FROM @YEAR.T_PUR_BILL_DET d JOIN @YEAR.T_PUR_BILL h ON h.ID = d.PUR_BILL_ID
        WHERE h.VOU_TYPE IN ('PRBL', 'SLBLR', 'CRNT') AND COALESCE(d.PUR_CHLN_DET_ID, 0) = 0
        UNION ALL
        SELECT h.DEPARTMENT_ID, d.ITEM_ID, COALESCE(d.ITEM_COMP_ID, 0), COALESCE(d.ITEM_BATCH_NO, ''), NULL, NULL, NULL,
               CASE WHEN COALESCE(d.ITEM2_ID, 0) = 0 THEN -COALESCE(d.QTY1, 0) ELSE 0 END, -COALESCE(d.QTY2, 0), -COALESCE(d.QTY3, 0)
        FROM @YEAR.T_SAL_CHLN_DET d JOIN @YEAR.T_SAL_CHLN h ON h.ID = d.SAL_CHLN_ID
        UNION ALL
        SELECT h.DEPARTMENT_ID, d.ITEM_ID, COALESCE(d.ITEM_COMP_ID, 0), COALESCE(d.ITEM_BATCH_NO, ''), NULL, NULL, NULL,
               CASE WHEN COALESCE(d.ITEM2_ID, 0) = 0 THEN -COALESCE(d.QTY1, 0) ELSE 0 END, -COALESCE(d.QTY2, 0), -COALESCE(d.QTY3, 0)
        FROM @YEAR.T_SAL_BILL_DET d JOIN @YEAR.T_SAL_BILL h ON h.ID = d.SAL_BILL_ID
        WHERE h.VOU_TYPE IN ('SLBL', 'PRBLR', 'DRNT') AND COALESCE(d.SAL_CHLN_DET_ID, 0) = 0
        UNION ALL
        SELECT h.DEPARTMENT_ID, d.ITEM2_ID, 0, '', NULL, NULL, NULL, -COALESCE(d.QTY1, 0), 0, 0
        FROM @YEAR.T_SAL_CHLN_DET d JOIN @YEAR.T_SAL_CHLN h ON h.ID = d.SAL_CHLN_ID
        WHERE d.ITEM2_ID > 0
        UNION ALL
        SELECT h.DEPARTMENT_ID, d.ITEM2_ID, 0, '', NULL, NULL, NULL, -COALESCE(d.QTY1, 0), 0, 0
        FROM @YEAR.T_SAL_BILL_DET d JOIN @YEAR.T_SAL_BILL h ON h.ID = d.SAL_BILL_ID
        WHERE d.ITEM2_ID > 0 AND h.VOU_TYPE IN ('SLBL', 'PRBLR', 'DRNT') AND COALESCE(d.SAL_CHLN_DET_ID, 0) = 0
    ) m
    LEFT JOIN @YEAR.M_ITEM i ON i.ID = m.ITEM_ID
    WHERE m.ITEM_ID > 0
      AND (p_item_id IS NULL OR m.ITEM_ID = p_item_id)
      AND (p_comp_id IS NULL OR m.COMP = p_comp_id)
      AND (p_batch IS NULL OR m.BATCH = p_batch)
    GROUP BY m.DEPT_ID, m.ITEM_ID, m.COMP, m.BATCH;
END
$$;
