/*
 * Hosts the export settings UI as a horizontal split, with an ExportOptionsPanel on top and an
 * options control for the chosen export plugin below it. Layout sizes are restored from
 * ImportExportToolSettingsFile when an instance exists, and SaveSettings writes them back. After
 * construction, Initialize must supply the sequence context and file before SetRootForExportPanel
 * runs or a plugin change arrives, because both use them. Plugin, step ID and error events raised
 * by the panel are re-raised here with this control as sender. A plugin change first rebuilds or
 * re-initializes the lower pane.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoaderUI;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    public class ExportOptionsUserControl : UserControl
    {
        #region IVariables and events

        #region Class private variables

        private ExportOptionsPanel mExportOptionsPanel;

        /// <summary>
        /// Panel1 holds mExportOptionsPanel. After each rebuild, Panel2 holds a heading label plus
        /// at most one plugin options control named PluginOptions.
        /// </summary>
        private SplitContainer mSplitContainer;

        /// <summary>
        /// Set by Initialize and null until then. PluginChangedEvent reads its Engine for the label
        /// text and for the new options controls.
        /// </summary>
        private SequenceContext mSequenceContext;

        private SequenceFile mSequenceFile;
        #endregion

        /// <summary>
        /// Each of these three events is re-raised with this control, not the inner panel, as
        /// sender.
        /// </summary>
        public event SetExportStepId StepIdChanged;
        public event ErrorProviderValueChanged ErrorProviderValueChanged;
        public event PluginChangedExport ExportPluginChanged;

        #endregion IVariables and events

        #region Public function

        /// <summary>
        /// Stores the current layout sizes in the same settings the constructor reads them from,
        /// then lets the panel save its own settings. Column widths are not written here.
        /// </summary>
        internal void SaveSettings()
        {
            ImportExportToolSettingsFile.Instance.ExportOptionsPanelSize =
                mExportOptionsPanel.Size;
            ImportExportToolSettingsFile.Instance.ExportOptionsPropertyPanelSize =
                mExportOptionsPanel.PropertyPanelSize;
            ImportExportToolSettingsFile.Instance.ExportOptionsUserControlSize = Size;
            ImportExportToolSettingsFile.Instance.ExportOptionsSplitterDistance =
                mSplitContainer.SplitterDistance;
            ImportExportToolSettingsFile.Instance.ExportOptionsSplitterContainerSize =
                mSplitContainer.Size;
            mExportOptionsPanel.SaveSettings();
        }

        /// <summary>
        /// Each layout value falls back to a fixed default when no settings instance exists. For
        /// example, the control becomes 743x490 and the splitter sits 260 pixels down. Size is set
        /// before InitializeComponent. The other values need the child controls InitializeComponent
        /// creates, and they override the sizes it gave them.
        /// </summary>
        internal ExportOptionsUserControl()
        {
            Size = ImportExportToolSettingsFile.Instance != null ?
                ImportExportToolSettingsFile.Instance.ExportOptionsUserControlSize : new Size(743, 490);
            InitializeComponent();
            mExportOptionsPanel.KeyColumnWidth = ImportExportToolSettingsFile.Instance != null ?
                ImportExportToolSettingsFile.Instance.ExportPanelKeyNameColumnWidth : 265;
            mExportOptionsPanel.ValueColumnWidth = ImportExportToolSettingsFile.Instance != null ?
                ImportExportToolSettingsFile.Instance.ExportPanelValueNameColumnWidth : 470;
            mSplitContainer.Size = ImportExportToolSettingsFile.Instance != null ?
                ImportExportToolSettingsFile.Instance.ExportOptionsSplitterContainerSize : new Size(677, 453);
            mSplitContainer.SplitterDistance = ImportExportToolSettingsFile.Instance != null ?
                ImportExportToolSettingsFile.Instance.ExportOptionsSplitterDistance : 260;
            mExportOptionsPanel.Size = ImportExportToolSettingsFile.Instance != null ?
                ImportExportToolSettingsFile.Instance.ExportOptionsPanelSize : new Size(675, 258);
            mExportOptionsPanel.PropertyPanelSize = ImportExportToolSettingsFile.Instance != null ?
                ImportExportToolSettingsFile.Instance.ExportOptionsPropertyPanelSize : new Size(675, 258);
        }

        /// <summary>
        /// Stores the context and file used by later rebuilds and by SetRootForExportPanel, points
        /// the panel at the file, and attaches the relay handlers. PluginsList is assigned after
        /// the handlers are attached, so any plugin change the panel raises while taking the list
        /// already reaches PluginChangedEvent. Each call attaches the handlers again.
        /// </summary>
        internal void Initialize(SequenceContext context, SequenceFile sequenceFile,
                IList<PluginModuleInformation> pluginsList)
        {
            mSequenceContext = context;
            mSequenceFile = sequenceFile;
            mExportOptionsPanel.TargetSequenceFile = sequenceFile;
            mExportOptionsPanel.ExportPluginChanged += PluginChangedEvent;
            mExportOptionsPanel.StepIdChanged += StepIdChangedEvent;
            mExportOptionsPanel.ErrorProviderValueChanged += ErrorProviderValueChangedEvent;
            mExportOptionsPanel.PluginsList = pluginsList;
        }

        internal ExportOptionsPanel OptionsPanel
        {
            get
            {
                return mExportOptionsPanel;
            }
        }

        /// <summary>
        /// Hands the panel its root object together with the context and file kept by Initialize.
        /// </summary>
        internal void SetRootForExportPanel(PropertyObject obj, IList<PluginModuleInformation> pluginsList)
        {
            mExportOptionsPanel.SetPropertyObject(obj, mSequenceContext, mSequenceFile, pluginsList);
        }
        #endregion

        #region Helper function

        /// <summary>
        /// Builds the generic options control for an export, places it in Panel2 under the label
        /// and names it PluginOptions so ReInitializePluginControl can find it. It is returned so a
        /// caller can disable it.
        /// </summary>
        private PluginSpecificOptionsControl RecreatePluginSpecificOptionsControl(object source,
            PluginChangedEventArgs e)
        {
            var pluginOptionsControl = new PluginSpecificOptionsControl(e.PluginId,
                e.PluginSpecificPropertyObject, mSequenceContext, Operation.Export);
            mSplitContainer.Panel2.Controls.Add(pluginOptionsControl);
            pluginOptionsControl.AutoScroll = true;
            pluginOptionsControl.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            pluginOptionsControl.Location = new Point(3, 20);
            pluginOptionsControl.Name = "PluginOptions";
            return pluginOptionsControl;
        }

        /// <summary>
        /// Re-initializes the existing options control instead of rebuilding it. The cast chosen
        /// for each plugin ID assumes Panel2 holds the control type that PluginChangedEvent built
        /// for that same ID.
        /// </summary>
        private void ReInitializePluginControl(object source, PluginChangedEventArgs e)
        {
            // With no plugin registered for the ID, the disabled generic control built by
            // PluginChangedEvent is left as it is.
            var plugin = PluginModules.Instance.GetPropertyLoaderPluginForPluginId(e.PluginId);
            if (plugin == null)
            {
                return;
            }
            Control control = null;
            // If several controls share the name, the last one found is used.
            foreach (Control panelControl in mSplitContainer.Panel2.Controls)
            {
                if (panelControl.Name.Equals("PluginOptions"))
                {
                    control = panelControl;
                }
            }

            // The two IDs that get CSVandTXTExportControl have nothing to re-initialize.
            if (e.PluginId.Equals("41DC9DED-3DD3-4F46-89E2-BA08B660973B") ||
                e.PluginId.Equals("28EE5C36-0A80-4E4D-BFB9-19FE8A294614"))
            {
                return;
            }
            if (e.PluginId.Equals("B4334892-570C-43CA-8170-D403522BB71F"))
            {
                ((ExcelExportControl)control).Initialize();
            }
            else if (e.PluginId.Equals("76806EE6-BD0D-41AE-A58B-B3809508C92B"))
            {
                ((DatabaseExportControl)control).Initialize();
            }
            else if (!MiscUtil.IsEmpty(e.PluginId))
            {
                ((PluginSpecificOptionsControl)control).Initialize();
            }
        }

        /// <summary>
        /// When RecreatePluginSpecificControl is false, it only re-initializes. Otherwise it
        /// empties Panel2, adds the heading label, builds the options control matching the plugin
        /// ID and then re-raises the event, so listeners see the pane already rebuilt.
        /// </summary>
        private void PluginChangedEvent(object source, PluginChangedEventArgs e)
        {
            var recreateCustomControl = e.RecreatePluginSpecificControl;
            if (!recreateCustomControl)
            {
                ReInitializePluginControl(source, e);
                return;
            }

            foreach (Control panelControl in mSplitContainer.Panel2.Controls)
            {
                if (panelControl.Name.Equals("PluginOptions") & recreateCustomControl)
                {
                    mSplitContainer.Panel2.Controls.Remove(panelControl);
                    panelControl.Dispose();
                }
            }
            // Whatever is still in Panel2, such as the label from the previous rebuild, is copied
            // out, cleared and disposed, so the pane starts empty.
            var leftoverControls = new Control[mSplitContainer.Panel2.Controls.Count];
            mSplitContainer.Panel2.Controls.CopyTo(leftoverControls, 0);
            mSplitContainer.Panel2.Controls.Clear();
            foreach (Control leftoverControl in leftoverControls)
            {
                leftoverControl.Dispose();
            }
            // The heading sits at (3,3). Every options control goes at (3,20) beneath it and is
            // named PluginOptions.
            var pluginLabel = new Label();
            pluginLabel.Text = MiscUtil.RString(mSequenceContext.Engine,
                "IMPORT_EXPORT_TOOL", "PLUGIN_SPECIFIC_OPTIONS");
            pluginLabel.Location = new Point(3, 3);
            pluginLabel.AutoSize = true;
            mSplitContainer.Panel2.Controls.Add(pluginLabel);
            // An ID with no registered plugin still gets the generic control, but disabled, so its
            // options show without being editable.
            if(PluginModules.Instance.GetPropertyLoaderPluginForPluginId(e.PluginId) == null)
            {
                PluginSpecificOptionsControl control = RecreatePluginSpecificOptionsControl(source, e);
                control.Enabled = false;
            }
            else if (e.PluginId.Equals("28EE5C36-0A80-4E4D-BFB9-19FE8A294614") ||
                e.PluginId.Equals("41DC9DED-3DD3-4F46-89E2-BA08B660973B"))
            {
                // These two IDs share one control type. The first of them is also the default
                // PluginId that PropertySourceExport presets.
                var newOptions = new CSVandTXTExportControl(e.PluginSpecificPropertyObject,
                    mSequenceContext.Engine);
                mSplitContainer.Panel2.Controls.Add(newOptions);
                newOptions.AutoScroll = true;
                newOptions.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                newOptions.Location = new Point(3, 20);
                newOptions.Name = "PluginOptions";
            }
            else if (e.PluginId.Equals("B4334892-570C-43CA-8170-D403522BB71F"))
            {
                var newOptions = new ExcelExportControl(e.PluginSpecificPropertyObject,
                    mSequenceContext.Engine, mSequenceContext);
                mSplitContainer.Panel2.Controls.Add(newOptions);
                newOptions.AutoScroll = true;
                newOptions.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                newOptions.Location = new Point(3, 20);
                newOptions.Name = "PluginOptions";
            }
            else if (e.PluginId.Equals("76806EE6-BD0D-41AE-A58B-B3809508C92B"))
            {
                var newOptions = new DatabaseExportControl(e.PluginSpecificPropertyObject,
                    mSequenceContext);
                mSplitContainer.Panel2.Controls.Add(newOptions);
                newOptions.AutoScroll = true;
                newOptions.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                newOptions.Location = new Point(3, 20);
                newOptions.Name = "PluginOptions";
            }
            else if (!MiscUtil.IsEmpty(e.PluginId))
            {
                // Any other non-empty ID with a registered plugin gets the enabled generic
                // control. An empty ID that reaches this point adds nothing beyond the label.
                RecreatePluginSpecificOptionsControl(source, e);
            }
            if (ExportPluginChanged != null)
            {
                ExportPluginChanged(this, e);
            }
        }

        private void StepIdChangedEvent(object source, SelectedStepId e)
        {
            if (StepIdChanged != null)
            {
                StepIdChanged(this, e);
            }
        }

        private void ErrorProviderValueChangedEvent(object source,
            ErrorProviderValueChangedEventArgs eventArgs)
        {
            // The shared args object is changed before relaying, so every subscriber sees
            // SourceIndex as -1.
            eventArgs.SourceIndex = -1;
            if (this.ErrorProviderValueChanged != null)
                this.ErrorProviderValueChanged(this, eventArgs);
        }
        #endregion

        #region InitializeComponent

        /// <summary>
        /// Lays out the horizontal split, with the export panel filling Panel1 and Panel2
        /// scrollable. The constructor replaces the sizes and splitter distance set here right
        /// after this runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.mSplitContainer = new System.Windows.Forms.SplitContainer();
            this.mExportOptionsPanel = new NationalInstruments.TestStand.PropertyLoader.ImportExportTool.ExportOptionsPanel();
            ((System.ComponentModel.ISupportInitialize)(this.mSplitContainer)).BeginInit();
            this.mSplitContainer.Panel1.SuspendLayout();
            this.mSplitContainer.SuspendLayout();
            this.SuspendLayout();
            this.mSplitContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.mSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mSplitContainer.Location = new System.Drawing.Point(0, 0);
            this.mSplitContainer.Name = "mSplitContainer";
            this.mSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.mSplitContainer.Panel1.Controls.Add(this.mExportOptionsPanel);
            this.mSplitContainer.Panel2.AutoScroll = true;
            this.mSplitContainer.Size = new System.Drawing.Size(677, 453);
            this.mSplitContainer.SplitterDistance = 260;
            this.mSplitContainer.TabIndex = 0;
            // 
            // mExportOptionsPanel
            // 
            this.mExportOptionsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mExportOptionsPanel.Location = new System.Drawing.Point(0, 0);
            this.mExportOptionsPanel.Name = "mExportOptionsPanel";
            this.mExportOptionsPanel.Size = new System.Drawing.Size(675, 258);
            this.mExportOptionsPanel.TabIndex = 0;
            // 
            // ExportOptionsUserControl
            // 
            this.Controls.Add(this.mSplitContainer);
            this.Name = "ExportOptionsUserControl";
            this.mSplitContainer.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mSplitContainer)).EndInit();
            this.mSplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
