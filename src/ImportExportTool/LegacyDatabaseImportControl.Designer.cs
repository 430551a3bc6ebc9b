using System.ComponentModel;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    partial class LegacyDatabaseImportControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LegacyDatabaseImportControl));
            this.mSqlSelectStatementLabel = new System.Windows.Forms.Label();
            this.mStepNameColumnLabel = new System.Windows.Forms.Label();
            this.mSqlSelectStatement = new System.Windows.Forms.TextBox();
            this.mStepNameColumn = new System.Windows.Forms.TextBox();
            this.mMaxColNameSizeControl = new System.Windows.Forms.NumericUpDown();
            this.mMaxSizeColumnLabel = new System.Windows.Forms.Label();
            this.mMaxSizeButton = new System.Windows.Forms.Button();
            this.mAppendTypeNameCheckbox = new System.Windows.Forms.CheckBox();
            this.mImportOnlyMatchingCombobox = new System.Windows.Forms.CheckBox();
            this.mValuesGroupBox = new System.Windows.Forms.GroupBox();
            this.mFormatButton = new System.Windows.Forms.Button();
            this.mFormatTextBox = new System.Windows.Forms.TextBox();
            this.mFormatLabel = new System.Windows.Forms.Label();
            this.mValueMacroButton = new System.Windows.Forms.Button();
            this.mColValueTextBox = new System.Windows.Forms.TextBox();
            this.mValueLabel = new System.Windows.Forms.Label();
            this.StartMarkerExprBrowse = new System.Windows.Forms.Button();
            this.StartMarkerMacroButton = new System.Windows.Forms.Button();
            this.mColNameValueTextBox = new System.Windows.Forms.TextBox();
            this.mColNameValueLabel = new System.Windows.Forms.Label();
            this.mPasteButton = new System.Windows.Forms.Button();
            this.mCutButton = new System.Windows.Forms.Button();
            this.mCopyButton = new System.Windows.Forms.Button();
            this.mNewButton = new System.Windows.Forms.Button();
            this.mColFilterListView = new System.Windows.Forms.ListView();
            this.ColNameHeader = new System.Windows.Forms.ColumnHeader();
            this.ColValueHeader = new System.Windows.Forms.ColumnHeader();
            this.mMaxColumnSizeContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mValueContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mFormatContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mmddyyyyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tuesdayJune11999DdddMmmmDYyyyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aMhhmmssAMPMToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.shortDateFormatGDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.shortDateAndTimeFormatGDTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.longDateFormatGLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.longDateAndTimeFormatGLTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timeFormatGTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uSFormatUSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.monthNumber3ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.month3LettersMarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.monthFullNameMarchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dayNumber5ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dayOfWeekTueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dayOfWeekTuesdayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.year2digit99ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.year4digit1999ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.hourOfDay05ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.minuteOfHour57ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.secondsInMinute451234356ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aMOrPMAMToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.mMaxColNameSizeControl)).BeginInit();
            this.mValuesGroupBox.SuspendLayout();
            this.mFormatContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // mSqlSelectStatementLabel
            // 
            this.mSqlSelectStatementLabel.AutoSize = true;
            this.mSqlSelectStatementLabel.Location = new System.Drawing.Point(12, 14);
            this.mSqlSelectStatementLabel.Name = "mSqlSelectStatementLabel";
            this.mSqlSelectStatementLabel.Size = new System.Drawing.Size(112, 13);
            this.mSqlSelectStatementLabel.TabIndex = 0;
            this.mSqlSelectStatementLabel.Text = "SQL Select Statement";
            // 
            // mStepNameColumnLabel
            // 
            this.mStepNameColumnLabel.AutoSize = true;
            this.mStepNameColumnLabel.Location = new System.Drawing.Point(12, 53);
            this.mStepNameColumnLabel.Name = "mStepNameColumnLabel";
            this.mStepNameColumnLabel.Size = new System.Drawing.Size(98, 13);
            this.mStepNameColumnLabel.TabIndex = 1;
            this.mStepNameColumnLabel.Text = "Step Name Column";
            // 
            // mSqlSelectStatement
            // 
            this.mSqlSelectStatement.Location = new System.Drawing.Point(158, 11);
            this.mSqlSelectStatement.Name = "mSqlSelectStatement";
            this.mSqlSelectStatement.Size = new System.Drawing.Size(270, 20);
            this.mSqlSelectStatement.TabIndex = 3;
            this.mSqlSelectStatement.TextChanged += new System.EventHandler(this.mSqlSelectStatement_TextChanged);
            // 
            // mStepNameColumn
            // 
            this.mStepNameColumn.Location = new System.Drawing.Point(158, 50);
            this.mStepNameColumn.Name = "mStepNameColumn";
            this.mStepNameColumn.Size = new System.Drawing.Size(270, 20);
            this.mStepNameColumn.TabIndex = 4;
            this.mStepNameColumn.TextChanged += new System.EventHandler(this.mStepNameColumn_TextChanged);
            // 
            // mMaxColNameSizeControl
            // 
            this.mMaxColNameSizeControl.Location = new System.Drawing.Point(158, 88);
            this.mMaxColNameSizeControl.Maximum = new decimal(new int[] {
            1024,
            0,
            0,
            0});
            this.mMaxColNameSizeControl.Name = "mMaxColNameSizeControl";
            this.mMaxColNameSizeControl.Size = new System.Drawing.Size(251, 20);
            this.mMaxColNameSizeControl.TabIndex = 8;
            this.mMaxColNameSizeControl.ValueChanged += new System.EventHandler(this.mMaxColNameSizeControl_ValueChanged);
            // 
            // mMaxSizeColumnLabel
            // 
            this.mMaxSizeColumnLabel.AutoSize = true;
            this.mMaxSizeColumnLabel.Location = new System.Drawing.Point(12, 90);
            this.mMaxSizeColumnLabel.Name = "mMaxSizeColumnLabel";
            this.mMaxSizeColumnLabel.Size = new System.Drawing.Size(132, 13);
            this.mMaxSizeColumnLabel.TabIndex = 9;
            this.mMaxSizeColumnLabel.Text = "Max size for Column Name";
            // 
            // mMaxSizeButton
            // 
            this.mMaxSizeButton.Location = new System.Drawing.Point(410, 88);
            this.mMaxSizeButton.Name = "mMaxSizeButton";
            this.mMaxSizeButton.Size = new System.Drawing.Size(20, 20);
            this.mMaxSizeButton.TabIndex = 10;
            this.mMaxSizeButton.UseVisualStyleBackColor = true;
            // 
            // mAppendTypeNameCheckbox
            // 
            this.mAppendTypeNameCheckbox.AutoSize = true;
            this.mAppendTypeNameCheckbox.Location = new System.Drawing.Point(15, 129);
            this.mAppendTypeNameCheckbox.Name = "mAppendTypeNameCheckbox";
            this.mAppendTypeNameCheckbox.Size = new System.Drawing.Size(197, 17);
            this.mAppendTypeNameCheckbox.TabIndex = 12;
            this.mAppendTypeNameCheckbox.Text = "Append Data Type to Column Name";
            this.mAppendTypeNameCheckbox.UseVisualStyleBackColor = true;
            this.mAppendTypeNameCheckbox.CheckedChanged += new System.EventHandler(this.mAppendTypeNameCheckbox_CheckedChanged);
            // 
            // mImportOnlyMatchingCombobox
            // 
            this.mImportOnlyMatchingCombobox.AutoSize = true;
            this.mImportOnlyMatchingCombobox.Location = new System.Drawing.Point(15, 164);
            this.mImportOnlyMatchingCombobox.Name = "mImportOnlyMatchingCombobox";
            this.mImportOnlyMatchingCombobox.Size = new System.Drawing.Size(300, 17);
            this.mImportOnlyMatchingCombobox.TabIndex = 13;
            this.mImportOnlyMatchingCombobox.Text = "Only Import Rows that match  the specified column Values";
            this.mImportOnlyMatchingCombobox.UseVisualStyleBackColor = true;
            this.mImportOnlyMatchingCombobox.CheckedChanged += new System.EventHandler(this.mImportOnlyMatchingCombobox_CheckedChanged);
            // 
            // mValuesGroupBox
            // 
            this.mValuesGroupBox.Controls.Add(this.mFormatButton);
            this.mValuesGroupBox.Controls.Add(this.mFormatTextBox);
            this.mValuesGroupBox.Controls.Add(this.mFormatLabel);
            this.mValuesGroupBox.Controls.Add(this.mValueMacroButton);
            this.mValuesGroupBox.Controls.Add(this.mColValueTextBox);
            this.mValuesGroupBox.Controls.Add(this.mValueLabel);
            this.mValuesGroupBox.Controls.Add(this.StartMarkerExprBrowse);
            this.mValuesGroupBox.Controls.Add(this.StartMarkerMacroButton);
            this.mValuesGroupBox.Controls.Add(this.mColNameValueTextBox);
            this.mValuesGroupBox.Controls.Add(this.mColNameValueLabel);
            this.mValuesGroupBox.Controls.Add(this.mPasteButton);
            this.mValuesGroupBox.Controls.Add(this.mCutButton);
            this.mValuesGroupBox.Controls.Add(this.mCopyButton);
            this.mValuesGroupBox.Controls.Add(this.mNewButton);
            this.mValuesGroupBox.Controls.Add(this.mColFilterListView);
            this.mValuesGroupBox.Location = new System.Drawing.Point(15, 198);
            this.mValuesGroupBox.Name = "mValuesGroupBox";
            this.mValuesGroupBox.Size = new System.Drawing.Size(429, 305);
            this.mValuesGroupBox.TabIndex = 14;
            this.mValuesGroupBox.TabStop = false;
            this.mValuesGroupBox.Text = "Values Group Box";
            // 
            // mFormatButton
            // 
            this.mFormatButton.Location = new System.Drawing.Point(395, 274);
            this.mFormatButton.Name = "mFormatButton";
            this.mFormatButton.Size = new System.Drawing.Size(21, 19);
            this.mFormatButton.TabIndex = 15;
            this.mFormatButton.UseVisualStyleBackColor = true;
            // 
            // mFormatTextBox
            // 
            this.mFormatTextBox.Location = new System.Drawing.Point(158, 275);
            this.mFormatTextBox.Name = "mFormatTextBox";
            this.mFormatTextBox.Size = new System.Drawing.Size(237, 20);
            this.mFormatTextBox.TabIndex = 14;
            this.mFormatTextBox.TextChanged += new System.EventHandler(this.mFormatTextBox_TextChanged);
            // 
            // mFormatLabel
            // 
            this.mFormatLabel.AutoSize = true;
            this.mFormatLabel.Location = new System.Drawing.Point(7, 278);
            this.mFormatLabel.Name = "mFormatLabel";
            this.mFormatLabel.Size = new System.Drawing.Size(69, 13);
            this.mFormatLabel.TabIndex = 13;
            this.mFormatLabel.Text = "Format Stirng";
            // 
            // mValueMacroButton
            // 
            this.mValueMacroButton.Location = new System.Drawing.Point(395, 238);
            this.mValueMacroButton.Name = "mValueMacroButton";
            this.mValueMacroButton.Size = new System.Drawing.Size(21, 19);
            this.mValueMacroButton.TabIndex = 11;
            this.mValueMacroButton.UseVisualStyleBackColor = true;
            // 
            // mColValueTextBox
            // 
            this.mColValueTextBox.Location = new System.Drawing.Point(158, 239);
            this.mColValueTextBox.Name = "mColValueTextBox";
            this.mColValueTextBox.Size = new System.Drawing.Size(237, 20);
            this.mColValueTextBox.TabIndex = 10;
            this.mColValueTextBox.TextChanged += new System.EventHandler(this.mColValueTextBox_TextChanged);
            // 
            // mValueLabel
            // 
            this.mValueLabel.AutoSize = true;
            this.mValueLabel.Location = new System.Drawing.Point(7, 242);
            this.mValueLabel.Name = "mValueLabel";
            this.mValueLabel.Size = new System.Drawing.Size(34, 13);
            this.mValueLabel.TabIndex = 9;
            this.mValueLabel.Text = "Value";
            // 
            // StartMarkerExprBrowse
            // 
            this.StartMarkerExprBrowse.Location = new System.Drawing.Point(500, 203);
            this.StartMarkerExprBrowse.Name = "StartMarkerExprBrowse";
            this.StartMarkerExprBrowse.Size = new System.Drawing.Size(25, 21);
            this.StartMarkerExprBrowse.TabIndex = 9;
            this.StartMarkerExprBrowse.UseVisualStyleBackColor = true;
            // 
            // StartMarkerMacroButton
            // 
            this.StartMarkerMacroButton.Location = new System.Drawing.Point(472, 203);
            this.StartMarkerMacroButton.Name = "StartMarkerMacroButton";
            this.StartMarkerMacroButton.Size = new System.Drawing.Size(21, 19);
            this.StartMarkerMacroButton.TabIndex = 8;
            this.StartMarkerMacroButton.UseVisualStyleBackColor = true;
            // 
            // mColNameValueTextBox
            // 
            this.mColNameValueTextBox.Location = new System.Drawing.Point(158, 208);
            this.mColNameValueTextBox.Name = "mColNameValueTextBox";
            this.mColNameValueTextBox.Size = new System.Drawing.Size(258, 20);
            this.mColNameValueTextBox.TabIndex = 7;
            this.mColNameValueTextBox.TextChanged += new System.EventHandler(this.mColNameValueTextBox_TextChanged);
            // 
            // mColNameValueLabel
            // 
            this.mColNameValueLabel.AutoSize = true;
            this.mColNameValueLabel.Location = new System.Drawing.Point(7, 211);
            this.mColNameValueLabel.Name = "mColNameValueLabel";
            this.mColNameValueLabel.Size = new System.Drawing.Size(115, 13);
            this.mColNameValueLabel.TabIndex = 6;
            this.mColNameValueLabel.Text = "Column Name/Number";
            // 
            // mPasteButton
            // 
            this.mPasteButton.Location = new System.Drawing.Point(340, 139);
            this.mPasteButton.Name = "mPasteButton";
            this.mPasteButton.Size = new System.Drawing.Size(76, 24);
            this.mPasteButton.TabIndex = 5;
            this.mPasteButton.Text = "Paste";
            this.mPasteButton.UseVisualStyleBackColor = true;
            this.mPasteButton.Click += new System.EventHandler(this.mPasteButton_Click);
            // 
            // mCutButton
            // 
            this.mCutButton.Location = new System.Drawing.Point(340, 109);
            this.mCutButton.Name = "mCutButton";
            this.mCutButton.Size = new System.Drawing.Size(76, 24);
            this.mCutButton.TabIndex = 4;
            this.mCutButton.Text = "Cut";
            this.mCutButton.UseVisualStyleBackColor = true;
            this.mCutButton.Click += new System.EventHandler(this.mCutButton_Click);
            // 
            // mCopyButton
            // 
            this.mCopyButton.Location = new System.Drawing.Point(340, 79);
            this.mCopyButton.Name = "mCopyButton";
            this.mCopyButton.Size = new System.Drawing.Size(76, 24);
            this.mCopyButton.TabIndex = 3;
            this.mCopyButton.Text = "Copy";
            this.mCopyButton.UseVisualStyleBackColor = true;
            this.mCopyButton.Click += new System.EventHandler(this.mCopyButton_Click);
            // 
            // mNewButton
            // 
            this.mNewButton.Location = new System.Drawing.Point(340, 49);
            this.mNewButton.Name = "mNewButton";
            this.mNewButton.Size = new System.Drawing.Size(76, 24);
            this.mNewButton.TabIndex = 2;
            this.mNewButton.Text = "New";
            this.mNewButton.UseVisualStyleBackColor = true;
            this.mNewButton.Click += new System.EventHandler(this.mNewButton_Click);
            // 
            // mColFilterListView
            // 
            this.mColFilterListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ColNameHeader,
            this.ColValueHeader});
            this.mColFilterListView.FullRowSelect = true;
            this.mColFilterListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.mColFilterListView.HideSelection = false;
            this.mColFilterListView.Location = new System.Drawing.Point(6, 19);
            this.mColFilterListView.MultiSelect = false;
            this.mColFilterListView.Name = "mColFilterListView";
            this.mColFilterListView.Size = new System.Drawing.Size(328, 168);
            this.mColFilterListView.TabIndex = 1;
            this.mColFilterListView.UseCompatibleStateImageBehavior = false;
            this.mColFilterListView.View = System.Windows.Forms.View.Details;
            this.mColFilterListView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.mColFilterListView_ItemSelectionChanged);
            // 
            // ColNameHeader
            // 
            this.ColNameHeader.Text = "Name/Number";
            this.ColNameHeader.Width = 159;
            // 
            // ColValueHeader
            // 
            this.ColValueHeader.Text = "Value";
            this.ColValueHeader.Width = 121;
            // 
            // mMaxColumnSizeContextMenuStrip
            // 
            this.mMaxColumnSizeContextMenuStrip.Name = "mMaxColumnSizeContextMenuStrip";
            this.mMaxColumnSizeContextMenuStrip.Size = new System.Drawing.Size(61, 4);
            this.mMaxColumnSizeContextMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.mMaxColumnSizeContextMenuStrip_ItemClicked);
            // 
            // mValueContextMenuStrip
            // 
            this.mValueContextMenuStrip.Name = "mValueContextMenuStrip";
            this.mValueContextMenuStrip.Size = new System.Drawing.Size(61, 4);
            this.mValueContextMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.mValueContextMenuStrip_ItemClicked);
            // 
            // mFormatContextMenuStrip
            // 
            this.mFormatContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mmddyyyyToolStripMenuItem,
            this.tuesdayJune11999DdddMmmmDYyyyToolStripMenuItem,
            this.aMhhmmssAMPMToolStripMenuItem,
            this.shortDateFormatGDToolStripMenuItem,
            this.shortDateAndTimeFormatGDTToolStripMenuItem,
            this.longDateFormatGLToolStripMenuItem,
            this.longDateAndTimeFormatGLTToolStripMenuItem,
            this.timeFormatGTToolStripMenuItem,
            this.uSFormatUSToolStripMenuItem,
            this.monthNumber3ToolStripMenuItem,
            this.month3LettersMarToolStripMenuItem,
            this.monthFullNameMarchToolStripMenuItem,
            this.dayNumber5ToolStripMenuItem,
            this.dayOfWeekTueToolStripMenuItem,
            this.dayOfWeekTuesdayToolStripMenuItem,
            this.year2digit99ToolStripMenuItem,
            this.year4digit1999ToolStripMenuItem,
            this.hourOfDay05ToolStripMenuItem,
            this.minuteOfHour57ToolStripMenuItem,
            this.secondsInMinute451234356ToolStripMenuItem,
            this.aMOrPMAMToolStripMenuItem});
            this.mFormatContextMenuStrip.Name = "StartMarkerContextMenuStrip";
            this.mFormatContextMenuStrip.Size = new System.Drawing.Size(321, 466);
            this.mFormatContextMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.mFormatContextMenuStrip_ItemClicked);
            // 
            // mmddyyyyToolStripMenuItem
            // 
            this.mmddyyyyToolStripMenuItem.Name = "mmddyyyyToolStripMenuItem";
            this.mmddyyyyToolStripMenuItem.Size = new System.Drawing.Size(320, 22);
            this.mmddyyyyToolStripMenuItem.Tag = "mm/dd/yyyy";
            this.mmddyyyyToolStripMenuItem.Text = "03/05/1999 (mm/dd/yyyy)";
            // 
            // tuesdayJune11999DdddMmmmDYyyyToolStripMenuItem
            // 
            this.tuesdayJune11999DdddMmmmDYyyyToolStripMenuItem.Name = "tuesdayJune11999DdddMmmmDYyyyToolStripMenuItem";
            this.tuesdayJune11999DdddMmmmDYyyyToolStripMenuItem.Size = new System.Drawing.Size(320, 22);
            this.tuesdayJune11999DdddMmmmDYyyyToolStripMenuItem.Tag = "Dddd, Mmmm d, yyyy";
            this.tuesdayJune11999DdddMmmmDYyyyToolStripMenuItem.Text = "Tuesday, June 1, 1999 (Dddd, Mmmm, d, yyyy)";
            // 
            // aMhhmmssAMPMToolStripMenuItem
            // 
            this.aMhhmmssAMPMToolStripMenuItem.Name = "aMhhmmssAMPMToolStripMenuItem";
            this.aMhhmmssAMPMToolStripMenuItem.Size = new System.Drawing.Size(320, 22);
            this.aMhhmmssAMPMToolStripMenuItem.Tag = "hh:mm:ss AM/PM";
            this.aMhhmmssAMPMToolStripMenuItem.Text = "05:12:59 AM (hh:mm:ss AM/PM)";
            // 
            // shortDateFormatGDToolStripMenuItem
            // 
            this.shortDateFormatGDToolStripMenuItem.Name = "shortDateFormatGDToolStripMenuItem";
            this.shortDateFormatGDToolStripMenuItem.Size = new System.Drawing.Size(320, 22);
            this.shortDateFormatGDToolStripMenuItem.Tag = "GD";
            this.shortDateFormatGDToolStripMenuItem.Text = "Short Date Format, GD";
            // 
            // shortDateAndTimeFormatGDTToolStripMenuItem
            // 
            this.shortDateAndTimeFormatGDTToolStripMenuItem.Name = "shortDateAndTimeFormatGDTToolStripMenuItem";
            this.shortDateAndTimeFormatGDTToolStripMenuItem.Size = new System.Drawing.Size(320, 22);
            this.shortDateAndTimeFormatGDTToolStripMenuItem.Tag = "GDT";
            this.shortDateAndTimeFormatGDTToolStripMenuItem.Text = "Short Date and Time Format, GDT";
            // 
            // longDateFormatGLToolStripMenuItem
            // 
            this.longDateFormatGLToolStripMenuItem.Name = "longDateFormatGLToolStripMenuItem";
            this.longDateFormatGLToolStripMenuItem.Size = new System.Drawing.Size(320, 22);
            this.longDateFormatGLToolStripMenuItem.Tag = "GL";
            this.longDateFormatGLToolStripMenuItem.Text = "Long Date Format, GL";
            // 
            // longDateAndTimeFormatGLTToolStripMenuItem
            // 
            this.longDateAndTimeFormatGLTToolStripMenuItem.Name = "longDateAndTimeFormatGLTToolStripMenuItem";
            this.longDateAndTimeFormatGLTToolStripMenuItem.Size = new System.Drawing.Size(320, 22);
            this.longDateAndTimeFormatGLTToolStripMenuItem.Tag = "GLT";
            this.longDateAndTimeFormatGLTToolStripMenuItem.Text = "Long Date and Time Format, GLT";
            // 
            // timeFormatGTToolStripMenuItem
            // 
            this.timeFormatGTToolStripMenuItem.Name = "timeFormatGTToolStripMenuItem";
            this.timeFormatGTToolStripMenuItem.Size = new System.Drawing.Size(320, 22);
            this.timeFormatGTToolStripMenuItem.Tag = "GT";
            this.timeFormatGTToolStripMenuItem.Text = "Time Format, GT";
            // 
            // uSFormatUSToolStripMenuItem
            // 
            this.uSFormatUSToolStripMenuItem.Name = "uSFormatUSToolStripMenuItem";
            this.uSFormatUSToolStripMenuItem.Size = new System.Drawing.Size(320, 22);
            this.uSFormatUSToolStripMenuItem.Tag = "[US]";
            this.uSFormatUSToolStripMenuItem.Text = "US format, [US]";
            // 
            // monthNumber3ToolStripMenuItem
            // 
            this.monthNumber3ToolStripMenuItem.Name = "monthNumber3ToolStripMenuItem";
            this.monthNumber3ToolStripMenuItem.Size = new System.Drawing.Size(320, 22);
            this.monthNumber3ToolStripMenuItem.Tag = "m";
            this.monthNumber3ToolStripMenuItem.Text = "Month Number (3)";
            // 
            // month3LettersMarToolStripMenuItem
            // 
            this.month3LettersMarToolStripMenuItem.Name = "month3LettersMarToolStripMenuItem";
            this.month3LettersMarToolStripMenuItem.Size = new System.Drawing.Size(320, 22);
            this.month3LettersMarToolStripMenuItem.Tag = "Mmm";
            this.month3LettersMarToolStripMenuItem.Text = "Month 3 letters (Mar)";
            // 
            // monthFullNameMarchToolStripMenuItem
            // 
            this.monthFullNameMarchToolStripMenuItem.Name = "monthFullNameMarchToolStripMenuItem";
            this.monthFullNameMarchToolStripMenuItem.Size = new System.Drawing.Size(320, 22);
            this.monthFullNameMarchToolStripMenuItem.Tag = "Mmmm";
            this.monthFullNameMarchToolStripMenuItem.Text = "Month full name (March)";
            // 
            // dayNumber5ToolStripMenuItem
            // 
            this.dayNumber5ToolStripMenuItem.Name = "dayNumber5ToolStripMenuItem";
            this.dayNumber5ToolStripMenuItem.Size = new System.Drawing.Size(320, 22);
            this.dayNumber5ToolStripMenuItem.Tag = "d";
            this.dayNumber5ToolStripMenuItem.Text = "Day Number (5)";
            // 
            // dayOfWeekTueToolStripMenuItem
            // 
            this.dayOfWeekTueToolStripMenuItem.Name = "dayOfWeekTueToolStripMenuItem";
            this.dayOfWeekTueToolStripMenuItem.Size = new System.Drawing.Size(320, 22);
            this.dayOfWeekTueToolStripMenuItem.Tag = "Ddd";
            this.dayOfWeekTueToolStripMenuItem.Text = "Day of week (Tue)";
            // 
            // dayOfWeekTuesdayToolStripMenuItem
            // 
            this.dayOfWeekTuesdayToolStripMenuItem.Name = "dayOfWeekTuesdayToolStripMenuItem";
            this.dayOfWeekTuesdayToolStripMenuItem.Size = new System.Drawing.Size(320, 22);
            this.dayOfWeekTuesdayToolStripMenuItem.Tag = "Dddd";
            this.dayOfWeekTuesdayToolStripMenuItem.Text = "Day of week (Tuesday)";
            // 
            // year2digit99ToolStripMenuItem
            // 
            this.year2digit99ToolStripMenuItem.Name = "year2digit99ToolStripMenuItem";
            this.year2digit99ToolStripMenuItem.Size = new System.Drawing.Size(320, 22);
            this.year2digit99ToolStripMenuItem.Tag = "yy";
            this.year2digit99ToolStripMenuItem.Text = "Year 2-digit (99)";
            // 
            // year4digit1999ToolStripMenuItem
            // 
            this.year4digit1999ToolStripMenuItem.Name = "year4digit1999ToolStripMenuItem";
            this.year4digit1999ToolStripMenuItem.Size = new System.Drawing.Size(320, 22);
            this.year4digit1999ToolStripMenuItem.Tag = "yyyy";
            this.year4digit1999ToolStripMenuItem.Text = "Year 4-digit (1999)";
            // 
            // hourOfDay05ToolStripMenuItem
            // 
            this.hourOfDay05ToolStripMenuItem.Name = "hourOfDay05ToolStripMenuItem";
            this.hourOfDay05ToolStripMenuItem.Size = new System.Drawing.Size(320, 22);
            this.hourOfDay05ToolStripMenuItem.Tag = "hh";
            this.hourOfDay05ToolStripMenuItem.Text = "Hour of day (05)";
            // 
            // minuteOfHour57ToolStripMenuItem
            // 
            this.minuteOfHour57ToolStripMenuItem.Name = "minuteOfHour57ToolStripMenuItem";
            this.minuteOfHour57ToolStripMenuItem.Size = new System.Drawing.Size(320, 22);
            this.minuteOfHour57ToolStripMenuItem.Tag = "mm";
            this.minuteOfHour57ToolStripMenuItem.Text = "Minute of hour (57)";
            // 
            // secondsInMinute451234356ToolStripMenuItem
            // 
            this.secondsInMinute451234356ToolStripMenuItem.Name = "secondsInMinute451234356ToolStripMenuItem";
            this.secondsInMinute451234356ToolStripMenuItem.Size = new System.Drawing.Size(320, 22);
            this.secondsInMinute451234356ToolStripMenuItem.Tag = "ss.ssssss";
            this.secondsInMinute451234356ToolStripMenuItem.Text = "Seconds in minute (45.1234356)";
            // 
            // aMOrPMAMToolStripMenuItem
            // 
            this.aMOrPMAMToolStripMenuItem.Name = "aMOrPMAMToolStripMenuItem";
            this.aMOrPMAMToolStripMenuItem.Size = new System.Drawing.Size(320, 22);
            this.aMOrPMAMToolStripMenuItem.Tag = "AM/PM";
            this.aMOrPMAMToolStripMenuItem.Text = "\"AM\" or \"PM\" (AM)";
            // 
            // LegacyDatabaseImportControl
            // 
            this.Controls.Add(this.mValuesGroupBox);
            this.Controls.Add(this.mImportOnlyMatchingCombobox);
            this.Controls.Add(this.mAppendTypeNameCheckbox);
            this.Controls.Add(this.mMaxSizeButton);
            this.Controls.Add(this.mMaxSizeColumnLabel);
            this.Controls.Add(this.mMaxColNameSizeControl);
            this.Controls.Add(this.mStepNameColumn);
            this.Controls.Add(this.mSqlSelectStatement);
            this.Controls.Add(this.mStepNameColumnLabel);
            this.Controls.Add(this.mSqlSelectStatementLabel);
            this.Name = "LegacyDatabaseImportControl";
            this.Size = new System.Drawing.Size(450, 508);
            ((System.ComponentModel.ISupportInitialize)(this.mMaxColNameSizeControl)).EndInit();
            this.mValuesGroupBox.ResumeLayout(false);
            this.mValuesGroupBox.PerformLayout();
            this.mFormatContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label mSqlSelectStatementLabel;
        private System.Windows.Forms.TextBox mSqlSelectStatement;
        private System.Windows.Forms.TextBox mStepNameColumn;
        private System.Windows.Forms.NumericUpDown mMaxColNameSizeControl;
        private System.Windows.Forms.Label mMaxSizeColumnLabel;
        private System.Windows.Forms.Button mMaxSizeButton;
        private System.Windows.Forms.CheckBox mAppendTypeNameCheckbox;
        private System.Windows.Forms.CheckBox mImportOnlyMatchingCombobox;
        private System.Windows.Forms.Label mStepNameColumnLabel;
        private System.Windows.Forms.GroupBox mValuesGroupBox;
        private System.Windows.Forms.Button mFormatButton;
        private System.Windows.Forms.TextBox mFormatTextBox;
        private System.Windows.Forms.Label mFormatLabel;
        private System.Windows.Forms.Button mValueMacroButton;
        private System.Windows.Forms.TextBox mColValueTextBox;
        private System.Windows.Forms.Label mValueLabel;
        private System.Windows.Forms.Button StartMarkerExprBrowse;
        private System.Windows.Forms.Button StartMarkerMacroButton;
        private System.Windows.Forms.TextBox mColNameValueTextBox;
        private System.Windows.Forms.Label mColNameValueLabel;
        private System.Windows.Forms.Button mPasteButton;
        private System.Windows.Forms.Button mCutButton;
        private System.Windows.Forms.Button mCopyButton;
        private System.Windows.Forms.Button mNewButton;
        private System.Windows.Forms.ListView mColFilterListView;
        private System.Windows.Forms.ColumnHeader ColNameHeader;
        private System.Windows.Forms.ColumnHeader ColValueHeader;
        private System.Windows.Forms.ContextMenuStrip mMaxColumnSizeContextMenuStrip;
        private System.Windows.Forms.ContextMenuStrip mValueContextMenuStrip;
        private System.Windows.Forms.ContextMenuStrip mFormatContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem mmddyyyyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tuesdayJune11999DdddMmmmDYyyyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aMhhmmssAMPMToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem shortDateFormatGDToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem shortDateAndTimeFormatGDTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem longDateFormatGLToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem longDateAndTimeFormatGLTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem timeFormatGTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem uSFormatUSToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem monthNumber3ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem month3LettersMarToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem monthFullNameMarchToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dayNumber5ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dayOfWeekTueToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dayOfWeekTuesdayToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem year2digit99ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem year4digit1999ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem hourOfDay05ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem minuteOfHour57ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem secondsInMinute451234356ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aMOrPMAMToolStripMenuItem;
    }
}
