/*
 * Builds each plug-in's options editor on the plug-in specific options of a one-source Import
 * step, hosts it in a shown form, changes its controls as a user would and reads back what it
 * wrote. Options prepares those options with known starting values, and Find gives an editor a
 * parent the first time it is used. Pick and Error reach protected handlers, private menus and
 * error providers by reflection. The database case creates real tables through TestHost.Sql and
 * drops them in finally. The legacy cases build their options directly from the named types.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using ClosedXML.Excel;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoader.ImportExportTool;
using NationalInstruments.TestStand.SeqEdit.Support;
using Xunit;

namespace NationalInstruments.TestStand.PropertyLoader.Tests
{
    /// <summary>The plug-in option editors, shown in a window and driven through their controls, write the source's options.</summary>
    public class OptionEditorTests
    {
        private const int kInsert = (int)PropertyOptions.PropOption_InsertIfMissing;

        /// <summary>The plug-in specific options of the step's one source, with the source's location.</summary>
        private static PropertyObject Options(TestHost host, string pluginId, string location, out SequenceContext editContext)
        {
            SequenceFile file = host.OpenSequenceFile(TestHost.Sources(TestHost.Source(true, pluginId, "", location)));
            editContext = host.EditContext(file);
            // The editors get the options of the step's first source, the same object the asserts
            // read back.
            PropertyObject options = TestHost.LoadStep(file).AsPropertyObject().GetPropertyObject("PropertyLoaderSources[0].Options.PluginSpecific", 0);
            // Starting values each test changes: DecimalPoint '.', FileFormatType 0 and
            // OptionalColumnsToExport 7, all three column bits set.
            options.SetValString("DecimalPoint", kInsert, ".");
            options.SetValNumber("FileFormatType", kInsert, 0);
            options.SetValNumber("OptionalColumnsToExport", kInsert, 7);
            return options;
        }

        /// <summary>Shows the editor in a window, as the tool does, and returns its control of the name.</summary>
        private static T Find<T>(Control editor, string name) where T : Control
        {
            // Only the first lookup on an editor creates a form; showing it creates and lays out
            // the editor's controls, and later lookups reuse it.
            if (editor.Parent == null)
            {
                var form = new Form();
                form.Controls.Add(editor);
                form.Show();
            }
            // Searches all descendants; index 0 throws if no control has the name.
            return (T)editor.Controls.Find(name, true)[0];
        }

        /// <summary>Picks an item of a TSComboBox as the user does.</summary>
        private static void Pick(TSComboBox comboBox, int index)
        {
            // The TSComboBox's first child is its ComboBox. Setting SelectedIndex alone does not
            // raise SelectionChangeCommitted, so the protected handler is invoked as a user's pick
            // would invoke it.
            var list = (ComboBox)comboBox.Controls[0];
            list.SelectedIndex = index;
            typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void CsvEditorsWriteDecimalPointFormatAndOptionalColumns()
        {
            using (var host = new TestHost())
            {
                SequenceContext context;
                PropertyObject options = Options(host, TestHost.CsvId, "Limits.csv", out context);

                var import = new CSVandTXTImportControl(options, host.Engine);
                // The import editor writes at once: item 1 stores a comma.
                Pick(Find<TSComboBox>(import, "mDecimalPointCombobox"), 1);
                Assert.Equal(",", options.GetValString("DecimalPoint", 0));

                var export = new CSVandTXTExportControl(options, host.Engine);
                // The export editor reads the same options object, so it opens on the comma the
                // import editor just wrote.
                Assert.Equal(1, Find<TSComboBox>(export, "mDecimalPointCombobox").SelectedIndex);
                Pick(Find<TSComboBox>(export, "mDecimalPointCombobox"), 2);
                Find<RadioButton>(export, "mUseFlattenedType").Checked = true;
                // The asserts treat the optional columns as bits, item i being 2^i: clearing item
                // 1 from 7 leaves 5.
                Find<ListView>(export, "mOptionalColumnsListView").Items[1].Checked = false;

                // Item 2 stores the marker text <StationOptionsDecimalPoint>, not a character.
                Assert.Equal("<StationOptionsDecimalPoint>", options.GetValString("DecimalPoint", 0));
                Assert.Equal(1, options.GetValNumber("FileFormatType", 0));
                Assert.Equal(5, options.GetValNumber("OptionalColumnsToExport", 0));
            }
        }

        [Fact]
        public void ExcelEditorsOfferTheWorkbooksSheetsAndWriteTheChosenOne()
        {
            using (var host = new TestHost())
            {
                string path = System.IO.Path.Combine(host.Folder, "limits.xlsx");
                using (var workbook = new XLWorkbook())
                {
                    workbook.Worksheets.Add("Limits");
                    workbook.Worksheets.Add("Extra");
                    workbook.SaveAs(path);
                }
                SequenceContext context;
                PropertyObject options = Options(host, "B4334892-570C-43CA-8170-D403522BB71F", path, out context);
                // Worksheet starts empty, so the values asserted later can only come from the
                // editors' picks.
                options.SetValString("Worksheet", kInsert, "");

                ComboBox importSheets = Find<ComboBox>(new ExcelImportControl(options, host.Engine, context), "mWorkSheet");
                // The import list keeps the workbook's order, Limits then Extra.
                Assert.Equal(new object[] { "Limits", "Extra" }, new System.Collections.ArrayList(importSheets.Items).ToArray());
                importSheets.SelectedIndex = 1;
                Assert.Equal("Extra", options.GetValString("Worksheet", 0));

                var export = new ExcelExportControl(options, host.Engine, context);
                ComboBox exportSheets = Find<ComboBox>(export, "mWorkSheet");
                // The export list comes in a different order from the import list, so index 1 here
                // picks Limits.
                Assert.Equal(new object[] { "Extra", "Limits" }, new System.Collections.ArrayList(exportSheets.Items).ToArray());
                exportSheets.SelectedIndex = 1;
                Find<RadioButton>(export, "mUseFlattenedType").Checked = true;
                // Clearing item 0 from 7 leaves 6.
                Find<ListView>(export, "mOptionalColumnsListView").Items[0].Checked = false;

                Assert.Equal("Limits", options.GetValString("Worksheet", 0));
                Assert.Equal(1, options.GetValNumber("FileFormatType", 0));
                Assert.Equal(6, options.GetValNumber("OptionalColumnsToExport", 0));
            }
        }

        [Fact]
        public void DatabaseEditorsOfferTheDatabasesTablesAndWriteTablesFiltersAndOverwrite()
        {
            // A random suffix keeps the table names of separate runs apart.
            string table = "pl_editor_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            // {0} in each statement takes the table prefix, giving tables ending in _groups and
            // _props.
            TestHost.Sql(table, "CREATE TABLE {0}_groups (group_id varchar(50))", "CREATE TABLE {0}_props (lookup varchar(50))");
            try
            {
                using (var host = new TestHost())
                {
                    SequenceContext context;
                    PropertyObject options = Options(host, "76806EE6-BD0D-41AE-A58B-B3809508C92B", TestHost.OdbcConnectionString, out context);
                    // A named-type Filter object inserted into the options, to which the editor's
                    // add button appends filters.
                    PropertyObject filter = host.Engine.NewPropertyObject(PropertyValueTypes.PropValType_NamedType, true, "NI_PropertyLoaderDatabaseFilter", 0);
                    filter.Name = "Filter";
                    options.InsertSubProperty("", 0, 0, filter);
                    options.SetValBoolean("OverwriteExistingRecord", kInsert, true);
                    options.SetValString("GroupTableName", kInsert, "");
                    options.SetValString("PropertyTableName", kInsert, "");

                    var import = new DatabaseImportControl(options, context);
                    ComboBox groupTable = Find<ComboBox>(import, "mGroupTable"), propertyTable = Find<ComboBox>(import, "mPropertiesTable");
                    // The table lists fill later, so the loop pumps messages and sleeps 10 ms up
                    // to 500 times (about 5 s) until the group list has items.
                    for (int i = 0; i < 500 && groupTable.Items.Count == 0; i++)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(10);
                    }
                    Assert.Contains(table + "_props", new System.Collections.ArrayList(propertyTable.Items).ToArray());
                    groupTable.SelectedItem = table + "_groups";
                    // Choosing the same table for both puts the same-table error on the properties
                    // combo; choosing a different table clears it.
                    propertyTable.SelectedItem = table + "_groups";
                    Assert.Equal(host.Engine.RString("IMPORT_EXPORT_TOOL", "GROUP_PROPERTIES_TABLE_SAME_ERROR"), Error(import, propertyTable));
                    propertyTable.SelectedItem = table + "_props";
                    Assert.Equal("", Error(import, propertyTable));
                    Assert.Equal(table + "_groups", options.GetValString("GroupTableName", 0));
                    Assert.Equal(table + "_props", options.GetValString("PropertyTableName", 0));

                    Find<Button>(import, "mAddButton").PerformClick();
                    // The first filter gets the column SEQUENCE_NAME before the second add, after
                    // which the filter panel carries an error mentioning that name.
                    filter.GetPropertyObjectByOffset(0, 0).SetValString("ColumnName", 0, "SEQUENCE_NAME");
                    Find<Button>(import, "mAddButton").PerformClick();
                    Assert.Equal(2, filter.GetNumElements());
                    Assert.Contains("SEQUENCE_NAME", Error(import, Find<Control>(import, "mWndPropertyPanel")));

                    var export = new DatabaseExportControl(options, context);
                    // Insert new clears OverwriteExistingRecord, and clearing item 2 from 7 leaves
                    // 3.
                    Find<RadioButton>(export, "mInsertNew").Checked = true;
                    Find<ListView>(export, "mOptionalColumnsListView").Items[2].Checked = false;
                    Assert.False(options.GetValBoolean("OverwriteExistingRecord", 0));
                    Assert.Equal(3, options.GetValNumber("OptionalColumnsToExport", 0));
                }
            }
            finally
            {
                // Runs even when an assert fails, so the tables do not outlive the test.
                TestHost.Sql(table, "DROP TABLE {0}_groups, {0}_props");
            }
        }

        [Fact]
        public void LegacyEditorsWriteMarkersMappingAndColumnFilters()
        {
            using (var host = new TestHost())
            {
                // An edit context with no sequence, and an options object of the legacy file type
                // with its default values, which the editor shows as its starting marker.
                SequenceContext context = host.EmptyEditContext();
                PropertyObject fileOptions = host.Engine.NewPropertyObject(PropertyValueTypes.PropValType_NamedType, false, "NI_PropertyLoaderLegacyFileOptions", 0);
                var fileEditor = new LegacyCSVandExcelImportControl(fileOptions, context);
                Assert.Equal("<Sequence> Starts Here", Find<TextBox>(fileEditor, "mStartOfDataMarker").Text);
                Find<TextBox>(fileEditor, "mStartOfDataMarker").Text = "Begin <Sequence>";
                Find<ComboBox>(fileEditor, "mStartMarkerNotFound").SelectedIndex = 1;
                Find<CheckBox>(fileEditor, "mFirstRowOfData").Checked = false;
                Find<TextBox>(fileEditor, "mSpecifyColumnToStepProperty").Text = "Limits.Low";

                // The marker is saved as a quoted expression, while ColumnMapping keeps the text
                // as typed.
                Assert.Equal("\"Begin <Sequence>\"", fileOptions.GetValString("StartMarkerExpr", 0));
                // Index 1 of the not-found list is stored as 2.
                Assert.Equal(2, fileOptions.GetValNumber("StartMarkerMissingAction", 0));
                Assert.False(fileOptions.GetValBoolean("MapColumnsUsingFirstRow", 0));
                Assert.Equal("Limits.Low", fileOptions.GetValString("ColumnMapping", 0));

                PropertyObject databaseOptions = host.Engine.NewPropertyObject(PropertyValueTypes.PropValType_NamedType, false, "NI_PropertyLoaderLegacyDatabaseOptions", 0);
                var databaseEditor = new LegacyDatabaseImportControl(databaseOptions, context);
                Assert.False(Find<CheckBox>(databaseEditor, "mImportOnlyMatchingCombobox").Checked);
                Find<CheckBox>(databaseEditor, "mImportOnlyMatchingCombobox").Checked = true;
                // New adds a filter that the name and value boxes then edit; both are saved quoted
                // under ColumnList[0].
                Find<Button>(databaseEditor, "mNewButton").PerformClick();
                Find<TextBox>(databaseEditor, "mColNameValueTextBox").Text = "LIMIT_SET";
                Find<TextBox>(databaseEditor, "mColValueTextBox").Text = "Nominal";

                Assert.True(databaseOptions.GetValBoolean("FilterUsingColumnList", 0));
                Assert.Equal("\"LIMIT_SET\"", databaseOptions.GetValString("ColumnList[0].ColumnName", 0));
                Assert.Equal("\"Nominal\"", databaseOptions.GetValString("ColumnList[0].Data", 0));
            }
        }

        [Fact]
        public void LegacyDatabaseEditorCutsPastesAndPicksIntoTheSelectedColumnFilter()
        {
            using (var host = new TestHost())
            {
                PropertyObject options = host.Engine.NewPropertyObject(PropertyValueTypes.PropValType_NamedType, false, "NI_PropertyLoaderLegacyDatabaseOptions", 0);
                var editor = new LegacyDatabaseImportControl(options, host.EmptyEditContext());
                Find<CheckBox>(editor, "mImportOnlyMatchingCombobox").Checked = true;
                // Three filters A, B and C, each named just after it is added, since the boxes
                // edit the filter just added.
                foreach (string name in new[] { "A", "B", "C" })
                {
                    Find<Button>(editor, "mNewButton").PerformClick();
                    Find<TextBox>(editor, "mColNameValueTextBox").Text = name;
                }
                ListView filters = Find<ListView>(editor, "mColFilterListView");

                filters.Items[0].Selected = true;
                // Cutting the first filter leaves B and C.
                Find<Button>(editor, "mCutButton").PerformClick();
                Assert.Equal(new[] { "\"B\"", "\"C\"" }, ColumnNames(options));

                filters.Items[0].Selected = true;
                Find<Button>(editor, "mCopyButton").PerformClick();
                // Pasting the copied B gives B, B, C; the menu picks below land on ColumnList[1],
                // the filter then selected.
                Find<Button>(editor, "mPasteButton").PerformClick();
                Assert.Equal(new[] { "\"B\"", "\"B\"", "\"C\"" }, ColumnNames(options));

                // The value and format menus write the selected filter; a database's menu entry sets the column name size.
                Pick(editor, "mValueMacroButton", "mValueContextMenuStrip", 0);
                Pick(editor, "mFormatButton", "mFormatContextMenuStrip", 1);
                Pick(editor, "mMaxSizeButton", "mMaxColumnSizeContextMenuStrip", 1);
                Assert.Equal("\"" + Find<TextBox>(editor, "mColValueTextBox").Text + "\"", options.GetValString("ColumnList[1].Data", 0));
                Assert.Equal("\"" + Find<TextBox>(editor, "mFormatTextBox").Text + "\"", options.GetValString("ColumnList[1].FormatString", 0));
                // The picks go into the selected filter only, not into top-level Data or
                // FormatString properties of the options.
                Assert.False(options.Exists("Data", 0) || options.Exists("FormatString", 0));
                Assert.Equal(127, Find<NumericUpDown>(editor, "mMaxColNameSizeControl").Value);
            }
        }

        private static string[] ColumnNames(PropertyObject options)
        {
            // Column names as stored, quotes included, in list order.
            PropertyObject columns = options.GetPropertyObject("ColumnList", 0);
            var names = new string[columns.GetNumElements()];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = columns.GetPropertyObjectByOffset(i, 0).GetValString("ColumnName", 0);
            }
            return names;
        }

        /// <summary>Opens an editor's context menu with its button and picks the entry, as the user does.</summary>
        private static void Pick(Control editor, string buttonName, string menuName, int index)
        {
            // The menu is a private field of the editor, named by the caller.
            var menu = (ContextMenuStrip)editor.GetType().GetField(menuName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
            Find<Button>(editor, buttonName).PerformClick();
            Assert.True(menu.Visible);
            // The menu is closed before its item is clicked, so none stays open. Invoking the
            // protected OnItemClicked raises ItemClicked as a user's click would.
            menu.Close();
            typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, new object[] { new ToolStripItemClickedEventArgs(menu.Items[index]) });
        }

        /// <summary>The error an editor's error providers show on the control.</summary>
        private static string Error(Control editor, Control control)
        {
            // Checks every private ErrorProvider field of the editor and returns the first
            // non-empty message on the control, or an empty string when none has one.
            foreach (FieldInfo field in editor.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
            {
                var provider = field.GetValue(editor) as ErrorProvider;
                if (provider != null && provider.GetError(control).Length > 0)
                {
                    return provider.GetError(control);
                }
            }
            return "";
        }
    }
}
