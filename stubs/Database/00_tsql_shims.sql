-- Part of the SQL Server stand-in: what lets the module's T-SQL run on PostgreSQL as written.
-- Created once per database, in public; safe to run again.

DO $$
BEGIN
    -- Text compares as under SQL Server's default collation, without regard to case; text
    -- columns are of the domain vc.
    IF NOT EXISTS (SELECT 1 FROM pg_collation WHERE collname = 'ci') THEN
        CREATE COLLATION public.ci (provider = icu, locale = 'und-u-ks-level2', deterministic = false);
    END IF;
    IF NOT EXISTS (SELECT 1 FROM pg_type WHERE typname = 'vc') THEN
        CREATE DOMAIN public.vc AS varchar COLLATE public.ci;
    END IF;
    -- 'a' + 'b' joins text, and NULL + 'x' stays NULL (textcat is strict).
    IF NOT EXISTS (SELECT 1 FROM pg_operator
                   WHERE oprname = '+' AND oprleft = 'text'::regtype AND oprright = 'text'::regtype) THEN
        CREATE OPERATOR public.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
    END IF;
END
$$;

-- RTRIM of a number turns it into text.
CREATE OR REPLACE FUNCTION public.rtrim(numeric) RETURNS text
    LANGUAGE sql IMMUTABLE AS 'SELECT $1::text';

-- IDENT_CURRENT('schema.table'): the last identity value given out for the table, in any session.
CREATE OR REPLACE FUNCTION public.ident_current(tbl text) RETURNS numeric
    LANGUAGE plpgsql AS $$
DECLARE
    seq text := pg_get_serial_sequence(tbl, 'id');
    val numeric;
BEGIN
    IF seq IS NOT NULL THEN
        EXECUTE 'SELECT last_value FROM ' || seq INTO val;
    END IF;
    RETURN val;
END
$$;

-- MONTH(date): the month of a date.
CREATE OR REPLACE FUNCTION public.month(date) RETURNS integer
    LANGUAGE sql IMMUTABLE AS 'SELECT EXTRACT(MONTH FROM $1)::integer';

-- OBJECT_ID('schema.name'): an id of the table or other relation named, NULL when there is none.
CREATE OR REPLACE FUNCTION public.object_id(name text) RETURNS integer
    LANGUAGE sql STABLE AS 'SELECT (to_regclass(name)::oid::bigint & 2147483647)::integer';

-- DATEADD('day', n, date) (the stand-in quotes the unit): the date moved by n units.
CREATE OR REPLACE FUNCTION public.dateadd(unit text, n integer, d timestamp) RETURNS timestamp
    LANGUAGE sql IMMUTABLE AS 'SELECT d + n * (''1 '' || unit)::interval';

-- GETDATE(): now, without a time zone.
CREATE OR REPLACE FUNCTION public.getdate() RETURNS timestamp
    LANGUAGE sql STABLE AS 'SELECT LOCALTIMESTAMP';
