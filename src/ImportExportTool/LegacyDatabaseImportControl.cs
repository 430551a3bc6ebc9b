/*
 * Lets a user edit the options of a database import plugin, stored in the PropertyObject passed to
 * the constructor, and writes every edit straight back into that object. The constructor fills the
 * controls from the options, and each change handler then stores its control's text escaped.
 * Column filters are kept in three parallel stores that share one index: mColFilterList, the list
 * view rows and the elements of the ColumnList array. mSelectedIndexInColFilter picks the row that
 * the text boxes, Cut, Copy, Paste and the menus act on, and -1 means no row is selected.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.PropertyLoaderUI;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    public partial class LegacyDatabaseImportControl : UserControl
    {
        public LegacyDatabaseImportControl(PropertyObject pluginObject, SequenceContext sequenceContext)
        {
            InitializeComponent();

            // All four drop-down buttons share one arrow icon, and the expression browse button
            // gets a different one; the icons come from the shared TestStand image list.
            mFormatButton.Image = TSUtils.TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_sort_arrow_down.ico"];
            mValueMacroButton.Image = TSUtils.TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_sort_arrow_down.ico"];
            StartMarkerMacroButton.Image = TSUtils.TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_sort_arrow_down.ico"];
            StartMarkerExprBrowse.Image = TSUtils.TSImages.ImageList.Images["statement.ico"];
            mMaxSizeButton.Image = TSUtils.TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_sort_arrow_down.ico"];
            // Each menu opens at (0, Height) relative to its button, so it drops down just below
            // the button instead of opening where the mouse is.
            mFormatButton.Click += (sender, e) => mFormatContextMenuStrip.Show(mFormatButton, new System.Drawing.Point(0, mFormatButton.Height));
            mValueMacroButton.Click += (sender, e) => mValueContextMenuStrip.Show(mValueMacroButton, new System.Drawing.Point(0, mValueMacroButton.Height));
            mMaxSizeButton.Click += (sender, e) => mMaxColumnSizeContextMenuStrip.Show(mMaxSizeButton, new System.Drawing.Point(0, mMaxSizeButton.Height));

            // These fields must be set before Localize, CreateLayout and SetLayout run, because
            // all three read the engine or the options through them.
            mPluginSpecificOptions = pluginObject;
            mSequenceContext = sequenceContext;

            Localize();
            CreateLayout();

            SetLayout();

            // Setting Checked in SetLayout raises CheckedChanged only if the value changes from
            // the designer default of false. Calling the handler directly makes sure the group
            // box's enabled state and the stored flag always match the checkbox.
            mImportOnlyMatchingCombobox_CheckedChanged(this, EventArgs.Empty);
            // Paste starts disabled because the clipboard is empty. RefreshEnabledStatusOfControls
            // only turns it on after a Copy or Cut, and it never turns it off again.
            mPasteButton.Enabled = false;
        }

        void Localize()
        {
            // Every label is replaced with a string that the engine looks up under the
            // LEGACY_PL_PLUGIN category, so the Text values set in the designer only show until
            // this method runs.
            mSqlSelectStatementLabel.Text = MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "SQL_SELECT_STATEMENT_LABEL");
            mStepNameColumnLabel.Text = MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "STEP_COL_NAME_LABEL");
            mMaxSizeColumnLabel.Text = MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "MAX_COL_NAME_SIZE");
            mAppendTypeNameCheckbox.Text = MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "APPEND_TYPE_TO_COL_NAME");
            mImportOnlyMatchingCombobox.Text = MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "USE_COL_FILTERING");
            mValuesGroupBox.Text = MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "VALUES");
            mNewButton.Text = MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "NEW");
            mCutButton.Text = MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "CUT");
            mCopyButton.Text = MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "COPY");
            mPasteButton.Text = MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "PASTE");
            mColNameValueLabel.Text = MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "COL_NAME_VALUE_LABEL");
            mValueLabel.Text = MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "VALUE_LABEL");
            mFormatLabel.Text = MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "FORMAT_LABEL");
            mColFilterListView.Columns[0].Text = MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "COL_NAME_HEADER");
            mColFilterListView.Columns[1].Text = MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "COL_VALUE_HEADER");
        }

        void CreateLayout()
        {
            mMaxColumnSizeContextMenuStrip.Items.Add(MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "DATABASE_ACCESS"));
            // Each Tag holds the column-name length limit that its menu entry stands for.
            // mMaxColumnSizeContextMenuStrip_ItemClicked reads the Tag back, so the Tag and the
            // entry text must stay in step.
            mMaxColumnSizeContextMenuStrip.Items[0].Tag = 30;
            mMaxColumnSizeContextMenuStrip.Items.Add(MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "DATABASE_SQL"));
            mMaxColumnSizeContextMenuStrip.Items[1].Tag = 127;
            mMaxColumnSizeContextMenuStrip.Items.Add(MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "DATABASE_ORACLE"));
            mMaxColumnSizeContextMenuStrip.Items[2].Tag = 64;

            // These entries have no Tag. mValueContextMenuStrip_ItemClicked inserts their
            // localized display text itself.
            mValueContextMenuStrip.Items.Add(MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "FILE_OPTION"));
            mValueContextMenuStrip.Items.Add(MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "SEQUENCE_OPTION"));
        }

        void SetLayout()
        {
            // first set the top level controls
            string sqlSelectStatement = StringUtility.EvaluateString(mPluginSpecificOptions.GetValString(SelectSQLStatement, 0), mSequenceContext);
            // Setting Text fires mSqlSelectStatement_TextChanged, which escapes the evaluated text
            // and writes it back into the option.
            mSqlSelectStatement.Text = sqlSelectStatement;

            string stepNameColumn = StringUtility.EvaluateString(mPluginSpecificOptions.GetValString(StepNameColumn, 0), mSequenceContext);
            mStepNameColumn.Text = stepNameColumn;

            int maxColumnSize = (int)mPluginSpecificOptions.GetValNumber(MaxColumnSize, 0);
            // NumericUpDown throws ArgumentOutOfRangeException for a value outside its Minimum and
            // Maximum. Here that range is 0 to 1024, so a stored size outside it makes
            // construction fail.
            mMaxColNameSizeControl.Value = maxColumnSize;

            bool appendTypeName = mPluginSpecificOptions.GetValBoolean(AppendTypeName, 0);
            mAppendTypeNameCheckbox.Checked = appendTypeName;

            PropertyObject columnList = mPluginSpecificOptions.GetPropertyObject(ColumnList, 0);
            int numCols = columnList.GetNumElements();

            PropertyObject columnSubProperty;
            // Each ColumnList element becomes a ColFilter and a list view row at the same offset,
            // which sets up the shared index the handlers rely on.
            for (int i = 0; i < numCols; ++i)
            {
                columnSubProperty = columnList.GetPropertyObjectByOffset(i, 0);

                string tmpColName = StringUtility.EvaluateString(columnSubProperty.GetValString(ColumnName, 0), mSequenceContext);
                string tmpColValue = StringUtility.EvaluateString(columnSubProperty.GetValString(Data, 0), mSequenceContext);
                string tmpFormat = StringUtility.EvaluateString(columnSubProperty.GetValString(FormatString, 0), mSequenceContext);

                ColFilter colFilter = new ColFilter(tmpColName, tmpColValue, tmpFormat);
                mColFilterList.Add(colFilter);

                ListViewItem columnFilterItem = new ListViewItem(tmpColName);
                columnFilterItem.SubItems.Add(tmpColValue);

                mColFilterListView.Items.Add(columnFilterItem);
            }

            // Selecting the first row raises ItemSelectionChanged. That sets
            // mSelectedIndexInColFilter to 0 and fills the three edit boxes, whose change handlers
            // then write the values back to element 0.
            if (numCols != 0)
                mColFilterListView.Items[0].Selected = true;

            bool importOnlyMatching = mPluginSpecificOptions.GetValBoolean(FilterUsingColumnList, 0);
            mImportOnlyMatchingCombobox.Checked = importOnlyMatching;

        }

        /// <summary>
        /// Evaluates text as an expression in the sequence context and returns the result as a
        /// string. If the evaluation throws for any reason, it returns the input unchanged.
        /// </summary>
        string EvaluateString(string text)
        {
            try
            {
                PropertyObject strProp = mSequenceContext.AsPropertyObject().EvaluateEx(text, 0);
                return strProp.GetValString("", 0);
            }
            catch
            {
                return text;
            }
        }

        #region  Private Member Variables

        /// <summary>
        /// These are the names of the properties in the options object. The last three are read and
        /// written on each ColumnList element, not on the options object itself.
        /// </summary>
        const string AppendTypeName = "AppendTypeName";
        const string FilterUsingColumnList = "FilterUsingColumnList";
        const string MaxColumnSize = "MaxColumnSize";
        const string StepNameColumn = "StepNameColumn";
        const string ColumnList = "ColumnList";
        const string SelectSQLStatement = "SelectSQLStatement";
        const string Data = "Data";
        const string FormatString = "FormatString";
        const string ColumnName = "ColumnName";
        /// <summary>
        /// -1 means no row is selected. The three edit-box handlers write nothing while it is -1,
        /// so clearing the boxes on an empty list leaves the options unchanged.
        /// </summary>
        int mSelectedIndexInColFilter = -1;

        /// <summary>
        /// Holds the unescaped text shown for one filter row: its column name or number, its value
        /// and its format string.
        /// </summary>
        sealed class ColFilter
        {
            internal string ColName = "";
            internal string ColValue;
            internal string Format = "";

            internal ColFilter() {}

            internal ColFilter(string colName, string colValue, string format)
            {
                ColName = colName;
                ColValue = colValue;
                Format = format;
            }

            /// <summary>
            /// Copies the three fields, so the clipboard and a pasted row can be edited separately
            /// from the row they came from.
            /// </summary>
            internal ColFilter(ColFilter colFilter)
            {
                ColName = colFilter.ColName;
                ColValue = colFilter.ColValue;
                Format = colFilter.Format;
            }
        }
        /// <summary>
        /// Always the same length and order as mColFilterListView.Items and the ColumnList array.
        /// </summary>
        List<ColFilter> mColFilterList = new List<ColFilter>();

        /// <summary>
        /// Stays null until the first Copy or Cut, and Paste stays disabled until then.
        /// </summary>
        ColFilter mClipBoardColFilter;

        PropertyObject mPluginSpecificOptions;
        SequenceContext mSequenceContext;
        #endregion

        /// <summary>
        /// Fills the edit boxes from the filter at the row the event reports. Setting each box's
        /// Text then raises its change handler for that row.
        /// </summary>
        void mColFilterListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            mSelectedIndexInColFilter = e.ItemIndex;
            mColNameValueTextBox.Text = mColFilterList[mSelectedIndexInColFilter].ColName;
            mColValueTextBox.Text = mColFilterList[mSelectedIndexInColFilter].ColValue;
            mFormatTextBox.Text = mColFilterList[mSelectedIndexInColFilter].Format;
        }

        /// <summary>
        /// Adds an empty row just after the selected one. With no selection the index is -1, so the
        /// new row goes to position 0. The array element, the list view row and the ColFilter are
        /// inserted at the same index, and then the new row is selected.
        /// </summary>
        void mNewButton_Click(object sender, EventArgs e)
        {
            ListViewItem colFilterItem = new ListViewItem("");
            colFilterItem.SubItems.Add("");

            mPluginSpecificOptions.GetPropertyObject(ColumnList, 0).InsertElements((mSelectedIndexInColFilter+1), 1, 0);
            mColFilterListView.Items.Insert(mSelectedIndexInColFilter+1, colFilterItem);
            mColFilterList.Insert(mSelectedIndexInColFilter+1, new ColFilter());
            mColFilterListView.Items[mSelectedIndexInColFilter+1].Selected = true;

            RefreshEnabledStatusOfControls();
        }

        /// <summary>
        /// With no filters, the edit boxes are cleared and disabled and the method returns early.
        /// Otherwise Copy, Cut, the edit boxes and both drop-down buttons are enabled.
        /// </summary>
        void RefreshEnabledStatusOfControls()
        {
            if (mClipBoardColFilter != null)
                mPasteButton.Enabled = true;

            if (mColFilterList.Count == 0)
            {
                mCopyButton.Enabled = false;
                mCutButton.Enabled = false;

                mColNameValueTextBox.Enabled = false;
                mColNameValueTextBox.Text = "";
                mColValueTextBox.Enabled = false;
                mColValueTextBox.Text = "";
                mFormatTextBox.Enabled = false;
                mFormatTextBox.Text = "";

                mValueMacroButton.Enabled = false;
                mFormatButton.Enabled = false;

                return;
            }

            mCopyButton.Enabled = true;
            mCutButton.Enabled = true;
            mColNameValueTextBox.Enabled = true;
            mColValueTextBox.Enabled = true;
            mFormatTextBox.Enabled = true;
            mValueMacroButton.Enabled = true;
            mFormatButton.Enabled = true;
        }

        void mCopyButton_Click(object sender, EventArgs e)
        {
            // Copies the selected filter, so later edits to that row do not change what Paste
            // inserts.
            mClipBoardColFilter = new ColFilter(mColFilterList[mSelectedIndexInColFilter]);

            RefreshEnabledStatusOfControls();
        }

        void mCutButton_Click(object sender, EventArgs e)
        {
            // The old index is saved because selecting a neighbouring row below changes
            // mSelectedIndexInColFilter through the selection handler.
            int oldSelectedIndexInColFilter = mSelectedIndexInColFilter;

            int newSelectedIndex = -1;
            if (mColFilterList.Count == 1)
            {
                newSelectedIndex = -1;
            }
            else if (mColFilterList.Count - 1 > mSelectedIndexInColFilter)
            {
                // With 3 rows and row 0 selected, row 1 gets selected and the new index stays 0:
                // once row 0 is removed, the former row 1 moves down to index 0.
                newSelectedIndex = mSelectedIndexInColFilter;
                mColFilterListView.Items[mSelectedIndexInColFilter + 1].Selected = true;
            }
            else
            {
                // With 3 rows and row 2, the last row, selected, row 1 gets selected and keeps
                // index 1 after row 2 is removed.
                newSelectedIndex = mSelectedIndexInColFilter - 1;
                mColFilterListView.Items[mSelectedIndexInColFilter - 1].Selected = true;
            }

            mClipBoardColFilter = new ColFilter(mColFilterList[oldSelectedIndexInColFilter]);
            mPluginSpecificOptions.GetPropertyObject(ColumnList, 0).DeleteElements(oldSelectedIndexInColFilter, 1, 0);
            mColFilterListView.Items.RemoveAt(oldSelectedIndexInColFilter);
            // The row is removed from the array, the list view and mColFilterList at the same old
            // index, so the three stores stay in step.
            mColFilterList.RemoveAt(oldSelectedIndexInColFilter);

            // After the last row is cut this is -1, so the text boxes cleared by
            // RefreshEnabledStatusOfControls write nothing back.
            mSelectedIndexInColFilter = newSelectedIndex;

            RefreshEnabledStatusOfControls();
        }

        void mPasteButton_Click(object sender, EventArgs e)
        {
            // The new row is inserted just after the selection, or at 0 when nothing is selected,
            // and it gets its own copy of the clipboard filter.
            ListViewItem colFilterItem = new ListViewItem(mClipBoardColFilter.ColName);
            colFilterItem.SubItems.Add(mClipBoardColFilter.ColValue);

            mPluginSpecificOptions.GetPropertyObject(ColumnList, 0).InsertElements((mSelectedIndexInColFilter+1), 1, 0);
            // The text boxes may already show the pasted texts, so no change handler writes them to the new element.
            PropertyObject pastedColumn = mPluginSpecificOptions.GetPropertyObject(ColumnList, 0).GetPropertyObjectByOffset(mSelectedIndexInColFilter + 1, 0);
            pastedColumn.SetValString(ColumnName, 0, StringUtility.EscapeString(mClipBoardColFilter.ColName));
            pastedColumn.SetValString(Data, 0, StringUtility.EscapeString(mClipBoardColFilter.ColValue));
            pastedColumn.SetValString(FormatString, 0, StringUtility.EscapeString(mClipBoardColFilter.Format));
            mColFilterListView.Items.Insert(mSelectedIndexInColFilter+1, colFilterItem);
            mColFilterList.Insert(mSelectedIndexInColFilter+1, new ColFilter(mClipBoardColFilter));
            mColFilterListView.Items[mSelectedIndexInColFilter+1].Selected = true;

            RefreshEnabledStatusOfControls();
        }

        /// <summary>
        /// Copies the edited name into the ColFilter, the row's first column and the ColumnList
        /// element. The name is escaped for storage because SetLayout evaluates the stored strings
        /// when it reads them.
        /// </summary>
        void mColNameValueTextBox_TextChanged(object sender, EventArgs e)
        {
            if (mSelectedIndexInColFilter != -1)
            {
                mColFilterList[mSelectedIndexInColFilter].ColName = mColNameValueTextBox.Text;
                mColFilterListView.Items[mSelectedIndexInColFilter].Text = mColNameValueTextBox.Text;
                mPluginSpecificOptions.GetPropertyObject(ColumnList,0).GetPropertyObjectByOffset(mSelectedIndexInColFilter, 0).SetValString(ColumnName,0,StringUtility.EscapeString(mColNameValueTextBox.Text));
            }
        }

        /// <summary>
        /// Works like the name handler, but the value goes into the row's second column and into
        /// the element's Data property.
        /// </summary>
        void mColValueTextBox_TextChanged(object sender, EventArgs e)
        {
            if (mSelectedIndexInColFilter != -1)
            {
                mColFilterList[mSelectedIndexInColFilter].ColValue = mColValueTextBox.Text;
                mColFilterListView.Items[mSelectedIndexInColFilter].SubItems[1].Text = mColValueTextBox.Text;
                mPluginSpecificOptions.GetPropertyObject(ColumnList, 0).GetPropertyObjectByOffset(mSelectedIndexInColFilter, 0).SetValString(Data, 0, StringUtility.EscapeString(mColValueTextBox.Text));
            }
        }

        /// <summary>
        /// The format string has no list view column, so only the ColFilter and the element's
        /// FormatString are updated.
        /// </summary>
        void mFormatTextBox_TextChanged(object sender, EventArgs e)
        {
            if (mSelectedIndexInColFilter != -1)
            {
                mColFilterList[mSelectedIndexInColFilter].Format = mFormatTextBox.Text;
                mPluginSpecificOptions.GetPropertyObject(ColumnList, 0).GetPropertyObjectByOffset(mSelectedIndexInColFilter, 0).SetValString(FormatString, 0, StringUtility.EscapeString(mFormatTextBox.Text));
            }
        }

        void mImportOnlyMatchingCombobox_CheckedChanged(object sender, EventArgs e)
        {
            // The flag is stored before the group box is enabled or disabled. When the box is
            // enabled again, the edit controls are refreshed to match the current filter list.
            mPluginSpecificOptions.SetValBoolean(FilterUsingColumnList, 0, mImportOnlyMatchingCombobox.Checked);

            if (mImportOnlyMatchingCombobox.Checked)
            {
                mValuesGroupBox.Enabled = true;
                RefreshEnabledStatusOfControls();
            }
            else
            {
                mValuesGroupBox.Enabled = false;
            }
        }

        void mSqlSelectStatement_TextChanged(object sender, EventArgs e)
        {
            mPluginSpecificOptions.SetValString(SelectSQLStatement, 0, StringUtility.EscapeString(mSqlSelectStatement.Text));
        }

        void mStepNameColumn_TextChanged(object sender, EventArgs e)
        {
            mPluginSpecificOptions.SetValString(StepNameColumn, 0, StringUtility.EscapeString(mStepNameColumn.Text));
        }

        void mMaxColNameSizeControl_ValueChanged(object sender, EventArgs e)
        {
            // NumericUpDown gives a decimal, which is converted to double because the option is
            // stored as a number.
            mPluginSpecificOptions.SetValNumber(MaxColumnSize, 0, (double)mMaxColNameSizeControl.Value);
        }

        void mAppendTypeNameCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            mPluginSpecificOptions.SetValBoolean(AppendTypeName, 0, mAppendTypeNameCheckbox.Checked);
        }

        void mMaxColumnSizeContextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // The Tag is parsed with the invariant culture. Setting the control's Value afterwards
            // raises ValueChanged, which stores the same number a second time.
            var newMaxColumnSize = Convert.ToInt32(e.ClickedItem.Tag.ToString(), CultureInfo.InvariantCulture);

            mPluginSpecificOptions.SetValNumber(MaxColumnSize, 0, newMaxColumnSize);
            mMaxColNameSizeControl.Value = newMaxColumnSize;
        }

        void mValueContextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            var textBox = mColValueTextBox;
            var text = e.ClickedItem.Text;
            // An empty box gets the entry text. A box holding exactly two quote characters gets
            // the text between them, so "" plus X gives "X". In any other case the text goes in at
            // the caret.
            if (String.IsNullOrEmpty(textBox.Text))
                textBox.Text = text;
            else if (MiscUtil.StringEqualsIgnoreCase("\"\"",textBox.Text))
                textBox.Text = "\""+text+"\"";
            else
                textBox.Text = textBox.Text.Insert(textBox.SelectionStart, text);

            // Setting Text above already raised mColValueTextBox_TextChanged for the selected row,
            // and this stores the same escaped text in Data again.
            mPluginSpecificOptions.GetPropertyObject(ColumnList, 0).GetPropertyObjectByOffset(mSelectedIndexInColFilter, 0).SetValString(Data, 0, StringUtility.EscapeString(textBox.Text));
        }

        void mFormatContextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            var textBox = mFormatTextBox;
            // Unlike the value menu, this uses the entry's Tag, which holds the format code and
            // not the display text. For example, clicking the three-letter month entry on an empty
            // box gives Mmm.
            var text = e.ClickedItem.Tag.ToString();
            if (String.IsNullOrEmpty(textBox.Text))
                textBox.Text = text;
            else if (MiscUtil.StringEqualsIgnoreCase("\"\"", textBox.Text))
                textBox.Text = "\"" + text + "\"";
            else
                textBox.Text = textBox.Text.Insert(textBox.SelectionStart, text);

            mPluginSpecificOptions.GetPropertyObject(ColumnList, 0).GetPropertyObjectByOffset(mSelectedIndexInColFilter, 0).SetValString(FormatString, 0, StringUtility.EscapeString(textBox.Text));
        }
    }
}
