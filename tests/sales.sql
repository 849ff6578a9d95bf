-- Test data: the login sa and the database Sales, whose objects share the keyword "price".
DO $$ BEGIN
	IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'sa') THEN CREATE ROLE sa LOGIN SUPERUSER; END IF;
END $$;
DROP SCHEMA IF EXISTS sys, "INFORMATION_SCHEMA" CASCADE; -- the stand-in makes its catalog anew
ALTER ROLE sa PASSWORD 'Sales-2026';
DROP DATABASE IF EXISTS "Sales" WITH (FORCE);
CREATE DATABASE "Sales" OWNER sa;
\connect "Sales"
CREATE SCHEMA dbo;
CREATE SCHEMA report;
CREATE TABLE dbo.Product (ProductId int PRIMARY KEY, Name text, ListPrice numeric CHECK (ListPrice >= 0), Note text DEFAULT 'price on request');
CREATE TABLE dbo.OrderLine (LineId int PRIMARY KEY, ProductId int REFERENCES dbo.Product, Quantity int, UnitPrice numeric);
CREATE VIEW report.ProductList AS SELECT Name, ListPrice FROM dbo.Product;
CREATE FUNCTION dbo.LineTotal(qty int, price numeric) RETURNS numeric LANGUAGE sql AS 'SELECT qty * price';
CREATE PROCEDURE dbo.RaisePrices(pct numeric) LANGUAGE sql AS 'UPDATE dbo.Product SET ListPrice = ListPrice * (1 + pct / 100)';
CREATE FUNCTION dbo.FillUnitPrice() RETURNS trigger LANGUAGE plpgsql AS
	'BEGIN NEW.UnitPrice := (SELECT ListPrice FROM dbo.Product WHERE ProductId = NEW.ProductId); RETURN NEW; END';
CREATE TRIGGER trgOrderLinePrice BEFORE INSERT ON dbo.OrderLine FOR EACH ROW EXECUTE FUNCTION dbo.FillUnitPrice();
