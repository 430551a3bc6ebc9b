// Stand-in for OdbcConnection.GetSchema of .NET Framework's ODBC provider (Mono's throws): a DbConnection around Mono's
// OdbcConnection that runs everything on it and answers the schema collections the Property Loader reads from the catalog of
// the database (PostgreSQL: information_schema and pg_catalog), through the same ODBC connection. Only the columns read:
//   DataSourceInformation  DataSourceProductName (first word of version()), DataSourceProductVersion (the driver's)
//   Tables                 TABLE_NAME; restrictions catalog, schema, table, type (TABLE, VIEW)
//   Columns                COLUMN_NAME, TYPE_NAME, DATA_TYPE, COLUMN_SIZE, ORDINAL_POSITION; restrictions catalog, schema, table, column
//   DataTypes              TypeName, DataType, SQLType: the database's types that have an ODBC SQL type below
// As the ODBC driver (psqlODBC Unicode) does, system schemas are left out of Tables and Columns, and DATA_TYPE and SQLType are
// the ODBC SQL type codes the driver reports for the database's type names (a type not listed is reported as a varchar).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;

namespace OdbcMetadata
{
    /// <summary>
    /// Mono's OdbcConnection with the schema collections read from the database's catalog.
    /// </summary>
    public sealed class OdbcMetadataConnection : DbConnection
    {
        private const int kSqlWVarChar = -9;

        // Database type name (as information_schema and format_type name it), ODBC SQL type code, .NET type.
        private static readonly Dictionary<string, Tuple<int, Type>> mSqlTypes = new Dictionary<string, Tuple<int, Type>>
        {
            { "character varying", Tuple.Create(-9, typeof(string)) },
            { "character", Tuple.Create(-8, typeof(string)) },
            { "text", Tuple.Create(-10, typeof(string)) },
            { "smallint", Tuple.Create(5, typeof(short)) },
            { "integer", Tuple.Create(4, typeof(int)) },
            { "bigint", Tuple.Create(-5, typeof(long)) },
            { "numeric", Tuple.Create(2, typeof(decimal)) },
            { "real", Tuple.Create(7, typeof(float)) },
            { "double precision", Tuple.Create(8, typeof(double)) },
            { "boolean", Tuple.Create(-7, typeof(bool)) },
            { "date", Tuple.Create(91, typeof(DateTime)) },
            { "time without time zone", Tuple.Create(92, typeof(TimeSpan)) },
            { "timestamp without time zone", Tuple.Create(93, typeof(DateTime)) },
            { "timestamp with time zone", Tuple.Create(93, typeof(DateTime)) },
            { "bytea", Tuple.Create(-3, typeof(byte[])) },
            { "uuid", Tuple.Create(-11, typeof(Guid)) },
        };

        private const string kUserSchemas = " WHERE table_schema NOT IN ('pg_catalog', 'information_schema')";

        private readonly OdbcConnection mConnection;

        /// <summary>Wraps the given ODBC connection.</summary>
        public OdbcMetadataConnection(OdbcConnection connection)
        {
            mConnection = connection;
        }

        #region Handed to Mono's OdbcConnection

        /// <inheritdoc/>
        public override string ConnectionString
        {
            get { return mConnection.ConnectionString; }
            set { mConnection.ConnectionString = value; }
        }

        /// <inheritdoc/>
        public override string Database => mConnection.Database;

        /// <inheritdoc/>
        public override string DataSource => mConnection.DataSource;

        /// <inheritdoc/>
        public override string ServerVersion => mConnection.ServerVersion;

        /// <inheritdoc/>
        public override ConnectionState State => mConnection.State;

        /// <inheritdoc/>
        protected override DbProviderFactory DbProviderFactory => OdbcMetadataFactory.Instance;

        /// <inheritdoc/>
        public override void Open()
        {
            mConnection.Open();
        }

        /// <inheritdoc/>
        public override void Close()
        {
            mConnection.Close();
        }

        /// <inheritdoc/>
        public override void ChangeDatabase(string databaseName)
        {
            mConnection.ChangeDatabase(databaseName);
        }

        /// <inheritdoc/>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return mConnection.BeginTransaction(isolationLevel);
        }

        /// <inheritdoc/>
        protected override DbCommand CreateDbCommand()
        {
            return mConnection.CreateCommand();
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mConnection.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Schema collections

        /// <summary>The schema collection of the given name, unrestricted.</summary>
        public override DataTable GetSchema(string collectionName)
        {
            return GetSchema(collectionName, new string[0]);
        }

        /// <summary>The schema collection of the given name; a null or missing restriction does not restrict.</summary>
        public override DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            switch (collectionName.ToUpperInvariant())
            {
                case "DATASOURCEINFORMATION":
                    return GetDataSourceInformation();
                case "TABLES":
                    return Query("SELECT table_name AS \"TABLE_NAME\" FROM information_schema.tables" + kUserSchemas,
                        new[] { "table_catalog", "table_schema", "table_name", "CASE table_type WHEN 'BASE TABLE' THEN 'TABLE' ELSE table_type END" },
                        restrictionValues, "table_schema, table_name");
                case "COLUMNS":
                    return GetColumns(restrictionValues);
                case "DATATYPES":
                    return GetDataTypes();
                default:
                    throw new ArgumentException("The requested collection (" + collectionName + ") is not defined.");
            }
        }

        private DataTable GetDataSourceInformation()
        {
            DataTable table = new DataTable("DataSourceInformation");
            table.Columns.Add("DataSourceProductName", typeof(string));
            table.Columns.Add("DataSourceProductVersion", typeof(string));
            string version = Convert.ToString(Query("SELECT version()", null, null, null).Rows[0][0]);
            table.Rows.Add(version.Split(' ')[0], ServerVersion);
            return table;
        }

        private DataTable GetColumns(string[] restrictionValues)
        {
            DataTable table = Query("SELECT column_name AS \"COLUMN_NAME\", data_type AS \"TYPE_NAME\", " +
                "CAST(COALESCE(character_maximum_length, numeric_precision, character_octet_length, 0) AS integer) AS \"COLUMN_SIZE\", " +
                "CAST(ordinal_position AS integer) AS \"ORDINAL_POSITION\" FROM information_schema.columns" + kUserSchemas,
                new[] { "table_catalog", "table_schema", "table_name", "column_name" }, restrictionValues, "table_schema, table_name, ordinal_position");
            DataColumn dataType = table.Columns.Add("DATA_TYPE", typeof(int));
            foreach (DataRow row in table.Rows)
            {
                Tuple<int, Type> sqlType;
                row[dataType] = mSqlTypes.TryGetValue((string)row["TYPE_NAME"], out sqlType) ? sqlType.Item1 : kSqlWVarChar;
            }
            return table;
        }

        private DataTable GetDataTypes()
        {
            DataTable table = new DataTable("DataTypes");
            table.Columns.Add("TypeName", typeof(string));
            table.Columns.Add("DataType", typeof(string));
            table.Columns.Add("SQLType", typeof(int));
            DataTable names = Query("SELECT DISTINCT format_type(oid, NULL) FROM pg_catalog.pg_type WHERE typtype = 'b'", null, null, "1");
            foreach (string name in names.Rows.Cast<DataRow>().Select(row => (string)row[0]).Where(mSqlTypes.ContainsKey))
            {
                table.Rows.Add(name, mSqlTypes[name].Item2.FullName, mSqlTypes[name].Item1);
            }
            return table;
        }

        // Runs the query with "AND expression = ?" for each given restriction, ordered by orderBy.
        private DataTable Query(string select, string[] restrictedExpressions, string[] restrictionValues, string orderBy)
        {
            using (OdbcCommand command = mConnection.CreateCommand())
            {
                for (int i = 0; restrictionValues != null && i < Math.Min(restrictionValues.Length, restrictedExpressions.Length); i++)
                {
                    if (restrictionValues[i] != null)
                    {
                        select += " AND " + restrictedExpressions[i] + " = ?";
                        command.Parameters.Add(new OdbcParameter { Value = restrictionValues[i] });
                    }
                }
                command.CommandText = select + (orderBy == null ? "" : " ORDER BY " + orderBy);
                DataTable table = new DataTable();
                using (OdbcDataReader reader = command.ExecuteReader())
                {
                    table.Load(reader);
                }
                return table;
            }
        }

        #endregion
    }
}
