/*
 * Hosts a property grid that edits the import options of a property loader object and marks
 * validation problems with an error icon beside it. SetPropertyObject wraps the object in
 * PropertyLoaderImportData as the grid's root, announces the object's plugin and then validates.
 * Static events raised by PropertyLoaderImportData are passed on through this panel's own events
 * or start a new validation; they are subscribed in the constructor and released on dispose. While
 * an error is shown, the grid is narrowed by ErrorProviderSpace to make room for the icon, and the
 * size and width readers add that space back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoaderUI;
using NationalInstruments.TestStand.TSUtils.Logging;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    public partial class ImportOptionsPanel : UserControl
    {
        #region Internal Members

        internal IList<PluginModuleInformation> PluginsList { get; set; }
        internal string ErrorProviderMessage { get; set; }
        internal Size PropertyPanelSize
        {
            get
            {
                // While the icon is shown, the grid is 20 pixels narrower than its slot, so those
                // 20 are added back to the reported width; for example, a 651-wide grid reports
                // 671. The setter applies the given size unchanged.
                return new Size((mErrorIsPresent ? (this.mWndPropertyPanel.Size.Width + ErrorProviderSpace) : this.mWndPropertyPanel.Size.Width), this.mWndPropertyPanel.Size.Height);
            }
            set { this.mWndPropertyPanel.Size = value; }
        }

        internal int KeyColumnWidth
        {
            // Columns are found by the ids given in the constructor rather than by their position.
            get { return this.mWndPropertyPanel.Columns.GetColumnById((int)ColumnIDs.Key).Width; }
            set { this.mWndPropertyPanel.Columns.GetColumnById((int)ColumnIDs.Key).Width = value; }
        }

        internal int ValueColumnWidth
        {
            get { return this.mWndPropertyPanel.Columns.GetColumnById((int)ColumnIDs.Value).Width; }
            set { this.mWndPropertyPanel.Columns.GetColumnById((int)ColumnIDs.Value).Width = value; }
        }

        internal SequenceFile TargetSequenceFile
        {
            get { return mTargetSeqFile; }
            set { mTargetSeqFile = value; }
        }

        /// <summary>
        /// The order matters: mCurrentRootObject and mSequenceContext must be set before
        /// SetErrorProvider reads them, and the root object is replaced before ImportPluginChanged
        /// listeners and validation run, so they see the new object.
        /// </summary>
        internal void SetPropertyObject(PropertyObject propertyObject, PropertyObject propertyLoaderSourcesObject, SequenceContext sequenceContext, SequenceFile sequenceFile, IList<PluginModuleInformation> pluginsList)
        {
            mCurrentRootObject = propertyObject;
            mSequenceContext = sequenceContext;
            this.mWndPropertyPanel.RootObject = new PropertyLoaderImportData(
                this.mWndPropertyPanel,
                propertyObject,
                propertyObject,
                propertyLoaderSourcesObject,
                sequenceContext,
                PropertyLoaderImportDataType.PropertyLoaderObject,
                sequenceFile,
                pluginsList,
                this);

            if (ImportPluginChanged != null)
            {
                // Listeners learn which plugin the new object uses, along with its
                // Options.PluginSpecific subobject.
                string pluginId = propertyObject.GetValString("PluginId", 0);
                PropertyObject pluginSpecificPanelPropertyObject = propertyObject.GetPropertyObject("Options.PluginSpecific", 0);
                PluginChangedEventArgs pluginChangedEventArgs = new PluginChangedEventArgs(pluginId, pluginSpecificPanelPropertyObject, true);
                ImportPluginChanged(this, pluginChangedEventArgs);
            }

            SetErrorProvider(this, new EventArgs());
            mWndPropertyPanel.Refresh();
        }

        public event PluginChangedImport ImportPluginChanged;

        /// <summary>
        /// Passes the static PropertyLoaderImportData event on with this panel as the sender and
        /// drops the original source.
        /// </summary>
        private void PluginChangedEvent(object source, PluginChangedEventArgs e)
        {
            if (ImportPluginChanged != null)
            {
                ImportPluginChanged(this, e);
            }
        }

        /// <summary>
        /// Holds the full error text, including the header and any plugin errors. It is empty while
        /// no icon is shown, which SetErrorProvider uses to tell what the previous state was.
        /// </summary>
        private string ErrorProviderMessageToCopy { get; set; }
        public event SetImportStepId StepIdChanged;
        public event ErrorProviderValueChanged ErrorProviderValueChanged;
        #endregion

        #region Private Members
        public const string AllSequences = "<All Sequences>";
        public const string CurrentSequence = "<Current Sequence>";
        NationalInstruments.TestStand.SeqEdit.Support.TSErrorProvider mErrorProvider;
        PropertyObject mCurrentRootObject;
        SequenceContext mSequenceContext;
        bool mErrorIsPresent;
        /// <summary>
        /// The number of pixels taken from the grid and from its value column to leave room for the
        /// error icon.
        /// </summary>
        const int ErrorProviderSpace = 20;
        SequenceFile mTargetSeqFile;

        internal void RemoveStaticEventHandler()
        {
            // These events are static, so a subscribed handler keeps this panel reachable until it
            // is removed; Dispose calls this method to release it.
            PropertyLoaderImportData.ImportPluginChanged -= PluginChangedEvent;
            PropertyLoaderImportData.UpdateErrorProvider -= SetErrorProvider;
            PropertyLoaderImportData.StepIdChanged -= StepIdChangedEvent;
        }

        internal void AddStaticEventHandler()
        {
            //Remove first to avoid the same event being added again.
            RemoveStaticEventHandler();
            PropertyLoaderImportData.ImportPluginChanged += PluginChangedEvent;
            PropertyLoaderImportData.UpdateErrorProvider += SetErrorProvider;
            PropertyLoaderImportData.StepIdChanged += StepIdChangedEvent;
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportOptionsPanel"/> class.
        /// </summary>
        public ImportOptionsPanel()
        {
            InitializeComponent();
            mErrorIsPresent = false;
            mWndPropertyPanel.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            // The ids given here are what KeyColumnWidth, ValueColumnWidth and SaveSettings look
            // up. Value is added second, so SetErrorProvider addresses it as Columns[1].
            mWndPropertyPanel.Columns.Add("Option", 265, false, (int)ColumnIDs.Key);
            mWndPropertyPanel.Columns.Add("Value", 470, true, (int)ColumnIDs.Value);
            AddStaticEventHandler();
        }

        /// <summary>
        /// Saves the settings of the Import Options Panel.
        /// </summary>
        internal void SaveSettings()
        {
            ImportExportToolSettingsFile.Instance.ImportPanelKeyNameColumnWidth = this.mWndPropertyPanel.Columns.GetColumnById((int)ColumnIDs.Key).Width;
            int width = this.mWndPropertyPanel.Columns.GetColumnById((int)ColumnIDs.Value).Width;
            // While the icon is shown, ErrorProviderSpace is added back to the value column width,
            // so a narrowed 450 is saved as 470, the width it has without the icon.
            ImportExportToolSettingsFile.Instance.ImportPanelValueNameColumnWidth = mErrorIsPresent ? width + ErrorProviderSpace : width;
        }

        /// <summary>
        /// Copies the error message to the clipboard on a right click of the error icon.
        /// </summary>
        private void mErrorProvider_Press(object sender, EventArgs e)
        {
            MouseEventArgs mouseEventArgs = e as MouseEventArgs;
            if (mouseEventArgs != null && mouseEventArgs.Button == MouseButtons.Right)
            {
                // Copies ErrorProviderMessageToCopy, the full text built by SetErrorProvider, not
                // the display string handed to the icon.
                Clipboard.SetText(ErrorProviderMessageToCopy);
            }
        }

        private void SetErrorProvider(Object source, EventArgs e)
        {
            bool errorFound = false;
            // mErrorIsPresent is first rebuilt from the stored message, so it shows whether the
            // icon was present before this call. The layout branches below use that earlier state
            // so the grid is narrowed or restored only once.
            if (!MiscUtil.IsEmpty(ErrorProviderMessageToCopy))
            {
                mErrorIsPresent = true;
            }
            else
            {
                mErrorIsPresent = false;
            }

            // Removes any earlier icon; it is set again below only if an error remains.
            this.mErrorProvider.Clear();
            string errorString = "";
            errorFound = ImportExportUtil.GetErrorStringForErrorProvider(mSequenceContext, mCurrentRootObject, Operation.Import, TargetSequenceFile, out errorString);
            // Keeps the bare validation text, without the header or plugin errors, for
            // ErrorProviderMessage and the ErrorProviderValueChanged event.
            string importExportValidationMsg = errorString;

            if (errorFound)
            {
                errorString = MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "ERROR_HEADER") + Environment.NewLine + errorString;
            }

            string pluginErrors = PropertyLoaderMiscUtil.GetErrorDescriptionForPluginErrors(mSequenceContext.Engine, PluginsList);
            if (!string.IsNullOrEmpty(pluginErrors))
            {
                // Plugin errors are placed first, followed by a blank line, and they count as an
                // error even when validation passed.
                errorString = pluginErrors + Environment.NewLine + Environment.NewLine + errorString;
                errorFound = true;
            }

            if (errorFound)
            {
                //No Error Provider was present and an error is found.
                if (!mErrorIsPresent)
                {
                    // On the first error, the grid stops filling the control and is anchored on
                    // all sides at the control's size, then narrowed along with its value column.
                    // For example, a 671-wide grid becomes 651 and the 470 value column becomes
                    // 450.
                    this.mWndPropertyPanel.Dock = DockStyle.None;
                    this.mWndPropertyPanel.Size = this.Size;
                    this.mWndPropertyPanel.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    this.mWndPropertyPanel.Width = this.mWndPropertyPanel.Width - ErrorProviderSpace;
                    this.mWndPropertyPanel.Columns[1].Width = this.mWndPropertyPanel.Columns[1].Width - ErrorProviderSpace;
                }
                mErrorIsPresent = true;
                ErrorProviderMessageToCopy = errorString;
                string errorStringToDisplayInErrorProvider = ImportExportUtil.GetErrorStringToDisplayInErrorProvider(errorString, mSequenceContext.Engine);

                //Set-up error provider with the string
                this.mErrorProvider.SetIconAlignment(this.mWndPropertyPanel, ErrorIconAlignment.TopRight);
                this.mErrorProvider.SetIconPadding(this.mWndPropertyPanel, 0);
                this.mErrorProvider.SetError(this.mWndPropertyPanel, errorStringToDisplayInErrorProvider, false);
            }
            else
            {
                //Error was earlier present and no error was found.
                if (mErrorIsPresent)
                {
                    // Reverses the narrowing above: the column and the grid each grow by 20, and
                    // Dock Fill sizes the grid to the control again.
                    this.mWndPropertyPanel.Columns[1].Width += ErrorProviderSpace;
                    this.mWndPropertyPanel.Width += ErrorProviderSpace;
                    this.mWndPropertyPanel.Dock = DockStyle.Fill;
                }
                mErrorIsPresent = false;
                ErrorProviderMessageToCopy = "";
            }

            ErrorProviderMessage = importExportValidationMsg;
            // Listeners are told on every call, whether or not the message changed.
            if (ErrorProviderValueChanged != null)
            {
                ErrorProviderValueChanged(this, new ErrorProviderValueChangedEventArgs(importExportValidationMsg, Operation.Import));
            }
        }

        private void StepIdChangedEvent(Object source, SelectedStepId e)
        {
            if (StepIdChanged != null)
            {
                StepIdChanged(this, e);
            }
        }

        #endregion
    }

    /// <summary>
    /// Event data that carries a step id string, passed from PropertyLoaderImportData through this
    /// panel's StepIdChanged event.
    /// </summary>
    public class SelectedStepId : EventArgs
    {
        private string stepId;

        public SelectedStepId(string stepId)
        {
            this.stepId = stepId;
        }

        public string GetStepId()
        {
            return stepId;
        }
    }
}
