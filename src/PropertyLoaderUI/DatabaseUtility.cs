using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoader.AldeLor;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// Helpers of the Database plug-in's option editors: the tables of the database and the validation of the options.
    /// </summary>
    public static class DatabaseUtility
    {
        #region Private Members

        /// <summary>
        /// Filter columns the plug-in sets itself from the sequence being imported; a filter row must not name them.
        /// </summary>
        private static readonly string[] mSequenceColumns = { "SEQUENCE_NAME", "SEQUENCE_FILE_NAME" };

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the names of the database's tables and makes a combo box item of each.
        /// </summary>
        /// <param name="engine">TestStand engine.</param>
        /// <param name="comboBoxItems">One item per table, in the order of the names.</param>
        /// <param name="connectionString">Connection string of the database.</param>
        /// <returns>The table names; none when the database can't be reached.</returns>
        public static IReadOnlyList<string> GetTableNamesAndPopulateComboBox(Engine engine, out List<ComboBoxItem> comboBoxItems, string connectionString)
        {
            List<string> tableNames = new List<string>();
            try
            {
                using (MetaDataManager metaDataManager = new MetaDataManager(connectionString, string.Empty, engine))
                using (DataTable tables = metaDataManager.GetTable())
                {
                    foreach (DataRow row in tables.Rows)
                    {
                        tableNames.Add(row["TABLE_NAME"].ToString());
                    }
                }
            }
            catch (Exception)
            {
                tableNames.Clear();
            }

            tableNames.Sort(StringComparer.OrdinalIgnoreCase);
            comboBoxItems = tableNames.Select((name, index) => new ComboBoxItem(index, name, name, -1)).ToList();
            return tableNames;
        }

        /// <summary>
        /// The error of the group or the property table name of the options, or "".
        /// </summary>
        /// <param name="engine">TestStand engine, for the localized texts.</param>
        /// <param name="errorProvider">The provider that shows the error.</param>
        /// <param name="tableNames">Tables of the database.</param>
        /// <param name="isGroupTable">True for the group table's error, false for the property table's.</param>
        /// <param name="groupTableName">Group table name of the options.</param>
        /// <param name="propertyTableName">Property table name of the options.</param>
        /// <returns>The error text, "" when the table name is valid.</returns>
        public static string GetErrorString(Engine engine, ErrorProvider errorProvider, IReadOnlyList<string> tableNames, bool isGroupTable, string groupTableName, string propertyTableName)
        {
            string tableName = isGroupTable ? groupTableName : propertyTableName;
            if (tableNames == null || tableNames.Count == 0)
            {
                return MiscUtil.RString(engine, "IMPORT_EXPORT_TOOL", "ERROR_FETCHING_TABLE");
            }
            if (MiscUtil.IsEmpty(tableName))
            {
                return MiscUtil.RString(engine, "IMPORT_EXPORT_TOOL", isGroupTable ? "GROUP_TABLE_EMPTY_ERROR" : "PROPERTY_TABLE_EMPTY_ERROR");
            }
            if (MiscUtil.StringEqualsIgnoreCase(groupTableName, propertyTableName))
            {
                return MiscUtil.RString(engine, "IMPORT_EXPORT_TOOL", "GROUP_PROPERTIES_TABLE_SAME_ERROR");
            }
            if (!tableNames.Any(name => MiscUtil.StringEqualsIgnoreCase(name, tableName)))
            {
                return MiscUtil.RStringFormat(engine, "IMPORT_EXPORT_TOOL", "TABLE_NOT_FOUND_ERROR", tableName);
            }
            return string.Empty;
        }

        /// <summary>
        /// The error of the filter rows of the options, or "": a row must not filter on a sequence column.
        /// </summary>
        /// <param name="engine">TestStand engine, for the localized texts.</param>
        /// <param name="filter">The Filter array of the options (elements with ColumnName and ExpectedValue).</param>
        /// <returns>The error text, "" when the filter is valid.</returns>
        public static string GetFilterErrorString(Engine engine, PropertyObject filter)
        {
            int numElements = filter.GetNumElements();
            for (int i = 0; i < numElements; i++)
            {
                PropertyObject row = filter.GetPropertyObjectByOffset(i, 0);
                string columnName = row.Exists("ColumnName", 0) ? row.GetValString("ColumnName", 0) : string.Empty;
                if (mSequenceColumns.Any(column => MiscUtil.StringEqualsIgnoreCase(column, columnName)))
                {
                    return MiscUtil.RStringFormat(engine, "IMPORT_EXPORT_TOOL", "FILTER_SEQUENCE_COLUMN_ERROR", columnName);
                }
            }
            return string.Empty;
        }

        #endregion
    }
}
