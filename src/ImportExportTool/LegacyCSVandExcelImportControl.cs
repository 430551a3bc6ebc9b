/*
 * A Windows Forms panel that shows and edits import options held in a TestStand PropertyObject:
 * start and end data marker expressions, the action taken when the start marker is missing, a
 * row-skip prefix, and how columns map to step properties. The constructor stores the options
 * object and the sequence context, then localizes the labels, fills the two marker menus and the
 * action combo box, and loads the saved values into the controls. After that, each control's
 * change handler writes its value straight back into the options object, so there is no separate
 * save step. Marker fields are shown evaluated against the sequence context but stored escaped.
 * The two menus insert a macro into the matching marker field.
 */
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoaderUI;
using NationalInstruments.TestStand.TSUtils;
using System;
using System.Windows.Forms;


namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    /// <summary>
    /// This class is used to show UI for plugins that lets the user os Legacy Excel and CSV Import plugins
    /// </summary>
    public class LegacyCSVandExcelImportControl : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Label mStartDataMarkerLabel;
        private System.Windows.Forms.Label mEndDataMarkerLabel;
        private System.Windows.Forms.Label mStartMarkerNotFoundLabel;
        private System.Windows.Forms.Label mSkipRowsLabel;
        private System.Windows.Forms.Label mSpecifyMappingLabel;
        private System.Windows.Forms.ContextMenuStrip mStartMarkerContextStrip;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip mEndMarkerContextStrip;
        /// <summary>
        /// The options object being edited; every handler below writes into it by subproperty name
        /// as soon as a control changes.
        /// </summary>
        private PropertyObject mPluginSpecificOptions;
        /// <summary>
        /// Supplies the engine used for localized strings and the context used to evaluate the
        /// marker expressions for display.
        /// </summary>
        private SequenceContext mSequenceContext;
        /// <summary>
        /// Subproperty names read and written on the options object; the names must match the
        /// options object's layout or the GetVal and SetVal calls target the wrong properties.
        /// </summary>
        private const string MapColumnsUsingFirstRow = "MapColumnsUsingFirstRow";
        private const string ColumnMapping = "ColumnMapping";
        private const string DecimalPoint = "DecimalPoint";
        private const string StartMarkerMissingAction = "StartMarkerMissingAction";
        private const string StartMarkerExpr = "StartMarkerExpr";
        private const string EndMarkerExpr = "EndMarkerExpr";
        private const string Skip = "Skip";
        /// <summary>
        /// Tags attached to the marker menu items in CreateLayout.
        /// </summary>
        private const string File = "<File>";
        private System.Windows.Forms.ComboBox mStartMarkerNotFound;
        private System.Windows.Forms.Button mStartMarkerButton;
        private System.Windows.Forms.Button mEndMarkerButton;
        private System.Windows.Forms.TextBox mEndOfDataMarker;
        private System.Windows.Forms.TextBox mStartOfDataMarker;
        private System.Windows.Forms.TextBox mSkipRowsThatBeginWith;
        private System.Windows.Forms.CheckBox mFirstRowOfData;
        private System.Windows.Forms.TextBox mSpecifyColumnToStepProperty;
        private const string Sequence = "<Sequence>";

        /// <summary>
        /// This constructor initializes the plugin options after instantiating the components and calling <see cref="InitializeComponent"/>
        /// </summary>
        /// <param name="pluginOptions">This is the plugin options that are edited by this control</param>
        public LegacyCSVandExcelImportControl(PropertyObject pluginOptions, SequenceContext context)
        {
            // Required for Windows Form Designer support
            InitializeComponent();

            // Both fields must be set before the next three calls: Localize and CreateLayout read
            // the engine from the context, and SetInitialLayout triggers change handlers that
            // write to the options object.
            mPluginSpecificOptions = pluginOptions;
            mSequenceContext = context;
            Localize();
            CreateLayout();
            SetInitialLayout();
        }

        /// <summary>
        /// Any clean-up that needs to be done before unloading.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The context menu strips were created with this container, so disposing it also
            // disposes them.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }


        /// <summary>
        /// Localize all text in the UI
        /// </summary>
        private void Localize()
        {
            mStartDataMarkerLabel.Text = MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "START_DATA_MARKER");
            mEndDataMarkerLabel.Text = MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "END_DATA_MARKER");
            mStartMarkerNotFoundLabel.Text = MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "START_MARKER_NOT_FOUND_ACTION");
            mSkipRowsLabel.Text = MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "SKIP_MARKER");
            mFirstRowOfData.Text = MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "FIRST_ROW_SPECIFIES_STEP_PROPERTY");
            mSpecifyMappingLabel.Text = MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "SPECIFY_STEP_PROPERTY_MAP");
        }

        /// <summary>
        /// Creates all the GUI components.
        /// </summary>
        private void CreateLayout()
        {
            mStartMarkerContextStrip.Items.Add(MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "FILE_OPTION"));
            // Each item is added and then tagged through its index, so Items[0] and Items[1] are
            // the items just added in this order.
            mStartMarkerContextStrip.Items[0].Tag = File;

            mStartMarkerContextStrip.Items.Add(MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "SEQUENCE_OPTION"));
            mStartMarkerContextStrip.Items[1].Tag = Sequence;


            mEndMarkerContextStrip.Items.Add(MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "FILE_OPTION"));
            mEndMarkerContextStrip.Items[0].Tag = File;

            mEndMarkerContextStrip.Items.Add(MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "SEQUENCE_OPTION"));
            mEndMarkerContextStrip.Items[1].Tag = Sequence;

            // The item order is significant: the stored missing-marker action is the combo index
            // plus one, so the first item stands for action 1 and the second for action 2.
            mStartMarkerNotFound.Items.Add(MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "STOP_AND_ERROR"));
            mStartMarkerNotFound.Items.Add(MiscUtil.RString(mSequenceContext.Engine, "LEGACY_PL_PLUGIN", "SKIP_SEQUENCE"));
        }

        /// <summary>
        /// Sets the UI to the values stored in the plugin options
        /// </summary>
        private void SetInitialLayout()
        {
            // The stored expression is evaluated for display. Assigning a different text raises
            // TextChanged, which stores the escaped form of the evaluated text back into the
            // options.
            mStartOfDataMarker.Text = StringUtility.EvaluateString(mPluginSpecificOptions.GetValString(StartMarkerExpr, 0), mSequenceContext);
            mEndOfDataMarker.Text = StringUtility.EvaluateString(mPluginSpecificOptions.GetValString(EndMarkerExpr, 0), mSequenceContext);
            int startMarkerMissingAction = (int)mPluginSpecificOptions.GetValNumber(StartMarkerMissingAction, 0);
            // Stored actions are one-based and combo indices zero-based; for example, a stored 2
            // selects index 1, the second item. A stored 0 gives -1, which clears the selection.
            // Values outside the range of -1 to the item count minus one throw
            // ArgumentOutOfRangeException. A change of index raises SelectedIndexChanged, which
            // writes the same action back.
            mStartMarkerNotFound.SelectedIndex = startMarkerMissingAction - 1;
            mSkipRowsThatBeginWith.Text = mPluginSpecificOptions.GetValString(Skip, 0);
            // The designer starts this box checked and the mapping box disabled. A stored false
            // raises CheckedChanged, which enables the mapping box and writes false back. A stored
            // true raises no event and leaves the mapping box disabled.
            mFirstRowOfData.Checked = mPluginSpecificOptions.GetValBoolean(MapColumnsUsingFirstRow, 0);
            // The mapping text is loaded only when the first row does not supply the mapping.
            if (!mFirstRowOfData.Checked)
            {
                mSpecifyColumnToStepProperty.Text = mPluginSpecificOptions.GetValString(ColumnMapping, 0);
            }
        }

        #region VS Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LegacyCSVandExcelImportControl));
            this.mStartDataMarkerLabel = new System.Windows.Forms.Label();
            this.mEndDataMarkerLabel = new System.Windows.Forms.Label();
            this.mStartMarkerNotFoundLabel = new System.Windows.Forms.Label();
            this.mSkipRowsLabel = new System.Windows.Forms.Label();
            this.mSpecifyMappingLabel = new System.Windows.Forms.Label();
            this.mStartMarkerContextStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mEndMarkerContextStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mStartMarkerNotFound = new System.Windows.Forms.ComboBox();
            this.mStartMarkerButton = new System.Windows.Forms.Button();
            this.mEndMarkerButton = new System.Windows.Forms.Button();
            this.mEndOfDataMarker = new System.Windows.Forms.TextBox();
            this.mStartOfDataMarker = new System.Windows.Forms.TextBox();
            this.mSkipRowsThatBeginWith = new System.Windows.Forms.TextBox();
            this.mFirstRowOfData = new System.Windows.Forms.CheckBox();
            this.mSpecifyColumnToStepProperty = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // mStartDataMarkerLabel
            // 
            this.mStartDataMarkerLabel.AutoSize = true;
            this.mStartDataMarkerLabel.Location = new System.Drawing.Point(15, 13);
            this.mStartDataMarkerLabel.Name = "mStartDataMarkerLabel";
            this.mStartDataMarkerLabel.Size = new System.Drawing.Size(103, 13);
            this.mStartDataMarkerLabel.TabIndex = 1;
            this.mStartDataMarkerLabel.Text = "Start of Data Marker";
            // 
            // mEndDataMarkerLabel
            // 
            this.mEndDataMarkerLabel.AutoSize = true;
            this.mEndDataMarkerLabel.Location = new System.Drawing.Point(15, 42);
            this.mEndDataMarkerLabel.Name = "mEndDataMarkerLabel";
            this.mEndDataMarkerLabel.Size = new System.Drawing.Size(100, 13);
            this.mEndDataMarkerLabel.TabIndex = 4;
            this.mEndDataMarkerLabel.Text = "End of Data Marker";
            // 
            // mStartMarkerNotFoundLabel
            // 
            this.mStartMarkerNotFoundLabel.AutoSize = true;
            this.mStartMarkerNotFoundLabel.Location = new System.Drawing.Point(15, 71);
            this.mStartMarkerNotFoundLabel.Name = "mStartMarkerNotFoundLabel";
            this.mStartMarkerNotFoundLabel.Size = new System.Drawing.Size(150, 13);
            this.mStartMarkerNotFoundLabel.TabIndex = 7;
            this.mStartMarkerNotFoundLabel.Text = "When Start Marker Not Found";
            // 
            // mSkipRowsLabel
            // 
            this.mSkipRowsLabel.AutoSize = true;
            this.mSkipRowsLabel.Location = new System.Drawing.Point(15, 106);
            this.mSkipRowsLabel.Name = "mSkipRowsLabel";
            this.mSkipRowsLabel.Size = new System.Drawing.Size(125, 13);
            this.mSkipRowsLabel.TabIndex = 9;
            this.mSkipRowsLabel.Text = "Skip rows that begin with";
            // 
            // mSpecifyMappingLabel
            // 
            this.mSpecifyMappingLabel.AutoSize = true;
            this.mSpecifyMappingLabel.Location = new System.Drawing.Point(15, 177);
            this.mSpecifyMappingLabel.Name = "mSpecifyMappingLabel";
            this.mSpecifyMappingLabel.Size = new System.Drawing.Size(165, 13);
            this.mSpecifyMappingLabel.TabIndex = 12;
            this.mSpecifyMappingLabel.Text = "Specify Column To Step Mapping";
            // 
            // mStartMarkerContextStrip
            // 
            this.mStartMarkerContextStrip.Name = "mStartMarkerContextStrip";
            this.mStartMarkerContextStrip.Size = new System.Drawing.Size(61, 4);
            this.mStartMarkerContextStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.mStartMarkerContextStrip_ItemClicked);
            // 
            // mEndMarkerContextStrip
            // 
            this.mEndMarkerContextStrip.Name = "mEndMarkerContextStrip";
            this.mEndMarkerContextStrip.Size = new System.Drawing.Size(61, 4);
            this.mEndMarkerContextStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.mEndMarkerContextStrip_ItemClicked);
            // 
            // mStartMarkerNotFound
            // 
            this.mStartMarkerNotFound.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mStartMarkerNotFound.FormattingEnabled = true;
            this.mStartMarkerNotFound.Location = new System.Drawing.Point(183, 68);
            this.mStartMarkerNotFound.Name = "mStartMarkerNotFound";
            this.mStartMarkerNotFound.Size = new System.Drawing.Size(262, 21);
            this.mStartMarkerNotFound.TabIndex = 8;
            this.mStartMarkerNotFound.SelectedIndexChanged += new System.EventHandler(this.mStartMarkerNotFound_SelectedIndexChanged);
            // 
            // mStartMarkerButton
            // 
            this.mStartMarkerButton.Image = ((System.Drawing.Image)(resources.GetObject("mStartMarkerButton.Image")));
            this.mStartMarkerButton.Location = new System.Drawing.Point(425, 10);
            this.mStartMarkerButton.Name = "mStartMarkerButton";
            this.mStartMarkerButton.Size = new System.Drawing.Size(20, 20);
            this.mStartMarkerButton.TabIndex = 3;
            this.mStartMarkerButton.UseVisualStyleBackColor = true;
            this.mStartMarkerButton.Click += new System.EventHandler(this.mStartMarkerButton_Click);
            // 
            // mEndMarkerButton
            // 
            this.mEndMarkerButton.Image = ((System.Drawing.Image)(resources.GetObject("mEndMarkerButton.Image")));
            this.mEndMarkerButton.Location = new System.Drawing.Point(425, 38);
            this.mEndMarkerButton.Name = "mEndMarkerButton";
            this.mEndMarkerButton.Size = new System.Drawing.Size(20, 20);
            this.mEndMarkerButton.TabIndex = 6;
            this.mEndMarkerButton.UseVisualStyleBackColor = true;
            this.mEndMarkerButton.Click += new System.EventHandler(this.mEndMarkerButton_Click);
            // 
            // mEndOfDataMarker
            // 
            this.mEndOfDataMarker.Location = new System.Drawing.Point(183, 39);
            this.mEndOfDataMarker.Name = "mEndOfDataMarker";
            this.mEndOfDataMarker.Size = new System.Drawing.Size(236, 20);
            this.mEndOfDataMarker.TabIndex = 5;
            this.mEndOfDataMarker.TextChanged += new System.EventHandler(this.mEndOfDataMarker_TextChanged);
            // 
            // mStartOfDataMarker
            // 
            this.mStartOfDataMarker.Location = new System.Drawing.Point(183, 10);
            this.mStartOfDataMarker.Name = "mStartOfDataMarker";
            this.mStartOfDataMarker.Size = new System.Drawing.Size(236, 20);
            this.mStartOfDataMarker.TabIndex = 2;
            this.mStartOfDataMarker.TextChanged += new System.EventHandler(this.mStartOfDataMarker_TextChanged);
            // 
            // mSkipRowsThatBeginWith
            // 
            this.mSkipRowsThatBeginWith.Location = new System.Drawing.Point(183, 103);
            this.mSkipRowsThatBeginWith.Name = "mSkipRowsThatBeginWith";
            this.mSkipRowsThatBeginWith.Size = new System.Drawing.Size(262, 20);
            this.mSkipRowsThatBeginWith.TabIndex = 10;
            this.mSkipRowsThatBeginWith.TextChanged += new System.EventHandler(this.mSkipRowsThatBeginWith_TextChanged);
            // 
            // mFirstRowOfData
            // 
            this.mFirstRowOfData.AutoSize = true;
            this.mFirstRowOfData.Checked = true;
            this.mFirstRowOfData.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mFirstRowOfData.Location = new System.Drawing.Point(18, 139);
            this.mFirstRowOfData.Name = "mFirstRowOfData";
            this.mFirstRowOfData.Size = new System.Drawing.Size(296, 17);
            this.mFirstRowOfData.TabIndex = 11;
            this.mFirstRowOfData.Text = "First row of data specifies step properties for each column";
            this.mFirstRowOfData.UseVisualStyleBackColor = true;
            this.mFirstRowOfData.CheckedChanged += new System.EventHandler(this.mFirstRowOfData_CheckedChanged);
            // 
            // mSpecifyColumnToStepProperty
            // 
            this.mSpecifyColumnToStepProperty.Enabled = false;
            this.mSpecifyColumnToStepProperty.Location = new System.Drawing.Point(245, 162);
            this.mSpecifyColumnToStepProperty.Multiline = true;
            this.mSpecifyColumnToStepProperty.Name = "mSpecifyColumnToStepProperty";
            this.mSpecifyColumnToStepProperty.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.mSpecifyColumnToStepProperty.Size = new System.Drawing.Size(200, 65);
            this.mSpecifyColumnToStepProperty.TabIndex = 13;
            this.mSpecifyColumnToStepProperty.TextChanged += new System.EventHandler(this.mSpecifyColumnToStepProperty_TextChanged);
            // 
            // LegacyCSVandExcelImportControl
            // 
            this.AutoScroll = true;
            this.Controls.Add(this.mSpecifyColumnToStepProperty);
            this.Controls.Add(this.mFirstRowOfData);
            this.Controls.Add(this.mSkipRowsThatBeginWith);
            this.Controls.Add(this.mStartOfDataMarker);
            this.Controls.Add(this.mEndOfDataMarker);
            this.Controls.Add(this.mEndMarkerButton);
            this.Controls.Add(this.mStartMarkerButton);
            this.Controls.Add(this.mStartMarkerNotFound);
            this.Controls.Add(this.mSpecifyMappingLabel);
            this.Controls.Add(this.mSkipRowsLabel);
            this.Controls.Add(this.mStartMarkerNotFoundLabel);
            this.Controls.Add(this.mEndDataMarkerLabel);
            this.Controls.Add(this.mStartDataMarkerLabel);
            this.Name = "LegacyCSVandExcelImportControl";
            this.Size = new System.Drawing.Size(454, 237);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Stores the data entered
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mStartOfDataMarker_TextChanged(object sender, EventArgs e)
        {
            // Marker text is stored escaped, the inverse of the evaluation applied when the value
            // is loaded.
            mPluginSpecificOptions.SetValString(StartMarkerExpr, 0, StringUtility.EscapeString(mStartOfDataMarker.Text));
        }
        /// <summary>
        /// Stores the data entered
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mEndOfDataMarker_TextChanged(object sender, EventArgs e)
        {
            mPluginSpecificOptions.SetValString(EndMarkerExpr, 0, StringUtility.EscapeString(mEndOfDataMarker.Text));
        }
        /// <summary>
        /// Opens context menu for macros
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mStartMarkerButton_Click(object sender, EventArgs e)
        {
            // Opens the macro menu just below the button by offsetting the menu by the button's
            // height.
            mStartMarkerContextStrip.Show(mStartMarkerButton, new System.Drawing.Point(0, mStartMarkerButton.Height));
        }
        /// <summary>
        /// Opens context menu for macros.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mEndMarkerButton_Click(object sender, EventArgs e)
        {
            mEndMarkerContextStrip.Show(mEndMarkerButton, new System.Drawing.Point(0, mEndMarkerButton.Height));
        }
        /// <summary>
        /// Inserts the selecetd macro selected from the context menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mStartMarkerContextStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // The helper changes the text box, whose TextChanged handler has already stored the
            // escaped text; this call stores the same escaped value again.
            mPluginSpecificOptions.SetValString(StartMarkerExpr, 0, HandleClickForMarkerContextMenuItem(mStartOfDataMarker, e.ClickedItem.Text));
        }
        /// <summary>
        /// Inserts the selecetd macro selected from the context menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mEndMarkerContextStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            mPluginSpecificOptions.SetValString(EndMarkerExpr, 0, HandleClickForMarkerContextMenuItem(mEndOfDataMarker, e.ClickedItem.Text));
        }

        /// <summary>
        /// Shared by both marker menus: it puts the clicked item's text into the given box and
        /// returns the escaped result for storage.
        /// </summary>
        private static string HandleClickForMarkerContextMenuItem(TextBox textbox, string macro)
        {
            // An empty box is replaced outright by the macro.
            if (string.IsNullOrEmpty(textbox.Text))
            {
                textbox.Text = macro;
            }
            else if (MiscUtil.StringEqualsIgnoreCase("\"\"", textbox.Text))
            {
                // A box holding only a quoted empty string gets the macro placed inside the
                // quotes, for example "" becomes "M" for a macro M.
                textbox.Text = "\"" + macro + "\"";
            }
            else
            {
                // Otherwise the macro goes in at the caret; for example, text AB with the caret at
                // 1 and macro M gives AMB.
                textbox.Text = textbox.Text.Insert(textbox.SelectionStart, macro);
            }
            return NationalInstruments.TestStand.PropertyLoaderUI.StringUtility.EscapeString(textbox.Text);
        }
        /// <summary>
        /// Stores the information entered
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mSkipRowsThatBeginWith_TextChanged(object sender, EventArgs e)
        {
            // The skip prefix is stored as typed, without the escaping applied to the marker
            // fields.
            mPluginSpecificOptions.SetValString(Skip, 0, mSkipRowsThatBeginWith.Text);
        }
        /// <summary>
        /// Stores the information entered
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mSpecifyColumnToStepProperty_TextChanged(object sender, EventArgs e)
        {
            // Stored as typed; SetInitialLayout reloads this value only when the first-row option
            // is off.
            mPluginSpecificOptions.SetValString(ColumnMapping, 0, mSpecifyColumnToStepProperty.Text);
        }
        /// <summary>
        /// Stores the information entered
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mFirstRowOfData_CheckedChanged(object sender, EventArgs e)
        {
            // The mapping box is editable only when the first row of data does not already specify
            // the step properties.
            if (mFirstRowOfData.Checked)
            {
                mSpecifyColumnToStepProperty.Enabled = false;
            }
            else
            {
                mSpecifyColumnToStepProperty.Enabled = true;
            }
            // Runs on every change, including the one raised by SetInitialLayout, so the stored
            // flag always matches the check box.
            mPluginSpecificOptions.SetValBoolean(MapColumnsUsingFirstRow, 0, mFirstRowOfData.Checked);
        }
        /// <summary>
        /// Stores the information entered
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mStartMarkerNotFound_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Converts the zero-based index back to the one-based stored action; for example,
            // index 0 stores 1.
            mPluginSpecificOptions.SetValNumber(StartMarkerMissingAction, 0, mStartMarkerNotFound.SelectedIndex + 1);
        }
    }

}
