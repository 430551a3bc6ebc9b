//==============================================================================
//
// Title:		DBAliasProcessor.cs
// Purpose:		Implementation of database category.
//
//==============================================================================

using System;
using System.Collections.Generic;
using System.Data;
using NationalInstruments.TestStand.PropertyLoader.AldeLor;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Interop.API;
using System.IO;
using System.Globalization;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Reads and writes alias rows, each an alias name and a property lookup, in a database table.
    /// </summary>
    class DBAliasProcessor
    {
        #region Internal members

        /// <summary>
        /// The order is fixed: index 0 is the alias name and index 1 is the property lookup.
        /// ValidateAliasTable compares columns against this array by ordinal position, and rows are
        /// read by the matching Constants.AliasTableColumns indices.
        /// </summary>
        internal readonly string[] mAliasTableColumnNames = new string[] { "ALIAS_NAME", "PROPERTY_LOOKUP" };

        #endregion

        #region Private members

        private string mConnectionString;
        private CPropertyLoaderContext mPropertyLoaderContext;
        private Interop.API.Engine mEngine;
        private Dictionary<string, int> mAliasDictionary;
        private Dictionary<string, int> mPropertyLookupDictionary;

        #endregion

        #region Initialization

        internal DBAliasProcessor(string connectionString, CPropertyLoaderContext propertyLoaderContext)
        {
            mConnectionString = connectionString;
            mPropertyLoaderContext = propertyLoaderContext;
            mEngine = propertyLoaderContext.Engine;
        }

        /// <summary>
        /// This method exports the alias information to the database and creates 
        /// the alias table if it does not exist
        /// </summary>
        /// <param name="aliasList">The alias items</param>
        /// <param name="aliasTableName">Specify the alias table name</param>
        internal void ExportAliasInformationToDB(AliasItemsList aliasList, string aliasTableName)
        {
            using (MetaDataManager metaDataManager = new MetaDataManager(mConnectionString,
                "DefaullConnection", mEngine))
            using (DBDataProcessor dbDataProcessor = new DBDataProcessor(metaDataManager))
            {
                //Check if the table is present in the database
                if (!metaDataManager.DoesTableExist(aliasTableName))
                {
                    // A newly created table is not validated. An existing table must pass
                    // validation before any row is written to it.
                    dbDataProcessor.CreateTable(aliasTableName, mAliasTableColumnNames);
                }
                else
                {
                    using (DataTable dataTypes = metaDataManager.GetDataTypes())
                    {
                        ValidateAliasTable(metaDataManager, aliasTableName, dataTypes);
                    }
                }

                // CreateAliasDictionary stores row indices into this DataTable, so the
                // dictionaries are valid only for this table instance.
                using (DataTable aliasTable = dbDataProcessor.GetAliasDataTable(aliasTableName))
                {
                    //Create a hash table with aliasname and its location within the result table
                    CreateAliasDictionary(aliasTable);

                    //Add all the alias items inside the table
                    for (int aliasItemCount = aliasList.AliasItems.Count, i = 0; i < aliasItemCount; i++)
                    {
                        UpdateAliasTable(aliasList.AliasItems[i], aliasTable);
                    }

                    // All changes are written in one call after the loop. If an item throws before
                    // this point, nothing reaches the database.
                    dbDataProcessor.UpdateData(aliasTable, aliasTableName);
                }
            }
        }

        /// <summary>
        /// This method fetches alias information from the database into the alias names object
        /// </summary>
        /// <param name="aliasTableName">Specify the alias table name</param>
        /// <param name="aliasNames">The alias names object</param>
        internal void ReadAliasFromDB(string aliasTableName, AliasNames aliasNames)
        {
            using (MetaDataManager metaDataManager = new MetaDataManager(mConnectionString,
                "DefaullConnection", mEngine))
            {
                // A missing table throws here, while export creates it instead.
                if (metaDataManager.DoesTableExist(aliasTableName))
                {
                    using (DataTable dataTypes = metaDataManager.GetDataTypes())
                    {
                        ValidateAliasTable(metaDataManager, aliasTableName, dataTypes);
                    }

                    using (DBDataProcessor dbDataProcessor = new DBDataProcessor(metaDataManager))
                    {
                        string aliasName = string.Empty, propertyName = string.Empty;

                        using (DataTable aliasTable = dbDataProcessor.GetAliasDataTable(aliasTableName))
                        {
                            // Row order decides duplicates. The first row with a given alias name
                            // wins, and names already present in aliasNames are kept as they were.
                            for (int aliasItemCount = aliasTable.Rows.Count, i = 0; i < aliasItemCount; i++)
                            {
                                aliasName = aliasTable.Rows[i][(int)Constants.AliasTableColumns.AliasName].ToString();
                                propertyName = aliasTable.Rows[i][(int)Constants.AliasTableColumns.AliasLocation].ToString();

                                //If same name is present in the array, continue with the next one
                                if (!aliasNames.ExistsAlias(aliasName))
                                {
                                    // The property lookup is passed first and the alias name
                                    // second.
                                    aliasNames.Insert(propertyName, aliasName);
                                }
                    
                            }
                        }
                    }
                }
                else
                {
                    string message = mPropertyLoaderContext.GetErrorDescription("ALIAS_TABLE_NOT_FOUND",
                        new object[] { aliasTableName });
                    throw new InvalidDataException(message);
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Checks whether the target alias table has the expected columns and column types
        /// </summary>
        /// <param name="dataTypeTable">The data types present in the database</param>
        /// <param name="aliasTableName">Alias table name</param>
        private void ValidateAliasTable(MetaDataManager metaDataManager, string aliasTableName, DataTable dataTypeTable)
        {
            metaDataManager.TableName = aliasTableName;
            //Alias table
            //AliasName - Varchar
            //AliasLocation - Varchar
            DataTable aliasTable = metaDataManager.GetColumns();
            int colCount = aliasTable.Rows.Count;
            // The table must have exactly two columns. Checking the count first fails early for a
            // table with extra or missing columns.
            if (colCount != mAliasTableColumnNames.Length)
            {
                string message = mPropertyLoaderContext.GetErrorDescription("ALIAS_TABLE_NUM_COL_INVALID",
                            new object[] { MiscUtil.IntToString(colCount, false), aliasTableName, mAliasTableColumnNames.Length.ToString(CultureInfo.CurrentCulture) });
                throw new InvalidDataException(message);
            }

            string lengthColColumnName = metaDataManager.GetColNameForLengthCol(aliasTable);
            // The ODBC schema names the native type column SQLType, while other providers use
            // NativeDataType.
            string nativeDataTypeColumnName = (metaDataManager.Provider == "System.Data.Odbc") ? "SQLType" : "NativeDataType";
            int dataTypeColIndex = dataTypeTable.Columns.IndexOf("DataType");

            for (int colIndex = 0; colIndex < colCount; colIndex++)
            {
                // ORDINAL_POSITION is 1-based. For example, position 1 becomes index 0, the alias
                // name column.
                int colPosition = Convert.ToInt32(aliasTable.Rows[colIndex]["ORDINAL_POSITION"], CultureInfo.InvariantCulture) - 1;
                string name = Convert.ToString(aliasTable.Rows[colIndex]["COLUMN_NAME"], CultureInfo.InvariantCulture);
                int colLength = Convert.ToInt32(aliasTable.Rows[colIndex][lengthColColumnName], CultureInfo.InvariantCulture);

                // Names are matched by position, ignoring case. A table whose two columns are in
                // swapped order fails even though both names exist.
                if (!MiscUtil.StringEqualsIgnoreCase(name, mAliasTableColumnNames[colPosition]))
                {
                    string message = mPropertyLoaderContext.GetErrorDescription("TABLE_UNEXPECTED_COL",
                        new object[] {name, MiscUtil.IntToString(colPosition, false), mAliasTableColumnNames[colPosition]});
                    throw new InvalidDataException(message);
                }

                // For MySQL the DATA_TYPE name string is compared directly. Other databases look
                // up the numeric DATA_TYPE in the provider's data type table.
                if (!(metaDataManager.DatabaseType == DBMSTypes.DBMSTypes_MySQL)
                    && !IsDBColumnTypeCorrect(metaDataManager, dataTypeTable, nativeDataTypeColumnName,
                        Convert.ToInt32(aliasTable.Rows[colIndex]["DATA_TYPE"], CultureInfo.InvariantCulture), dataTypeColIndex)
                     
                    || metaDataManager.DatabaseType == DBMSTypes.DBMSTypes_MySQL
                    && !IsMySQLColumnTypeCorrect(colPosition, Convert.ToString(aliasTable.Rows[colIndex]["DATA_TYPE"], CultureInfo.InvariantCulture)))
                {
                    string message = mPropertyLoaderContext.GetErrorDescription("TABLE_COL_UNEXPECTED_TYPE",
                        new object[] { name, aliasTableName });
                    throw new InvalidDataException(message);
                }

                // Only the alias name column must report a positive length. The lookup column's
                // length is not checked.
                if (colPosition == (int)Constants.AliasTableColumns.AliasName)
                {
                    //Check the variable size of the alias column
                    if (colLength <= 0)
                    {
                        string message = mPropertyLoaderContext.GetErrorDescription("ALIAS_NAME_COL_VAR_SIZE",
                            new object[] { aliasTableName });
                        throw new InvalidDataException(message);
                    }
                }
            }
        }


        /// <summary>
        /// Checks the first column of the alias table whether it is Varchar and second column is Varchar or Longtext
        /// </summary>
        /// <param name="position">Column position of the alias table</param>
        /// <param name="dataType">Data type metadata</param>
        /// <returns>Whether the column is valid</returns>
        private static bool IsMySQLColumnTypeCorrect(int position, string dataType)
        {
            bool columnStatus = false;

            // Position 0 accepts only VARCHAR, and position 1 accepts VARCHAR or LONGTEXT. Any
            // other position returns false.
            if (position == 0 && MiscUtil.StringEqualsIgnoreCase(dataType, "VARCHAR"))
            {
                columnStatus = true;
            }

            if (position == 1 &&
                ( MiscUtil.StringEqualsIgnoreCase(dataType, "VARCHAR")
                || MiscUtil.StringEqualsIgnoreCase(dataType, "LONGTEXT")))
            {
                columnStatus = true;
            }

            return columnStatus;
        }

        /// <summary>
        /// Check whether the type of the column is of supported SQL server data types
        /// </summary>
        /// <param name="metaDataManager">MetaDataManager instance</param>
        /// <param name="dataTypeTable">DataTypes table containing metadata of data types</param>
        /// <param name="dataType">Int value data type</param>
        /// <param name="dataTypeColIndex">Column index of DataType column of the dataTypeTable</param>
        /// <param name="nativeDataTypeColumnName">Native Data Type column name</param>
        /// <returns>Whether native data type is supported</returns>
        private static bool IsDBColumnTypeCorrect(MetaDataManager metaDataManager, DataTable dataTypeTable, string nativeDataTypeColumnName, int dataType, int dataTypeColIndex)
        {
            //Returned status
            bool columnStatus = false;

            //Get the first column which has the specified data type
            DataRow[] foundRows = dataTypeTable.Select(nativeDataTypeColumnName + " = '" + dataType.ToString() + "'");
            // When the provider's data type table has no row for this type, the check falls back
            // to fixed code lists per provider.
            if (foundRows == null || foundRows.Length == 0)
            {
                columnStatus = IsDBColumnTypeCorrect(metaDataManager, dataType);
            }
            else
            {
                // One matching row that maps to a managed string type is enough, and the loop
                // stops there.
                for (int rowCount = foundRows.Length, i = 0; i < rowCount && !columnStatus; i++)
                {
                    DataRow row = foundRows[i];
                    string checkType = row.ItemArray[dataTypeColIndex].ToString();
                    if (metaDataManager.IsManagedStringType(checkType))
                    {
                        columnStatus = true;
                    }
                }
            }

            return columnStatus;
        }

        /// <summary>
        /// This method checks whether the data type datatype column is correct
        /// </summary>
        /// <param name="metaDataManager">MetaDataManager instance</param>
        /// <param name="dataType">Numerical dataType</param>
        /// <returns>Whether the data type is correct</returns>
        private static bool IsDBColumnTypeCorrect(MetaDataManager metaDataManager, int dataType)
        {
            bool columnStatus = false;

            // Provider names are compared ignoring case. A provider other than OleDb or Odbc
            // always fails this check.
            if (MiscUtil.StringEqualsIgnoreCase(metaDataManager.Provider, "System.Data.OleDb"))
            {
                if (dataType == 201
                    || dataType == 200
                    || dataType == 130
                    || dataType == 202
                    || dataType == 203
                    || dataType == 129
                    || dataType == 8)
                {
                    columnStatus = true;
                }
            }
            else if (MiscUtil.StringEqualsIgnoreCase(metaDataManager.Provider, "System.Data.Odbc"))
            {
                if (dataType == 11
                    || dataType == 12
                    || dataType == 13
                    || dataType == 18
                    || dataType == 22
                    || dataType == 4)
                {
                    columnStatus = true;
                }
            }

            return columnStatus;
        }

        /// <summary>
        /// Updates the alias table with the data
        /// </summary>
        /// <param name="aliasItem">The alias item</param>
        /// <param name="aliasTable">The filtered alias table</param>      
        private void UpdateAliasTable(AliasItem aliasItem, DataTable aliasTable)
        {
            List<string> dataToBeInserted = new List<string>();
            int rowIndex;

            // A match by alias name takes priority over a match by lookup. An item with a new
            // alias name but an existing lookup overwrites that row's alias name. Keys are
            // lowercased with the current culture, the same way CreateAliasDictionary builds them.
            if (mAliasDictionary.ContainsKey(aliasItem.AliasName.ToLower(CultureInfo.CurrentCulture)))
            {
                mAliasDictionary.TryGetValue(aliasItem.AliasName.ToLower(CultureInfo.CurrentCulture), out rowIndex);
            }
            else if (mPropertyLookupDictionary.ContainsKey(aliasItem.PropertyLookup.ToLower(CultureInfo.CurrentCulture)))
            {
                mPropertyLookupDictionary.TryGetValue(aliasItem.PropertyLookup.ToLower(CultureInfo.CurrentCulture), out rowIndex);
            }
            else
            {
                // Set it a negative value which is invalid anyhow
                rowIndex = -1;
            }

            dataToBeInserted.Clear();
            // Values must follow column order: alias name first, then property lookup.
            dataToBeInserted.Add(aliasItem.AliasName);
            dataToBeInserted.Add(aliasItem.PropertyLookup);

            AddOrUpdateRowToTable(dataToBeInserted, rowIndex, aliasTable);
        }

        /// <summary>
        /// This method adds or updates the data to the datatable depending on the row index
        /// </summary>
        /// <param name="lineData">The line data</param>
        /// <param name="rowIndex">The index of the row. If it is -1 a new row will be added otherwise the row will be modified</param>
        /// <param name="aliasTable">The alias data table</param>
        private static void AddOrUpdateRowToTable(List<string> lineData, int rowIndex, DataTable aliasTable)
        {
            string[] row = lineData.ToArray();
            // Values are written by column position, so lineData must not hold more entries than
            // the table has columns.
            if (rowIndex >= 0)
            {
                //Change the parameters with the line data
                for (int columnIndex = 0; columnIndex < row.Length; columnIndex++)
                {
                    aliasTable.Rows[rowIndex][columnIndex] = row[columnIndex];
                }
            }
            else
            {
                //Add new row with values
                DataRow newRow = aliasTable.NewRow();
                for (int columnIndex = 0; columnIndex < row.Length; columnIndex++)
                {
                    newRow[columnIndex] = row[columnIndex];
                }
                aliasTable.Rows.Add(newRow);
            }
        }

        /// <summary>
        /// This method creates the dictionary for the alias name and its location
        /// </summary>
        /// <param name="aliasTable">The alias database table</param>
        private void CreateAliasDictionary(DataTable aliasTable)
        {
            // Both dictionaries are rebuilt on every export, so indices from an earlier table
            // never carry over. Each maps a lowercased value to the first row that holds it.
            mAliasDictionary = new Dictionary<string, int>();
            mPropertyLookupDictionary = new Dictionary<string, int>();

            for (int rowCount = aliasTable.Rows.Count, i = 0; i < rowCount; i++)
            {
                string aliasName = aliasTable.Rows[i][(int)Constants.AliasTableColumns.AliasName].ToString();

                // An alias name or a lookup that stands in several rows updates the first of them.
                if (!mAliasDictionary.ContainsKey(aliasName.ToLower(CultureInfo.CurrentCulture)))
                {
                    mAliasDictionary.Add(
                        aliasName.ToLower(CultureInfo.CurrentCulture),
                        i);
                }

                string propertyLookup = aliasTable.Rows[i][(int)Constants.AliasTableColumns.AliasLocation].ToString();

                if (!mPropertyLookupDictionary.ContainsKey(propertyLookup.ToLower(CultureInfo.CurrentCulture)))
                {
                    mPropertyLookupDictionary.Add(
                        propertyLookup.ToLower(CultureInfo.CurrentCulture),
                        i);
                }
            }
        }

        #endregion
    }

}
