namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using DragonNet;
    using NationalInstruments.TestStand.Interop.API;
    using NationalInstruments.TestStand.PropertyLoaderUI;
    using NationalInstruments.TestStand.SeqEdit.Support;
    using NationalInstruments.TestStand.TSUtils;
    
    // This is a user control class that implements a property view which can be attached to the Export section of the Export dialog box.
    // It should implement an API that provides access to the property object that will be edited
    // and the sequence context to use (for example, in case expressions need to be resolved).
    // Lastly, the class should fire appropriate events if the state of the property view changes in a way that could affect error checking for OK button enabling.
    public class ExportOptionsPanel : UserControl
    {
        #region Private Variable Declarations

        // Fields
        private TSErrorProvider mErrorProvider;
        /// <summary>
        /// This container owns mErrorProvider and is disposed with the panel.
        /// </summary>
        private IContainer components;
        private WndPropertyPanel mWndPropertyPanel;
        private Interop.API.SequenceContext mSequenceContext;
        private Interop.API.PropertyObject mCurrentRootObject;
        private bool mErrorIsPresent;
        private Interop.API.SequenceFile mTargetSeqFile;
        /// <summary>
        /// This many pixels are kept free to the right of the property panel for the error icon.
        /// They are taken from the panel and the Value column while an error shows, and given back
        /// when it clears.
        /// </summary>
        private const int ErrorProviderSpace = 20;

        #endregion

        #region Public Events
        
        /// <summary>
        /// Plugin changes from PropertyLoaderExportData are re-raised here with this panel as the
        /// sender.
        /// </summary>
        public event PluginChangedExport ExportPluginChanged;

        /// <summary>
        /// Event that gets fired whenever the Step Id has changed for a selected step in BrowseSequenceFile dialog box
        /// </summary>
        public event SetExportStepId StepIdChanged;

        /// <summary>
        /// This is raised at the end of every error check with the error text, minus the error
        /// header and plugin errors.
        /// </summary>
        public event ErrorProviderValueChanged ErrorProviderValueChanged;
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the PluginsList
        /// </summary>
        internal IList<PluginModuleInformation> PluginsList { get; set; }

        #endregion

        #region Interface Methods

        #region class methods

        /// <summary>
        /// dispose method
        /// </summary>
        /// <param name="disposing">Whether user initiated</param>
        protected override void Dispose(bool disposing)
        {
            // The static events hold a reference to this panel. Without unhooking, a disposed
            // panel stays reachable and keeps handling them.
            if (disposing)
            {
                // Disposes all the non-null components
                RemoveStaticEventHandler();
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Removes all static events
        /// </summary>
        internal void RemoveStaticEventHandler()
        {   
            PropertyLoaderExportData.ExportPluginChanged -= PluginChangedEvent;
            PropertyLoaderExportData.UpdateErrorProvider -= SetErrorProvider;
            PropertyLoaderExportData.StepIdChanged -= StepIdChangedEvent;
        }

        /// <summary>
        /// Adds all Static Events
        /// </summary>
        internal void AddStaticEventHandler()
        {
            // Removing first keeps a second call from subscribing twice. Removing a handler that
            // was never added does nothing.
            this.RemoveStaticEventHandler();
            PropertyLoaderExportData.ExportPluginChanged += PluginChangedEvent;
            PropertyLoaderExportData.UpdateErrorProvider += SetErrorProvider;
            PropertyLoaderExportData.StepIdChanged += StepIdChangedEvent;
        }

        #endregion
        #region Panel Size

        /// <summary>
        /// Gets the suggested size for the panel
        /// </summary>
        internal Size PropertyPanelSize
        {
            get
            {
                // While an error shows, the reported width adds the icon space back. A 651-wide
                // panel reports 671, the width it has without the error.
                return new Size(mErrorIsPresent ? mWndPropertyPanel.Size.Width + ErrorProviderSpace : mWndPropertyPanel.Size.Width, mWndPropertyPanel.Size.Height);
            }

            set
            {
                mWndPropertyPanel.Size = value;
            }
        }

        /// <summary>
        /// Gets or sets the mKeyColumnWidth
        /// </summary>
        internal int KeyColumnWidth
        {
            get
            {
                return mWndPropertyPanel.Columns.GetColumnById((int)ColumnIDs.Key).Width;
            }

            set
            {
                mWndPropertyPanel.Columns.GetColumnById((int)ColumnIDs.Key).Width = value;
            }
        }

        /// <summary>
        /// Gets or sets the mValueColumnWidth
        /// </summary>
        internal int ValueColumnWidth
        {
            get
            {
                return mWndPropertyPanel.Columns.GetColumnById((int)ColumnIDs.Value).Width;
            }

            set
            {
                mWndPropertyPanel.Columns.GetColumnById((int)ColumnIDs.Value).Width = value;
            }
        }

        #endregion
        #region Miscellaneous properties

        /// <summary>
        /// Gets or sets the TargetSequenceFile
        /// </summary>
        internal NationalInstruments.TestStand.Interop.API.SequenceFile TargetSequenceFile
        {
            get
            {
                return mTargetSeqFile;
            }
            set
            {
                mTargetSeqFile = value;
            }
        }

        #endregion
        #region class methods

        /// <summary>
        /// Saves the column widths to the settings
        /// </summary>
        internal void SaveSettings()
        {
            ImportExportToolSettingsFile.Instance.ExportPanelKeyNameColumnWidth = mWndPropertyPanel.Columns.GetColumnById((int)ColumnIDs.Key).Width;

            int valueColumnWidth = mWndPropertyPanel.Columns.GetColumnById((int)ColumnIDs.Value).Width;
            // Like PropertyPanelSize, this saves the width without the error shrink: 450 is saved
            // as 470.
            ImportExportToolSettingsFile.Instance.ExportPanelValueNameColumnWidth = mErrorIsPresent ? valueColumnWidth + ErrorProviderSpace : valueColumnWidth;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        internal ExportOptionsPanel()
        {
            // Call Initialize component
            InitializeComponent();
            mErrorIsPresent = false;
            mWndPropertyPanel.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            // These widths are defaults. ExportOptionsUserControl overwrites both from the
            // settings file after construction.
            mWndPropertyPanel.Columns.Add("Option", 265, false, (int)ColumnIDs.Key);
            mWndPropertyPanel.Columns.Add("Value", 470, true, (int)ColumnIDs.Value);
            // This is paired with the unhooking in Dispose.
            this.AddStaticEventHandler();
        }

        /// <summary>
        /// Sets the property object to be edited by the control
        /// </summary>
        /// <param name="propertyObject">Root property object</param>
        /// <param name="sequenceContext">Root sequence context</param>
        /// <param name="sequenceFile">SequenceFile object</param>
        /// <param name="pluginsList">Plugins List</param>
        internal void SetPropertyObject(PropertyObject propertyObject, SequenceContext sequenceContext, SequenceFile sequenceFile, IList<PluginModuleInformation> pluginsList)
        {
            mCurrentRootObject = propertyObject;
            mSequenceContext = sequenceContext;
            mWndPropertyPanel.RootObject = new PropertyLoaderExportData(mWndPropertyPanel, propertyObject, propertyObject, sequenceContext, PropertyLoaderExportDataType.PropertyLoaderObject, sequenceFile, pluginsList);
            // ExportOptionsUserControl.Initialize subscribes here. If it has not run yet, the
            // plugin-specific options for this object are never announced.
            if (this.ExportPluginChanged != null)
            {
                string pluginId = propertyObject.GetValString("PluginId", 0);
                PropertyObject pluginSpecificObject = propertyObject.GetPropertyObject("Options.PluginSpecific", 0);
                // true asks the listener to rebuild the plugin-specific control, not just
                // reinitialize it.
                PluginChangedEventArgs e = new PluginChangedEventArgs(pluginId, pluginSpecificObject, true);
                this.ExportPluginChanged(this, e);
            }

            // This checks the new object for errors at once rather than waiting for an
            // UpdateErrorProvider event.
            this.SetErrorProvider(this, new EventArgs());
            mWndPropertyPanel.Refresh();

        }
        #region Private Properties

        /// <summary>
        /// Gets or sets the ErrorProviderMessageToCopy
        /// </summary>
        private string ErrorProviderMessageToCopy { get; set; }

        #endregion
        #region Event Callbacks

        /// <summary>
        /// This method gets called when the plugin is changed
        /// </summary>
        private void PluginChangedEvent(object source, PluginChangedEventArgs e)
        {
            if (this.ExportPluginChanged != null)
            {
                this.ExportPluginChanged(this, e);
            }
        }

        /// <summary>
        /// A right click copies the full message, headers included, to the clipboard.
        /// </summary>
        private void mErrorProvider_Press(object sender, EventArgs e)
        {
            MouseEventArgs mouseEventArgs = e as MouseEventArgs;
            // Check if we had a right click
            if (mouseEventArgs != null && mouseEventArgs.Button == MouseButtons.Right)
            {
                // Copy the message to clipboard
                Clipboard.SetText(ErrorProviderMessageToCopy);
            }
        }

        /// <summary>
        /// Sets the error provider for the panel
        /// </summary>
        /// <param name="source">triggers an event</param>
        /// <param name="e">EventArgs object</param>
        private void SetErrorProvider(object source, EventArgs e)
        {
            bool errorFound = false;
            // This is re-derived from the stored message, which is set and cleared together with
            // the shrink below. The shrink and expand therefore run only on a change of state.
            if (!MiscUtil.IsEmpty(ErrorProviderMessageToCopy))
            {
                mErrorIsPresent = true;
            }
            else
            {
                mErrorIsPresent = false;
            }

            mErrorProvider.Clear();
            string errors = string.Empty;
            errorFound = ImportExportUtil.GetErrorStringForErrorProvider(mSequenceContext, mCurrentRootObject, Operation.Export, TargetSequenceFile, out errors);
            // The copy is taken before the header is added. This is the text sent with
            // ErrorProviderValueChanged.
            string errorsWithoutErrorHeaders = errors;
            if (errorFound)
            {
                errors = MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "ERROR_HEADER") + Environment.NewLine + errors;
            }

            string pluginErrors = PropertyLoaderMiscUtil.GetErrorDescriptionForPluginErrors(mSequenceContext.Engine, this.PluginsList);
            if (!string.IsNullOrEmpty(pluginErrors))
            {
                // Plugin errors go first, followed by a blank line. They alone are enough to show
                // the error icon.
                errors = pluginErrors + Environment.NewLine + Environment.NewLine + errors;
                errorFound = true;
            }

            if (errorFound)
            {
                // Shrink only on the change from no error to error, or repeated checks would take
                // another 20 pixels each time. Docking is dropped first because a Fill-docked
                // control gets its size from the parent. Anchors keep it resizing with the panel.
                // With a 671-wide panel and a 470 Value column, the panel becomes 651 and the
                // column 450.
                if (!mErrorIsPresent)
                {
                    mWndPropertyPanel.Dock = DockStyle.None;
                    mWndPropertyPanel.Size = this.Size;
                    mWndPropertyPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    mWndPropertyPanel.Width -= ErrorProviderSpace;
                    mWndPropertyPanel.Columns[1].Width -= ErrorProviderSpace;
                }

                mErrorIsPresent = true;
                ErrorProviderMessageToCopy = errors;
                string errorProviderString = ImportExportUtil.GetErrorStringToDisplayInErrorProvider(errors, mSequenceContext.Engine);
                mErrorProvider.SetIconAlignment(mWndPropertyPanel, ErrorIconAlignment.TopRight);
                mErrorProvider.SetIconPadding(mWndPropertyPanel, 0);
                mErrorProvider.SetError(mWndPropertyPanel, errorProviderString, false);
            }
            else
            {
                // If the Error Provider was shown before and now it need to be hidden, expand the entire panel back
                if (mErrorIsPresent)
                {
                    // This undoes the shrink above in reverse order and docks the panel to fill
                    // again.
                    mWndPropertyPanel.Columns[1].Width += ErrorProviderSpace;
                    mWndPropertyPanel.Width += ErrorProviderSpace;
                    mWndPropertyPanel.Dock = DockStyle.Fill;
                }

                mErrorIsPresent = false;
                ErrorProviderMessageToCopy = string.Empty;
            }

            if (this.ErrorProviderValueChanged != null)
            {
                this.ErrorProviderValueChanged(this, new ErrorProviderValueChangedEventArgs(errorsWithoutErrorHeaders, Operation.Export));
            }
        }

        /// <summary>
        /// This method gets called when the Step Id property is changed
        /// </summary>
        /// <param name="source">contains instance of PropertyLoaderData</param>
        /// <param name="e">Event data containing oldvalue and the new value of the StepId property</param>
        private void StepIdChangedEvent(object source, SelectedStepId e)
        {
            if (this.StepIdChanged != null)
            {
                this.StepIdChanged(this, e);
            }
        }

        #endregion

        #endregion
        #endregion
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mWndPropertyPanel = new DragonNet.WndPropertyPanel();
            this.mErrorProvider = new TSErrorProvider(this.components);
            this.SuspendLayout();
            // 
            // mWndPropertyPanel
            // 
            this.mWndPropertyPanel.AutomaticStateHandling = false;
            this.mWndPropertyPanel.BackColor = System.Drawing.SystemColors.Window;
            this.mWndPropertyPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mWndPropertyPanel.Location = new System.Drawing.Point(0, 0);
            this.mWndPropertyPanel.Name = "mWndPropertyPanel";
            this.mWndPropertyPanel.ScrollPosition = new Point(0, 0);
            this.mWndPropertyPanel.Size = new System.Drawing.Size(671, 299);
            this.mWndPropertyPanel.TabIndex = 0;
            // 
            // mErrorProvider
            // 
            this.mErrorProvider.BlinkingRate = 250;
            this.mErrorProvider.ControlName = "mErrorProvider";
            this.mErrorProvider.Press += new System.EventHandler(this.mErrorProvider_Press);
            // 
            // ExportOptionsPanel
            // 
            this.Controls.Add(this.mWndPropertyPanel);
            this.Name = "ExportOptionsPanel";
            this.Size = new System.Drawing.Size(671, 299);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
