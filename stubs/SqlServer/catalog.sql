-- SQL Server's catalog as far as SearchSchema reads it, made from PostgreSQL's own (part of the SQL Server stand-in).
CREATE SCHEMA sys;
CREATE VIEW sys.databases AS SELECT datname::text AS name FROM pg_database WHERE NOT datistemplate;
CREATE VIEW sys.allobjects AS
SELECT c.oid AS id, c.relname::text AS name, CASE c.relkind WHEN 'v' THEN 'V' ELSE 'U' END AS type, c.relnamespace AS uid,
		CASE c.relkind WHEN 'v' THEN pg_get_viewdef(c.oid) END AS text
	FROM pg_class c WHERE c.relkind IN ('r', 'p', 'v')
UNION ALL SELECT p.oid, p.proname::text, CASE p.prokind WHEN 'p' THEN 'P' ELSE 'FN' END, p.pronamespace, pg_get_functiondef(p.oid)
	FROM pg_proc p WHERE p.prokind IN ('f', 'p')
UNION ALL SELECT t.oid, t.tgname::text, 'TR', c.relnamespace, pg_get_triggerdef(t.oid)
	FROM pg_trigger t JOIN pg_class c ON c.oid = t.tgrelid WHERE NOT t.tgisinternal
UNION ALL SELECT o.oid, o.conname::text, CASE o.contype WHEN 'f' THEN 'F' WHEN 'c' THEN 'C' WHEN 'p' THEN 'PK' ELSE 'UQ' END, o.connamespace,
		CASE o.contype WHEN 'c' THEN pg_get_constraintdef(o.oid) END
	FROM pg_constraint o WHERE o.contype IN ('f', 'c', 'p', 'u')
UNION ALL SELECT d.oid, 'DF_' || c.relname || '_' || a.attname, 'D', c.relnamespace, pg_get_expr(d.adbin, d.adrelid)
	FROM pg_attrdef d JOIN pg_class c ON c.oid = d.adrelid JOIN pg_attribute a ON a.attrelid = d.adrelid AND a.attnum = d.adnum;
CREATE VIEW sys.userschemas AS SELECT oid, nspname::text AS name FROM pg_namespace
	WHERE nspname !~ '^pg_' AND nspname NOT IN ('information_schema', 'INFORMATION_SCHEMA', 'sys');
CREATE VIEW sys.userobjects AS SELECT * FROM sys.allobjects WHERE uid IN (SELECT oid FROM sys.userschemas);
CREATE VIEW sys.sysobjects AS SELECT id, name, type, uid FROM sys.userobjects;
CREATE VIEW sys.syscomments AS SELECT id, text, 0 AS encrypted FROM sys.userobjects WHERE text IS NOT NULL;
CREATE FUNCTION sys.schema_name(oid) RETURNS text LANGUAGE sql STABLE AS 'SELECT nspname::text FROM pg_namespace WHERE oid = $1';
CREATE FUNCTION sys.object_name(oid) RETURNS text LANGUAGE sql STABLE AS 'SELECT name FROM sys.allobjects WHERE id = $1';
CREATE OPERATOR sys.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
CREATE SCHEMA "INFORMATION_SCHEMA";
CREATE VIEW "INFORMATION_SCHEMA".tables AS SELECT * FROM information_schema.tables
	WHERE table_schema IN (SELECT name FROM sys.userschemas);
CREATE VIEW "INFORMATION_SCHEMA".columns AS SELECT * FROM information_schema.columns
	WHERE table_schema IN (SELECT name FROM sys.userschemas);
