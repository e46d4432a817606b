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

-- SYNC_ITEM_JRNL doc, id: brings the stock of a document's items up to date. doc names the
-- document's tables (PUR_BILL: T_PUR_BILL_DET, whose lines point at PUR_BILL_ID). The items it
-- held before (T_ITEM_JRNL) and those it holds now, the second item of a line too, are
-- rebalanced; then the journal holds the current ones. A deleted document holds none.
CREATE OR REPLACE FUNCTION @YEAR.SYNC_ITEM_JRNL(p_doc text, p_id integer)
    RETURNS void LANGUAGE plpgsql AS $$
DECLARE
    r record;
    lines text := format('SELECT ITEM_ID, ITEM_COMP_ID, ITEM_BATCH_NO FROM @YEAR.T_%1$s_DET WHERE %1$s_ID = $1
                          UNION SELECT ITEM2_ID, NULL, NULL FROM @YEAR.T_%1$s_DET WHERE %1$s_ID = $1 AND ITEM2_ID > 0', p_doc);
BEGIN
    FOR r IN EXECUTE 'SELECT DISTINCT ITEM_ID, COALESCE(ITEM_COMP_ID, 0) AS COMP, COALESCE(ITEM_BATCH_NO, '''') AS BATCH FROM ('
                     || lines || ' UNION SELECT ITEM_ID, ITEM_COMP_ID, ITEM_BATCH_NO FROM @YEAR.T_ITEM_JRNL WHERE DOC_TYPE = $2 AND DOC_ID = $1) k'
        USING p_id, p_doc
    LOOP
        PERFORM @YEAR.UPDATE_ITEM_STK_BAL(r.ITEM_ID, r.COMP, r.BATCH);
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
-- '-' row with a minus amount. Addresses, GST numbers and the company's own details live outside
-- this module and stay empty.
CREATE OR REPLACE FUNCTION @YEAR.PRINT_DOC(p_doc text, p_party text, p_pay_list text, p_ids text)
    RETURNS SETOF @YEAR.BILL_PRINT LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY EXECUTE format($q$
        SELECT h.ID, to_char(h.TRANS_DATE, 'DD-MM-YYYY'), h.TRANS_CHR::text, h.TRANS_NO::text, h.DUE_DAYS::integer,
               ag.ACC_NAME::text, pt.STD_VALUE::text,
               pa.ACC_NAME::text, NULL, NULL, par.AREA_NAME::text, NULL, NULL, NULL, NULL, NULL,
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
