-- The fixed lists the pages read. Rows already there are kept; safe to run again.

INSERT INTO @YEAR.M_STD_LIST (LIST_NAME, STD_ID, STD_VALUE)
SELECT v.l, v.i, v.s
FROM (VALUES
    ('UNIT_TYPE', 1, 'Piece'), ('UNIT_TYPE', 2, 'Weight'), ('UNIT_TYPE', 3, 'Meter'),
    ('ITEM_USE_AS', 1, 'Stock Item'), ('ITEM_USE_AS', 2, 'Non-Stock Item'),
    ('SUPPLY_TYPE', 1, 'Goods'), ('SUPPLY_TYPE', 2, 'Services'),
    ('VEHICLE_TYPE', 1, 'Truck'), ('VEHICLE_TYPE', 2, 'Tempo'), ('VEHICLE_TYPE', 3, 'Van')
) AS v(l, i, s)
WHERE NOT EXISTS (SELECT 1 FROM @YEAR.M_STD_LIST x WHERE x.LIST_NAME = v.l AND x.STD_ID = v.i);

-- Pay types: NUM_VALUE is the account type of the parties paid that way (3 cash, 4 bank; on
-- credit, 2 suppliers or 1 customers).
INSERT INTO @YEAR.M_STD_LIST (LIST_NAME, STD_ID, STD_VALUE, NUM_VALUE)
SELECT v.l, v.i, v.s, v.n
FROM (VALUES
    ('PUR_PAY_TYPE', 1, 'Cash', 3), ('PUR_PAY_TYPE', 2, 'Bank', 4), ('PUR_PAY_TYPE', 3, 'Credit', 2),
    ('SAL_PAY_TYPE', 1, 'Cash', 3), ('SAL_PAY_TYPE', 2, 'Bank', 4), ('SAL_PAY_TYPE', 3, 'Credit', 1)
) AS v(l, i, s, n)
WHERE NOT EXISTS (SELECT 1 FROM @YEAR.M_STD_LIST x WHERE x.LIST_NAME = v.l AND x.STD_ID = v.i);

-- The taxes and add/less rows of each document page: 'D' rows are line columns (DB_FIELD_NAME
-- gives <F>_PER and <F>_AMT), 'M' rows the document's add/less rows, the first the round-off.
INSERT INTO @YEAR.M_TAX_SETUP (MENU_NAME, DB_FIELD_NAME, AL_BASE_FIELD, AL_CAPTION, AL_TYPE, AL_PER, AL_AMT, INDEX_NO, SHOW_IN)
SELECT m.menu, v.f, v.b, v.c, v.t, 0, 0, v.i, v.s
FROM (VALUES ('purchase'), ('sales'), ('purchasereturn'), ('salesreturn'), ('creditnote'), ('debitnote')) AS m(menu)
CROSS JOIN (VALUES
    ('TAX1', '', 'CGST', '+', 1, 'D'), ('TAX2', '', 'SGST', '+', 2, 'D'), ('TAX3', '', 'IGST', '+', 3, 'D'),
    ('ADLS1', 'TOT_NET_AMT', 'Round Off', '+', 4, 'M'), ('ADLS2', 'TOT_AMT', 'Freight', '+', 5, 'M'),
    ('ADLS3', 'TOT_AMT', 'Discount', '-', 6, 'M')
) AS v(f, b, c, t, i, s)
WHERE NOT EXISTS (SELECT 1 FROM @YEAR.M_TAX_SETUP x WHERE x.MENU_NAME = m.menu AND x.DB_FIELD_NAME = v.f);

-- How the documents print (the procedures are in 03_procedures.sql; the purchase challan always
-- prints through PRINT_PURCHASE_CHLN).
INSERT INTO @YEAR.M_PRINT_SETUP (MENU_NAME, SP_NAME, XLS_FILE_NAME, DIRECT_PRINT, NO_OF_COPY)
SELECT v.m, v.p, v.x, 0, 1
FROM (VALUES
    ('purchase', 'PRINT_PURCHASE_BILL', 'PurchaseBill.xlsx'),
    ('purchasechallan', 'PRINT_PURCHASE_CHLN', 'PurchaseChallan.xlsx'),
    ('purchasereturn', 'PRINT_SALE_BILL', 'PurchaseReturn.xlsx'),
    ('sales', 'PRINT_SALE_BILL', 'SalesBill.xlsx'),
    ('saleschallan', 'PRINT_SALE_CHLN', 'SalesChallan.xlsx'),
    ('debitnote', 'PRINT_SALE_BILL', 'DebitNote.xlsx')
) AS v(m, p, x)
WHERE NOT EXISTS (SELECT 1 FROM @YEAR.M_PRINT_SETUP x WHERE x.MENU_NAME = v.m);

-- GST unit quantity codes.
INSERT INTO @YEAR.M_GST_UQC (ID, UQC_CODE, QUANTITY_NAME, QUANTITY_TYPE)
SELECT v.* FROM (VALUES
    (1, 'BAG', 'BAGS', 'Measure'), (2, 'BAL', 'BALE', 'Measure'), (3, 'BDL', 'BUNDLES', 'Measure'),
    (4, 'BKL', 'BUCKLES', 'Measure'), (5, 'BOU', 'BILLION OF UNITS', 'Measure'),
    (6, 'BOX', 'BOX', 'Measure'), (7, 'BTL', 'BOTTLES', 'Measure'), (8, 'BUN', 'BUNCHES', 'Measure'),
    (9, 'CAN', 'CANS', 'Measure'), (10, 'CBM', 'CUBIC METERS', 'Volume'),
    (11, 'CCM', 'CUBIC CENTIMETERS', 'Volume'), (12, 'CMS', 'CENTIMETERS', 'Length'),
    (13, 'CTN', 'CARTONS', 'Measure'), (14, 'DOZ', 'DOZENS', 'Measure'), (15, 'DRM', 'DRUMS', 'Measure'),
    (16, 'GGK', 'GREAT GROSS', 'Measure'), (17, 'GMS', 'GRAMMES', 'Weight'), (18, 'GRS', 'GROSS', 'Measure'),
    (19, 'GYD', 'GROSS YARDS', 'Length'), (20, 'KGS', 'KILOGRAMS', 'Weight'),
    (21, 'KLR', 'KILOLITRE', 'Volume'), (22, 'KME', 'KILOMETRE', 'Length'), (23, 'LTR', 'LITRES', 'Volume'),
    (24, 'MLT', 'MILLILITRE', 'Volume'), (25, 'MTR', 'METERS', 'Length'), (26, 'MTS', 'METRIC TON', 'Weight'),
    (27, 'NOS', 'NUMBERS', 'Measure'), (28, 'OTH', 'OTHERS', 'Measure'), (29, 'PAC', 'PACKS', 'Measure'),
    (30, 'PCS', 'PIECES', 'Measure'), (31, 'PRS', 'PAIRS', 'Measure'), (32, 'QTL', 'QUINTAL', 'Weight'),
    (33, 'ROL', 'ROLLS', 'Measure'), (34, 'SET', 'SETS', 'Measure'), (35, 'SQF', 'SQUARE FEET', 'Area'),
    (36, 'SQM', 'SQUARE METERS', 'Area'), (37, 'SQY', 'SQUARE YARDS', 'Area'), (38, 'TBS', 'TABLETS', 'Measure'),
    (39, 'TGM', 'TEN GROSS', 'Measure'), (40, 'THD', 'THOUSANDS', 'Measure'), (41, 'TON', 'TONNES', 'Weight'),
    (42, 'TUB', 'TUBES', 'Measure'), (43, 'UGS', 'US GALLONS', 'Volume'), (44, 'UNT', 'UNITS', 'Measure'),
    (45, 'YDS', 'YARDS', 'Length')
) AS v(i, c, n, t)
WHERE NOT EXISTS (SELECT 1 FROM @YEAR.M_GST_UQC x WHERE x.ID = v.i);
