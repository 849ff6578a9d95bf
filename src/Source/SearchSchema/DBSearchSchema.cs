/*
 * Searches one SQL Server database's schema for a keyword, matching object names, table column
 * names and the stored text of object definitions. Every query returns the same four columns
 * (_TYPE, _SCHEMA, _NAME, _CONTENT), so Search can put all matches into one table named "RESULTS".
 * One connection string builder is shared by all methods. ChangeDatabase and Search both change
 * its InitialCatalog, so later calls run against whichever database was set last.
 */
using System.Data;
using System.Data.SqlClient;

namespace SearchSchema
{
	/// <summary>
    /// Database Search Support Class
	/// </summary>
	internal class DBSearchSchema
	{
		#region SQL Constants

		//SQL to search object name first
		private static readonly string SEARCH_OBJECTS =
"SELECT " +
    "CASE WHEN (o.type='P' OR o.type='RF') THEN 'SP' " +
    "WHEN o.type='V' THEN 'View' " +
    "WHEN o.type='TR' THEN 'Trigger' " +
    "WHEN o.type='D' THEN 'Default' " +
    "WHEN (o.type='IF' OR o.type='TF' OR o.type='FN') THEN 'Function' " +
    "WHEN o.type='X' THEN 'XP' " +
    "WHEN o.type='C' THEN 'Check' " +
    "WHEN o.type='U' THEN 'Table' " +
    "WHEN o.type='F' THEN 'FK' " +
    "ELSE o.type END AS _TYPE,  " +
    "SCHEMA_NAME(o.uid) AS _SCHEMA, " +
    "OBJECT_NAME(o.id) AS _NAME, " +
    "'' AS _CONTENT " +
" FROM sysobjects o " +
" WHERE o.name LIKE '%' + @keyword + '%' AND o.type <> 'S' " +
" AND o.name NOT IN ('sysdiagrams', 'fn_diagramobjects', 'sp_alterdiagram', 'sp_creatediagram', 'sp_dropdiagram', 'sp_helpdiagramdefinition', 'sp_helpdiagrams', 'sp_renamediagram', 'sp_upgraddiagrams', 'sysdiagrams') ";

		//search in table
		private static readonly string SEARCH_TABLE =
"SELECT " +
    "'Table' AS _TYPE, " +
    "c.TABLE_SCHEMA AS _SCHEMA, " +
    "c.TABLE_NAME AS _NAME, " +
    "COLUMN_NAME AS _CONTENT " +
" FROM INFORMATION_SCHEMA.COLUMNS c, INFORMATION_SCHEMA.TABLES t " +
" WHERE t.TABLE_CATALOG = c.TABLE_CATALOG " +
" AND t.TABLE_SCHEMA = c.TABLE_SCHEMA " +
" AND t.TABLE_NAME = c.TABLE_NAME " +
" AND t.TABLE_TYPE <> 'VIEW' " +
" AND t.TABLE_NAME <> 'sysdiagrams' " +
" AND c.COLUMN_NAME LIKE '%' + @keyword + '%'";

		//search in SP, View, function
		private static readonly string SEARCH_DEFINITION =
"SELECT " +
    "CASE WHEN (o.type='P' OR o.type='RF') THEN 'SP' " +
    "WHEN o.type='V' THEN 'View' " +
    "WHEN o.type='TR' THEN 'Trigger' " +
    "WHEN o.type='D' THEN 'Default' " +
    "WHEN (o.type='IF' OR o.type='TF' OR o.type='FN') THEN 'Function' " +
    "WHEN o.type='X' THEN 'XP' " +
    "WHEN o.type='C' THEN 'Check' " +
    "WHEN o.type='U' THEN 'Table(CompuCol)' " +
    "ELSE o.type END AS _TYPE,  " +
    "SCHEMA_NAME(o.uid) AS _SCHEMA, " +
    "OBJECT_NAME(o.id) AS _NAME, " +
    "c.text AS _CONTENT " +
" FROM syscomments c INNER JOIN sysobjects o ON c.id = o.id " +
" WHERE c.text LIKE '%' + @keyword + '%' " +
" AND c.encrypted = 0 " +
" AND o.name NOT IN ('fn_diagramobjects', 'sp_alterdiagram', 'sp_creatediagram', 'sp_dropdiagram', 'sp_helpdiagramdefinition', 'sp_helpdiagrams', 'sp_renamediagram', 'sp_upgraddiagrams', 'sysdiagrams') ";

		#endregion

		/// <summary>
		/// The caller's builder is stored by reference and not copied, so changes to InitialCatalog
		/// here also show up in the caller's object.
		/// </summary>
		public DBSearchSchema(SqlConnectionStringBuilder connBuilder)
		{
			this.sqlConnectionStringBuilder = connBuilder;
		}

		public void ChangeDatabase(string databaseName)
		{
			// This affects only connections opened after the call, because each method builds its
			// connection string when it runs.
			this.sqlConnectionStringBuilder.InitialCatalog = databaseName;
		}

		public string[] GetDatabaseNames()
		{
			// sys.databases lists the databases on the whole server, so the result does not depend
			// on the current InitialCatalog.
			string sql = "select name from sys.databases";
			DataSet ds = GetData(sql);
			// The array has one slot per returned row, filled from the first column in row order.
			string[] dbNames = new string[ds.Tables[0].Rows.Count];
			for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
			{
				dbNames[i] = ds.Tables[0].Rows[i][0].ToString();
			}
			return dbNames;
		}

		/// <summary>
		/// Shared connection settings. InitialCatalog is the only property these methods change.
		/// </summary>
		private SqlConnectionStringBuilder sqlConnectionStringBuilder;

		public DataSet Search(string databaseName, string keyword, bool searchObjectNames)
		{
			DataSet dsResult = new DataSet();
			// The catalog switch persists after Search returns, as if ChangeDatabase had been
			// called.
			sqlConnectionStringBuilder.InitialCatalog = databaseName;
			// A null keyword becomes empty, and LIKE '%%' then matches every row the filters
			// allow.
			string keywordValue = keyword ?? string.Empty;

			SqlDataAdapter adapter;
			// The connection is never opened here. Each Fill opens it if it is closed and closes
			// it afterward.
			using (SqlConnection conn = new SqlConnection(sqlConnectionStringBuilder.ConnectionString))
			{
				if (searchObjectNames)
				{
					adapter = new SqlDataAdapter(SEARCH_OBJECTS, conn);
					adapter.SelectCommand.Parameters.AddWithValue("@keyword", keywordValue);
					// When the flag is set, name matches go into RESULTS first, ahead of column
					// and definition matches.
					adapter.Fill(dsResult, "RESULTS");
				}

				adapter = new SqlDataAdapter(SEARCH_TABLE, conn);
				adapter.SelectCommand.Parameters.AddWithValue("@keyword", keywordValue);
				// Filling the same table name appends rows to it, because all three queries share
				// column names.
				adapter.Fill(dsResult, "RESULTS");

				adapter = new SqlDataAdapter(SEARCH_DEFINITION, conn);
				adapter.SelectCommand.Parameters.AddWithValue("@keyword", keywordValue);
				// The same object can appear several times, once for its name and once for each
				// syscomments row whose text matches.
				adapter.Fill(dsResult, "RESULTS");
			}
			return dsResult;
		}

		private DataSet GetData(string sql)
		{
			DataSet ds = new DataSet();
			using (SqlConnection conn = new SqlConnection(sqlConnectionStringBuilder.ConnectionString))
			{
				conn.Open();
				SqlCommand sqlCommand = new SqlCommand(sql, conn);
				SqlDataAdapter adapter = new SqlDataAdapter(sqlCommand);
				// Without a table name, Fill creates a table named "Table", which GetDatabaseNames
				// reads as Tables[0].
				adapter.Fill(ds);
			}
			return ds;
		}
	}
}
