/*
 * Builds SQL text whose syntax depends on the DBMS of the connection it is given: SELECT-all and
 * CREATE TABLE statements, and the identifier quote characters. Every table and column name goes
 * through EncapsulateName, which wraps it in that DBMS's quote pair and doubles any closing quote
 * inside it. Column types come from GetDataType. The first column is always a VARCHAR(254) primary
 * key, and the others use a wide text type chosen per DBMS. DBDataProcessor passes QuotePrefix and
 * QuoteSuffix on to its DataManager, so the generated statements and the data layer quote names
 * the same way.
 */
using System;
using API = NationalInstruments.TestStand.Interop.API;
using TSUtils = NationalInstruments.TestStand.TSUtils;
using Microsoft.Win32;
using NationalInstruments.TestStand.PropertyLoader.AldeLor;
namespace NationalInstruments.TestStand.PropertyLoader
{
	/// <summary>
    /// This class is responsible for creating the query string that gets executed before accessing the database.
    /// Queries will have different syntax depending on the DBMS being used. This class takes this into account.
	/// </summary>
	public class DBQueryGenerator
    {
        /// <summary>
        /// Cached from the connection at construction and used by GetDataType and EncapsulateName.
        /// QuotePrefix and QuoteSuffix read mDatabaseConnection.Database on each call instead.
        /// </summary>
        private DBMSTypes mDBMSType;		// The type of DBMS begin accessed

        #region Constants
        private DatabaseConnection mDatabaseConnection;
        /// <summary>
        /// Access and SQL Server use square brackets, MySQL uses backticks, and Oracle, Sybase and
        /// any other DBMS use double quotes.
        /// </summary>
        internal const char EncapsulateAccessSQLServerStart = '[';
        internal const char EncapsulateAccessSQLServerEnd   = ']';
        internal const char EncapsulateMySQL                = '`';
        internal const char EncapsulateOracleSybase         = '\"';
        internal const char EncapsulateEscapeCharacter = '\\';


        /// <summary>
        /// These constants contain all the SQL keywords used.
        /// </summary>
        internal const string SQLSelect          = "SELECT";
        internal const string SQLFrom            = " FROM ";
        internal const string SQLInsert          = "INSERT";
        internal const string SQLInto            = " INTO ";
        internal const string SQLValues          = "VALUES (";
        internal const string SQLCounter         = "COUNTER";
        internal const string SQLPrimaryKey      = " PRIMARY KEY";
        internal const string SQLCreateProcedure = "CREATE PROCEDURE ";
        internal const string SQLDropProcedure   = "DROP PROCEDURE ";
        internal const string SQLCreate          = "CREATE";
        internal const string SQLClear           = "CLEAR ";
        internal const string SQLDrop            = "DROP ";
        internal const string SQLDeleteFrom      = "DELETE FROM ";
        internal const string SQLWhere           = "WHERE ";
        internal const string SQLOrderBy         = "ORDER BY ";
        internal const string SQLUpdate          = "UPDATE ";
        internal const string SQLSet             = " SET ";
        internal const string Table              = " TABLE ";
        #endregion

        internal DBQueryGenerator(DatabaseConnection connection)
        {
            mDatabaseConnection = connection;
            mDBMSType = mDatabaseConnection.Database;
        }

        #region SQL Statements

        /// <summary>
        /// Each part goes on its own line. For table Aliases on SQL Server the parts are "SELECT",
        /// "*", " FROM " and "[Aliases]", each followed by a newline.
        /// </summary>
        internal string BuildSelectTableSQLStatement(string tableName)
        {
            String SQLStatement = null;
            SQLStatement = "SELECT" + '\t' + Environment.NewLine +
                        "*" + Environment.NewLine +
                        SQLFrom + Environment.NewLine +
                        EncapsulateName(tableName) + Environment.NewLine;
            return SQLStatement;
        }

        /// <summary>
        /// For table T with columns {"Name","Value"} on MySQL, each column adds its quoted name, a
        /// tab, its type and ",\n". This gives `Name`\tVARCHAR(254) NOT NULL PRIMARY KEY, and then
        /// `Value`\t VARCHAR(8000) NOT NULL, before the trim and the closing parenthesis.
        /// </summary>
        internal string BuildCreateTableSQLStatement(string tableName, string[] columnNames)
        {
            String SQLStatement = "CREATE  TABLE  " + EncapsulateName(tableName) + Environment.NewLine + " (" + Environment.NewLine;
            for (int columnIndex = 0; columnIndex < columnNames.Length; columnIndex++)
            {
                SQLStatement += EncapsulateName(columnNames[columnIndex]) + "\t";
                SQLStatement += CreateColumnTypeDefinition(columnIndex) + "," + Environment.NewLine;
            }
            // Remove drops everything from the last comma onward, which is that comma and the
            // newline after it, since the index is Length minus the comma minus the newline
            // length.
            SQLStatement = SQLStatement.Remove(SQLStatement.Length - 1 - Environment.NewLine.Length);    // remove the "," from the end of the column
            SQLStatement = SQLStatement + Environment.NewLine + ")";        // close the parenthesis of the columns part of the table creation SQL statement
            return SQLStatement;
        }

        /// <summary>
        /// Only column 0 becomes the primary key. Every column, the key included, is declared NOT
        /// NULL.
        /// </summary>
        private string CreateColumnTypeDefinition(int columnIndex)
        {
            String columnType = GetDataType(columnIndex);
            if (columnIndex == 0)
            {
                columnType += " NOT NULL PRIMARY KEY";
            }
            else
            {
                columnType += " NOT NULL";
            }
            return columnType;
        }

        #endregion SQL Statements

        #region Private and Internal Methods
        /// <summary>
        /// Column 0 is VARCHAR(254) on every DBMS. Other columns get LONGTEXT on Access,
        /// VARCHAR(8000) on MySQL, SQL Server and unlisted DBMS types, VARCHAR(32767) on Sybase and
        /// VARCHAR2(4000) on Oracle. The leading space sits after the tab separator in the CREATE
        /// statement.
        /// </summary>
        private string GetDataType(int columnIndex)
        {
            String columnType = "";
            if (columnIndex == 0)
            {
                columnType = "VARCHAR(254)";
            }
            else
            {
                switch (mDBMSType)
                {
                    case DBMSTypes.DBMSTypes_Access:
                        columnType = " LONGTEXT";
                        break;
                    case DBMSTypes.DBMSTypes_MySQL:
                        columnType = " VARCHAR(8000)";
                        break;
                    case DBMSTypes.DBMSTypes_SQLServer:
                    default:
                        columnType = " VARCHAR(8000)";
                        break;
                    case DBMSTypes.DBMSTypes_Sybase:
                        columnType = " VARCHAR(32767)";
                        break;
                    case DBMSTypes.DBMSTypes_Oracle:
                        columnType = " VARCHAR2(4000)";
                        break;
                }
            }
            return columnType;
        }

        /// <summary>
        /// Escapes only the closing character of the pair. On SQL Server, a]b becomes [a]]b]; on
        /// MySQL, a`b becomes `a``b`; on Oracle, a"b becomes "a""b".
        /// </summary>
        private string EncapsulateName(String columnName)
        {
            String encapsulatedString = "";
            switch (mDBMSType)
            {
                case DBMSTypes.DBMSTypes_Access:
                case DBMSTypes.DBMSTypes_SQLServer:
                    encapsulatedString = EncapsulateAccessSQLServerStart + EscapeName(columnName, EncapsulateAccessSQLServerEnd) + EncapsulateAccessSQLServerEnd;
                    break;

                case DBMSTypes.DBMSTypes_MySQL:
                    encapsulatedString = EncapsulateMySQL + EscapeName(columnName, EncapsulateMySQL) + EncapsulateMySQL;
                    break;

                case DBMSTypes.DBMSTypes_Oracle:
                case DBMSTypes.DBMSTypes_Sybase:
                default:
                    encapsulatedString = EncapsulateOracleSybase + EscapeName(columnName, EncapsulateOracleSybase) + EncapsulateOracleSybase;
                    break;
            }
            return encapsulatedString;
        }

        // Doubles the closing quote character so that a name cannot end its quoted identifier early.
        private static string EscapeName(String name, char endCharacter)
        {
            // A null name comes back as null, so EncapsulateName yields just the two quote
            // characters.
            if (name == null)
            {
                return name;
            }
            string end = endCharacter.ToString();
            return name.Replace(end, end + end);
        }

		/// <summary>
		/// Returns the same opening characters that EncapsulateName uses for each DBMS, with a
		/// double quote for any DBMS not listed.
		/// </summary>
		internal string QuotePrefix
		{
			get
			{
				switch(mDatabaseConnection.Database)
				{
					case DBMSTypes.DBMSTypes_Access:
					case DBMSTypes.DBMSTypes_SQLServer:
						return EncapsulateAccessSQLServerStart.ToString();
					case DBMSTypes.DBMSTypes_Oracle:
					case DBMSTypes.DBMSTypes_Sybase:
						return EncapsulateOracleSybase.ToString();
					case DBMSTypes.DBMSTypes_MySQL:
						return EncapsulateMySQL.ToString();
                    default:
                        return "\"";
				}
			}
		}

		internal string QuoteSuffix
		{
			get
			{
				switch(mDatabaseConnection.Database)
				{
					case DBMSTypes.DBMSTypes_Access:
					case DBMSTypes.DBMSTypes_SQLServer:
						return EncapsulateAccessSQLServerEnd.ToString();
					case DBMSTypes.DBMSTypes_Oracle:
					case DBMSTypes.DBMSTypes_Sybase:
						return EncapsulateOracleSybase.ToString();
					case DBMSTypes.DBMSTypes_MySQL:
						return EncapsulateMySQL.ToString();
                    default:
                        return "\"";
				}
			}
		}

        #endregion
    }
}
