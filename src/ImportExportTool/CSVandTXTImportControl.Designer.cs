namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    partial class CSVandTXTImportControl
    {
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CSVandTXTImportControl));
            this.mDecimalPointLabel = new System.Windows.Forms.Label();
            this.mDecimalPointCombobox = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.mDecimalPointCombobox)).BeginInit();
            this.SuspendLayout();
            // 
            // mDecimalPointLabel
            // 
            this.mDecimalPointLabel.AutoSize = true;
            this.mDecimalPointLabel.Location = new System.Drawing.Point(3, 15);
            this.mDecimalPointLabel.Name = "mDecimalPointLabel";
            this.mDecimalPointLabel.Size = new System.Drawing.Size(72, 13);
            this.mDecimalPointLabel.TabIndex = 1;
            this.mDecimalPointLabel.Text = "Decimal Point";
            // 
            // mDecimalPointCombobox
            // 
            this.mDecimalPointCombobox.Location = new System.Drawing.Point(111, 9);
            this.mDecimalPointCombobox.Name = "mDecimalPointCombobox";
            this.mDecimalPointCombobox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mDecimalPointCombobox.OcxState")));
            this.mDecimalPointCombobox.Size = new System.Drawing.Size(250, 19);
            this.mDecimalPointCombobox.TabIndex = 2;
            // 
            // CSVandTXTImportControl
            // 
            this.Controls.Add(this.mDecimalPointCombobox);
            this.Controls.Add(this.mDecimalPointLabel);
            this.Name = "CSVandTXTImportControl";
            this.Size = new System.Drawing.Size(468, 129);
            ((System.ComponentModel.ISupportInitialize)(this.mDecimalPointCombobox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label mDecimalPointLabel;
        private NationalInstruments.TestStand.SeqEdit.Support.TSComboBox mDecimalPointCombobox;
        private Interop.API.PropertyObject mPluginSpecificOptions;
        private Interop.API.Engine mEngine;
    }
}
