/*
 * Shows a decimal point choice for CSV and text import and keeps the DecimalPoint string of a
 * TestStand property object in step with it. The constructor loads localized text, fills the combo
 * box from a shared item list and selects the entry matching the stored value; the CommittedValue
 * handler then writes each committed choice back.
 */
using System;
using System.Collections.Generic;
using NationalInstruments.TestStand.PropertyLoaderUI;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    public partial class CSVandTXTImportControl : System.Windows.Forms.UserControl
    {
        public CSVandTXTImportControl(Interop.API.PropertyObject obj, Interop.API.Engine engine)
        {
            InitializeComponent();
            mPluginSpecificOptions = obj;
            mEngine = engine;
            mDecimalPointCombobox.CommittedValue += new System.EventHandler(this.mDecimalPointCombobox_CommittedValue);
            Localize();
            Initialize();
        }

        /// <summary>
        /// SetInitialState expects the items at indices 0, 1 and 2 to stand for ".", "," and
        /// "&lt;StationOptionsDecimalPoint&gt;"; a stored value matching none of them, ignoring
        /// case, leaves nothing selected.
        /// </summary>
        public void Initialize()
        {
            FillComboBox();
            SetInitialState();
        }

        private void Localize()
        {
            mDecimalPointLabel.Text = MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "DECIMAL_POINT");
        }

        private void SetInitialState()
        {
            var decimalPoint = mPluginSpecificOptions.GetValString("DecimalPoint", 0);
            if (MiscUtil.StringEqualsIgnoreCase(decimalPoint, "."))
            {
                mDecimalPointCombobox.SelectedIndex = 0;
            }
            else if (MiscUtil.StringEqualsIgnoreCase(decimalPoint, ","))
            {
                mDecimalPointCombobox.SelectedIndex = 1;
            }
            else if (MiscUtil.StringEqualsIgnoreCase(decimalPoint, "<StationOptionsDecimalPoint>"))
            {
                mDecimalPointCombobox.SelectedIndex = 2;
            }
        }

        /// <summary>
        /// Writes the selected item's Value, not its localized text, and skips the write while the
        /// text is empty.
        /// </summary>
        private void mDecimalPointCombobox_CommittedValue(object sender, System.EventArgs e)
        {
            if (!string.IsNullOrEmpty(mDecimalPointCombobox.Text))
            {
                mPluginSpecificOptions.SetValString("DecimalPoint", 0, mDecimalPointCombobox.SelectedItem.Value.ToString());
            }
        }

        /// <summary>
        /// Each item is inserted at its own ItemIndex, so placement follows the indices the utility
        /// supplies rather than the order of the returned list.
        /// </summary>
        private void FillComboBox()
        {
            mDecimalPointCombobox.HighlightNonDefaultValues = false;
            IReadOnlyList<ComboBoxItem> items = CSVandTXTUtility.GetCSVandTXTComboBoxItems(mEngine);
            foreach (var item in items)
            {
                mDecimalPointCombobox.Items.InsertItem(item.ItemIndex, new TSComboBoxItem(item.DisplayText, item.EnumValue, item.ImageIndex));
            }
        }
    }
}
