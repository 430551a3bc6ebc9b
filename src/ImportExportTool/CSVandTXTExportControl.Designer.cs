namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    partial class CSVandTXTExportControl
    {
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CSVandTXTExportControl));
            this.mDecimalPointLabel = new System.Windows.Forms.Label();
            this.mGroupBox = new System.Windows.Forms.GroupBox();
            this.mUseFlattenedType = new System.Windows.Forms.RadioButton();
            this.mUseDefault = new System.Windows.Forms.RadioButton();
            this.mOptionalColumnsListView = new System.Windows.Forms.ListView();
            this.mDecimalPointCombobox = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
            this.mGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mDecimalPointCombobox)).BeginInit();
            this.SuspendLayout();
            // 
            // mDecimalPointLabel
            // 
            this.mDecimalPointLabel.AutoSize = true;
            this.mDecimalPointLabel.Location = new System.Drawing.Point(12, 11);
            this.mDecimalPointLabel.Name = "mDecimalPointLabel";
            this.mDecimalPointLabel.Size = new System.Drawing.Size(72, 13);
            this.mDecimalPointLabel.TabIndex = 1;
            this.mDecimalPointLabel.Text = "Decimal Point";
            // 
            // mGroupBox
            // 
            this.mGroupBox.Controls.Add(this.mUseFlattenedType);
            this.mGroupBox.Controls.Add(this.mUseDefault);
            this.mGroupBox.Location = new System.Drawing.Point(15, 66);
            this.mGroupBox.Name = "mGroupBox";
            this.mGroupBox.Size = new System.Drawing.Size(236, 81);
            this.mGroupBox.TabIndex = 3;
            this.mGroupBox.TabStop = false;
            this.mGroupBox.Text = "File Format Type";
            // 
            // mUseFlattenedType
            // 
            this.mUseFlattenedType.AutoSize = true;
            this.mUseFlattenedType.Location = new System.Drawing.Point(28, 51);
            this.mUseFlattenedType.Name = "mUseFlattenedType";
            this.mUseFlattenedType.Size = new System.Drawing.Size(91, 17);
            this.mUseFlattenedType.TabIndex = 1;
            this.mUseFlattenedType.TabStop = true;
            this.mUseFlattenedType.Text = "Use Flattened";
            this.mUseFlattenedType.UseVisualStyleBackColor = true;
            this.mUseFlattenedType.CheckedChanged += new System.EventHandler(this.mUseFlattenedType_CheckedChanged);
            // 
            // mUseDefault
            // 
            this.mUseDefault.AutoSize = true;
            this.mUseDefault.Location = new System.Drawing.Point(28, 28);
            this.mUseDefault.Name = "mUseDefault";
            this.mUseDefault.Size = new System.Drawing.Size(81, 17);
            this.mUseDefault.TabIndex = 0;
            this.mUseDefault.TabStop = true;
            this.mUseDefault.Text = "Use Default";
            this.mUseDefault.UseVisualStyleBackColor = true;
            this.mUseDefault.CheckedChanged += new System.EventHandler(this.mUseDefault_CheckedChanged);
            // 
            // mOptionalColumnsListView
            // 
            this.mOptionalColumnsListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mOptionalColumnsListView.CheckBoxes = true;
            this.mOptionalColumnsListView.Location = new System.Drawing.Point(279, 11);
            this.mOptionalColumnsListView.Name = "mOptionalColumnsListView";
            this.mOptionalColumnsListView.Size = new System.Drawing.Size(332, 136);
            this.mOptionalColumnsListView.TabIndex = 4;
            this.mOptionalColumnsListView.UseCompatibleStateImageBehavior = false;
            this.mOptionalColumnsListView.View = System.Windows.Forms.View.Details;
            // 
            // mDecimalPointCombobox
            // 
            this.mDecimalPointCombobox.Location = new System.Drawing.Point(15, 28);
            this.mDecimalPointCombobox.Name = "mDecimalPointCombobox";
            this.mDecimalPointCombobox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mDecimalPointCombobox.OcxState")));
            this.mDecimalPointCombobox.Size = new System.Drawing.Size(236, 19);
            this.mDecimalPointCombobox.TabIndex = 2;
            // 
            // CSVandTXTExportControl
            // 
            this.Controls.Add(this.mOptionalColumnsListView);
            this.Controls.Add(this.mGroupBox);
            this.Controls.Add(this.mDecimalPointCombobox);
            this.Controls.Add(this.mDecimalPointLabel);
            this.Name = "CSVandTXTExportControl";
            this.Size = new System.Drawing.Size(614, 157);
            this.mGroupBox.ResumeLayout(false);
            this.mGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mDecimalPointCombobox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private NationalInstruments.TestStand.SeqEdit.Support.TSComboBox mDecimalPointCombobox;
        private System.Windows.Forms.Label mDecimalPointLabel;
        private Interop.API.PropertyObject mPluginSpecificOptions;
        private Interop.API.Engine mEngine;
        private System.Windows.Forms.GroupBox mGroupBox;
        private System.Windows.Forms.RadioButton mUseFlattenedType;
        private System.Windows.Forms.RadioButton mUseDefault;
        private const string DecimalPoint = "DecimalPoint";
        private const string OptionalColumnsToExport = "OptionalColumnsToExport";
        private System.Windows.Forms.ListView mOptionalColumnsListView;
        private const string FileFormatType = "FileFormatType";
    }
}
