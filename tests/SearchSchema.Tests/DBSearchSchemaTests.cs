/*
 * xUnit tests of DBSearchSchema against a server that holds a Sales database. Each test makes a
 * new instance for the local server with login sa. The tests check the database list, the error
 * number given for a wrong password, and the RESULTS table that Search fills for a keyword. Rows
 * are compared as sorted "type schema.name" strings.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Xunit;

namespace SearchSchema.Tests
{
    // Runs on the SQL Server stand-in with the test data of tests/sales.sql, as tests/run starts them.
    public class DBSearchSchemaTests
    {
        /// <summary>
        /// MainFormTests also types this into the Connector dialog, so both test classes log in
        /// with the same password.
        /// </summary>
        internal const string Password = "Sales-2026";

        static DBSearchSchema Connect(string password)
        {
            return new DBSearchSchema(new SqlConnectionStringBuilder { DataSource = "(local)", UserID = "sa", Password = password });
        }

        // Type, schema and name of each row, sorted
        static string[] Found(DataTable table, Func<DataRow, bool> where)
        {
            // Rows are turned into strings such as "Function dbo.linetotal". Ordinal sorting keeps
            // the expected arrays independent of culture.
            return table.Rows.Cast<DataRow>().Where(where).Select(r => r["_TYPE"] + " " + r["_SCHEMA"] + "." + r["_NAME"]).OrderBy(s => s, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void GetDatabaseNamesListsTheServersDatabases()
        {
            Assert.Contains("Sales", Connect(Password).GetDatabaseNames());
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            SqlException error = Assert.Throws<SqlException>(() => Connect("wrong").GetDatabaseNames());
            // 18456 is the error number the server sends when login fails, and SqlException.Number
            // exposes it.
            Assert.Equal(18456, error.Number);
        }

        [Fact]
        public void SearchFindsKeywordInColumnsAndDefinitions()
        {
            // The keyword is searched for in upper case, but every _CONTENT is checked in lower
            // case, so this test expects matching to ignore case.
            DataTable table = Connect(Password).Search("Sales", "PRICE", false).Tables["RESULTS"];

            Assert.Equal(new[] { "Check dbo.product_listprice_check", "Default dbo.DF_product_note", "Function dbo.fillunitprice", "Function dbo.linetotal",
                "SP dbo.raiseprices", "Table dbo.orderline", "Table dbo.product", "Trigger dbo.trgorderlineprice", "View report.productlist" }, Found(table, r => true));
            Assert.All(table.Rows.Cast<DataRow>(), r => Assert.Contains("price", r["_CONTENT"].ToString().ToLowerInvariant()));
        }

        [Fact]
        public void SearchAddsObjectNameRowsOnlyWhenAsked()
        {
            DBSearchSchema search = Connect(Password);

            // With false, no row may have an empty _CONTENT. With true, the four extra rows with
            // empty _CONTENT are the objects whose own names contain the keyword.
            Assert.Empty(Found(search.Search("Sales", "price", false).Tables["RESULTS"], r => r["_CONTENT"].ToString() == ""));
            Assert.Equal(new[] { "Check dbo.product_listprice_check", "Function dbo.fillunitprice", "SP dbo.raiseprices", "Trigger dbo.trgorderlineprice" },
                Found(search.Search("Sales", "price", true).Tables["RESULTS"], r => r["_CONTENT"].ToString() == ""));
        }

        [Fact]
        public void SearchForKeywordFoundNowhereGivesEmptyResults()
        {
            // Even with object names searched, a keyword found nowhere gives a RESULTS table with
            // no rows, not a missing table.
            Assert.Empty(Connect(Password).Search("Sales", "nowhere", true).Tables["RESULTS"].Rows);
        }
    }
}
