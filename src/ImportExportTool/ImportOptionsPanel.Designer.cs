namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    public partial class ImportOptionsPanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                RemoveStaticEventHandler();
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.mWndPropertyPanel = new DragonNet.WndPropertyPanel();
            this.mErrorProvider = new NationalInstruments.TestStand.SeqEdit.Support.TSErrorProvider(this.components);
            this.SuspendLayout();
            // 
            // mWndPropertyPanel
            // 
            this.mWndPropertyPanel.AutomaticStateHandling = false;
            this.mWndPropertyPanel.BackColor = System.Drawing.SystemColors.Window;
            this.mWndPropertyPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mWndPropertyPanel.Location = new System.Drawing.Point(0, 0);
            this.mWndPropertyPanel.Name = "mWndPropertyPanel";
            this.mWndPropertyPanel.ScrollPosition = new System.Drawing.Point(0, 0);
            this.mWndPropertyPanel.Size = new System.Drawing.Size(671, 299);
            this.mWndPropertyPanel.TabIndex = 0;
            // 
            // mErrorProvider
            // 
            this.mErrorProvider.BlinkingRate = 250;
            this.mErrorProvider.ControlName = "mErrorProvider";
            this.mErrorProvider.Press += new System.EventHandler(this.mErrorProvider_Press);
            // 
            // ImportOptionsPanel
            // 
            this.AutoScroll = true;
            this.Controls.Add(this.mWndPropertyPanel);
            this.Name = "ImportOptionsPanel";
            this.Size = new System.Drawing.Size(671, 299);
            this.ResumeLayout(false);

        }

        #endregion

        private DragonNet.WndPropertyPanel mWndPropertyPanel;
    }
}
