/*
 * Builds the export options panel for CSV and text files and keeps a TestStand property object in
 * step with it. The constructor fills the decimal point combo box and the optional column list
 * with localized entries, then reads the stored DecimalPoint, FileFormatType and
 * OptionalColumnsToExport values into the controls. After that, each control's handler writes its
 * value straight back to the same property object, so the object holds what the panel shows once
 * the user commits a change. The fixed item positions used when reading the stored values must
 * match the order in which the fill methods add items.
 */
using NationalInstruments.TestStand.Interop.UI;
using System.Windows.Forms;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    public partial class CSVandTXTExportControl : UserControl
    {
        /// <summary>
        /// Order matters: the items must exist before SetInitialState selects or checks them by
        /// index, and the ItemChecked handler is attached only after SetInitialState so that
        /// restoring the checks does not rewrite the stored mask while it is still being read.
        /// </summary>
        public CSVandTXTExportControl(Interop.API.PropertyObject pluginSpecificObject, Interop.API.Engine engine)
        {

            InitializeComponent();
            mPluginSpecificOptions = pluginSpecificObject;
            mEngine = engine;
            Localize();
            FillComboBox();
            FillListView();
            mDecimalPointCombobox.CommittedValue += new System.EventHandler(this.mDecimalPointCombobox_CommittedValue);
            SetInitialState();
            mOptionalColumnsListView.ItemChecked += mOptionalColumnsListView_ItemChecked;
        }

        /// <summary>
        /// Replaces the default control texts with strings looked up from the engine's
        /// IMPORT_EXPORT_TOOL resource category.
        /// </summary>
        private void Localize()
        {
            mDecimalPointLabel.Text = TSUtils.MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "DECIMAL_POINT");
            mGroupBox.Text = TSUtils.MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "FILE_FORMAT_TYPE");
            mUseDefault.Text = TSUtils.MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "FILE_FORMAT_DEFAULT");
            mUseFlattenedType.Text = TSUtils.MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "FILE_FORMAT_FLATTENED");
        }

        private void SetInitialState()
        {
            // The match ignores case, and a stored value that matches none of the three entries
            // leaves the combo box without a selection.
            var decimalPoint = mPluginSpecificOptions.GetValString(DecimalPoint, 0);
            if (TSUtils.MiscUtil.StringEqualsIgnoreCase(decimalPoint, "."))
            {
                mDecimalPointCombobox.SelectedIndex = 0;
            }
            else if (TSUtils.MiscUtil.StringEqualsIgnoreCase(decimalPoint, ","))
            {
                mDecimalPointCombobox.SelectedIndex = 1;
            }
            else if (TSUtils.MiscUtil.StringEqualsIgnoreCase(decimalPoint, "<StationOptionsDecimalPoint>"))
            {
                mDecimalPointCombobox.SelectedIndex = 2;
            }

            // The stored number is truncated to int and cast, so 0 checks Use Default, 1 checks
            // Use Flattened, and any other value leaves both radio buttons unchecked. Because the
            // radio handlers are already attached, checking one here writes the same value back to
            // the options.
            var fileFormatType = (int) mPluginSpecificOptions.GetValNumber(FileFormatType, 0);
            var flattenedType = (FlattenPropertyLoaderFile) fileFormatType;

            if (flattenedType == FlattenPropertyLoaderFile.None)
            {
                mUseDefault.Checked = true;
            }
            else if (flattenedType == FlattenPropertyLoaderFile.All)
            {
                mUseFlattenedType.Checked = true;
            }

            // Each set bit checks the list item at the position FillListView gave it; for example
            // a stored 5 (Sequence 1 plus Type 4) checks items 0 and 2.
            var optionalColumnsFlag = (int) mPluginSpecificOptions.GetValNumber(OptionalColumnsToExport, 0);
            if ((optionalColumnsFlag & (int) OptionalColumns.Sequence) != 0)
            {
                mOptionalColumnsListView.Items[0].Checked = true;
            }

            if ((optionalColumnsFlag & (int) OptionalColumns.Category) != 0)
            {
                mOptionalColumnsListView.Items[1].Checked = true;
            }

            if ((optionalColumnsFlag & (int) OptionalColumns.Type) != 0)
            {
                mOptionalColumnsListView.Items[2].Checked = true;
            }
        }

        /// <summary>
        /// Stores the Value of the selected item rather than its displayed text, so the options
        /// hold ".", "," or the station-default token whatever the language; nothing is written
        /// while the box text is empty.
        /// </summary>
        private void mDecimalPointCombobox_CommittedValue(object sender, System.EventArgs e)
        {
            if (!string.IsNullOrEmpty(mDecimalPointCombobox.Text))
            {
                mPluginSpecificOptions.SetValString(DecimalPoint, 0, mDecimalPointCombobox.SelectedItem.Value.ToString());
            }
        }

        private void FillComboBox()
        {
            mDecimalPointCombobox.HighlightNonDefaultValues = false;
            mDecimalPointCombobox.Items.InsertItem(0, new SeqEdit.Support.TSComboBoxItem(TSUtils.MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "USE_PERIOD"), ".", -1));
            mDecimalPointCombobox.Items.InsertItem(1, new SeqEdit.Support.TSComboBoxItem(TSUtils.MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "USE_COMMA"), ",", -1));
            mDecimalPointCombobox.Items.InsertItem(2, new SeqEdit.Support.TSComboBoxItem(TSUtils.MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "TESTSTAND_DEFAULT"), "<StationOptionsDecimalPoint>", -1));
        }

        /// <summary>
        /// Adds the items in Sequence, Category, Type order, each tagged with its flag so the
        /// ItemChecked handler can build the mask from tags; the single header column is sized to
        /// just under the list's width.
        /// </summary>
        private void FillListView()
        {
            mOptionalColumnsListView.Columns.Add(TSUtils.MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "OPTIONAL_COLUMNS"));
            var listViewItem = new ListViewItem();
            listViewItem.Text = TSUtils.MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "OPTIONAL_COLUMN_SEQUENCE");
            listViewItem.Tag = OptionalColumns.Sequence;
            mOptionalColumnsListView.Items.Add(listViewItem);

            listViewItem = new ListViewItem();
            listViewItem.Text = TSUtils.MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "OPTIONAL_COLUMN_CATEGORY");
            listViewItem.Tag = OptionalColumns.Category;
            mOptionalColumnsListView.Items.Add(listViewItem);

            listViewItem = new ListViewItem();
            listViewItem.Text = TSUtils.MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "OPTIONAL_COLUMN_TYPE");
            listViewItem.Tag = OptionalColumns.Type;
            mOptionalColumnsListView.Items.Add(listViewItem);
            mOptionalColumnsListView.Columns[0].Width = mOptionalColumnsListView.Width - 5;
        }

        /// <summary>
        /// Only the button that becomes checked writes, so switching buttons, which raises
        /// CheckedChanged on both, stores a single value.
        /// </summary>
        private void mUseDefault_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mUseDefault.Checked)
            {
                mPluginSpecificOptions.SetValNumber(FileFormatType, 0, (int) FlattenPropertyLoaderFile.None);
            }
        }

        private void mUseFlattenedType_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mUseFlattenedType.Checked)
            {
                mPluginSpecificOptions.SetValNumber(FileFormatType, 0, (int) FlattenPropertyLoaderFile.All);
            }
        }

        /// <summary>
        /// Rebuilds the whole mask from every item rather than applying only the changed one; for
        /// example with Category and Type checked the result is 2 | 4 = 6.
        /// </summary>
        private void mOptionalColumnsListView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            var optionalColumnsFlag = OptionalColumns.None;
            foreach (ListViewItem item in mOptionalColumnsListView.Items)
            {
                if (item.Checked)
                {
                    var column = (OptionalColumns) item.Tag;
                    optionalColumnsFlag |= column;
                }
            }
            mPluginSpecificOptions.SetValNumber(OptionalColumnsToExport, 0, (int) optionalColumnsFlag);
        }

        /// <summary>
        /// Stored as its numeric value in FileFormatType: None is 0 and All is 1.
        /// </summary>
        public enum FlattenPropertyLoaderFile
        {
            None,
            All
        }

        /// <summary>
        /// Each column is one bit so any combination fits in the single OptionalColumnsToExport
        /// number; None (0) means no optional columns.
        /// </summary>
        [System.Flags]
        internal enum OptionalColumns
        {
            None     = 0,
            Sequence = (1 << 0),
            Category = (1 << 1),
            Type     = (1 << 2)
        }
    }
}
