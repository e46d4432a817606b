-- zenlaFen's stored procedures, as PostgreSQL functions with the same names and argument order
-- (the SQL Server stand-in turns "EXEC proc a, b" into "SELECT proc(a, b)").

-- V_STOCK_MOVE: every stock movement, signed (in +, out -): the opening stock (no document, no
-- date), then the stock-moving document lines, each with its page (DOC), id, voucher and party.
-- In: purchase challans, and purchase bills, sales returns and credit notes (T_PUR_BILL).
-- Out: sales challans, and sales bills, purchase returns and debit notes (T_SAL_BILL).
-- A bill line made from a challan line moved its stock with the challan. A sales line with a
-- second item (ITEM2_ID) takes its pieces (QTY1) from that item and the rest from ITEM_ID.
-- A bill, return or note without a department (the return and note pages set none) moves the stock
-- of the first department, the one the document pages start with.
CREATE OR REPLACE VIEW @YEAR.V_STOCK_MOVE AS
    SELECT NULL AS DOC, NULL::integer AS DOC_ID, NULL AS VOU_TYPE, NULL AS VOU_NO,
           NULL::date AS TRANS_DATE, NULL::smallint AS PARTY_ID, o.DEPT_ID, o.ITEM_ID,
           COALESCE(o.ITEM_COMP_ID, 0) AS COMP, COALESCE(o.ITEM_BATCH_NO, '') AS BATCH,
           o.ITEM_SERIAL_NO AS SERIAL, o.MFG_DATE AS MFG, o.EXP_DATE AS EXP,
           COALESCE(o.OPEN_QTY1, 0)::numeric AS Q1, COALESCE(o.OPEN_QTY2, 0) AS Q2, COALESCE(o.OPEN_QTY3, 0) AS Q3
    FROM @YEAR.M_ITEM_OPEN_STOCK o
    UNION ALL
    SELECT 'purchasechallan', h.ID, 'PRCH', trim(COALESCE(h.TRANS_CHR, '') || ' ' || h.TRANS_NO), h.TRANS_DATE,
           h.SUPPLIER_ID, h.DEPARTMENT_ID, d.ITEM_ID, COALESCE(d.ITEM_COMP_ID, 0), COALESCE(d.ITEM_BATCH_NO, ''),
           d.ITEM_SERIAL_NO, d.MFG_DATE, d.EXP_DATE, COALESCE(d.QTY1, 0), COALESCE(d.QTY2, 0), COALESCE(d.QTY3, 0)
    FROM @YEAR.T_PUR_CHLN_DET d JOIN @YEAR.T_PUR_CHLN h ON h.ID = d.PUR_CHLN_ID
    UNION ALL
    SELECT CASE h.VOU_TYPE WHEN 'PRBL' THEN 'purchase' WHEN 'SLBLR' THEN 'salesreturn' ELSE 'creditnote' END, h.ID,
           h.VOU_TYPE, trim(COALESCE(h.TRANS_CHR, '') || ' ' || h.TRANS_NO), h.TRANS_DATE, h.SUPPLIER_ID,
           COALESCE(NULLIF(h.DEPARTMENT_ID, 0), (SELECT MIN(ID) FROM @YEAR.M_DEPARTMENT)),
           d.ITEM_ID, COALESCE(d.ITEM_COMP_ID, 0), COALESCE(d.ITEM_BATCH_NO, ''),
           d.ITEM_SERIAL_NO, d.MFG_DATE, d.EXP_DATE, COALESCE(d.QTY1, 0), COALESCE(d.QTY2, 0), COALESCE(d.QTY3, 0)
    FROM @YEAR.T_PUR_BILL_DET d JOIN @YEAR.T_PUR_BILL h ON h.ID = d.PUR_BILL_ID
    WHERE h.VOU_TYPE IN ('PRBL', 'SLBLR', 'CRNT') AND COALESCE(d.PUR_CHLN_DET_ID, 0) = 0
    UNION ALL
    SELECT 'saleschallan', h.ID, 'SLCH', trim(COALESCE(h.TRANS_CHR, '') || ' ' || h.TRANS_NO), h.TRANS_DATE,
           h.CUSTOMER_ID, h.DEPARTMENT_ID, d.ITEM_ID, COALESCE(d.ITEM_COMP_ID, 0), COALESCE(d.ITEM_BATCH_NO, ''),
           NULL, NULL, NULL,
           CASE WHEN COALESCE(d.ITEM2_ID, 0) = 0 THEN -COALESCE(d.QTY1, 0) ELSE 0 END, -COALESCE(d.QTY2, 0), -COALESCE(d.QTY3, 0)
    FROM @YEAR.T_SAL_CHLN_DET d JOIN @YEAR.T_SAL_CHLN h ON h.ID = d.SAL_CHLN_ID
    UNION ALL
    SELECT 'saleschallan', h.ID, 'SLCH', trim(COALESCE(h.TRANS_CHR, '') || ' ' || h.TRANS_NO), h.TRANS_DATE,
           h.CUSTOMER_ID, h.DEPARTMENT_ID, d.ITEM2_ID, 0, '', NULL, NULL, NULL, -COALESCE(d.QTY1, 0), 0, 0
    FROM @YEAR.T_SAL_CHLN_DET d JOIN @YEAR.T_SAL_CHLN h ON h.ID = d.SAL_CHLN_ID
    WHERE d.ITEM2_ID > 0
    UNION ALL
    SELECT CASE h.VOU_TYPE WHEN 'SLBL' THEN 'sales' WHEN 'PRBLR' THEN 'purchasereturn' ELSE 'debitnote' END, h.ID,
           h.VOU_TYPE, trim(COALESCE(h.TRANS_CHR, '') || ' ' || h.TRANS_NO), h.TRANS_DATE, h.CUSTOMER_ID,
           COALESCE(NULLIF(h.DEPARTMENT_ID, 0), (SELECT MIN(ID) FROM @YEAR.M_DEPARTMENT)),
           x.ITEM_ID, x.COMP, x.BATCH, NULL, NULL, NULL, x.Q1, x.Q2, x.Q3
    FROM @YEAR.T_SAL_BILL_DET d JOIN @YEAR.T_SAL_BILL h ON h.ID = d.SAL_BILL_ID
    CROSS JOIN LATERAL (VALUES
        (d.ITEM_ID, COALESCE(d.ITEM_COMP_ID, 0), COALESCE(d.ITEM_BATCH_NO, ''),
         CASE WHEN COALESCE(d.ITEM2_ID, 0) = 0 THEN -COALESCE(d.QTY1, 0) ELSE 0 END, -COALESCE(d.QTY2, 0), -COALESCE(d.QTY3, 0)),
        (d.ITEM2_ID, 0, '', -COALESCE(d.QTY1, 0), 0, 0)) AS x(ITEM_ID, COMP, BATCH, Q1, Q2, Q3)
    WHERE h.VOU_TYPE IN ('SLBL', 'PRBLR', 'DRNT') AND COALESCE(d.SAL_CHLN_DET_ID, 0) = 0 AND x.ITEM_ID > 0;

-- UPDATE_ITEM_STK_BAL item, company, batch: recomputes the stock balances of M_ITEM_STK_DET, one
-- row per department, item, company and batch, from every stock movement (V_STOCK_MOVE). A named
-- item has every row of it recomputed, so no row it no longer holds stays; NULL means every item,
-- company or batch; item 0 means none.
CREATE OR REPLACE FUNCTION @YEAR.UPDATE_ITEM_STK_BAL(p_item_id integer, p_comp_id integer, p_batch text)
    RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    IF p_item_id = 0 THEN
        RETURN;
    END IF;
    IF p_item_id IS NOT NULL THEN
        p_comp_id := NULL;
        p_batch := NULL;
    END IF;

    DELETE FROM @YEAR.M_ITEM_STK_DET s
    WHERE (p_item_id IS NULL OR s.ITEM_ID = p_item_id)
      AND (p_comp_id IS NULL OR COALESCE(s.ITEM_COMP_ID, 0) = p_comp_id)
      AND (p_batch IS NULL OR COALESCE(s.ITEM_BATCH_NO, '') = p_batch);

    INSERT INTO @YEAR.M_ITEM_STK_DET (DEPT_ID, ITEM_ID, UNIT_ID, ITEM_COMP_ID, ITEM_BATCH_NO, ITEM_SERIAL_NO,
                                      MFG_DATE, EXP_DATE, BAL_QTY1, BAL_QTY2, BAL_QTY3)
    SELECT m.DEPT_ID, m.ITEM_ID, MAX(i.UNIT_ID), NULLIF(m.COMP, 0), NULLIF(m.BATCH, ''), MAX(m.SERIAL),
           MAX(m.MFG), MAX(m.EXP), NULLIF(SUM(m.Q1), 0), SUM(m.Q2), SUM(m.Q3)
    FROM @YEAR.V_STOCK_MOVE m
    LEFT JOIN @YEAR.M_ITEM i ON i.ID = m.ITEM_ID
    WHERE m.ITEM_ID > 0
      AND (p_item_id IS NULL OR m.ITEM_ID = p_item_id)
      AND (p_comp_id IS NULL OR m.COMP = p_comp_id)
      AND (p_batch IS NULL OR m.BATCH = p_batch)
    GROUP BY m.DEPT_ID, m.ITEM_ID, m.COMP, m.BATCH;
END
$$;

-- SYNC_ITEM_JRNL doc, id: brings the stock of a document's items up to date. doc names the
-- document's tables (PUR_BILL: T_PUR_BILL_DET, whose lines point at PUR_BILL_ID). The items it
-- held before (T_ITEM_JRNL) and those it holds now, the second item of a line too, are
-- rebalanced, each once; then the journal holds the current ones. A deleted document holds none.
CREATE OR REPLACE FUNCTION @YEAR.SYNC_ITEM_JRNL(p_doc text, p_id integer)
    RETURNS void LANGUAGE plpgsql AS $$
DECLARE
    r record;
    lines text := format('SELECT ITEM_ID, ITEM_COMP_ID, ITEM_BATCH_NO FROM @YEAR.T_%1$s_DET WHERE %1$s_ID = $1
                          UNION SELECT ITEM2_ID, NULL, NULL FROM @YEAR.T_%1$s_DET WHERE %1$s_ID = $1 AND ITEM2_ID > 0', p_doc);
BEGIN
    FOR r IN EXECUTE 'SELECT DISTINCT ITEM_ID FROM ('
                     || lines || ' UNION SELECT ITEM_ID, ITEM_COMP_ID, ITEM_BATCH_NO FROM @YEAR.T_ITEM_JRNL WHERE DOC_TYPE = $2 AND DOC_ID = $1) k WHERE ITEM_ID > 0'
        USING p_id, p_doc
    LOOP
        PERFORM @YEAR.UPDATE_ITEM_STK_BAL(r.ITEM_ID, NULL, NULL);
    END LOOP;
    DELETE FROM @YEAR.T_ITEM_JRNL WHERE DOC_TYPE = p_doc AND DOC_ID = p_id;
    EXECUTE 'INSERT INTO @YEAR.T_ITEM_JRNL (DOC_TYPE, DOC_ID, ITEM_ID, ITEM_COMP_ID, ITEM_BATCH_NO) SELECT $2, $1, l.* FROM ('
            || lines || ') l' USING p_id, p_doc;
END
$$;

-- The item journals of purchase bills (with sales returns and credit notes), purchase challans,
-- sales bills (with purchase returns and debit notes) and sales challans: id, 0, voucher type.
CREATE OR REPLACE FUNCTION @YEAR.UPDATE_PUR_JRNL_BI(p_id integer, p_x integer, p_vou_type text)
    RETURNS void LANGUAGE sql AS $$ SELECT @YEAR.SYNC_ITEM_JRNL('PUR_BILL', p_id) $$;
CREATE OR REPLACE FUNCTION @YEAR.UPDATE_PUR_JRNL_CI(p_id integer, p_x integer, p_vou_type text)
    RETURNS void LANGUAGE sql AS $$ SELECT @YEAR.SYNC_ITEM_JRNL('PUR_CHLN', p_id) $$;
CREATE OR REPLACE FUNCTION @YEAR.UPDATE_SAL_JRNL_BI(p_id integer, p_x integer, p_vou_type text)
    RETURNS void LANGUAGE sql AS $$ SELECT @YEAR.SYNC_ITEM_JRNL('SAL_BILL', p_id) $$;
CREATE OR REPLACE FUNCTION @YEAR.UPDATE_SAL_JRNL_CI(p_id integer, p_x integer, p_vou_type text)
    RETURNS void LANGUAGE sql AS $$ SELECT @YEAR.SYNC_ITEM_JRNL('SAL_CHLN', p_id) $$;

-- UPDATE_PUR_JRNL voucher type, id / UPDATE_SAL_JRNL voucher type, id: the document's posting for
-- the accounts module, which replaces the one before (none once the document is deleted): the
-- party (supplier or customer) for the net amount against the book. A purchase-side document
-- (T_PUR_BILL) credits the party, a sales-side one (T_SAL_BILL) debits it.
CREATE OR REPLACE FUNCTION @YEAR.UPDATE_PUR_JRNL(p_vou_type text, p_id integer)
    RETURNS void LANGUAGE sql AS $$
    DELETE FROM @YEAR.T_ACC_JRNL WHERE VOU_TYPE = p_vou_type AND DOC_ID = p_id;
    INSERT INTO @YEAR.T_ACC_JRNL (VOU_TYPE, DOC_ID, TRANS_DATE, ACC_ID, AMOUNT)
    SELECT p_vou_type, h.ID, h.TRANS_DATE, x.ACC_ID, x.AMOUNT
    FROM @YEAR.T_PUR_BILL h
    CROSS JOIN LATERAL (VALUES (h.SUPPLIER_ID, -h.TOT_NET_AMT), (h.BOOK_ID, h.TOT_NET_AMT)) AS x(ACC_ID, AMOUNT)
    WHERE h.ID = p_id;
$$;
CREATE OR REPLACE FUNCTION @YEAR.UPDATE_SAL_JRNL(p_vou_type text, p_id integer)
    RETURNS void LANGUAGE sql AS $$
    DELETE FROM @YEAR.T_ACC_JRNL WHERE VOU_TYPE = p_vou_type AND DOC_ID = p_id;
    INSERT INTO @YEAR.T_ACC_JRNL (VOU_TYPE, DOC_ID, TRANS_DATE, ACC_ID, AMOUNT)
    SELECT p_vou_type, h.ID, h.TRANS_DATE, x.ACC_ID, x.AMOUNT
    FROM @YEAR.T_SAL_BILL h
    CROSS JOIN LATERAL (VALUES (h.CUSTOMER_ID, h.TOT_NET_AMT), (h.BOOK_ID, -h.TOT_NET_AMT)) AS x(ACC_ID, AMOUNT)
    WHERE h.ID = p_id;
$$;

-- The rows of a bill print (INVPrints.M_BILL_PRINT): one a line, the document's fields repeated.
DO $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_type t JOIN pg_namespace n ON n.oid = t.typnamespace
                   WHERE t.typname = 'bill_print' AND n.nspname = lower('@YEAR')) THEN
        CREATE TYPE @YEAR.BILL_PRINT AS (
            ID integer, TRANS_DATE text, TRANS_CHR text, TRANS_NO text, DUE_DAYS integer, AGENT_NAME text, PAY_TYPE text,
            PARTY_NAME text, PARTY_ADDR_1 text, PARTY_ADDR_2 text, PARTY_AREA_NAME text, PARTY_CITY_NAME text,
            PARTY_STATE_NAME text, PARTY_PINCODE text, PARTY_GST_NO text, PARTY_PAN_NO text,
            DELIVERY_NAME text, DELIVERY_ADDR_1 text, DELIVERY_ADDR_2 text, DELIVERY_AREA_NAME text,
            DELIVERY_CITY_NAME text, DELIVERY_STATE_NAME text, DELIVERY_PINCODE text,
            SR_NO integer, ITEM_NAME text, HSN_CODE text, QTY1 smallint, QTY2 numeric, QTY3 numeric, RATE numeric,
            RATE_ON text, AMOUNT numeric, ADD_AMT numeric, LESS_AMT numeric, TAX1_AMT numeric, TAX2_AMT numeric,
            TAX3_AMT numeric, TAX4_AMT numeric, TAX5_AMT numeric, NET_AMOUNT numeric, ITEM_BATCH_NO text,
            ITEM_SERIAL_NO text, MFG_DATE text, EXP_DATE text, ITEM_COMPANY text,
            TOT_AMT numeric, TOT_ADD numeric, TOT_LESS numeric, TOT_TAX1 numeric, TOT_TAX2 numeric, TOT_TAX3 numeric,
            TOT_TAX4 numeric, TOT_TAX5 numeric, X_TOT_NET_AMT numeric, AL_CAPTION text, AL_AMT numeric,
            AL2_CAPTION text, AL2_AMT numeric, AL3_CAPTION text, AL3_AMT numeric, TOT_NET_AMT numeric,
            DRIVER_NAME text, VEHICLE_NO text, REMARKS text, TOT_AMT_IN_WORDS text, COMPANY_FYEAR text,
            COMPANY_NAME text, COMPANY_ADDR text, COMPANY_GST_NO text, COMPANY_GST_CODE text, COMPANY_PAN_NO text,
            COMPANY_PHONE_NO text, COMPANY_EMAIL_ADDR text, COMPANY_LOGO text);
    END IF;
END
$$;

-- PRINT_DOC doc, party column, pay list, ids: the print rows of the documents whose ids are
-- listed (comma-separated), in id and line order. The add/less rows come as the first three, a
-- '-' row with a minus amount. The party's GST number comes from its account; addresses and the
-- company's own details live outside this module and stay empty.
CREATE OR REPLACE FUNCTION @YEAR.PRINT_DOC(p_doc text, p_party text, p_pay_list text, p_ids text)
    RETURNS SETOF @YEAR.BILL_PRINT LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY EXECUTE format($q$
        SELECT h.ID, to_char(h.TRANS_DATE, 'DD-MM-YYYY'), h.TRANS_CHR::text, h.TRANS_NO::text, h.DUE_DAYS::integer,
               ag.ACC_NAME::text, pt.STD_VALUE::text,
               pa.ACC_NAME::text, NULL, NULL, par.AREA_NAME::text, NULL, NULL, NULL, pa.GST_NO::text, NULL,
               dl.ACC_NAME::text, NULL, NULL, dla.AREA_NAME::text, NULL, NULL, NULL,
               d.SR_NO::integer, i.ITEM_NAME::text, i.HSN_CODE::text, d.QTY1::smallint, d.QTY2, d.QTY3, d.RATE,
               u.U_NAME::text, d.AMOUNT, d.ADD_AMT, d.LESS_AMT, d.TAX1_AMT, d.TAX2_AMT, d.TAX3_AMT, d.TAX4_AMT,
               d.TAX5_AMT, d.NET_AMOUNT, d.ITEM_BATCH_NO::text, d.ITEM_SERIAL_NO::text,
               to_char(d.MFG_DATE, 'DD-MM-YYYY'), to_char(d.EXP_DATE, 'DD-MM-YYYY'), ic.COMP_NAME::text,
               h.TOT_AMT, h.TOT_ADD, h.TOT_LESS, h.TOT_TAX1, h.TOT_TAX2, h.TOT_TAX3, h.TOT_TAX4, h.TOT_TAX5,
               SUM(d.NET_AMOUNT) OVER (PARTITION BY h.ID),
               a1.AL_CAPTION::text, a1.AMT, a2.AL_CAPTION::text, a2.AMT, a3.AL_CAPTION::text, a3.AMT, h.TOT_NET_AMT,
               h.DRIVER_NAME::text, h.VEHICLE_NO::text, h.REMARKS::text, NULL, NULL, NULL, NULL, NULL, NULL, NULL,
               NULL, NULL, NULL
        FROM @YEAR.T_%1$s h
        JOIN @YEAR.T_%1$s_DET d ON d.%1$s_ID = h.ID
        LEFT JOIN @YEAR.M_ITEM i ON i.ID = d.ITEM_ID
        LEFT JOIN @YEAR.M_UOM u ON u.ID = d.RATE_ON
        LEFT JOIN @YEAR.M_ITEM_COMPANY ic ON ic.ID = d.ITEM_COMP_ID
        LEFT JOIN @YEAR.M_ACCOUNT pa ON pa.ID = h.%2$s
        LEFT JOIN @YEAR.M_AREA par ON par.ID = pa.AREA_ID
        LEFT JOIN @YEAR.M_ACCOUNT dl ON dl.ID = h.DELIVERY_ID
        LEFT JOIN @YEAR.M_AREA dla ON dla.ID = dl.AREA_ID
        LEFT JOIN @YEAR.M_ACCOUNT ag ON ag.ID = h.AGENT_ID
        LEFT JOIN @YEAR.M_STD_LIST pt ON pt.LIST_NAME = %3$L AND pt.STD_ID = h.PAY_TYPE
        LEFT JOIN LATERAL (SELECT x.AL_CAPTION, CASE WHEN x.AL_TYPE = '-' THEN -x.AL_AMT ELSE x.AL_AMT END AS AMT,
                                  row_number() OVER (ORDER BY x.SR_NO) AS n
                           FROM @YEAR.T_%1$s_DET_AL x WHERE x.%1$s_ID = h.ID) a1 ON a1.n = 1
        LEFT JOIN LATERAL (SELECT x.AL_CAPTION, CASE WHEN x.AL_TYPE = '-' THEN -x.AL_AMT ELSE x.AL_AMT END AS AMT,
                                  row_number() OVER (ORDER BY x.SR_NO) AS n
                           FROM @YEAR.T_%1$s_DET_AL x WHERE x.%1$s_ID = h.ID) a2 ON a2.n = 2
        LEFT JOIN LATERAL (SELECT x.AL_CAPTION, CASE WHEN x.AL_TYPE = '-' THEN -x.AL_AMT ELSE x.AL_AMT END AS AMT,
                                  row_number() OVER (ORDER BY x.SR_NO) AS n
                           FROM @YEAR.T_%1$s_DET_AL x WHERE x.%1$s_ID = h.ID) a3 ON a3.n = 3
        WHERE h.ID = ANY (string_to_array($1, ',')::integer[])
        ORDER BY h.ID, d.SR_NO
    $q$, p_doc, p_party, p_pay_list) USING p_ids;
END
$$;

-- The print procedures M_PRINT_SETUP names, called with the ids to print (BILL_IDs).
CREATE OR REPLACE FUNCTION @YEAR.PRINT_PURCHASE_BILL(bill_ids text) RETURNS SETOF @YEAR.BILL_PRINT
    LANGUAGE sql AS $$ SELECT * FROM @YEAR.PRINT_DOC('PUR_BILL', 'SUPPLIER_ID', 'PUR_PAY_TYPE', bill_ids) $$;
CREATE OR REPLACE FUNCTION @YEAR.PRINT_PURCHASE_CHLN(bill_ids text) RETURNS SETOF @YEAR.BILL_PRINT
    LANGUAGE sql AS $$ SELECT * FROM @YEAR.PRINT_DOC('PUR_CHLN', 'SUPPLIER_ID', 'PUR_PAY_TYPE', bill_ids) $$;
CREATE OR REPLACE FUNCTION @YEAR.PRINT_SALE_BILL(bill_ids text) RETURNS SETOF @YEAR.BILL_PRINT
    LANGUAGE sql AS $$ SELECT * FROM @YEAR.PRINT_DOC('SAL_BILL', 'CUSTOMER_ID', 'SAL_PAY_TYPE', bill_ids) $$;
CREATE OR REPLACE FUNCTION @YEAR.PRINT_SALE_CHLN(bill_ids text) RETURNS SETOF @YEAR.BILL_PRINT
    LANGUAGE sql AS $$ SELECT * FROM @YEAR.PRINT_DOC('SAL_CHLN', 'CUSTOMER_ID', 'SAL_PAY_TYPE', bill_ids) $$;

-- PARTY_SUM doc, party column, voucher type, dates, view, book ids, item group ids, item ids: the
-- bill lines of the dates summed by the view (1 party, 2 month, 3 item group, 4 item, 5 party's
-- area), each row's share of the whole in PER. An empty id list takes all.
CREATE OR REPLACE FUNCTION @YEAR.PARTY_SUM(p_doc text, p_party text, p_vou_type text, p_from date, p_to date,
    p_view integer, p_books text, p_grps text, p_items text)
    RETURNS TABLE (CODE_NO text, ACC_NAME text, AREA_NAME text, QTY1 smallint, QTY2 numeric, NET_AMT numeric,
                   AVG_RATE numeric, LAST_DATE timestamp, PUR_PER numeric) LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY EXECUTE format($q$
        WITH l AS (
            SELECT CASE $6 WHEN 1 THEN pa.ID::text WHEN 2 THEN to_char(h.TRANS_DATE, 'YYYY-MM')
                           WHEN 3 THEN i.GROUP_ID::text WHEN 4 THEN i.ID::text ELSE ar.ID::text END AS k,
                   CASE $6 WHEN 1 THEN COALESCE(mm.CODE_NO, pa.ACC_CODE) WHEN 4 THEN i.ITEM_CODE::text END AS code,
                   CASE $6 WHEN 1 THEN pa.ACC_NAME::text WHEN 2 THEN to_char(h.TRANS_DATE, 'Mon-YYYY')
                           WHEN 3 THEN g.ITEM_GROUP::text WHEN 4 THEN i.ITEM_NAME::text END AS name,
                   CASE WHEN $6 IN (1, 5) THEN ar.AREA_NAME::text END AS area,
                   h.TRANS_DATE, d.QTY1, d.QTY2, d.AMOUNT, d.NET_AMOUNT
            FROM @YEAR.T_%1$s h
            JOIN @YEAR.T_%1$s_DET d ON d.%1$s_ID = h.ID
            LEFT JOIN @YEAR.M_ITEM i ON i.ID = d.ITEM_ID
            LEFT JOIN @YEAR.M_ITEM_GROUP g ON g.ID = i.GROUP_ID
            LEFT JOIN @YEAR.M_ACCOUNT pa ON pa.ID = h.%2$s
            LEFT JOIN @YEAR.M_MEMBER mm ON mm.ID = pa.ID
            LEFT JOIN @YEAR.M_AREA ar ON ar.ID = pa.AREA_ID
            WHERE h.VOU_TYPE = %3$L AND h.TRANS_DATE BETWEEN $1 AND $2
              AND (COALESCE($3, '') = '' OR h.BOOK_ID = ANY (string_to_array($3, ',')::integer[]))
              AND (COALESCE($4, '') = '' OR i.GROUP_ID = ANY (string_to_array($4, ',')::integer[]))
              AND (COALESCE($5, '') = '' OR d.ITEM_ID = ANY (string_to_array($5, ',')::integer[])))
        SELECT MAX(code)::text, MAX(name)::text, MAX(area)::text, SUM(QTY1)::smallint, SUM(QTY2), SUM(NET_AMOUNT),
               ROUND(SUM(AMOUNT) / NULLIF(CASE WHEN SUM(QTY2) <> 0 THEN SUM(QTY2) ELSE SUM(QTY1) END, 0), 2),
               MAX(TRANS_DATE)::timestamp,
               ROUND(SUM(NET_AMOUNT) * 100 / NULLIF(SUM(SUM(NET_AMOUNT)) OVER (), 0), 2)
        FROM l GROUP BY k ORDER BY CASE WHEN $6 = 2 THEN k END, MAX(COALESCE(name, area))
    $q$, p_doc, p_party, p_vou_type) USING p_from, p_to, p_books, p_grps, p_items, p_view;
END
$$;

-- GET_PARTY_PUR_SUM: the purchase bills summed by sumOf, with RptPartyPurSummary's parameter names.
CREATE OR REPLACE FUNCTION @YEAR.GET_PARTY_PUR_SUM(fromDate timestamp, toDate timestamp, sumOf integer,
    bookIDs text, itemGrpIDs text, itemIDs text)
    RETURNS TABLE (CODE_NO text, ACC_NAME text, AREA_NAME text, QTY1 smallint, QTY2 numeric, NET_AMT numeric,
                   AVG_RATE numeric, LAST_DATE timestamp, PUR_PER numeric) LANGUAGE sql AS $$
    SELECT * FROM @YEAR.PARTY_SUM('PUR_BILL', 'SUPPLIER_ID', 'PRBL', fromDate::date, toDate::date, sumOf, bookIDs, itemGrpIDs, itemIDs)
$$;

-- GET_PARTY_SAL_SUM: the sales bills summed by VIEW_BY, with RptPartySalSummary's parameter names.
CREATE OR REPLACE FUNCTION @YEAR.GET_PARTY_SAL_SUM(FROM_DATE timestamp, TO_DATE timestamp, VIEW_BY integer,
    BOOK_IDs text, ITEM_GRP_IDs text, ITEM_IDs text)
    RETURNS TABLE (CODE_NO text, ACC_NAME text, AREA_NAME text, QTY1 smallint, QTY2 numeric, NET_AMT numeric,
                   AVG_RATE numeric, LAST_DATE timestamp, PUR_PER numeric) LANGUAGE sql AS $$
    SELECT * FROM @YEAR.PARTY_SUM('SAL_BILL', 'CUSTOMER_ID', 'SLBL', $1::date, $2::date, $3, $4, $5, $6)
$$;

-- RPT_ITEM_SALES pay type, book ids, customer ids, item group ids, item ids, summary: the lines
-- of the sales bills (0 or an empty list takes all), each with its bill, or with summary 1 one row
-- a book and customer. A bill's amount comes on its first line.
CREATE OR REPLACE FUNCTION @YEAR.RPT_ITEM_SALES(p_pay_type integer, p_books text, p_accs text, p_grps text,
    p_items text, p_summary integer)
    RETURNS TABLE (ID integer, BOOK text, CUSTOMER text, AREA_NAME text, ITEM_NAME text, ITEM_GROUP text,
                   DET_QTY1 numeric, DET_QTY2 numeric, DET_AMOUNT numeric, DET_NET_AMOUNT numeric, TRANS_CHR text,
                   TRANS_NO integer, TRANS_DATE timestamp, TOT_BILL_AMT numeric, REF_NO_LINK text) LANGUAGE sql AS $$
    WITH l AS (
        SELECT h.ID AS bill, bk.ACC_NAME::text AS book, cu.ACC_NAME::text AS customer, ar.AREA_NAME::text AS area,
               i.ITEM_NAME::text AS item, g.ITEM_GROUP::text AS grp, d.QTY1 AS q1, d.QTY2 AS q2, d.AMOUNT AS amt,
               d.NET_AMOUNT AS net, h.TRANS_CHR::text AS chr, h.TRANS_NO AS no, h.TRANS_DATE AS dt,
               CASE WHEN row_number() OVER (PARTITION BY h.ID ORDER BY d.SR_NO) = 1 THEN h.TOT_NET_AMT ELSE 0 END AS bill_amt
        FROM @YEAR.T_SAL_BILL h
        JOIN @YEAR.T_SAL_BILL_DET d ON d.SAL_BILL_ID = h.ID
        LEFT JOIN @YEAR.M_ACCOUNT bk ON bk.ID = h.BOOK_ID
        LEFT JOIN @YEAR.M_ACCOUNT cu ON cu.ID = h.CUSTOMER_ID
        LEFT JOIN @YEAR.M_AREA ar ON ar.ID = cu.AREA_ID
        LEFT JOIN @YEAR.M_ITEM i ON i.ID = d.ITEM_ID
        LEFT JOIN @YEAR.M_ITEM_GROUP g ON g.ID = i.GROUP_ID
        WHERE h.VOU_TYPE = 'SLBL' AND COALESCE(h.IS_OPEN, 0) = 0
          AND (COALESCE(p_pay_type, 0) = 0 OR h.PAY_TYPE = p_pay_type)
          AND (COALESCE(p_books, '') = '' OR h.BOOK_ID = ANY (string_to_array(p_books, ',')::integer[]))
          AND (COALESCE(p_accs, '') = '' OR h.CUSTOMER_ID = ANY (string_to_array(p_accs, ',')::integer[]))
          AND (COALESCE(p_grps, '') = '' OR i.GROUP_ID = ANY (string_to_array(p_grps, ',')::integer[]))
          AND (COALESCE(p_items, '') = '' OR d.ITEM_ID = ANY (string_to_array(p_items, ',')::integer[])))
    SELECT bill, book, customer, area, item, grp, q1, q2, amt, net, chr, no, dt::timestamp, bill_amt,
           'sales?entryid=' || bill
    FROM l WHERE p_summary = 0
    UNION ALL
    SELECT 0, book, customer, MAX(area), NULL, NULL, SUM(q1), SUM(q2), SUM(amt), SUM(net), NULL, 0, NULL, NULL, NULL
    FROM l WHERE p_summary = 1 GROUP BY book, customer
    ORDER BY 2, 3, 13, 12
$$;

-- GET_ITEM_LEDGER: each item's opening balance at date_from (a row with no date) and its
-- receipts and issues up to date_to, a row a document line (show_detail) or one row of totals;
-- the quantity is the one the item's unit counts (pieces, weight or length). The client works out
-- the running balance. Empty id lists take all.
CREATE OR REPLACE FUNCTION @YEAR.GET_ITEM_LEDGER(date_from text, date_to text, item_ids text, item_grp_ids text,
    item_compIds text, dept_ids text, show_detail boolean)
    RETURNS TABLE (ID integer, VOU_DATE timestamp, VOU_TYPE text, VOU_NO text, ITEM_CODE text, ITEM_NAME text,
                   ITEM_GROUP text, ITEM_UNIT text, DEPARTMENT text, NARRATION text, REC_QTY numeric,
                   ISS_QTY numeric, BAL_QTY numeric, REF_NO_LINK text) LANGUAGE sql AS $$
    WITH m AS (
        SELECT v.DOC, v.DOC_ID, v.VOU_TYPE::text AS vou, v.VOU_NO::text AS no, v.TRANS_DATE AS dt,
               CASE u.U_TYPE_ID WHEN 2 THEN v.Q2 WHEN 3 THEN v.Q3 ELSE v.Q1 END AS qty,
               i.ITEM_CODE::text AS code, i.ITEM_NAME::text AS name, g.ITEM_GROUP::text AS grp,
               u.U_NAME::text AS unit, d.DEPARTMENT::text AS dept, p.ACC_NAME::text AS party,
               v.TRANS_DATE >= $1::date AS in_range
        FROM @YEAR.V_STOCK_MOVE v
        JOIN @YEAR.M_ITEM i ON i.ID = v.ITEM_ID
        LEFT JOIN @YEAR.M_ITEM_GROUP g ON g.ID = i.GROUP_ID
        LEFT JOIN @YEAR.M_UOM u ON u.ID = i.UNIT_ID
        LEFT JOIN @YEAR.M_DEPARTMENT d ON d.ID = v.DEPT_ID
        LEFT JOIN @YEAR.M_ACCOUNT p ON p.ID = v.PARTY_ID
        WHERE (v.TRANS_DATE IS NULL OR v.TRANS_DATE <= $2::date)
          AND (COALESCE($3, '') = '' OR v.ITEM_ID = ANY (string_to_array($3, ',')::integer[]))
          AND (COALESCE($4, '') = '' OR i.GROUP_ID = ANY (string_to_array($4, ',')::integer[]))
          AND (COALESCE($5, '') = '' OR v.COMP = ANY (string_to_array($5, ',')::integer[]))
          AND (COALESCE($6, '') = '' OR v.DEPT_ID = ANY (string_to_array($6, ',')::integer[])))
    SELECT ID, VOU_DATE, VOU_TYPE, VOU_NO, ITEM_CODE, ITEM_NAME, ITEM_GROUP, ITEM_UNIT, DEPARTMENT, NARRATION,
           REC_QTY, ISS_QTY, 0::numeric, REF_NO_LINK
    FROM (
        SELECT NULL::integer AS ID, NULL::timestamp AS VOU_DATE, NULL::text AS VOU_TYPE, NULL::text AS VOU_NO,
               MAX(code) AS ITEM_CODE, name AS ITEM_NAME, MAX(grp) AS ITEM_GROUP, MAX(unit) AS ITEM_UNIT,
               NULL::text AS DEPARTMENT, NULL::text AS NARRATION,
               COALESCE(SUM(qty) FILTER (WHERE NOT COALESCE(in_range, false)), 0) AS REC_QTY, 0::numeric AS ISS_QTY,
               NULL::text AS REF_NO_LINK, 0 AS k
        FROM m GROUP BY name
        UNION ALL
        SELECT DOC_ID, dt::timestamp, vou, no, code, name, grp, unit, dept, party, GREATEST(qty, 0), GREATEST(-qty, 0),
               DOC || '?entryid=' || DOC_ID, 1
        FROM m WHERE in_range AND $7
        UNION ALL
        SELECT NULL, MAX(dt)::timestamp, NULL, NULL, MAX(code), name, MAX(grp), MAX(unit), NULL, NULL,
               SUM(GREATEST(qty, 0)), SUM(GREATEST(-qty, 0)), NULL, 1
        FROM m WHERE in_range AND NOT $7 GROUP BY name
    ) x
    ORDER BY ITEM_NAME, k, VOU_DATE, ID
$$;

-- GET_STOCK: a row an item, department and batch: its stock at FROM_DATE, receipts and issues
-- to TO_DATE and the balance, in the quantity its unit counts, valued at its purchase rate.
-- Empty id lists take all.
CREATE OR REPLACE FUNCTION @YEAR.GET_STOCK(FROM_DATE text, TO_DATE text, ITEM_GROUP_IDs text, ITEM_CMP_IDs text,
    DEPT_IDs text)
    RETURNS TABLE (ID smallint, ITEM_CODE text, ITEM_NAME text, ITEM_GROUP text, ITEM_BATCH_NO text,
                   ITEM_UNIT text, DEPARTMENT text, OPEN_QTY numeric, REC_QTY numeric, ISS_QTY numeric,
                   BAL_QTY numeric, PHY_QTY text, PUR_RATE numeric, PUR_AMT numeric) LANGUAGE sql AS $$
    SELECT i.ID::smallint, MAX(i.ITEM_CODE)::text, MAX(i.ITEM_NAME)::text, MAX(g.ITEM_GROUP)::text,
           NULLIF(v.BATCH, '')::text, MAX(u.U_NAME)::text, MAX(d.DEPARTMENT)::text,
           SUM(q.qty) FILTER (WHERE q.opening), SUM(GREATEST(q.qty, 0)) FILTER (WHERE NOT q.opening),
           SUM(GREATEST(-q.qty, 0)) FILTER (WHERE NOT q.opening), SUM(q.qty), NULL,
           MAX(i.BUY_RATE), ROUND(SUM(q.qty) * COALESCE(MAX(i.BUY_RATE), 0), 2)
    FROM @YEAR.V_STOCK_MOVE v
    JOIN @YEAR.M_ITEM i ON i.ID = v.ITEM_ID
    LEFT JOIN @YEAR.M_ITEM_GROUP g ON g.ID = i.GROUP_ID
    LEFT JOIN @YEAR.M_UOM u ON u.ID = i.UNIT_ID
    LEFT JOIN @YEAR.M_DEPARTMENT d ON d.ID = v.DEPT_ID
    CROSS JOIN LATERAL (SELECT CASE u.U_TYPE_ID WHEN 2 THEN v.Q2 WHEN 3 THEN v.Q3 ELSE v.Q1 END AS qty,
                               v.TRANS_DATE IS NULL OR v.TRANS_DATE < $1::date AS opening) q
    WHERE (v.TRANS_DATE IS NULL OR v.TRANS_DATE <= $2::date)
      AND (COALESCE($3, '') = '' OR i.GROUP_ID = ANY (string_to_array($3, ',')::integer[]))
      AND (COALESCE($4, '') = '' OR v.COMP = ANY (string_to_array($4, ',')::integer[]))
      AND (COALESCE($5, '') = '' OR v.DEPT_ID = ANY (string_to_array($5, ',')::integer[]))
    GROUP BY i.ID, v.DEPT_ID, v.BATCH
    ORDER BY 3, 7, 5
$$;

-- GET_GST type, tax, book ids, month, view: the GST register of a month (0: the year) from the
-- bill lines of a type (1 sales, 2 purchases, 3 sales returns and credit notes, 4 purchase
-- returns and debit notes; 5 and 7 are 1 and 3 of the previous year's schema, when there is one),
-- of a company tax (its rate) and of the books listed (NULL: all). A party with a GST number makes
-- the amounts B2B, any other B2C. View 1 sums them a month, rate and state (with a GST number only
-- where all of them are B2B); 2 gives each bill a row a rate, HSN code and category; 3 sums them an
-- HSN code, unit, rate and B2B or not (B2B with a GST number). The state reads code-name
-- (24-Gujarat).
CREATE OR REPLACE FUNCTION @YEAR.GET_GST(p_type integer, p_tax integer, p_books text, p_month integer, p_view integer)
    RETURNS TABLE (TAX_MNTH text, BOOK text, PARTY text, TRANS_NO text, TRANS_DATE text, STATE_NAME text,
                   GST_NO text, HSN_CODE text, UQC text, QTY1 integer, QTY2 numeric, CATEGORY text, TAX text,
                   TAX_PER numeric, BILL_TYPE text,
                   B2B_GROSS_AMT numeric, B2B_ADD_AMT numeric, B2B_LESS_AMT numeric, B2B_TAXABLE_AMT numeric,
                   B2B_TAX1_AMT numeric, B2B_TAX2_AMT numeric, B2B_TAX3_AMT numeric, B2B_TAX4_AMT numeric,
                   B2B_TAX5_AMT numeric, B2B_TAX_TOT_AMT numeric, B2B_BILL_AMT numeric,
                   B2C_GROSS_AMT numeric, B2C_ADD_AMT numeric, B2C_LESS_AMT numeric, B2C_TAXABLE_AMT numeric,
                   B2C_TAX1_AMT numeric, B2C_TAX2_AMT numeric, B2C_TAX3_AMT numeric, B2C_TAX4_AMT numeric,
                   B2C_TAX5_AMT numeric, B2C_TAX_TOT_AMT numeric, B2C_BILL_AMT numeric,
                   REV_CHARGE text, B2B_INV_TYPE text, B2CS_TYPE text, REF_LINK text) LANGUAGE plpgsql AS $$
DECLARE
    schema text := CASE WHEN p_type IN (5, 7) THEN dbo.fn_PREV_YR_DB(dbo.fn_COM_DB()) ELSE '@YEAR' END;
    kind integer := CASE p_type WHEN 5 THEN 1 WHEN 7 THEN 3 ELSE p_type END;
    doc text := CASE WHEN kind IN (1, 4) THEN 'SAL_BILL' ELSE 'PUR_BILL' END;
    party text := CASE WHEN kind IN (1, 4) THEN 'CUSTOMER_ID' ELSE 'SUPPLIER_ID' END;
    vou text[] := CASE kind WHEN 1 THEN '{SLBL}' WHEN 2 THEN '{PRBL}' WHEN 3 THEN '{SLBLR,CRNT}' WHEN 4 THEN '{PRBLR,DRNT}' END;
    amt text := 'SUM(AMOUNT) FILTER (WHERE %1$s), SUM(ADD_AMT) FILTER (WHERE %1$s), SUM(LESS_AMT) FILTER (WHERE %1$s),
        SUM(taxable) FILTER (WHERE %1$s), SUM(TAX1_AMT) FILTER (WHERE %1$s), SUM(TAX2_AMT) FILTER (WHERE %1$s),
        SUM(TAX3_AMT) FILTER (WHERE %1$s), SUM(TAX4_AMT) FILTER (WHERE %1$s), SUM(TAX5_AMT) FILTER (WHERE %1$s),
        SUM(tax_tot) FILTER (WHERE %1$s), ' || CASE WHEN p_view = 2 THEN 'MAX(bill_amt)' ELSE 'SUM(NET_AMOUNT)' END || ' FILTER (WHERE %1$s)';
    keys text := CASE p_view
        WHEN 1 THEN 'mno, mnth, tax, per, state'
        WHEN 2 THEN 'mno, mnth, book, party, no, dt, state, gst, tax, per, hsn, cat, id, link'
        ELSE 'hsn, uqc, cat, tax, per, b2b' END;
BEGIN
    IF schema IS NULL OR vou IS NULL THEN
        RETURN;
    END IF;
    RETURN QUERY EXECUTE format($q$
        WITH l AS (
            SELECT h.ID AS id, to_char(h.TRANS_DATE, 'Mon-YYYY') AS mnth, EXTRACT(MONTH FROM h.TRANS_DATE) AS mno,
                   bk.ACC_NAME::text AS book, pa.ACC_NAME::text AS party, trim(COALESCE(h.TRANS_CHR, '') || ' ' || h.TRANS_NO) AS no,
                   to_char(h.TRANS_DATE, 'DD-MM-YYYY') AS dt,
                   COALESCE(st.STATE_CODE || '-' || st.STATE_NAME, pa.STATE_ID::text)::text AS state, NULLIF(pa.GST_NO, '')::text AS gst,
                   COALESCE(NULLIF(i.HSN_CODE, ''), g.HSN_CODE::text)::text AS hsn, q.UQC_CODE::text AS uqc,
                   g.ITEM_GROUP::text AS cat, COALESCE(t.NAME::text, r.per || '%%') AS tax, r.per,
                   NULLIF(pa.GST_NO, '') IS NOT NULL AS b2b, h.TOT_NET_AMT AS bill_amt,
                   CASE h.VOU_TYPE WHEN 'SLBL' THEN 'sales' WHEN 'PRBL' THEN 'purchase' WHEN 'SLBLR' THEN 'salesreturn'
                       WHEN 'CRNT' THEN 'creditnote' WHEN 'PRBLR' THEN 'purchasereturn' ELSE 'debitnote' END
                       || '?entryid=' || h.ID AS link,
                   d.QTY1, d.QTY2, d.AMOUNT, d.ADD_AMT, d.LESS_AMT,
                   COALESCE(d.AMOUNT, 0) + COALESCE(d.ADD_AMT, 0) - COALESCE(d.LESS_AMT, 0) AS taxable,
                   d.TAX1_AMT, d.TAX2_AMT, d.TAX3_AMT, d.TAX4_AMT, d.TAX5_AMT,
                   COALESCE(d.TAX1_AMT, 0) + COALESCE(d.TAX2_AMT, 0) + COALESCE(d.TAX3_AMT, 0)
                       + COALESCE(d.TAX4_AMT, 0) + COALESCE(d.TAX5_AMT, 0) AS tax_tot, d.NET_AMOUNT
            FROM %1$I.T_%2$s h
            JOIN %1$I.T_%2$s_DET d ON d.%2$s_ID = h.ID
            LEFT JOIN %1$I.M_ACCOUNT bk ON bk.ID = h.BOOK_ID
            LEFT JOIN %1$I.M_ACCOUNT pa ON pa.ID = h.%3$s
            LEFT JOIN %1$I.M_STATE st ON st.ID = pa.STATE_ID
            LEFT JOIN %1$I.M_ITEM i ON i.ID = d.ITEM_ID
            LEFT JOIN %1$I.M_ITEM_GROUP g ON g.ID = i.GROUP_ID
            LEFT JOIN %1$I.M_UOM u ON u.ID = i.UNIT_ID
            LEFT JOIN %1$I.M_GST_UQC q ON q.ID = u.UQC_ID
            CROSS JOIN LATERAL (SELECT COALESCE(d.TAX1_PER, 0) + COALESCE(d.TAX2_PER, 0) + COALESCE(d.TAX3_PER, 0) AS per) r
            LEFT JOIN LATERAL (SELECT x.ID, x.NAME FROM COMPANY.M_TAX x WHERE x.GST_NON = 'G' AND x.RATE = r.per
                               ORDER BY x.ROW_NO LIMIT 1) t ON TRUE
            WHERE h.VOU_TYPE = ANY ($1) AND COALESCE(h.IS_OPEN, 0) = 0
              AND (COALESCE($2, 0) = 0 OR t.ID = $2)
              AND ($3 IS NULL OR h.BOOK_ID = ANY (string_to_array($3, ',')::integer[]))
              AND (COALESCE($4, 0) = 0 OR EXTRACT(MONTH FROM h.TRANS_DATE) = $4))
        SELECT %5$s, %6$s, %7$s, 'N', 'Regular', 'OE', %8$s
        FROM l GROUP BY %4$s ORDER BY %4$s
    $q$, schema, doc, party, keys,
        CASE p_view
            WHEN 1 THEN 'mnth, NULL, NULL, NULL, NULL, state, CASE WHEN bool_and(b2b) THEN MAX(gst) END, NULL, NULL, SUM(QTY1)::integer, SUM(QTY2), NULL, tax, per, NULL'
            WHEN 2 THEN 'mnth, book, party, no, dt, state, gst, hsn, NULL, SUM(QTY1)::integer, SUM(QTY2), cat, tax, per, CASE WHEN gst IS NULL THEN ''B2C'' ELSE ''B2B'' END'
            ELSE 'NULL, NULL, NULL, NULL, NULL, NULL, MAX(gst), hsn, uqc, SUM(QTY1)::integer, SUM(QTY2), cat, tax, per, CASE WHEN b2b THEN ''B2B'' ELSE ''B2C'' END' END,
        format(amt, 'b2b'), format(amt, 'NOT b2b'),
        CASE WHEN p_view = 2 THEN 'link' ELSE 'NULL' END)
    USING vou, p_tax, p_books, p_month;
END
$$;

-- CREATE_PUR_BILL_BY_CHLN book, from, to: a purchase bill (by challan) for each challan of the
-- book dated in the range that no bill holds yet, with its lines at the challans' present rates
-- and amounts; the challan lines are then billed (IS_ACTIVE 0), and each bill is posted.
CREATE OR REPLACE FUNCTION @YEAR.CREATE_PUR_BILL_BY_CHLN(p_book integer, p_from date, p_to date)
    RETURNS void LANGUAGE plpgsql AS $$
DECLARE
    c record;
    bill integer;
BEGIN
    FOR c IN SELECT * FROM @YEAR.T_PUR_CHLN h
             WHERE h.BOOK_ID = p_book AND h.TRANS_DATE BETWEEN p_from AND p_to
               AND NOT EXISTS (SELECT 1 FROM @YEAR.T_PUR_BILL_DET b WHERE b.PUR_CHLN_ID = h.ID)
             ORDER BY h.TRANS_DATE, h.TRANS_NO
    LOOP
        bill := nextval('@YEAR.TRANS_ID');
        INSERT INTO @YEAR.T_PUR_BILL (ID, BASE_BY, PAY_TYPE, TRANS_DATE, TRANS_CHR, TRANS_NO, PUR_CHLN_NO, BOOK_ID,
            SUPPLIER_ID, DELIVERY_ID, DEPARTMENT_ID, AGENT_ID, DUE_DAYS, REMARKS, TOT_QTY1, TOT_QTY2, TOT_QTY3,
            AVG_RATE, TOT_AMT, TOT_TAX1, TOT_TAX2, TOT_TAX3, TOT_TAX4, TOT_TAX5, TOT_ADD, TOT_LESS, TOT_NET_AMT,
            TRANSPORT_ID, TRANS_LR_NO, TRANS_LR_DATE, DRIVER_NAME, VEHICLE_NO, E_BILL_NO, E_BILL_DATE, VOU_TYPE,
            ENTRY_DATE, IS_OPEN)
        SELECT bill, 3, c.PAY_TYPE, c.TRANS_DATE, c.TRANS_CHR,
               (SELECT COALESCE(MAX(b.TRANS_NO), 0) + 1 FROM @YEAR.T_PUR_BILL b WHERE b.VOU_TYPE = 'PRBL' AND b.BOOK_ID = p_book),
               c.TRANS_NO::text, p_book, c.SUPPLIER_ID, c.DELIVERY_ID, c.DEPARTMENT_ID, c.AGENT_ID, c.DUE_DAYS,
               c.REMARKS, c.TOT_QTY1, c.TOT_QTY2, c.TOT_QTY3, c.AVG_RATE, c.TOT_AMT, c.TOT_TAX1, c.TOT_TAX2,
               c.TOT_TAX3, c.TOT_TAX4, c.TOT_TAX5, c.TOT_ADD, c.TOT_LESS, c.TOT_NET_AMT, c.TRANSPORT_ID,
               c.TRANS_LR_NO, c.TRANS_LR_DATE, c.DRIVER_NAME, c.VEHICLE_NO, c.E_BILL_NO, c.E_BILL_DATE, 'PRBL',
               LOCALTIMESTAMP, 0;
        INSERT INTO @YEAR.T_PUR_BILL_DET (ID, PUR_BILL_ID, PUR_CHLN_DET_ID, PUR_CHLN_ID, PUR_CHLN_NO, PUR_ORDR_DET_ID,
            PUR_ORDR_ID, PUR_ORDR_NO, SR_NO, ITEM_GRP_ID, ITEM_ID, ITEM2_ID, QTY1, QTY2, QTY3, RATE, RATE_ON, AMOUNT,
            ITEM_BATCH_NO, ITEM_SERIAL_NO, MFG_DATE, EXP_DATE, ITEM_COMP_ID, ADD_PER, ADD_AMT, LESS_PER, LESS_AMT,
            TAX1_PER, TAX1_AMT, TAX2_PER, TAX2_AMT, TAX3_PER, TAX3_AMT, TAX4_PER, TAX4_AMT, TAX5_PER, TAX5_AMT,
            NET_AMOUNT)
        SELECT nextval('@YEAR.TRANS_ID'), bill, d.ID, c.ID, c.TRANS_NO || ' (' || d.SR_NO || ')', d.PUR_ORDR_DET_ID,
               d.PUR_ORDR_ID, d.PUR_ORDR_NO, d.SR_NO, d.ITEM_GRP_ID, d.ITEM_ID, d.ITEM2_ID, d.QTY1, d.QTY2, d.QTY3,
               d.RATE, d.RATE_ON, d.AMOUNT, d.ITEM_BATCH_NO, d.ITEM_SERIAL_NO, d.MFG_DATE, d.EXP_DATE, d.ITEM_COMP_ID,
               d.ADD_PER, d.ADD_AMT, d.LESS_PER, d.LESS_AMT, d.TAX1_PER, d.TAX1_AMT, d.TAX2_PER, d.TAX2_AMT,
               d.TAX3_PER, d.TAX3_AMT, d.TAX4_PER, d.TAX4_AMT, d.TAX5_PER, d.TAX5_AMT, d.NET_AMOUNT
        FROM @YEAR.T_PUR_CHLN_DET d WHERE d.PUR_CHLN_ID = c.ID ORDER BY d.SR_NO;
        UPDATE @YEAR.T_PUR_CHLN_DET SET IS_ACTIVE = 0 WHERE PUR_CHLN_ID = c.ID;
        PERFORM @YEAR.UPDATE_PUR_JRNL('PRBL', bill);
        PERFORM @YEAR.UPDATE_PUR_JRNL_BI(bill, 0, 'PRBL');
    END LOOP;
END
$$;
