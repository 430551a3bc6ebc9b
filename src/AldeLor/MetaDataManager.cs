/*
 * Opens a connection from a connection string and answers schema questions about it without
 * depending on the provider. The constructor first rewrites an MSDASQL string (OLE DB over ODBC)
 * into ODBC form. It then picks the ODBC or OLE DB provider from the result, opens the connection
 * and identifies the database product, disposing the connection if identification fails. Schema
 * reads use GetSchema with a catalog and table restriction built from the connection's database
 * and TableName. The exception is MySQL column listings, which query information_schema directly.
 * Set TableName, or call DoesTableExist, before GetTable or GetColumns, because both filter by it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NationalInstruments.TestStand.Interop.API;
using System.Windows.Forms;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace NationalInstruments.TestStand.PropertyLoader.AldeLor
{
    /// <summary>
    /// Provide provider-independent access to meta data.
    /// </summary>
    internal class MetaDataManager : IDisposable
    {
        #region "       Constants           "
        // Used to determine the DB Engine
        internal const string SQLPROVIDER = "System.Data.SqlClient";
        /// <summary>
        /// Invariant provider names passed to DbProviderFactories.GetFactory.
        /// </summary>
        internal const string OLEDBPROVIDER = "System.Data.OleDb";
        internal const string ODBCPROVIDER = "System.Data.Odbc";
        const string OLEDB_ENUMERATOR_COLUMN_NAME = "SOURCES_NAME";
        /// <summary>
        /// Two positional ? placeholders: table name first, schema second, matching the parameter
        /// order in GetColumnsForMySQL.
        /// </summary>
        const string MYSQL_COLUMNSCHEMA_QUERY = "select TABLE_SCHEMA,TABLE_NAME,COLUMN_NAME,COLUMN_TYPE,DATA_TYPE, "
                                                + "NUMERIC_PRECISION, NUMERIC_SCALE, CHARACTER_MAXIMUM_LENGTH, IS_NULLABLE, ORDINAL_POSITION "
                                                + "from information_schema.COLUMNS where "
                                                + "TABLE_NAME=? and TABLE_SCHEMA=?;";

        const string ODBC_DATA_SOURCES = "ODBC Data Sources";
        const string ODBC_INI = "odbc.ini";
        #endregion
        #region "   Member variables    "
        /// <summary>
        /// Represents the db connection
        /// </summary>
        DbConnection mDbConnection;
        /// <summary>
        /// Represents the provider name as specified in the connection string
        /// </summary>
        string mProvider;
        /// <summary>
        /// Represents the connection name, if required, for error messages
        /// </summary>
        string mConnectionName;

        /// <summary>
        /// Used only to localize error messages through ErrorString.
        /// </summary>
        Engine mEngine;

        /// <summary>
        /// Filter shared by GetRestriction, GetColumnsForMySQL and DoesTableExist; null means no
        /// table filter in GetSchema.
        /// </summary>
        string mTableName;

        /// <summary>
        /// Set once in the constructor; GetColumns and GetColNameForLengthCol branch on it.
        /// </summary>
        DBMSTypes mDBMSTypes;

        #endregion
        #region "   Properties  "
        internal DbConnection DbConnection
        {
            get { return mDbConnection; }
        }

        internal string Provider
        {
            get { return mProvider; }
        }

        internal string TableName
        {
            get { return mTableName; }
            set
            {
                mTableName = value;
            }
        }

        internal DBMSTypes DatabaseType
        {
            get
            {
                return mDBMSTypes;
            }
        }

        internal Engine Engine
        {
            get
            {
                return mEngine;
            }
        }

        internal string ConnectionName
        {
            get { return mConnectionName; }
        }



        #endregion
        #region "   Methods             "
        /// <summary>
        /// Rewrites an MSDASQL connection string as an ODBC connection string
        /// </summary>
        /// <param name="connectionString">Connection string for the server producing meta data</param>
        void UpdateConnectionStringForMSDASQL(ref string connectionString)
        {
            // The plain builder only parses the input and extracts Extended Properties; the ODBC
            // builder assembles the output.
            OdbcConnectionStringBuilder outConnectionString = new OdbcConnectionStringBuilder();
            DbConnectionStringBuilder odbcConnectionString = new DbConnectionStringBuilder();
            try
            {

                // A malformed string throws ArgumentException here, which the catch turns into the
                // localized INVALID_CONNECTION_STRING message.
                odbcConnectionString.ConnectionString = connectionString;
                // Case-insensitive substring test anywhere in the string; strings without it pass
                // through unchanged.
                if (Regex.IsMatch(connectionString, "MSDASQL", RegexOptions.IgnoreCase))
                {
                    object val;
                    // Keywords inside Extended Properties, such as DSN=Parts, are appended after
                    // the remaining keywords and so become top-level keywords.
                    if (odbcConnectionString.TryGetValue("Extended Properties", out val))
                    {
                        //Remove extended properies, as we will be using ODBC
                        odbcConnectionString.Remove("Extended Properties");
                        //Content of extended properies, append them to last
                        outConnectionString.ConnectionString = odbcConnectionString.ConnectionString + ";" + val.ToString();
                    }
                    else
                    {
                        outConnectionString.ConnectionString = connectionString;
                    }


                    //Replace DataSource=<value> with DSN=<value> property
                    //For Excel, they are both different
                    object dsn;
                    if (outConnectionString.TryGetValue("Data Source", out dsn))
                    {
                        outConnectionString.Remove("Data Source");
                        outConnectionString.Add("DSN", dsn);
                    }

                    //Replace UserID -> Uid, password->Pwd
                    object uid;
                    if (outConnectionString.TryGetValue("UserID", out uid))
                    {
                        outConnectionString.Remove("UserID");
                        outConnectionString.Add("Uid", uid);
                    }
                    // Both spellings are checked, since either may appear in the input.
                    if (outConnectionString.TryGetValue("User Id", out uid))
                    {
                        outConnectionString.Remove("User Id");
                        outConnectionString.Add("Uid", uid);
                    }

                    object pwd;
                    if (outConnectionString.TryGetValue("Password", out pwd))
                    {
                        outConnectionString.Remove("Password");
                        outConnectionString.Add("Pwd", pwd);
                    }

                    // E.g. Provider=MSDASQL;Data Source=Parts;User Id=u;Password=p ends with
                    // DSN=Parts, Uid=u and Pwd=p, which DetermineProviderFromConnectionString then
                    // maps to ODBC through the DSN key.
                    connectionString = outConnectionString.ConnectionString;
                }
            }
            catch (ArgumentException)
            {
                string msg = ErrorString.GetErrorDescription(mEngine, "INVALID_CONNECTION_STRING");
                throw new ArgumentException (msg);
            }            
        }

        internal MetaDataManager(string connectionString, string connectionName, Engine engine)
        {
            mEngine = engine;
            // Runs before provider detection, because both detection and the connection use the
            // rewritten string.
            UpdateConnectionStringForMSDASQL(ref connectionString);
            
            mProvider = DetermineProviderFromConnectionString(connectionString);
            mConnectionName = connectionName;

            // The returned connection is already open, and this object owns it from here on.
            mDbConnection = GetDbConnection(connectionString, mProvider);
            string serverInformation = "";
            try
            {
                mDBMSTypes = GetDatabaseProduct(out serverInformation);
            }
            catch
            {
                // No object is returned to dispose: close the connection opened above.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Function to return an open connection for the given DbConnectionString and Provider
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="provider"></param>
        /// <returns></returns>
        internal static DbConnection GetDbConnection(string connectionString, string provider)
        {
            DbConnection dbConnection = null;
            // GetFactory throws if the invariant name is not registered.
            DbProviderFactory dbProviderFactory = DbProviderFactories.GetFactory(provider);
            dbConnection = dbProviderFactory.CreateConnection();
            dbConnection.ConnectionString = connectionString;
            // The caller receives an opened connection and is responsible for disposing it.
            dbConnection.Open();
            return dbConnection;
        }

        internal static string DetermineProviderFromConnectionString(string connectionString)
        {
            DbConnectionStringBuilder dbConnectionString = new DbConnectionStringBuilder();
            // A malformed string throws ArgumentException here, uncaught by this method.
            dbConnectionString.ConnectionString = connectionString;            
            object val;
            // The regexes test the raw text case-insensitively for Driver or DSN followed by
            // optional whitespace and an equals sign.
            if (dbConnectionString.TryGetValue("Driver", out val) || Regex.IsMatch(connectionString, "Driver(\\s)*=", RegexOptions.IgnoreCase) ||
                    dbConnectionString.TryGetValue("DSN", out val) || Regex.IsMatch(connectionString, "DSN(\\s)*=", RegexOptions.IgnoreCase))
            {
                // E.g. Driver={SomeDriver};Server=s gives System.Data.Odbc, while Provider=P;Data
                // Source=s has neither key and gives System.Data.OleDb.
                return ODBCPROVIDER;
            }
            //For oracle, we do not have Provider/Driver with Driver or DSN connection string. Or we do not have driver which supports
            //driver/DSN connection strings.
            //Defaulting to OLEDB.
            return OLEDBPROVIDER;
        }

        /// <summary>
        /// Returns a product name enumeral and version string
        /// </summary>
        /// <param name="serverInformation">Detailed server information, version etc</param>
        /// <returns>Enumerated type specifying the product</returns>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        internal DBMSTypes GetDatabaseProduct(out string serverInformation)
        {
            string productName = "";
            serverInformation = "";
            try
            {
                // DataSourceInformation has one row describing the server; the product name and
                // version are read from it by column index.
                using (DataTable dataSourceTableFields = DbConnection.GetSchema("DataSourceInformation"))
                {

                    int i = dataSourceTableFields.Columns.IndexOf("DataSourceProductName");
                    int j = dataSourceTableFields.Columns.IndexOf("DataSourceProductVersion");
                    // A missing column gives index -1 and the ItemArray access throws, and a
                    // DBNull value fails the string cast; both land in the general catch.
                    productName = (string)dataSourceTableFields.Rows[0].ItemArray[i];
                    serverInformation = productName + " " + (string)dataSourceTableFields.Rows[0].ItemArray[j];
                }                
            }
            catch (AccessViolationException)
            {
                // HandleProcessCorruptedStateExceptions lets this catch see an access violation
                // raised by GetSchema; only a connection string mentioning MySQL is then
                // recognized, and anything else leaves the name empty and falls to Unknown.
                if (Regex.IsMatch(DbConnection.ConnectionString, "MySQL", RegexOptions.IgnoreCase))
                {
                    productName = "MySQL";
                }
            }
            catch (Exception e)
            {
                string errMsg = ErrorString.GetErrorDescription(mEngine, "ERROR_FETCHING_DATABASE_PRODUCT");
                string errStr = ErrorString.GetErrorDescription(mEngine, "ERROR_MSG", e.Message);
                throw new ArgumentException(errMsg + errStr);
            }

            productName = productName.Trim();

            // Trimmed and upper-cased with the invariant culture, e.g. " Microsoft SQL Server "
            // becomes MICROSOFT SQL SERVER and maps to SQLServer; any unlisted name maps to
            // Unknown.
            switch (productName.ToUpperInvariant())
            {
                case "ACCESS":
                case "MS JET":
                    {
                        return DBMSTypes.DBMSTypes_Access;
                    }
                case "ORACLE":
                    {
                        return DBMSTypes.DBMSTypes_Oracle;
                    }
                case "MICROSOFT SQL SERVER":
                    {
                        return DBMSTypes.DBMSTypes_SQLServer;
                    }
                case "MYSQL":
                    {
                        return DBMSTypes.DBMSTypes_MySQL;
                    }
                case "SQL ANYWHERE":
                    {
                        return DBMSTypes.DBMSTypes_Sybase;
                    }
                default:
                    {
                        return DBMSTypes.DBMSTypes_Unknown;
                    }
            }
        }

        /// <summary>
        /// Needed to filter the output of GetTable.
        /// </summary>
        /// <returns></returns>
        internal string [] GetRestriction()
        {
            // Positions are catalog, owner, table; a null entry means no filter at that position.
            string[] restriction = new string [3];
            string catalog = "";
            if(!string.IsNullOrEmpty(mDbConnection.Database))
            {
                catalog = mDbConnection.Database;
            }
            else
            {
                catalog = null;
            }
            // Empty TableName is normalized to null on the property itself, so this call also
            // changes TableName for later readers. E.g. database Parts with TableName "" gives
            // {Parts, null, null}, listing every table in Parts.
            if (string.IsNullOrEmpty(TableName))
            {
                TableName = null;
            }
            restriction[0] = catalog;
            restriction[1] = null;
            restriction[2] = TableName;
            return restriction;
        }
        /// <summary>
        /// Returns a interested collection given a type
        /// </summary>
        /// <param name="collectionType"></param>
        /// <param name="useRestriction">Should the collection type be restricted for a known TableName/Database name</param>
        /// <returns></returns>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        internal DataTable GetDBMetaDataCollection(String collectionType, bool useRestriction)
        {
            DataTable dbCollection = null;
            try
            {
                //collection restriction = { Catalog, Owner, Table_Name}
                if (useRestriction)
                {
                    dbCollection = mDbConnection.GetSchema(collectionType, GetRestriction());
                }
                else
                {
                    dbCollection = mDbConnection.GetSchema(collectionType);
                }
            }
            catch (Exception e)
            {
                // Any failure, including an unknown collection name or an unsupported restriction,
                // becomes an ArgumentException with localized text.
                string errMsg = ErrorString.GetErrorDescription(mEngine, "ERROR_FETCHING_METADATA");
                string errStr = ErrorString.GetErrorDescription(mEngine, "ERROR_MSG", e.Message);
                throw new ArgumentException (errMsg + errStr);
            }
            return dbCollection;
        }
        /// <summary>
        /// Returns a table with all the defined data types by the datasource
        /// </summary>
        /// <returns></returns>
        internal DataTable GetDataTypes()
        {
            // Unrestricted, since data types do not belong to a table.
            return GetDBMetaDataCollection("DataTypes", false);
        }

        /// <summary>
        /// Returns the tables matching the restriction
        /// </summary>
        /// <returns></returns>
        internal DataTable GetTable()
        {
            //use table restriction.
            return GetDBMetaDataCollection("Tables", true);
        }

        internal DataTable GetColumnsForMySQL()
        {
            // The using below disposes this command after its reader has been read.
            DbCommand cmd = mDbConnection.CreateCommand();
            cmd.CommandText = MYSQL_COLUMNSCHEMA_QUERY;
            DbParameter tableParameter = cmd.CreateParameter();
            // Parameters are unnamed and bound by position, so the table name must be added before
            // the schema; a null becomes an empty string, which matches no table.
            tableParameter.Value = TableName ?? string.Empty;
            cmd.Parameters.Add(tableParameter);
            DbParameter schemaParameter = cmd.CreateParameter();
            // The schema is the connection's current database.
            schemaParameter.Value = mDbConnection.Database ?? string.Empty;
            cmd.Parameters.Add(schemaParameter);
            DataTable dt = new DataTable();
            using (cmd)
            using (DbDataReader reader = cmd.ExecuteReader())
            {
                // Load consumes the whole reader, giving one row per column of the table.
                dt.Load(reader);
            }
            return dt;
        }
        /// <summary>
        /// Returns the coulmns in tablee
        /// SchemaName {null/Table_Catalog}	COLUMN_TYPE	
        /// 
        /// </summary>
        /// <returns></returns>
        internal DataTable GetColumns()
        {
            // Only MySQL takes the direct query; every other product uses the restricted Columns
            // collection, so the result's column names differ between the two paths.
            switch (mDBMSTypes)
            {

                case DBMSTypes.DBMSTypes_MySQL:
                    return GetColumnsForMySQL();
            }
            return GetDBMetaDataCollection("Columns", true);
        }

        /// <summary>
        /// Function checks to see if the given tableName exists in the selected db. 
        /// </summary>
        internal bool DoesTableExist(string tableName)
        {
            bool tableExists = true;
            // TableName stays set after the call, so a following GetColumns filters to this table.
            TableName = tableName;

            using (DataTable tableDataTable = GetTable())
            {
                // Any row counts as existing; a failing GetTable throws ArgumentException rather
                // than returning false.
                if (tableDataTable.Rows.Count == 0)
                {
                    tableExists = false;
                }
            }
            return tableExists;
        }

        internal string GetColNameForLengthCol(DataTable columnTable)
        {
            string msCharLen = string.Empty;
            // MySQL, or any provider other than ODBC (compared case-insensitively), gives
            // CHARACTER_MAXIMUM_LENGTH. An ODBC columnTable with a PRECISION column gives LENGTH,
            // and one without it gives COLUMN_SIZE.
            if(mDBMSTypes == DBMSTypes.DBMSTypes_MySQL || 
                !string.Equals(Provider, ODBCPROVIDER, StringComparison.InvariantCultureIgnoreCase))
            {
                msCharLen = "CHARACTER_MAXIMUM_LENGTH";
            }
            else if (columnTable.Columns.IndexOf("PRECISION") >= 0)
            {
                msCharLen = "LENGTH";
            }
            else
            {
                msCharLen = "COLUMN_SIZE";
            }


            return msCharLen;
        }

        internal bool IsManagedNumericType(string typeName)
        {
            bool found = false;
            // Compares the full CLR type name case-insensitively, e.g. System.Int32 or
            // system.int32 is numeric but int is not; the loop checks every entry even after a
            // match.
            foreach (Type t in mManagedNumericTypes)
            {
                if (string.Equals(t.FullName, typeName, StringComparison.InvariantCultureIgnoreCase))
                {
                    found = true;
                }
            }
            return found;
        }

        internal bool IsManagedStringType(string typeName)
        {
            bool found = false;
            // Only System.String and System.Text.StringBuilder count as string types.
            foreach (Type t in mManagedStringTypes)
            {
                if (string.Equals(t.FullName, typeName, StringComparison.InvariantCultureIgnoreCase))
                {
                    found = true;
                }
            }
            return found;
        }
        #endregion
        #region "   Helper Methods      "
        //close the DataAdapter
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The attribute lets the empty catch also absorb an access violation raised while
        /// disposing the connection.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {

                    if (mDbConnection != null)
                    {
                        // The connection is the only owned resource; disposing it also closes it.
                        mDbConnection.Dispose();
                        mDbConnection = null;
                    }
                }
                catch
                {
                }
            }
        }
        #endregion
        /// <summary>
        /// Shared by every instance and filled once by the static constructor; no shown code
        /// changes them afterwards.
        /// </summary>
        static HashSet<Type> mManagedNumericTypes;
        static HashSet<Type> mManagedStringTypes;
        static MetaDataManager()
        {
            mManagedNumericTypes = new HashSet<Type>();
            // Eleven numeric types: every integer size, signed and unsigned, plus Decimal, Double
            // and Single.
            mManagedNumericTypes.Add(typeof(Byte));
            mManagedNumericTypes.Add(typeof(SByte));
            mManagedNumericTypes.Add(typeof(UInt16));
            mManagedNumericTypes.Add(typeof(UInt32));
            mManagedNumericTypes.Add(typeof(UInt64));
            mManagedNumericTypes.Add(typeof(Int16));
            mManagedNumericTypes.Add(typeof(Int32));
            mManagedNumericTypes.Add(typeof(Int64));
            mManagedNumericTypes.Add(typeof(Decimal));
            mManagedNumericTypes.Add(typeof(Double));
            mManagedNumericTypes.Add(typeof(Single));



            mManagedStringTypes = new HashSet<Type>();
            mManagedStringTypes.Add(typeof(String));
            mManagedStringTypes.Add(typeof(StringBuilder));
        }
    }
}
