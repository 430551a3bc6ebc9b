/*
 * Reads a table through a connection owned by a DatabaseConnection into a DataTable and writes
 * edits back through a provider-specific data adapter. Its insert, update and delete commands come
 * from a command builder. The expected order is: the constructor (opens the connection if needed
 * and creates the select command and adapter), then ConfigureSQLQuery to set the select text, then
 * RefreshDataAdapter to build the other commands from it, then GetData and UpdateData. mDbCommand
 * is shared: it is the adapter's SelectCommand and the source the builder reads, so a new query
 * needs a refresh. Failures are rethrown as ArgumentException with engine-localized text, or as
 * DataException during configuration.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Globalization;

namespace NationalInstruments.TestStand.PropertyLoader.AldeLor
{
    internal class DataManager : IDisposable
    {
        #region "   Member Variables    "

        /// <summary>
        /// The same connection object as connection.dbConnection; every command here runs on it,
        /// and Dispose closes and disposes it.
        /// </summary>
        DbConnection mDBConnection;

        DbDataAdapter mDataAdapter;

        /// <summary>
        /// Select command: ConfigureSQLQuery sets its text and ConfigureDataAdapter installs it on
        /// the adapter, where the builder derives the other statements from it.
        /// </summary>
        DbCommand mDbCommand;

        /// <summary>
        /// Null until ConfigureDataAdapter succeeds; RefreshDataAdapter and Dispose release it and
        /// set it back to null.
        /// </summary>
        DbCommandBuilder mCommandBuilder;

        string mSQLQuery;

        /// <summary>
        /// Identifier quotes handed to the builder, e.g. "[" and "]" make a column Part No appear
        /// as [Part No] in generated statements.
        /// </summary>
        string mQuotePrefix;

        string mQuoteSuffix;

        DatabaseConnection mDatabaseConnection;

        DatabaseConnectionProperties mDatabaseConnectionProperties;

        #endregion
        #region "   Methods "
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connection">Connection properties for the db connection</param>
        /// <param name="quotePrefix">Prefix used to quote identifiers</param>
        /// <param name="quoteSuffix">Suffix used to quote identifiers</param>
        internal DataManager(DatabaseConnection connection, string quotePrefix, string quoteSuffix)
        {
            mDatabaseConnection = connection;
            mDatabaseConnectionProperties = connection.ConnectionProperties;
            mQuoteSuffix = quoteSuffix;
            mQuotePrefix = quotePrefix;
            mDBConnection = connection.dbConnection;
            // Runs last because it needs the provider name and connection fields set above.
            Initialize();
        }

        void Initialize()
        {

            // The factory is used here only to create an adapter of the same provider type as the
            // connection.
            DbProviderFactory factory = DbProviderFactories.GetFactory(mDatabaseConnectionProperties.ProviderName);
            //Check if the database is already open else re-open it
            if (!IsConnectionOpen())
            {
                ReConnect();
            }
            // Created from the connection so it is bound to it; its text stays empty until
            // ConfigureSQLQuery.
            mDbCommand = mDBConnection.CreateCommand();
            mDataAdapter = factory.CreateDataAdapter();
            //Since we are using the Active connection, we cant close the same!
        }
        void ConfigureDataAdapter()
        {

            // The builder inspects the SelectCommand's text and result schema, so this must be
            // set, and ConfigureSQLQuery must have run, before the Get*Command calls.
            mDataAdapter.SelectCommand = mDbCommand;

            DbProviderFactory factory = DbProviderFactories.GetFactory(mDatabaseConnectionProperties.ProviderName);
            try
            {
                mCommandBuilder = factory.CreateCommandBuilder();
                mCommandBuilder.DataAdapter = mDataAdapter;

                // Quote strings are set before the Get*Command calls below, which generate the
                // statements.
                mCommandBuilder.QuotePrefix = mQuotePrefix;
                mCommandBuilder.QuoteSuffix = mQuoteSuffix;
                // Generating all three now makes schema problems, such as a select without key
                // information for update and delete, fail here rather than at the first Update.
                mDataAdapter.InsertCommand = mCommandBuilder.GetInsertCommand();
                mDataAdapter.UpdateCommand = mCommandBuilder.GetUpdateCommand();
                mDataAdapter.DeleteCommand = mCommandBuilder.GetDeleteCommand();
            }
            catch (Exception e)
            {
                // The half-configured builder is released so the field is null again for a later
                // RefreshDataAdapter.
                if (mCommandBuilder != null)
                {
                    mCommandBuilder.Dispose();
                    mCommandBuilder = null;
                }
                string str = "Table not found or Table Schema is not supported by plugin\n";
                str += Environment.NewLine + e.Message;
                throw new DataException(str);
            }
        }
        internal void RefreshDataAdapter()
        {
            // Disposing the current builder detaches it from the adapter before a new one is
            // attached.
            if (mCommandBuilder != null)
            {
                mCommandBuilder.Dispose();
                mCommandBuilder = null;
            }
            ConfigureDataAdapter();
        }
        //Returns the data
        internal DataTable GetData()
        {
            DataTable dataTable = new DataTable();
            // Invariant locale keeps sorting, filtering and string comparison inside the table
            // independent of the machine's culture.
            dataTable.Locale = CultureInfo.InvariantCulture;
            try
            {
                // Fill runs the adapter's SelectCommand; before ConfigureDataAdapter there is
                // none, and the failure lands in the general catch below.
                mDataAdapter.Fill(dataTable);
            }
            catch (DbException e)
            {
                // Database errors and all other errors end the same way: a localized fetch message
                // plus the original text, as an ArgumentException.
                string errMsg = ErrorString.GetErrorDescription(mDatabaseConnection.Engine, "ERROR_FETCHING_DATA");
                string errStr = ErrorString.GetErrorDescription(mDatabaseConnection.Engine, "ERROR_MSG", e.Message);
                throw new ArgumentException(errMsg + errStr);
            }
            catch (Exception e)
            {
                string errMsg = ErrorString.GetErrorDescription(mDatabaseConnection.Engine, "ERROR_FETCHING_DATA");
                string errStr = ErrorString.GetErrorDescription(mDatabaseConnection.Engine, "ERROR_MSG", e.Message);
                throw new ArgumentException(errMsg + errStr);
            }
            return dataTable;
        }


        internal bool UpdateData(DataTable data)
        {
            bool dataUnchanged = true;
            try
            {
                // GetChanges returns null when no row is added, modified or deleted, so an
                // untouched table makes no database call and the method returns true.
                DataTable changedData = data.GetChanges();
                if (changedData != null)
                {
                    mDataAdapter.Update(changedData);
                    // AcceptChanges on the caller's table, not on the copy, resets row states so
                    // the same edits are not sent again; it runs only after Update succeeds. E.g.
                    // one edited row: changedData has one row, Update writes it, and false is
                    // returned.
                    data.AcceptChanges();
                    dataUnchanged = false;
                }
            }
            catch (Exception e)
            {
                string errMsg = ErrorString.GetErrorDescription(mDatabaseConnection.Engine, "ERROR_UPDATING_DATA");
                string errStr = ErrorString.GetErrorDescription(mDatabaseConnection.Engine, "ERROR_MSG", e.Message);
                throw new ArgumentException(errMsg + errStr);
            }
            return dataUnchanged;
        }

        internal void ExecuteDeleteCommand(string sql)
        {
            try
            {
                // Replaces the builder-generated DeleteCommand on the adapter; a later Update uses
                // this command for deleted rows until RefreshDataAdapter rebuilds it.
                mDataAdapter.DeleteCommand = mDBConnection.CreateCommand();
                mDataAdapter.DeleteCommand.CommandText = sql;
                // The statement runs immediately on the connection; the adapter only holds the
                // command.
                mDataAdapter.DeleteCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                string errMsg = ErrorString.GetErrorDescription(mDatabaseConnection.Engine, "ERROR_DELETING_DATA");
                string errStr = ErrorString.GetErrorDescription(mDatabaseConnection.Engine, "ERROR_MSG", e.Message);
                throw new ArgumentException(errMsg + errStr);
            }
        }

        internal void ConfigureSQLQuery(string sqlQuery)
        {
            mSQLQuery = sqlQuery;
            // The text goes onto the command the adapter uses as SelectCommand, so GetData
            // reflects it once the adapter is configured, while builder statements follow only
            // after RefreshDataAdapter.
            mDbCommand.CommandText = mSQLQuery;
            mDbCommand.CommandType = System.Data.CommandType.Text;
        }

        internal void ExecuteSQLQuery()
        {
            try
            {
                DbDataReader dbDataReader = mDbCommand.ExecuteReader();
                //Close the data reader explictly, so that for SQL query, it does not give the error
                //ExecuteNonQuery run private ExecuteReader and then close the connection.
                //Connection busy error.
                dbDataReader.Close();
            }
            catch (Exception e)
            {
                // Every failure here is reported with the table-creation message, whatever the
                // statement was.
                string errMsg = ErrorString.GetErrorDescription(mDatabaseConnection.Engine, "ERROR_CREATING_TABLE");
                string errStr = ErrorString.GetErrorDescription(mDatabaseConnection.Engine, "ERROR_MSG", e.Message);
                throw new ArgumentException(errMsg + errStr);
            }
        }

        #endregion
        #region "       Helper Methods      "

        bool IsConnectionOpen()
        {
            // Null, Closed, Connecting or Broken all count as not open, which sends Initialize to
            // ReConnect.
            return mDBConnection != null &&
                    mDBConnection.State == ConnectionState.Open;
        }

        void ReConnect()
        {
            // Only Initialize calls this, after IsConnectionOpen returned false.
            mDBConnection.Open();
        }

        //close the DataAdapter
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        //function to close the connection
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Any exception during cleanup is swallowed, so Dispose does not throw.
                try
                {
                    // Command and adapter are released before the connection they use; the builder
                    // is released last.
                    if (mDbCommand != null)
                    {
                        mDbCommand.Dispose();
                        mDbCommand = null;
                    }
                    if (mDataAdapter != null)
                    {
                        mDataAdapter.Dispose();
                        mDataAdapter = null;
                    }
                    if (mDBConnection != null)
                    {
                        // Closing this connection also closes it for the DatabaseConnection that
                        // supplied it in the constructor.
                        mDBConnection.Close();
                        //To guarantee that Dispose will actually return the 
                        //resources obtained by this instance
                        mDBConnection.Dispose();
                        mDBConnection = null;
                    }
                    if (mCommandBuilder != null)
                    {
                        mCommandBuilder.Dispose();
                        mCommandBuilder = null;
                    }
                }
                catch
                {
                }
            }
        }

        #endregion
    }
}
