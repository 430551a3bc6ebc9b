using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoader;
using NationalInstruments.TestStand.PropertyLoader.AldeLor;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// Services of the Property Loader configuration for database sources.
    /// </summary>
    public static class NI_PropertyLoaderConfigurationControl
    {
        #region Public Methods

        /// <summary>
        /// Shows the tables of a database: a list of the tables and the rows of the one chosen.
        /// </summary>
        /// <param name="connectionString">Connection string of the database, as the source's location expression holds it.</param>
        /// <param name="engine">TestStand engine, for the localized texts.</param>
        public static void LaunchDatabaseViewer(string connectionString, Engine engine)
        {
            string databaseConnectionString = StringUtility.StripEscapedString(connectionString);
            List<ComboBoxItem> tableItems;
            IReadOnlyList<string> tableNames = DatabaseUtility.GetTableNamesAndPopulateComboBox(engine, out tableItems, databaseConnectionString);
            if (tableNames.Count == 0)
            {
                TSMessageBox.Show(engine, MiscUtil.RString(engine, "IMPORT_EXPORT_TOOL", "ERROR_FETCHING_TABLE"),
                    MiscUtil.RString(engine, "IMPORT_EXPORT_TOOL", "ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            using (Form viewer = new Form())
            {
                ComboBox tables = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList, Name = "mTables" };
                DataGridView rows = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, Name = "mRows" };
                tables.SelectedIndexChanged += (sender, e) => rows.DataSource = ReadTable(databaseConnectionString, tables.Text, engine);
                foreach (ComboBoxItem item in tableItems)
                {
                    tables.Items.Add(item.DisplayText);
                }
                viewer.Text = MiscUtil.RString(engine, "IMPORT_EXPORT_TOOL", "DATABASE_VIEWER_TITLE");
                viewer.ClientSize = new Size(640, 400);
                viewer.Controls.Add(rows);
                viewer.Controls.Add(tables);
                tables.SelectedIndex = 0;
                viewer.ShowDialog();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reads all rows of a table, through the Property Loader's own data access.
        /// </summary>
        private static DataTable ReadTable(string connectionString, string tableName, Engine engine)
        {
            using (MetaDataManager metaDataManager = new MetaDataManager(connectionString, string.Empty, engine))
            using (DBDataProcessor dbDataProcessor = new DBDataProcessor(metaDataManager))
            {
                return dbDataProcessor.GetAliasDataTable(tableName);
            }
        }

        #endregion
    }
}
