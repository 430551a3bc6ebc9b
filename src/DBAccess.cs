/*
 * Runs SQL against one database connection for table reads, table creation and write-back. The
 * constructor builds the connection, then a DBQueryGenerator and a DataManager that share it. Each
 * operation follows the same path: the generator builds the SQL text,
 * DataManager.ConfigureSQLQuery installs it, and then DataManager fetches, executes or updates.
 */
namespace NationalInstruments.TestStand.PropertyLoader
{
    using System;
    using System.Data;
    using Microsoft.Win32;
    using NationalInstruments.TestStand.PropertyLoader.AldeLor;
    internal class DBDataProcessor : IDisposable
    {
        private DBQueryGenerator mDbQueryGenerator;
        private DataManager mDataManager; 
        private DatabaseConnection mDatabaseConnection;
        /// <summary>
        /// The order matters: the generator needs the connection, and DataManager takes the
        /// generator's QuotePrefix and QuoteSuffix, so all three share one DBMS quoting style.
        /// </summary>
        internal DBDataProcessor(MetaDataManager metaDataManager)
        {
            mDatabaseConnection = new DatabaseConnection(metaDataManager);
            mDbQueryGenerator = new DBQueryGenerator(mDatabaseConnection);
            mDataManager = new DataManager(mDatabaseConnection, mDbQueryGenerator.QuotePrefix, mDbQueryGenerator.QuoteSuffix);
        }

        internal System.Data.DataTable GetAliasDataTable(string tableName)
        {
            string sqlQuery = mDbQueryGenerator.BuildSelectTableSQLStatement(tableName);
            mDataManager.ConfigureSQLQuery(sqlQuery);
            mDataManager.RefreshDataAdapter();
            return mDataManager.GetData();
        }

        internal void CreateTable(string tableName, string[] columnNames)
        {
            string sqlQuery = mDbQueryGenerator.BuildCreateTableSQLStatement(tableName, columnNames);
            mDataManager.ConfigureSQLQuery(sqlQuery);
            mDataManager.ExecuteSQLQuery();
        }

        /// <summary>
        /// Reconfigures the adapter with a SELECT of tableName before passing dataTable on, so the
        /// update does not reuse whatever query was set last. The result is the DataManager's.
        /// </summary>
        internal bool UpdateData(System.Data.DataTable dataTable, string tableName)
        {
            string sqlQuery = mDbQueryGenerator.BuildSelectTableSQLStatement(tableName);
            mDataManager.ConfigureSQLQuery(sqlQuery);
            mDataManager.RefreshDataAdapter();
            return mDataManager.UpdateData(dataTable);
        }

		// .NET Framework 1.0 & 1.1 Dispose Pattern
        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit Dispose path releases anything. It disposes the DataManager and
            // drops the generator reference, and nulling them makes a second call do nothing.
            if (disposing)
            {
                if (mDataManager != null)
                {
                    mDataManager.Dispose();
                    mDataManager = null;
                }
                if (mDbQueryGenerator != null)
                {
                    mDbQueryGenerator = null;
                }
            }
        }

        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
