// Stand-in for NI's Database Property Loader plug-in (76806EE6-BD0D-41AE-A58B-B3809508C92B, AldeLor.dll): a managed MEF
// assembly that reads and writes property values in two tables of a database over ODBC (System.Data.Odbc; written for
// PostgreSQL). The source location is the ODBC connection string.
//
// Tables (names from the plug-in specific options GroupTableName and PropertyTableName; Export creates missing ones):
//   group table     GROUP_ID, NAME, DESCRIPTION: one row per property loader group; import takes the group names from it
//   property table  GROUP_ID, SEQUENCE_FILE_NAME, SEQUENCE_NAME, STEP_ID, CATEGORY, LOOKUP, TYPE, DIMENSIONS, VALUE, all text:
//                   one property per row, the cells as the columns Group, Sequence, StepId, Category, Lookup, Type,
//                   Dimensions and Value of the CSV stand-in's table (stubs/CsvTxtPlugins/DelimitedTextPlugin.cs).
//                   SEQUENCE_FILE_NAME is the file name of the sequence file the row belongs to (empty: any); import skips
//                   the rows of other sequence files. The table may have more columns, to filter on.
// Options: GroupTableName, PropertyTableName; Filter, an array of {ColumnName, ExpectedValue}: import reads only the rows
// whose every filter column holds its expected value; OverwriteExistingRecord: export replaces a row of the same group,
// sequence file, sequence, step, category and lookup (else keeps it and inserts new rows only); OptionalColumnsToExport
// (flags: 1 SEQUENCE_NAME, 2 TYPE, 4 SEQUENCE_FILE_NAME; columns left out are written empty); DecimalPoint and
// FileFormatType as for the CSV plug-in. Aliases are the Property Loader's own (alias tables, DBAliasProcessor).
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data.Odbc;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoader.CsvTxtPlugins;

namespace NationalInstruments.TestStand.PropertyLoader.DatabasePlugin
{
    /// <summary>
    /// The plug-in of this assembly, found by the Property Loader through MEF: database.
    /// </summary>
    [Export(typeof(IPropertyLoaderPlugins))]
    public class DatabasePlugins : PluginList
    {
        /// <summary>
        /// Creates the list.
        /// </summary>
        public DatabasePlugins()
            : base(new DatabasePlugin())
        {
        }
    }

    /// <summary>
    /// The CSV stand-in's table plug-in with the table in a database.
    /// </summary>
    internal class DatabasePlugin : DelimitedTextPlugin, IPropertyLoaderPlugin
    {
        private const string GroupTableOption = "GroupTableName";
        private const string PropertyTableOption = "PropertyTableName";
        private const string FilterOption = "Filter";
        private const string FilterType = "NI_PropertyLoaderDatabaseFilter";
        private const string ColumnNameField = "ColumnName";
        private const string ExpectedValueField = "ExpectedValue";
        private const string OverwriteOption = "OverwriteExistingRecord";
        private const int SequenceColumnFlag = 1;
        private const int TypeColumnFlag = 2;
        private const int SequenceFileColumnFlag = 4;
        private const string SequenceFileColumn = "SequenceFile";

        /// <summary>The database column of each column of the table of the CSV stand-in.</summary>
        private static readonly Dictionary<string, string> mColumnNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { PropertyTable.GroupColumn, "GROUP_ID" }, { SequenceFileColumn, "SEQUENCE_FILE_NAME" }, { PropertyTable.SequenceColumn, "SEQUENCE_NAME" },
            { PropertyTable.StepIdColumn, "STEP_ID" }, { PropertyTable.CategoryColumn, "CATEGORY" }, { PropertyTable.LookupColumn, "LOOKUP" },
            { PropertyTable.TypeColumn, "TYPE" }, { PropertyTable.DimensionsColumn, "DIMENSIONS" }, { PropertyTable.ValueColumn, "VALUE" }
        };
        /// <summary>The columns that tell a property row: export replaces or keeps a row with the same cells in them.</summary>
        private static readonly string[] mKeyColumns = { "GROUP_ID", "SEQUENCE_FILE_NAME", "SEQUENCE_NAME", "STEP_ID", "CATEGORY", "LOOKUP" };
        private static readonly Regex mIdentifier = new Regex(@"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)?$");

        /// <summary>
        /// Creates the plug-in.
        /// </summary>
        internal DatabasePlugin()
            : base("76806EE6-BD0D-41AE-A58B-B3809508C92B", ',', "", "NI Database",
                   "Imports and exports property values in a group table and a property table of a database, over ODBC.")
        {
        }

        #region Information and options

        /// <summary>
        /// Fills in the information of the CSV plug-in, with the database source type.
        /// </summary>
        public new void GetPluginInformation(PropertyLoaderPluginInfo pluginInformation)
        {
            base.GetPluginInformation(pluginInformation);
            pluginInformation.Type = SourceType.Database;
        }

        /// <summary>
        /// Returns the options of the CSV plug-in with the tables PL_GROUPS and PL_PROPERTIES, no filter and overwrite.
        /// </summary>
        public new PropertyObject GetPluginSpecificOptions(PropertyLoaderContext propertyLoaderContext)
        {
            PropertyObject options = base.GetPluginSpecificOptions(propertyLoaderContext);
            options.SetValString(GroupTableOption, (int)PropertyOptions.PropOption_InsertIfMissing, "PL_GROUPS");
            options.SetValString(PropertyTableOption, (int)PropertyOptions.PropOption_InsertIfMissing, "PL_PROPERTIES");
            PropertyObject filter = propertyLoaderContext.Engine.NewPropertyObject(PropertyValueTypes.PropValType_NamedType, true, FilterType, 0);
            filter.Name = FilterOption;
            options.InsertSubProperty("", 0, options.GetNumSubProperties(""), filter);
            options.SetValBoolean(OverwriteOption, (int)PropertyOptions.PropOption_InsertIfMissing, true);
            return options;
        }

        /// <summary>
        /// Returns a one-line summary of the options: the tables, the filters and, for export, what happens to existing rows.
        /// </summary>
        public new string GetPluginSpecificOptionsSummary(PropertyLoaderContext propertyLoaderContext, PropertyObject pluginSpecificOptions)
        {
            string summary = "Group table: '" + GetOption(pluginSpecificOptions, GroupTableOption) + "', property table: '" + GetOption(pluginSpecificOptions, PropertyTableOption) + "'";
            if (propertyLoaderContext.Operation == Operation.Export)
            {
                return summary + (GetOverwrite(pluginSpecificOptions) ? ", existing records overwritten" : ", new records inserted");
            }
            return summary + string.Concat(GetFilters(pluginSpecificOptions).Select(filter => ", " + filter.Key + " = '" + filter.Value + "'"));
        }

        /// <summary>
        /// Shows what the options mean.
        /// </summary>
        public new void DisplayPluginSpecificOptionsHelp(PropertyLoaderContext propertyLoaderContext, PropertyObject pluginSpecificOptions)
        {
            MessageBox.Show("Group and property table: the tables of the database that hold the groups and the property values.\n"
                + "Filter (import): only the rows whose columns hold the expected values are imported.\n"
                + "Overwrite (export): a row of the same property is replaced; otherwise it is kept and only new rows are inserted.\n"
                + "Optional columns (export): Sequence, Type and Sequence File.", "NI Database");
        }

        /// <summary>
        /// Says what the CSV plug-in supports, but viewing and browsing a source: the Property Loader handles the aliases.
        /// </summary>
        public new void GetOverrideOption(PropertyLoaderContext propertyLoaderContext, OverrideOptions overrideOptions)
        {
            base.GetOverrideOption(propertyLoaderContext, overrideOptions);
            overrideOptions.OverrideAlias = OverrideAlias.None;
            overrideOptions.SupportsViewSource = false;
            overrideOptions.SupportsBrowseSource = false;
        }

        #endregion

        #region Import and export

        /// <summary>
        /// Lists the properties of the property table and its groups, named and described as the group table says.
        /// </summary>
        public new void GetImportPropertyItems(PropertyLoaderContext propertyLoaderContext, ImportPropertyItems importPropertyItems,
                                               PropertySourceGroups propertySourceGroups, Options options, PropertyObject pluginSpecificOptions)
        {
            base.GetImportPropertyItems(propertyLoaderContext, importPropertyItems, propertySourceGroups, options, pluginSpecificOptions);
            string table = GetTableName(pluginSpecificOptions, GroupTableOption);
            Dictionary<string, List<string>> groups = Read(ResolvePath(propertyLoaderContext, propertyLoaderContext.SourceLocation, true), table,
                "SELECT GROUP_ID, NAME, DESCRIPTION FROM " + table, new List<string>()).Skip(1).GroupBy(row => row[0]).ToDictionary(rows => rows.Key, rows => rows.First());
            foreach (PropertySourceGroup group in propertySourceGroups)
            {
                List<string> row;
                if (groups.TryGetValue(group.ID ?? "", out row))
                {
                    group.Name = row[1];
                    group.Description = row[2];
                }
            }
        }

        /// <summary>
        /// Returns the columns that Export writes: Group, StepId, Category, Lookup, Dimensions, Value and the optional ones.
        /// </summary>
        internal override List<string> GetColumns(int optionalColumns)
        {
            List<string> columns = new List<string> { PropertyTable.GroupColumn };
            if ((optionalColumns & SequenceFileColumnFlag) != 0)
            {
                columns.Add(SequenceFileColumn);
            }
            if ((optionalColumns & SequenceColumnFlag) != 0)
            {
                columns.Add(PropertyTable.SequenceColumn);
            }
            columns.AddRange(new[] { PropertyTable.StepIdColumn, PropertyTable.CategoryColumn, PropertyTable.LookupColumn });
            if ((optionalColumns & TypeColumnFlag) != 0)
            {
                columns.Add(PropertyTable.TypeColumn);
            }
            columns.AddRange(new[] { PropertyTable.DimensionsColumn, PropertyTable.ValueColumn });
            return columns;
        }

        /// <summary>
        /// Returns the connection string of the location.
        /// </summary>
        internal override string ResolvePath(PropertyLoaderContext propertyLoaderContext, string location, bool mustExist)
        {
            if (string.IsNullOrEmpty(location))
            {
                throw new InvalidOperationException("The source has no connection string.");
            }
            return location;
        }

        /// <summary>
        /// Returns the rows of the property table that pass the filters and belong to the sequence file of the context,
        /// the columns named as in the table of the CSV stand-in.
        /// </summary>
        internal override List<List<string>> ReadTable(PropertyLoaderContext propertyLoaderContext, string path, PropertyObject pluginSpecificOptions)
        {
            string table = GetTableName(pluginSpecificOptions, PropertyTableOption);
            List<KeyValuePair<string, string>> filters = GetFilters(pluginSpecificOptions);
            string sql = "SELECT * FROM " + table + (filters.Count == 0 ? "" : " WHERE ")
                + string.Join(" AND ", filters.Select(filter => "CAST(" + filter.Key + " AS VARCHAR(1024)) = ?"));
            List<List<string>> rows = Read(path, table, sql, filters.Select(filter => filter.Value).ToList());
            int sequenceFileIndex = rows[0].FindIndex(name => name.Equals(mColumnNames[SequenceFileColumn], StringComparison.OrdinalIgnoreCase));
            string sequenceFile = GetSequenceFileName(propertyLoaderContext);
            rows[0] = rows[0].Select(name => mColumnNames.FirstOrDefault(pair => pair.Value.Equals(name, StringComparison.OrdinalIgnoreCase)).Key ?? name).ToList();
            return rows.Where((row, index) => index == 0 || sequenceFileIndex < 0 || row[sequenceFileIndex].Length == 0
                                              || row[sequenceFileIndex].Equals(sequenceFile, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>
        /// Writes the rows into the property table, replacing or keeping rows of the same property as the options say, and
        /// adds their groups missing in the group table. Creates the tables if the database does not have them.
        /// </summary>
        internal override void WriteTable(PropertyLoaderContext propertyLoaderContext, string path, PropertyObject pluginSpecificOptions, List<List<string>> cells)
        {
            string groupTable = GetTableName(pluginSpecificOptions, GroupTableOption);
            string propertyTable = GetTableName(pluginSpecificOptions, PropertyTableOption);
            bool overwrite = GetOverwrite(pluginSpecificOptions);
            List<string> columns = cells[0].Select(name => mColumnNames[name]).ToList();
            string keyCondition = " WHERE " + string.Join(" AND ", mKeyColumns.Select(column => "COALESCE(" + column + ", '') = ?"));
            using (OdbcConnection connection = new OdbcConnection(path))
            {
                connection.Open();
                Execute(connection, "CREATE TABLE IF NOT EXISTS " + groupTable + " (GROUP_ID VARCHAR(255), NAME VARCHAR(255), DESCRIPTION VARCHAR(1024))", new List<string>());
                Execute(connection, "CREATE TABLE IF NOT EXISTS " + propertyTable + " (" + string.Join(", ", mKeyColumns.Select(column => column + " VARCHAR(255)"))
                    + ", TYPE VARCHAR(255), DIMENSIONS VARCHAR(255), VALUE TEXT)", new List<string>());
                foreach (List<string> row in cells.Skip(1))
                {
                    List<string> values = columns.Select((column, index) => column == mColumnNames[SequenceFileColumn] ? GetSequenceFileName(propertyLoaderContext) : row[index]).ToList();
                    List<string> key = mKeyColumns.Select(column => columns.Contains(column) ? values[columns.IndexOf(column)] : "").ToList();
                    if (Query(connection, "SELECT COUNT(*) FROM " + propertyTable + keyCondition, key)[1][0] != "0")
                    {
                        if (!overwrite)
                        {
                            continue;
                        }
                        Execute(connection, "DELETE FROM " + propertyTable + keyCondition, key);
                    }
                    Execute(connection, "INSERT INTO " + propertyTable + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", columns.Select(column => "?")) + ")", values);
                }
                foreach (string groupId in cells.Skip(1).Select(row => row[0]).Distinct())
                {
                    if (Query(connection, "SELECT COUNT(*) FROM " + groupTable + " WHERE GROUP_ID = ?", new List<string> { groupId })[1][0] == "0")
                    {
                        Execute(connection, "INSERT INTO " + groupTable + " (GROUP_ID, NAME, DESCRIPTION) VALUES (?, ?, '')", new List<string> { groupId, groupId });
                    }
                }
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Runs a query on the database of the connection string; a failure (a missing table) names the table.
        /// </summary>
        private static List<List<string>> Read(string connectionString, string table, string sql, List<string> parameters)
        {
            try
            {
                using (OdbcConnection connection = new OdbcConnection(connectionString))
                {
                    connection.Open();
                    return Query(connection, sql, parameters);
                }
            }
            catch (OdbcException ex)
            {
                throw new InvalidDataException(string.Format("The table '{0}' could not be read from the database: {1}", table, ex.Message), ex);
            }
        }

        /// <summary>
        /// Runs a query with positional parameters and returns the column names, then the rows, every cell as text ("" for NULL).
        /// </summary>
        private static List<List<string>> Query(OdbcConnection connection, string sql, List<string> parameters = null)
        {
            using (OdbcCommand command = NewCommand(connection, sql, parameters))
            using (OdbcDataReader reader = command.ExecuteReader())
            {
                List<List<string>> rows = new List<List<string>> { Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList() };
                while (reader.Read())
                {
                    rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? "" : Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture)).ToList());
                }
                return rows;
            }
        }

        private static void Execute(OdbcConnection connection, string sql, List<string> parameters)
        {
            using (OdbcCommand command = NewCommand(connection, sql, parameters))
            {
                command.ExecuteNonQuery();
            }
        }

        private static OdbcCommand NewCommand(OdbcConnection connection, string sql, List<string> parameters)
        {
            OdbcCommand command = new OdbcCommand(sql, connection);
            foreach (string parameter in parameters ?? new List<string>())
            {
                command.Parameters.AddWithValue("?", parameter);
            }
            return command;
        }

        /// <summary>
        /// Returns the filters of the options, as column name and expected value; a filter without column name is left out.
        /// </summary>
        private static List<KeyValuePair<string, string>> GetFilters(PropertyObject pluginSpecificOptions)
        {
            List<KeyValuePair<string, string>> filters = new List<KeyValuePair<string, string>>();
            PropertyObject filter = pluginSpecificOptions != null && pluginSpecificOptions.Exists(FilterOption, 0) ? pluginSpecificOptions.GetPropertyObject(FilterOption, 0) : null;
            for (int i = 0; filter != null && i < filter.GetNumElements(); i++)
            {
                PropertyObject element = filter.GetPropertyObjectByOffset(i, 0);
                string column = element.Exists(ColumnNameField, 0) ? element.GetValString(ColumnNameField, 0) : "";
                if (column.Length > 0)
                {
                    filters.Add(new KeyValuePair<string, string>(CheckIdentifier(column, FilterOption),
                        element.Exists(ExpectedValueField, 0) ? element.GetValString(ExpectedValueField, 0) : ""));
                }
            }
            return filters;
        }

        private static string GetTableName(PropertyObject pluginSpecificOptions, string option)
        {
            return CheckIdentifier(GetOption(pluginSpecificOptions, option), option);
        }

        private static string CheckIdentifier(string name, string option)
        {
            if (!mIdentifier.IsMatch(name))
            {
                throw new InvalidDataException(string.Format("'{0}' ({1}) is not a name of a table or column.", name, option));
            }
            return name;
        }

        private static string GetOption(PropertyObject pluginSpecificOptions, string option)
        {
            return pluginSpecificOptions != null && pluginSpecificOptions.Exists(option, 0) ? pluginSpecificOptions.GetValString(option, 0) : "";
        }

        private static bool GetOverwrite(PropertyObject pluginSpecificOptions)
        {
            return pluginSpecificOptions == null || !pluginSpecificOptions.Exists(OverwriteOption, 0) || pluginSpecificOptions.GetValBoolean(OverwriteOption, 0);
        }

        private static string GetSequenceFileName(PropertyLoaderContext propertyLoaderContext)
        {
            return Path.GetFileName(propertyLoaderContext.SequenceContext?.SequenceFile?.Path ?? "");
        }

        #endregion
    }
}
