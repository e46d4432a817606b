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
