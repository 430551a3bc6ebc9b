/*
 * Hosts the import options editor as a horizontal split: the top half holds an ImportOptionsPanel,
 * and the bottom half holds a heading label plus one options control for the selected plugin.
 * Initialize must run first, because it stores the sequence context, the source list and the
 * sequence file that later calls read, and it subscribes to the panel's events. Plugin changes
 * from the panel reach PluginChangedEvent, which either reinitializes the current options control
 * or rebuilds the bottom half and then re-raises the event. Layout sizes are read from
 * ImportExportToolSettingsFile at construction and written back by SaveSettings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using NationalInstruments.TestStand.Interop.API;
using TS = NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;
using System.Windows.Forms;
using NationalInstruments.TestStand.PropertyLoaderUI;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    /// <summary>
    /// Carries a plugin id and its plugin-specific property object to PluginChangedEvent.
    /// RecreatePluginSpecificControl defaults to true; false makes the handler reinitialize the
    /// existing options control instead of replacing it.
    /// </summary>
    public class PluginChangedEventArgs : EventArgs
    {
        private string mPluginId;
        private PropertyObject mPluginObject;
        private bool mRecreatePluginSpecificControl;

        public PluginChangedEventArgs(string pluginId, PropertyObject pluginObject, bool recreatePluginSpecificControl = true)
        {
            mPluginId = pluginId;
            mPluginObject = pluginObject;
            mRecreatePluginSpecificControl = recreatePluginSpecificControl;
        }

        public string PluginId { get { return mPluginId; } }
        public PropertyObject PluginSpecificPropertyObject { get { return mPluginObject; } }
        public bool RecreatePluginSpecificControl { get { return mRecreatePluginSpecificControl; } }
    }

    public class ImportOptionsUserControl : System.Windows.Forms.UserControl
    {
        private ImportOptionsPanel mImportOptionsPanel;
        private System.Windows.Forms.SplitContainer mSplitContainer;
        /// <summary>
        /// Set by Initialize and null until then, so SetRootForImportPanel and the plugin handlers
        /// depend on Initialize having run.
        /// </summary>
        private SequenceContext mSequenceContext;
        private SequenceFile mSequenceFile;

        /// <summary>
        /// Supplies the full source array to the panel, and the selected source index that is
        /// stamped onto forwarded error events.
        /// </summary>
        private PropertySourceImport mPropertySourceImport;

        public event SetImportStepId StepIdChanged;
        public event ErrorProviderValueChanged ErrorProviderValueChanged;
        public event PluginChangedImport ImportPluginChanged;

        public const string SelectPlugin = "Select Plugin";

        public ImportOptionsUserControl()
        {
            // Each layout value falls back to a fixed default when no settings instance exists.
            // Size is set before InitializeComponent, but the child sizes are set after it,
            // because the children are created there; these assignments replace the designer
            // values it sets.
            Size = ImportExportToolSettingsFile.Instance != null ? ImportExportToolSettingsFile.Instance.ImportOptionsUserControlSize : new System.Drawing.Size(743, 490);
            InitializeComponent();
            mImportOptionsPanel.KeyColumnWidth = ImportExportToolSettingsFile.Instance != null ? ImportExportToolSettingsFile.Instance.ImportPanelKeyNameColumnWidth : 265;
            mImportOptionsPanel.ValueColumnWidth = ImportExportToolSettingsFile.Instance != null ? ImportExportToolSettingsFile.Instance.ImportPanelValueNameColumnWidth : 470;
            mSplitContainer.Size = ImportExportToolSettingsFile.Instance != null ? ImportExportToolSettingsFile.Instance.ImportOptionsSplitContainerSize : new System.Drawing.Size(677, 453);
            mSplitContainer.SplitterDistance = ImportExportToolSettingsFile.Instance != null ? ImportExportToolSettingsFile.Instance.ImportOptionsSplitterDistance : 260;
            mImportOptionsPanel.Size = ImportExportToolSettingsFile.Instance != null ? ImportExportToolSettingsFile.Instance.ImportOptionsPanelSize : new System.Drawing.Size(675, 258);
            mImportOptionsPanel.PropertyPanelSize = ImportExportToolSettingsFile.Instance != null ? ImportExportToolSettingsFile.Instance.ImportOptionsPropertyPanelSize : new System.Drawing.Size(675, 258);

        }

        /// <summary>
        /// Handlers are attached here, so a second call would attach them again and forward each
        /// panel event twice.
        /// </summary>
        internal void Initialize(SequenceContext context, PropertySourceImport propertySourceImport, SequenceFile sequenceFile, IList<PluginModuleInformation> pluginsList)
        {
            mSequenceContext = context;
            mSequenceFile = sequenceFile;
            mPropertySourceImport = propertySourceImport;
            mImportOptionsPanel.TargetSequenceFile = sequenceFile;
            mImportOptionsPanel.ImportPluginChanged += new PluginChangedImport(PluginChangedEvent);
            mImportOptionsPanel.StepIdChanged += new SetImportStepId(this.StepIdChangedEvent);
            mImportOptionsPanel.ErrorProviderValueChanged += new ErrorProviderValueChanged(ErrorProviderValueChangedEvent);
            mImportOptionsPanel.PluginsList = pluginsList;
        }

        internal ImportOptionsPanel OptionsPanel
        {
            get { return mImportOptionsPanel; }
        }

        internal int SplitterDistance
        {
            get { return mSplitContainer.SplitterDistance; }
            set { mSplitContainer.SplitterDistance = value; }
        }

        internal System.Drawing.Size SplitterSize
        {
            get { return mSplitContainer.Size; }
            set { mSplitContainer.Size = value; }
        }

        internal System.Drawing.Size OptionPanelSize
        {
            get { return mImportOptionsPanel.Size; }
            set { mImportOptionsPanel.Size = value; }
        }

        /// <summary>
        /// Passes the whole source array from mPropertySourceImport, together with the context and
        /// file stored by Initialize.
        /// </summary>
        internal void SetRootForImportPanel(PropertyObject obj, IList<PluginModuleInformation> pluginsList)
        {
            mImportOptionsPanel.SetPropertyObject(obj, mPropertySourceImport.GetAllSources(), mSequenceContext, mSequenceFile, pluginsList);
        }

        /// <summary>
        /// Builds the generic options control for the plugin and adds it to the bottom panel.
        /// PluginChangedEvent and ReInitializePluginControl find it by the name PluginOptions, and
        /// y 20 places it under the heading label at y 3.
        /// </summary>
        private PluginSpecificOptionsControl RecreatePluginSpecificOptionsControl(object source, PluginChangedEventArgs e)
        {
            PluginSpecificOptionsControl tempPluginControl = new PluginSpecificOptionsControl(e.PluginId, e.PluginSpecificPropertyObject, mSequenceContext, Operation.Import);
            this.mSplitContainer.Panel2.Controls.Add(tempPluginControl);
            tempPluginControl.AutoScroll = true;
            tempPluginControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            tempPluginControl.Location = new System.Drawing.Point(3, 20);
            tempPluginControl.Name = "PluginOptions";
            return tempPluginControl;
        }

        /// <summary>
        /// Used when the options control is kept: it finds the control named PluginOptions (the
        /// last one if several match) and calls Initialize on it, with the cast chosen by plugin
        /// id. Ids the registry does not resolve, and the two ids that get a
        /// CSVandTXTImportControl, are left untouched; an empty id matches no branch.
        /// </summary>
        private void ReInitializePluginControl(object source, PluginChangedEventArgs e)
        {
            IPropertyLoaderPlugin plugin = PluginModules.Instance.GetPropertyLoaderPluginForPluginId(e.PluginId);
            if (plugin == null) return;
            Control previousPluginControlObject = null;
            foreach (Control c in mSplitContainer.Panel2.Controls)
            {
                if (c.Name.Equals("PluginOptions"))
                    previousPluginControlObject = c;
            }
            if (e.PluginId.Equals("41DC9DED-3DD3-4F46-89E2-BA08B660973B") || e.PluginId.Equals("28EE5C36-0A80-4E4D-BFB9-19FE8A294614"))
                return;
            else if (e.PluginId.Equals("B4334892-570C-43CA-8170-D403522BB71F"))
            {
                (previousPluginControlObject as ExcelImportControl).Initialize();
            }
            else if (e.PluginId.Equals("76806EE6-BD0D-41AE-A58B-B3809508C92B"))
            {
                (previousPluginControlObject as DatabaseImportControl).Initialize();
            }
            else if (!MiscUtil.IsEmpty(e.PluginId))
                (previousPluginControlObject as PluginSpecificOptionsControl).Initialize();
        }

        private void PluginChangedEvent(object source, PluginChangedEventArgs e)
        {

            bool recreate = e.RecreatePluginSpecificControl;
            if (!recreate)
            {
                ReInitializePluginControl(source, e);
                return;
            }
            // Removes and disposes each control named PluginOptions, then disposes and clears
            // whatever remains, such as the previous heading label, so the bottom panel starts
            // empty.
            foreach (Control c in mSplitContainer.Panel2.Controls)
            {
                if (c.Name.Equals("PluginOptions") & recreate)
                {
                    mSplitContainer.Panel2.Controls.Remove(c);
                    c.Dispose();
                }
            }
            Control[] leftoverControls = new Control[mSplitContainer.Panel2.Controls.Count];
            mSplitContainer.Panel2.Controls.CopyTo(leftoverControls, 0);
            mSplitContainer.Panel2.Controls.Clear();
            foreach (Control leftoverControl in leftoverControls)
            {
                leftoverControl.Dispose();
            }
            // A fresh heading label goes at the top-left, and every branch below places its
            // control beneath it.
            Label label = new Label();
            label.Text = MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "PLUGIN_SPECIFIC_OPTIONS");
            label.Location = new System.Drawing.Point(3, 3);
            label.AutoSize = true;
            this.mSplitContainer.Panel2.Controls.Add(label);
            // A plugin id the registry cannot resolve still gets a generic options control, but it
            // is disabled so its values cannot be edited.
            if (PluginModules.Instance.GetPropertyLoaderPluginForPluginId(e.PluginId) == null)
            {
                PluginSpecificOptionsControl tempPluginControl = RecreatePluginSpecificOptionsControl(source, e);
                tempPluginControl.Enabled = false;
            }
            else if (e.PluginId.Equals("41DC9DED-3DD3-4F46-89E2-BA08B660973B") || e.PluginId.Equals("28EE5C36-0A80-4E4D-BFB9-19FE8A294614"))
            {
                // These two ids share one control built from the plugin's property object and the
                // engine, laid out like the generic control.
                CSVandTXTImportControl tempPluginControl = new CSVandTXTImportControl(e.PluginSpecificPropertyObject, mSequenceContext.Engine);
                this.mSplitContainer.Panel2.Controls.Add(tempPluginControl);
                tempPluginControl.AutoScroll = true;
                tempPluginControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
                tempPluginControl.Location = new System.Drawing.Point(3, 20);
                tempPluginControl.Name = "PluginOptions";
            }
            else if (e.PluginId.Equals("B4334892-570C-43CA-8170-D403522BB71F"))
            {
                // This id's control also receives the sequence context besides the engine.
                ExcelImportControl tempPluginControl = new ExcelImportControl(e.PluginSpecificPropertyObject, mSequenceContext.Engine, mSequenceContext);
                this.mSplitContainer.Panel2.Controls.Add(tempPluginControl);
                tempPluginControl.AutoScroll = true;
                tempPluginControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
                tempPluginControl.Location = new System.Drawing.Point(3, 20);
                tempPluginControl.Name = "PluginOptions";
            }
            else if (e.PluginId.Equals("76806EE6-BD0D-41AE-A58B-B3809508C92B"))
            {
                DatabaseImportControl tempPluginControl = new DatabaseImportControl(e.PluginSpecificPropertyObject, mSequenceContext);
                this.mSplitContainer.Panel2.Controls.Add(tempPluginControl);
                tempPluginControl.AutoScroll = true;
                tempPluginControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
                tempPluginControl.Location = new System.Drawing.Point(3, 20);
                tempPluginControl.Name = "PluginOptions";
            }
            else if (!MiscUtil.IsEmpty(e.PluginId))
            {
                // Any other non-empty id gets the generic control; an empty id leaves only the
                // heading label.
                RecreatePluginSpecificOptionsControl(source, e);
            }
            // The reinitialize path returns before reaching this point, so ImportPluginChanged is
            // raised only after the bottom panel was rebuilt, with this control as sender.
            if (ImportPluginChanged != null)
            {
                ImportPluginChanged(this, e);
            }
        }

        /// <summary>
        /// Re-raises the panel's step id change with this control as sender.
        /// </summary>
        private void StepIdChangedEvent(object source, SelectedStepId e)
        {
            if (StepIdChanged != null)
            {
                StepIdChanged(this, e);
            }
        }

        private void ErrorProviderValueChangedEvent(object source, ErrorProviderValueChangedEventArgs eventArgs)
        {
            // Stamps the selected source index onto the arguments before forwarding, so
            // subscribers can tell which source the error belongs to.
            eventArgs.SourceIndex = mPropertySourceImport.SelectedSourceIndex;
            if (ErrorProviderValueChanged != null)
            {
                ErrorProviderValueChanged(this, eventArgs);
            }
        }

        /// <summary>
        /// Designer-style layout: a horizontal split fills the control, the options panel is docked
        /// in the top half, and the auto-scrolling bottom half is filled by PluginChangedEvent. The
        /// constructor overwrites the sizes set here.
        /// </summary>
        private void InitializeComponent()
        {
            mSplitContainer = new System.Windows.Forms.SplitContainer();
            mImportOptionsPanel = new ImportOptionsPanel();
            ((System.ComponentModel.ISupportInitialize)mSplitContainer).BeginInit();
            mSplitContainer.Panel1.SuspendLayout();
            mSplitContainer.SuspendLayout();
            SuspendLayout();
            // 
            // mSplitContainer
            // 
            mSplitContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            mSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            mSplitContainer.Location = new System.Drawing.Point(0, 0);
            mSplitContainer.Name = "mSplitContainer";
            mSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // mSplitContainer.Panel1
            // 
            mSplitContainer.Panel1.Controls.Add(mImportOptionsPanel);
            // 
            // mSplitContainer.Panel2
            // 
            mSplitContainer.Panel2.AutoScroll = true;
            mSplitContainer.Size = new System.Drawing.Size(677, 453);
            mSplitContainer.SplitterDistance = 260;
            mSplitContainer.TabIndex = 0;
            // 
            // mImportOptionsPanel
            // 
            mImportOptionsPanel.AutoScroll = true;
            mImportOptionsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            mImportOptionsPanel.Location = new System.Drawing.Point(0, 0);
            mImportOptionsPanel.Name = "mImportOptionsPanel";
            mImportOptionsPanel.Size = new System.Drawing.Size(675, 258);
            mImportOptionsPanel.TabIndex = 1;
            // 
            // ImportOptionsUserControl
            // 
            Controls.Add(mSplitContainer);
            Name = "ImportOptionsUserControl";
            mSplitContainer.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)mSplitContainer).EndInit();
            mSplitContainer.ResumeLayout(false);
            ResumeLayout(false);

        }

        /// <summary>
        /// Writes the current layout back to the settings instance, which is used here without the
        /// null check the constructor makes. The options panel then saves its own settings.
        /// </summary>
        public void SaveSettings()
        {
            ImportExportToolSettingsFile.Instance.ImportOptionsSplitterDistance = mSplitContainer.SplitterDistance;
            ImportExportToolSettingsFile.Instance.ImportOptionsPanelSize = mImportOptionsPanel.Size;
            ImportExportToolSettingsFile.Instance.ImportOptionsPropertyPanelSize = mImportOptionsPanel.PropertyPanelSize;
            ImportExportToolSettingsFile.Instance.ImportOptionsUserControlSize = Size;
            ImportExportToolSettingsFile.Instance.ImportOptionsSplitContainerSize = mSplitContainer.Size;
            mImportOptionsPanel.SaveSettings();
        }
    }
}
