/*
 * Hosts a TestStand dialog that imports properties into the selected sequence file from one or
 * more configured sources, or exports them to a single target. The left tree has an Import root
 * with one child node per import source and an Export root. The right panel shows a tab control
 * for the selected node, holding an options page and an optional property selector page. Import
 * and export settings live in two property source objects, loaded from the tool's settings file
 * and written back to it on close. mImportTabs holds one tab info entry per import source; entries
 * are created lazily and kept index-aligned with the source list through add, remove and move.
 * Selecting a node goes through mTreeView_AfterSelect to UpdateTabControls, which rebuilds the
 * property selector only when IsPropertySelectorInitRequired reports changed inputs, and
 * LaunchImportExportTool wraps the dialog in the engine's modal-dialog notifications and an edit
 * context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Schema;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoaderUI;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
	/// <summary>
	/// TSDotNet tool that calls the import/export APIs.
	/// </summary>
	public class ImportExportTool : Form
	{
		#region Constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		/// <param name="engine">Reference to the TestStand Engine</param>
		/// <param name="selectedSequenceFile">The selectedSequenceFile in the Sequence File View</param>
		/// <param name="selectedSequence">The selected Sequence in the Sequence File View</param>
		internal ImportExportTool(Engine engine, SequenceFile selectedSequenceFile, Sequence selectedSequence)
		{
			components = new System.ComponentModel.Container();
			// TSImages has to be initialized with the engine before the image lookups and the
			// ImageToIcon call below, because those read from TSImages.ImageList.
			TSImages.Initialize(engine);

		    // The settings file must be initialized before anything reads
		    // ImportExportToolSettingsFile.Instance. The constructor later reads the form size,
		    // the splitter distance and both saved property source objects from it, and the tab
		    // page factories read splitter sizes from it.
		    ImportExportToolSettingsFile.Initialize(engine,selectedSequenceFile);
            InitializeComponent();

		    // The provider is cleared and reassigned by UpdateImportExportPreviewButtonStatus each
		    // time button states are recomputed, so at most one error icon is attached by that
		    // method per pass.
		    mErrorProvider = new ErrorProvider();
            mErrorProvider.Icon = TSImages.ImageToIcon(TSImages.ImageList.Images["Error.ico"]);
		    mRemoveButton.Image = TSImages.ImageList.Images["delete.ico"];
		    mMoveUpButton.Image = TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_sort_arrow_up.ico"];
		    mMoveDownButton.Image = TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_sort_arrow_down.ico"];
            mAddButton.Image = TSImages.ImageList.Images["insert.ico"];
		    
            // Resets the shared property loader data. UpdateTabControls later reads the import
            // selector's filter, view and search text from it whenever an import source tab is
            // shown.
            PropertyLoaderSharedData.ResetData();
		    Icon = MiscUtil.GetIconFromTSIconFile(MiscUtil.IconStrings.TestStand, engine);
		    // Registering the tree view in the container means the Dispose override releases it
		    // together with the other registered components.
		    components.Add(mTreeView);

		    //main form size restriction and splitcontainer default values
            MinimumSize = new Size(875, 500);
            // The panel minimums and the form minimum are set before the saved form size and
            // splitter distance are applied, so the restored values are applied with these limits
            // already in place.
            mSplitContainer.Panel1MinSize = 175;
            mSplitContainer.Panel2MinSize = 600;
            Size = ImportExportToolSettingsFile.Instance.AppSize;
            mSplitContainer.SplitterDistance = ImportExportToolSettingsFile.Instance.SplitterDistance; 

			// The translator must exist before any property selector page is built, because
			// CreateTabPageForImportPropertySelector and CreateTabPageForExportPropertySelector
			// pass it to the controls' Initialize calls.
			mTranslator = new Translator(engine);
			// Owner drawing is switched on only so mTreeView_DrawNode can hide the check boxes of
			// the two root nodes; all other drawing is left to the default renderer.
			mTreeView.DrawMode = TreeViewDrawMode.OwnerDrawAll;
            mTreeView.DrawNode += new DrawTreeNodeEventHandler(mTreeView_DrawNode);
		    

			//get all the information about plugins
			mSequenceContext = StaticProperties.TestStandSequenceContext;
			// The plugin list is fetched once here and handed to every options control and every
			// SetRootFor... call, so all tabs work from the same list.
			mPluginsList = EntryPointsForStepSettingsPane.GetPluginsInformation(mSequenceContext, false);

			// Localize reads resource strings through mSequenceContext.Engine, so it has to run
			// after mSequenceContext is assigned above.
			Localize();
            PropertyLoaderReflection.LoadAssemblies(Assembly.GetExecutingAssembly(), engine);

            // mSequenceFile must be set before the first tab control is created, because the
            // options user controls receive it in Initialize and the read-only check in
            // UpdateImportExportPreviewButtonStatus reads it.
            mSequenceFile = selectedSequenceFile;

            //create the propertySource
            bool propertySourceObjectPresentInSettingsFile = false;
            // This object is null when the settings file holds no saved import configuration, and
            // that null test picks which of the two start-up branches below runs.
            PropertyObject propertySourcePropertiesImport = ImportExportToolSettingsFile.Instance.PropertySourceImportObject;
            mImportPropertySource = new PropertySourceImport(mSequenceContext, propertySourcePropertiesImport);
            if (propertySourcePropertiesImport != null) propertySourceObjectPresentInSettingsFile = true;

            PropertyObject propertySourceExportObject = ImportExportToolSettingsFile.Instance.PropertySourceExportObject;
		    mExportPropertySource = new PropertySourceExport(engine, propertySourceExportObject);

            // The first import tab is built eagerly and becomes entry 0 of mImportTabs, so the
            // tree selection raised inside InitTreeView finds an existing tab for index 0.
            ImportTabControlInfo importInfo = CreateTabControlForImport(mImportPropertySource, mSplitContainer.Panel2);
		    mImportTabs.Add(importInfo);

			//default operation is import and import source index is zero
			mOperation = PropertySelectorOperation.Import;
			// mCurrentImportTabInfo must be non-null before InitTreeView runs. Selecting the
			// import root there raises mTreeView_AfterSelect, which reads
			// mCurrentImportTabInfo.Tab.SelectedIndex straight away.
			mCurrentImportTabInfo = mImportTabs[0];

            // InitTreeView adds the Import and Export roots and selects the Import root. That
            // selection calls UpdateTabControls(Import, 0) through mTreeView_AfterSelect and makes
            // tab 0 the visible one.
            InitTreeView();

            // With no saved configuration, one fresh source is added and its index is used to
            // build the child node. The options panel is then rooted at that source and the
            // property selector is initialized for it.
            if (!propertySourceObjectPresentInSettingsFile)
		    {
                int importSourceIndex = mImportPropertySource.AddPropertySource();
                RefreshImportSourceList(importSourceIndex);
                PropertyObject importSource = mImportPropertySource.GetPropertySource(importSourceIndex);
                mImportTabs[0].OptionsUserControl.SetRootForImportPanel(importSource, mPluginsList);
                InitializeImportPropertySelector(0);
		    }
		    else
		    {
                //settings exists so there must be 1 element in the object
                RefreshImportSourceList(SelectedSourceIndex());
                PropertyObject importSource = mImportPropertySource.GetPropertySource(0);
                mImportTabs[0].OptionsUserControl.SetRootForImportPanel(importSource, mPluginsList);
                InitializeImportPropertySelector(0);
		    }

            //update the import tab control info list
            int sourceCount = mImportPropertySource.Count;
            // One extra list slot is appended per configured source. Slots stay null until
            // UpdateTabControls creates the tab the first time that source is selected.
            for (int i = 0; i < sourceCount; i++)
            {
                mImportTabs.Add(null);
            }
		}

        #endregion Constructors

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The container holds the controls registered with it, including the tree view added
            // in the constructor, so disposing it releases them before the base form cleans up.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Handlers

        /// <summary>
        /// Sets the selected step id in the Property loader group property selector
        /// </summary>
        private void StepIdChangedEventImport(object source , SelectedStepId e)
        {
            // The step id chosen in the current import options panel goes to the property selector
            // of the tab at ImportSelectedIndex. That tab belongs to the source whose options
            // raised the event.
            mImportTabs[ImportSelectedIndex].PropertySelector.PropertySelector.StepUniqueID = e.GetStepId();
        }

        /// <summary>
        /// Sets the selected step id in the Property loader group property selector
        /// </summary>
        private void StepIdChangedEventExport(object source, SelectedStepId e)
        {
            // Export has a single tab info object, so the step id always goes to its property
            // selector.
            mExportTabs.PropertySelector.PropertySelector.StepUniqueID = e.GetStepId();
        }

        /// <summary>
        /// Sets the selected sequence in the Property loader group property selector
        /// </summary>
        private void SequenceChanged(object source, SequenceChangedEventArgs e)
        {
            // The new sequence is stored on the import source. InitializeImportPropertySelector
            // later compares it with PreviousSequence in IsPropertySelectorInitRequired and
            // rebuilds the selector if it differs.
            mImportPropertySource.SelectedSequence = e.GetSequence();
            mImportTabs[ImportSelectedIndex].OptionsUserControl.Refresh(); // need to refresh the options panel as well , since it has a cascading tree view

        }

        /// <summary>
        /// Event raised when the error description for the current importOptionsUserControl changes
        /// </summary>
        /// <param name="source">reference to the object that raised the event</param>
        /// <param name="eventArgs">event arguments - contains the error description</param>
        private void ErrorProviderValueChangedEvent(object source, ErrorProviderValueChangedEventArgs eventArgs)
        {
            string errorMessage = eventArgs.ErrorDescription;
            // Export keeps a single error string, while import keeps one error string per source
            // index. UpdateButtonStatus then calls UpdateImportExportPreviewButtonStatus, which
            // reads ErrorDescription or ErrorDescriptionSummary to enable or disable the buttons.
            if(eventArgs.Operation == Operation.Export)
            { 
                mExportPropertySource.ErrorDescription = errorMessage;
            }
            else
            { 
                mImportPropertySource.ErrorDescriptions[eventArgs.SourceIndex] = errorMessage;
            }

            UpdateButtonStatus();
        }

        /// <summary>
        /// Event raised when selected plugin changes
        /// </summary>
        /// <param name="source">reference to the object that raised the event</param>
        /// <param name="e">event arguments</param>
        private void PluginChangedForImport(object source, PluginChangedEventArgs e)
        {
            // Setting the flag makes IsPropertySelectorInitRequired return true for this tab, so
            // the next InitializeImportPropertySelector rebuilds the selector even when no other
            // input changed. The flag is cleared again when that rebuild happens.
            UpdateVisibilityOfPropertySelector(e.PluginId,Operation.Import, ImportSelectedIndex);
            mImportTabs[ImportSelectedIndex].PluginChangedAfterRefreshPropertySelector = true;
        }

        /// <summary>
        /// Event raised when selected plugin changes
        /// </summary>
        /// <param name="source">reference to the object that raised the event</param>
        /// <param name="e">event arguments</param>
        private void PluginChangedForExport(object source, PluginChangedEventArgs e)
        {
            // The index argument is not used on the export path, so 0 is passed; the export tab is
            // always mExportTabs.
            UpdateVisibilityOfPropertySelector(e.PluginId, Operation.Export, 0);
            mExportTabs.PluginChangedAfterRefreshPropertySelector = true;
        }

        /// <summary>
        /// Updates the property selector visibility , based on whether the selected plugin , requires a property selector
        /// </summary>
        /// <param name="pluginId">plugin id</param>
        private void UpdateVisibilityOfPropertySelector(string pluginId, Operation operation, int selectedIndex)
        {
            //show property selector by default
            bool showPropertySelector = true; 
            // Export always uses its single tab, and import uses the tab at the given index. That
            // entry must already exist, which UpdateTabControls ensures before calling this.
            TabControl tab = operation == Operation.Export ? mExportTabs.Tab : mImportTabs[selectedIndex].Tab;
            
            //prevent flickering of display
            tab.SuspendLayout();

            // No plugin selected yet means the selector page is shown, so a new source starts with
            // both pages.
            if (string.IsNullOrEmpty(pluginId))
            {
                showPropertySelector = true;
            }
            else
            {
                // For a known plugin, the page is hidden only when override options exist and
                // report RequiresPropertySelector false. A null override object keeps the page
                // visible, as does an unknown plugin id.
                if (PluginModules.Instance.GetPropertyLoaderPluginForPluginId(pluginId) != null)
                {
                    PropertyLoaderContext propertyLoaderContext = new CPropertyLoaderContext(mSequenceContext, true, mImportPropertySource.CommonOptions, Operation.Import);
                    COverrideOptions overrideOptions = null;
                    overrideOptions = OverrideOptionsManager.GetOverrideOptionsForPluginId(pluginId, propertyLoaderContext);

                    if (overrideOptions != null && !overrideOptions.RequiresPropertySelector)
                    {
                        showPropertySelector = false;
                    }
                    else
                    {
                        showPropertySelector = true;
                    }
                }
            }

            //if the tab doesnt have property selector and stil the plugin needs a property selector,
            //then add property selector
            if (showPropertySelector && tab.TabCount == 1)
            {
                // A tab count of one means only the options page is present, so the selector page
                // held in the info object is appended as the second page. A count of two means it
                // is already there and nothing changes.
                if (operation == Operation.Export)
                { 
                    tab.TabPages.Add(mExportTabs.PropertySelectorTabPage);
                }
                else
                { 
                    tab.TabPages.Add(mImportTabs[selectedIndex].PropertySelectorTabPage);
                }
            }
            //if the tab has a property selector and the plugin doesnt need a a property selector anymore
            //then remove the property selector
            else if (!showPropertySelector && tab.TabCount == 2)
            {
                // The removed page stays referenced by the info object, so a later plugin change
                // can add the same page back without rebuilding the property selector control.
                if (operation == Operation.Export)
                {
                    tab.TabPages.Remove(mExportTabs.PropertySelectorTabPage);
                }
                else
                { 
                    tab.TabPages.Remove(mImportTabs[selectedIndex].PropertySelectorTabPage);
                }
            }
            // Pairs with SuspendLayout above, so the tab control lays out once after any page add
            // or remove rather than once per change.
            tab.ResumeLayout();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Localizes the UI control texts
        /// </summary>
        private void Localize()
        {
            //File Selection and Details group box
            Text = mSequenceContext.Engine.RString(ImportExportToolSectionName, ImportExportToolSectionName);

            // Each caption is fetched from the tool's resource section by key, replacing the fixed
            // English texts assigned in InitializeComponent.
            mHelpButton.Text = mSequenceContext.Engine.RString(ImportExportToolSectionName, "HELP");
            mImportExportButton.Text = mSequenceContext.Engine.RString(ImportExportToolSectionName, "IMPORT");
            mCancelButton.Text = mSequenceContext.Engine.RString(ImportExportToolSectionName, "CANCEL");
            mPreviewAllButton.Text = mSequenceContext.Engine.RString(ImportExportToolSectionName, "IMPORT_PREVIEW_ALL_BUTTON");

            mToolTip.SetToolTip(mAddButton, mSequenceContext.Engine.RString(ImportExportToolSectionName, "ADD_PROPERTY_SOURCE"));
            mToolTip.SetToolTip(mRemoveButton, mSequenceContext.Engine.RString(ImportExportToolSectionName, "REMOVE_PROPERTY_SOURCE"));
            mToolTip.SetToolTip(mMoveUpButton, mSequenceContext.Engine.RString(ImportExportToolSectionName, "MOVE_PROPERTY_SOURCE_UP"));
            mToolTip.SetToolTip(mMoveDownButton, mSequenceContext.Engine.RString(ImportExportToolSectionName, "MOVE_PROPERTY_SOURCE_DOWN"));
        }

        /// <summary>
        /// This event handler is called when nodes within the tree view will be shown. It enables the checkboxes only for particular nodes
        /// </summary>
		private void mTreeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
		{
			// DrawDefault makes the system draw every node normally; the handler only adds the
			// check box suppression for root nodes.
			e.DrawDefault = true;
			if (e.Node == null)
			{
				return;
			}
			// Level 0 nodes are the Import and Export roots. Only the source nodes beneath Import
			// keep check boxes, and those check states map to each source's Enabled flag through
			// mTreeView_AfterCheck.
			if (e.Node.Level == 0)
			{
				NativeMethods.HideCheckBox(e.Node);
			}
        }

        /// <summary>
        /// This event handler is called when write properties is clicked and the group property selector loses focus.
        /// It saves the changes select in the import group property selector into the group property object
        /// </summary>
        private void WritePropertiesImport(object source, SelectedPropertiesList e)
        {
            // The selected groups are written into the import property source object. CallImport
            // and the settings saved on close later read them from there.
            mImportPropertySource.WriteSelectedGroups(e);
        }

        /// <summary>
        /// This event handler is called when write properties is clicked and the group property selector loses focus.
        /// It saves the changes select in the export group property selector into the group property object
        /// </summary>
        private void WritePropertiesExport(object source, SelectedPropertiesList e)
        {
            // The export counterpart writes into the export property source, which CallExport
            // passes on as GroupProperties.
            mExportPropertySource.WriteSelectedGroups(e);
        }

        /// <summary>
        /// This method binds the treeview. It rebuilds the tree view based on the current PropertySource instance
        /// </summary>
        private void InitTreeView()
        {
            // The handler is detached while the roots are added and reattached just before the
            // selection. That way the SelectedNode assignment raises AfterSelect exactly once,
            // with both root fields already set.
            mTreeView.AfterSelect -= mTreeView_AfterSelect;

            TreeNode importTreeNode = new TreeNode();
            importTreeNode.Name = Import;
            importTreeNode.Text = Import;
            // Root check states are not visible because mTreeView_DrawNode hides their boxes, and
            // mTreeView_AfterCheck ignores nodes that are not children of the Import root.
            importTreeNode.Checked = true;
            mTreeView.Nodes.Add(importTreeNode);
            mImportTreeNode = importTreeNode;

            TreeNode exportTreeNode = new TreeNode();
            exportTreeNode.Name = Export;
            exportTreeNode.Text = Export;
            exportTreeNode.Checked = false;
            mTreeView.Nodes.Add(exportTreeNode);
            mExportTreeNode = exportTreeNode;

            mTreeView.AfterSelect += mTreeView_AfterSelect;
            mTreeView.SelectedNode = importTreeNode;

            // With the Import root selected, only the Add button ends up enabled, and the
            // Import/Preview buttons are evaluated against the current sources.
            UpdateButtonStatus();
        }

        /// <summary>
        /// This method is called on selecting a different tree node, whether import or export.
        /// It makes all the other tab controls except the one resonsible for the selected tree node invisible. 
        /// If no tab control for that node exists, creates a new TabControl object and adds it the list of TabControl objects.
        /// 
        /// </summary>
        /// <param name="operation">the operation- import/export that is going to be performed</param>
        private void UpdateTabControls(Operation operation, int selectedIndex)
        {
            // The layout of the import tab being left is captured first, so an import tab shown
            // next can take the same splitter positions and column widths.
            UpdateToolLayoutData();
            if (operation == Operation.Export)
            {
                // The export tab is created on first use only. Its options panel, property
                // selector, alias map and initial refresh are set up once, and later selections
                // reuse the same object.
                if (mExportTabs == null)
                {
                    mExportTabs = CreateTabControlForExport(mSplitContainer.Panel2);

                    PropertyObject exportSource = mExportPropertySource.GetPropertySource();
                    mExportTabs.OptionsUserControl.SetRootForExportPanel(exportSource, mPluginsList);
                    InitializeExportPropertySelector(); //updating the property selector
                    // Aliases are loaded after the property selector is initialized, because
                    // InitializeAliasInformation fills the dictionary held in that selector's
                    // variables view cache.
                    InitializeAliasInformation(); //update alias column
                    mExportTabs.PropertySelector.PropertySelector.RefreshPropertySelector(false, false);
                }

                //make the tab visible and make all the import tabs invisible (make sure that exactly one tab is visible at any time)
                mExportTabs.Tab.Visible = true;
                // Every import tab is hidden while export is shown. Null slots are skipped because
                // their tabs have not been created yet.
                foreach (ImportTabControlInfo importTabControlInfo in mImportTabs)
                {
                    if (importTabControlInfo != null)
                    { 
                        importTabControlInfo.Tab.Visible = false;
                    }
                }

                // The selector page is shown or removed according to the export plugin's needs,
                // each time export becomes the current view.
                UpdateVisibilityOfPropertySelector(mExportPropertySource.PluginId,Operation.Export,0);
            }
            else if (operation == Operation.Import)
            {
                //create a tab control if it does not exist
                if (mImportTabs[selectedIndex] == null)
                {
                    // A source selected for the first time gets its own tab control, and the slot
                    // is replaced in place so list order still matches source order.
                    ImportTabControlInfo controlInfo = CreateTabControlForImport(mImportPropertySource, mSplitContainer.Panel2);
                    mImportTabs[selectedIndex] = controlInfo;

                    PropertyObject importSource = mImportPropertySource.GetPropertySource(selectedIndex);
                    mImportTabs[selectedIndex].OptionsUserControl.SetRootForImportPanel(importSource, mPluginsList);
                    InitializeImportPropertySelector(selectedIndex);
                }

                //make the tab visible and make all the other tabs invisible (make sure that exactly one tab is visible at any time)
                if (mExportTabs != null)
                {
                    mExportTabs.Tab.Visible = false;    
                }
                
                // The stored layout from ImportExportToolLayoutData is applied to the tab about to
                // be shown. This carries splitter and column sizes from one source's tab to
                // another.
                if (mCurrentImportTabInfo != null)
                {
                    mImportTabs[selectedIndex].PropertySelectorTabPage.Size = mImportTabs[selectedIndex].OptionsTabPage.Size;
                    mImportTabs[selectedIndex].PropertySelector.SplitterSize = ImportExportToolLayoutData.PropertySelectorSplitterSize;
                    mImportTabs[selectedIndex].PropertySelector.SplitterDistance = ImportExportToolLayoutData.PropertySelectorSplitterDistance;
                    mImportTabs[selectedIndex].OptionsUserControl.OptionsPanel.KeyColumnWidth = ImportExportToolLayoutData.OptionsUserControlKeyColumnWidth;
                    mImportTabs[selectedIndex].OptionsUserControl.OptionsPanel.ValueColumnWidth = ImportExportToolLayoutData.OptionsUserControlValueColumnWidth;
                    mImportTabs[selectedIndex].OptionsUserControl.SplitterSize = ImportExportToolLayoutData.OptionsUserControlSplitterSize;
                    mImportTabs[selectedIndex].OptionsUserControl.SplitterDistance = ImportExportToolLayoutData.OptionsUserControlSplitterDistance;
                    mImportTabs[selectedIndex].OptionsUserControl.OptionPanelSize = ImportExportToolLayoutData.OptionsUserControlOptionPanelSize;
                }

                mImportTabs[selectedIndex].Tab.Visible = true;

                // The static event handler is attached to the shown tab's options panel, and the
                // loop below detaches it from every other created import tab. At most one import
                // options panel holds it at a time.
                mImportTabs[selectedIndex].OptionsUserControl.OptionsPanel.AddStaticEventHandler();
                
                mCurrentImportTabInfo = mImportTabs[selectedIndex];

                // The filter, view and search text kept in PropertyLoaderSharedData are pushed
                // into this tab's variables view before Rebuild. Switching sources therefore keeps
                // the same selector filtering.
                if(mCurrentImportTabInfo.PropertySelector.PropertySelector.VariablesViewControl != null)
                { 
                    mCurrentImportTabInfo.PropertySelector.PropertySelector.VariablesViewControl.mCache.SelectedFilter = PropertyLoaderSharedData.ToolImportPropertySelectorFilter;
                    mCurrentImportTabInfo.PropertySelector.PropertySelector.VariablesViewControl.mCache.SelectedView = PropertyLoaderSharedData.ToolImportPropertySelectorView;
                    mCurrentImportTabInfo.PropertySelector.PropertySelector.VariablesViewControl.mCache.SetSearchString(PropertyLoaderSharedData.ToolImportPropertySelectorSearch);
                    mCurrentImportTabInfo.PropertySelector.PropertySelector.SetSearchTextInTextBox(PropertyLoaderSharedData.ToolImportPropertySelectorSearch);
                    mCurrentImportTabInfo.PropertySelector.PropertySelector.SetFilterViewTextBox();
                    mCurrentImportTabInfo.PropertySelector.PropertySelector.VariablesViewControl.mCache.RefreshCheckState();
                    mCurrentImportTabInfo.PropertySelector.PropertySelector.VariablesViewControl.Rebuild();
                    mCurrentImportTabInfo.PropertySelector.PropertySelector.VariablesViewControl.SetAutomaticStateHandling(true);
                }
 
                //make all other tabs invisible
                int no_of_tabs = mImportTabs.Count;
                // For example, with three sources and index 1 selected, tabs 0 and 2 are hidden
                // and lose their static handler if they exist, while tab 1 stays visible.
                for (int i = 0; i < no_of_tabs; i++)
                {
                    if (i != selectedIndex && mImportTabs[i] != null)
                    {
                        mImportTabs[i].Tab.Visible = false;
                        mImportTabs[i].OptionsUserControl.OptionsPanel.RemoveStaticEventHandler();
                    }
                }    
                // The selector page is shown or removed according to
                // mImportPropertySource.PluginId once the selected source's tab is visible.
                UpdateVisibilityOfPropertySelector(mImportPropertySource.PluginId, Operation.Import, selectedIndex);
            }
        }

        /// <summary>
        /// Copies the splitter sizes, splitter distances, column widths and panel sizes of the
        /// current import tab into ImportExportToolLayoutData. Nothing is copied unless the current
        /// tab and all the sub-controls it reads are non-null.
        /// </summary>
        void UpdateToolLayoutData()
        {
            if (mCurrentImportTabInfo != null && mCurrentImportTabInfo.PropertySelector != null && mCurrentImportTabInfo.OptionsUserControl != null && mCurrentImportTabInfo.OptionsUserControl.OptionsPanel !=null)
            {
                ImportExportToolLayoutData.PropertySelectorSplitterSize = mCurrentImportTabInfo.PropertySelector.SplitterSize;
                ImportExportToolLayoutData.PropertySelectorSplitterDistance = mCurrentImportTabInfo.PropertySelector.SplitterDistance;
                ImportExportToolLayoutData.OptionsUserControlKeyColumnWidth = mCurrentImportTabInfo.OptionsUserControl.OptionsPanel.KeyColumnWidth;
                ImportExportToolLayoutData.OptionsUserControlValueColumnWidth = mCurrentImportTabInfo.OptionsUserControl.OptionsPanel.ValueColumnWidth;
                ImportExportToolLayoutData.OptionsUserControlSplitterSize = mCurrentImportTabInfo.OptionsUserControl.SplitterSize;
                ImportExportToolLayoutData.OptionsUserControlSplitterDistance = mCurrentImportTabInfo.OptionsUserControl.SplitterDistance;
                ImportExportToolLayoutData.OptionsUserControlOptionPanelSize = mCurrentImportTabInfo.OptionsUserControl.OptionPanelSize;
                ImportExportToolLayoutData.OptionsUserControlPropertyPanelSize = mCurrentImportTabInfo.OptionsUserControl.OptionsPanel.PropertyPanelSize;
            }
        }

        /// <summary>
        /// Holds the layout that UpdateTabControls applies to each import tab it shows. Because the
        /// fields are static, captured values outlive this form instance and are reused when the
        /// tool opens again in the same process.
        /// </summary>
        private static class ImportExportToolLayoutData
        {
            /// <summary>
            /// These are pixel defaults used until UpdateToolLayoutData first captures a real
            /// layout.
            /// </summary>
            internal static Size PropertySelectorSplitterSize = new Size(855, 474);
            internal static int PropertySelectorSplitterDistance = 235;
            internal static int OptionsUserControlKeyColumnWidth = 265;
            internal static int OptionsUserControlValueColumnWidth = 470;
            internal static Size OptionsUserControlSplitterSize = new Size(743, 490);
            internal static int OptionsUserControlSplitterDistance = 260;
            internal static Size OptionsUserControlOptionPanelSize = new Size(675, 258);
            internal static Size OptionsUserControlPropertyPanelSize = new Size(675, 258);
        }

        /// <summary>
        /// This method initializes the alias information objects in the export property selector
        /// </summary>
        private void InitializeAliasInformation()
        {
            // The alias dictionary lives in the export selector's variables view cache. It is
            // cleared and rebuilt from the settings file, so entries from an earlier
            // initialization do not remain.
            Dictionary<string, string> aliasObjects = mExportTabs.PropertySelector.PropertySelector.VariablesViewControl.mCache.AliasObjects;
            PropertyObject aliasNameObject = ImportExportToolSettingsFile.Instance.AliasNameObject;

            aliasObjects.Clear();
            if(aliasNameObject != null)
            {
                // Each element is a container with PropertyLookUp and AliasName strings, the same
                // shape CreateAliasObject writes on close. A saved list of 3 elements therefore
                // yields 3 dictionary entries.
                int selectedElements = aliasNameObject.GetNumElements();
                for (int index = 0; index < selectedElements; index++)
                {
                    string variableName = aliasNameObject.GetPropertyObjectByOffset(index, 0).GetValString("PropertyLookUp", 0);
                    string aliasName = aliasNameObject.GetPropertyObjectByOffset(index, 0).GetValString("AliasName", 0);

                    // Dictionary.Add throws on a duplicate key. Saved data produced by
                    // CreateAliasObject comes from a dictionary, so its keys are unique.
                    aliasObjects.Add(variableName, aliasName);
                }
            }

            //remove unused alias;
            mExportTabs.PropertySelector.PropertySelector.VariablesViewControl.mCache.RemoveUnusedAlias();
        }

        /// <summary>
        /// Updates the tree after adding a property source. It updates the entire tree and also updates the tabs
        /// controls to selected index.
        /// </summary>
        /// <param name="selectedIndex">the index that needs to be selected</param>
        private void RefreshImportSourceList(int selectedIndex)
        {
            //capture the current selected index.
            int selIndex = selectedIndex;
            if (selIndex == -1)
            {
                selIndex = SelectedSourceIndex();
            }
            

            // AfterSelect is detached while the child nodes are cleared and rebuilt and the
            // selection is set. UpdateTabControls is called explicitly below instead, so the tab
            // switch happens once with the final index.
            mTreeView.AfterSelect -= mTreeView_AfterSelect;
            mTreeView.Nodes[0].Nodes.Clear();
            var list = mImportPropertySource.GetListOfPropertySources();
            int sourceCount = list.Count;
            for (int ctr = 0; ctr < sourceCount; ctr++)
            {
                TreeNode node = new TreeNode();
                // Checked is set before the node joins the tree, so no AfterCheck event is raised
                // while the list is rebuilt.
                node.Checked = list[ctr].Enabled;
                node.Text = list[ctr].Name;
                mTreeView.Nodes[0].Nodes.Add(node);
            }
            //if the selected index was the last element that we just removed, set it to zero
            if (mTreeView.Nodes[0].Nodes.Count <= selectedIndex)
            {
                // The requested index is clamped when it is past the rebuilt list. For example,
                // asking for index 3 when only 3 nodes (0 to 2) exist selects node 0.
                selectedIndex = 0;
            }
            // Selecting a node here does not run mTreeView_AfterSelect, because the handler is
            // detached, so the source index and tab update are done by hand below.
            mTreeView.SelectedNode = mTreeView.Nodes[0].Nodes[selectedIndex];
            
            //update property source with selected index
            mImportPropertySource.SelectedSourceIndex = selectedIndex;

            UpdateTabControls(Operation.Import, selectedIndex);
            mTreeView.AfterSelect += mTreeView_AfterSelect;
            // ExpandAll keeps every source node visible under the Import root after the rebuild.
            mTreeView.ExpandAll();
            UpdateButtonStatus();
        }

        /// <summary>
        /// Returns the index of the selected source in the treeControl
        /// </summary>
        /// <returns>selected source index</returns>
        private int SelectedSourceIndex()
        {
            // For a source node, the result is its position under the Import root; any other
            // selection maps to 0. Callers use this value directly as an index into both
            // mImportTabs and the source list.
            if (mTreeView.SelectedNode.Parent == mImportTreeNode)
            {
                return mTreeView.SelectedNode.Index;
            }
            else
            {
                return 0; //if export tree node is selected we want to set the index to 0.
            }
        }

        /// <summary>
        /// Updates the add/remove/move up/move down button status based on the tree node selected.
        /// </summary>
        /// <seealso cref="mTreeView_AfterSelect"/>
        private void UpdateButtonStatus()
        {
            // With no selection or the Import root selected, only Add is available, since remove
            // and move need a specific source.
            if (mTreeView.SelectedNode == null || mTreeView.SelectedNode == mImportTreeNode)
            {
                mAddButton.Enabled = true;
                mRemoveButton.Enabled = false;
                mMoveDownButton.Enabled = false;
                mMoveUpButton.Enabled = false;
            }
            else if (mTreeView.SelectedNode.Parent == mImportTreeNode)
            {
                // For example, with three sources and the middle one selected, Add, Remove, Move
                // Up and Move Down are all enabled. Selecting the first disables Move Up, and
                // selecting the last disables Move Down.
                int selectedIndex = mTreeView.SelectedNode.Index;
                bool isItFirst = selectedIndex == 0;
                bool isItLast = selectedIndex == mTreeView.Nodes[0].Nodes.Count - 1;

                mAddButton.Enabled = true;
                // Remove is enabled only when more than one source exists, so at least one import
                // source always remains.
                if (mTreeView.Nodes[0].Nodes.Count > 1)
                {
                    mRemoveButton.Enabled = true;
                }
                else
                {
                    mRemoveButton.Enabled = false;
                }
                mMoveUpButton.Enabled = !isItFirst;
                mMoveDownButton.Enabled = !isItLast;
            }
            else
            { 
                //export node
                mAddButton.Enabled = false;
                mRemoveButton.Enabled = false;
                mMoveDownButton.Enabled = false;
                mMoveUpButton.Enabled = false;
            }

            // Every change in selection or source list also re-evaluates the Import/Export and
            // Preview buttons.
            UpdateImportExportPreviewButtonStatus();
        }

        /// <summary>
        /// Updates the enabled status of the import/export button and the import preview button
        /// </summary>
        private void UpdateImportExportPreviewButtonStatus()
        {
            // All error icons are cleared first. Each branch below then sets at most one icon, and
            // every branch that finds a problem stops there, except the read-only check at the
            // end.
            mErrorProvider.Clear();

            // Export has no preview, so only the main button is gated, and only by the export
            // source's error description.
            if (mOperation == PropertySelectorOperation.Export)
            {
                //cant preview export
                mPreviewAllButton.Visible = false; 

                //update the enabled status of the ok button depending on whether there is any error description
                if (!string.IsNullOrEmpty(mExportPropertySource.ErrorDescription))
                {
                    // The icon is placed on the main button itself because the Preview button is
                    // hidden in export mode.
                    mErrorProvider.SetError(mImportExportButton, mExportPropertySource.ErrorDescription);
                    // For proper error icon alignment, the associated control's location has to be fixed.
                    mErrorProvider.SetIconAlignment(mImportExportButton, ErrorIconAlignment.MiddleLeft);
                    mImportExportButton.Enabled = false;
                    return;
                }
                mImportExportButton.Enabled = true;
            }
            else
            {
                // In import mode the checks run in order (source errors, then no enabled sources,
                // then a read-only or locked file), and the first two return as soon as they
                // disable the buttons.
                mPreviewAllButton.Visible = true;
                
                //update the enabled status of the import button and import preview based on whether there are multiple sources configured or not
                string errorMessage = mImportPropertySource.ErrorDescriptionSummary;

                // ErrorDescriptionSummary is non-empty when any import source has an error, so one
                // bad source disables both Preview and Import.
                if (!string.IsNullOrEmpty(errorMessage)) //i.e there is atleast one error
                {
                    mPreviewAllButton.Enabled = false;
                    mImportExportButton.Enabled = false;
                    mErrorProvider.SetError(mPreviewAllButton, errorMessage);

                    // For proper error icon alignment, the associated control's location has to be fixed.
                    mErrorProvider.SetIconAlignment(mPreviewAllButton, ErrorIconAlignment.MiddleLeft);

                    return;
                }

                mPreviewAllButton.Enabled = true;
                mImportExportButton.Enabled = true;

                // At least one enabled source is needed. For example, with two sources both
                // unchecked, the loop finds none and both buttons are disabled with the no-source
                // message.
                bool enableFlag = false;
                //update the status of the import and import all buttons based on whether atleast one checkbox in the import
                //treeview is selected
                List<ImportSourceDetails> list = mImportPropertySource.GetListOfPropertySources();
                foreach (var importSourceDetails in list)
                {
                    if (importSourceDetails.Enabled)
                    {
                        enableFlag = true;
                        break;
                    }
                }

                if (!enableFlag)
                {
                    mPreviewAllButton.Enabled = false;
                    mImportExportButton.Enabled = false;
                    object format;
                    string noSourcesMessage = mSequenceContext.Engine.GetResourceString("PROPERTY_LOADER", "NO_SOURCE_CONFIGURED",Type.Missing,out format);
                    
                    mErrorProvider.SetError(mPreviewAllButton, noSourcesMessage);

                    // For proper error icon alignment, the associated control's location has to be fixed.
                    mErrorProvider.SetIconAlignment(mPreviewAllButton, ErrorIconAlignment.MiddleLeft);

                    return;
                }

                //update status of import based on if the current source is read-only
                if (mSequenceFile != null)
                {
                    // The read-only and protection check only disables the Import button. Preview
                    // stays enabled because previewing does not write to the file, and the icon is
                    // attached to the Preview button.
                    PropertyObjectFile propFile = mSequenceFile.AsPropertyObjectFile();
                    string errorMessage1 = "";
                    // A read-only file on disk is reported first. Otherwise a file that has some
                    // protection option and is currently locked gets the password-protected
                    // message.
                    if (propFile.IsDiskFileReadOnly)
                    {
                        errorMessage1 = mSequenceContext.Engine.RString(ImportExportToolSectionName, "READ_ONLY_FILE");
                    }
                    else if (propFile.Protection != PropertyFileProtectionOptions.plProtectionNone && propFile.Locked)
                    {
                        errorMessage1 = mSequenceContext.Engine.RString(ImportExportToolSectionName, "PSWD_PROTECTED_FILE");
                    }

                    if (!string.IsNullOrEmpty(errorMessage1))
                    {
                        mImportExportButton.Enabled = false;
                        mErrorProvider.SetError(mPreviewAllButton, errorMessage1);
                        mErrorProvider.SetIconAlignment(mPreviewAllButton, ErrorIconAlignment.MiddleLeft);
                    }
                }
            }
        }

        #region InitializeComponent

        /// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportExportTool));
            this.mCancelButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
            this.mImportExportButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
            this.mHelpButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
            this.mSplitContainer = new System.Windows.Forms.SplitContainer();
            this.mRemoveButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
            this.mTreeView = new System.Windows.Forms.TreeView();
            this.mMoveUpButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
            this.mMoveDownButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
            this.mAddButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
            this.mToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.mPreviewAllButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
            ((System.ComponentModel.ISupportInitialize)(this.mSplitContainer)).BeginInit();
            this.mSplitContainer.Panel1.SuspendLayout();
            this.mSplitContainer.Panel2.SuspendLayout();
            this.mSplitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // mCancelButton
            // 
            this.mCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mCancelButton.FlatAppearance.BorderSize = 1;
            this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancelButton.Location = new System.Drawing.Point(894, 528);
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.Size = new System.Drawing.Size(75, 23);
            this.mCancelButton.TabIndex = 3;
            this.mCancelButton.Text = "Cancel";
            this.mCancelButton.UseVisualStyleBackColor = true;
            // 
            // mImportExportButton
            // 
            this.mImportExportButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mImportExportButton.FlatAppearance.BorderSize = 1;
            this.mImportExportButton.Location = new System.Drawing.Point(813, 528);
            this.mImportExportButton.Name = "mImportExportButton";
            this.mImportExportButton.Size = new System.Drawing.Size(75, 23);
            this.mImportExportButton.TabIndex = 2;
            this.mImportExportButton.Text = "Import";
            this.mImportExportButton.UseVisualStyleBackColor = true;
            this.mImportExportButton.Click += new System.EventHandler(this.mImportExportButton_Click);
            // 
            // mHelpButton
            // 
            this.mHelpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mHelpButton.FlatAppearance.BorderSize = 1;
            this.mHelpButton.Location = new System.Drawing.Point(12, 528);
            this.mHelpButton.Name = "mHelpButton";
            this.mHelpButton.Size = new System.Drawing.Size(75, 23);
            this.mHelpButton.TabIndex = 4;
            this.mHelpButton.Text = "Help";
            this.mHelpButton.UseVisualStyleBackColor = true;
            this.mHelpButton.Click += new System.EventHandler(this.mHelpButton_Click);
            // 
            // mSplitContainer
            // 
            this.mSplitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mSplitContainer.Location = new System.Drawing.Point(0, 0);
            this.mSplitContainer.Name = "mSplitContainer";
            // 
            // mSplitContainer.Panel1
            // 
            this.mSplitContainer.Panel1.Controls.Add(this.mRemoveButton);
            this.mSplitContainer.Panel1.Controls.Add(this.mTreeView);
            this.mSplitContainer.Panel1.Controls.Add(this.mMoveUpButton);
            this.mSplitContainer.Panel1.Controls.Add(this.mMoveDownButton);
            this.mSplitContainer.Panel1.Controls.Add(this.mAddButton);
            this.mSplitContainer.Size = new System.Drawing.Size(969, 522);
            this.mSplitContainer.SplitterDistance = 208;
            this.mSplitContainer.TabIndex = 0;
            // 
            // mRemoveButton
            // 
            this.mRemoveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mRemoveButton.Location = new System.Drawing.Point(179, 55);
            this.mRemoveButton.Name = "mRemoveButton";
            this.mRemoveButton.Size = new System.Drawing.Size(23, 23);
            this.mRemoveButton.TabIndex = 2;
            this.mRemoveButton.UseVisualStyleBackColor = true;
            this.mRemoveButton.Click += new System.EventHandler(this.mRemoveButton_Click);
            // 
            // mTreeView
            // 
            this.mTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mTreeView.CheckBoxes = true;
            this.mTreeView.HideSelection = false;
            this.mTreeView.LabelEdit = true;
            this.mTreeView.Location = new System.Drawing.Point(12, 12);
            this.mTreeView.Name = "mTreeView";
            this.mTreeView.Size = new System.Drawing.Size(159, 506);
            this.mTreeView.TabIndex = 0;
            this.mTreeView.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.mTreeView_BeforeLabelEdit);
            this.mTreeView.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.mTreeView_AfterLabelEdit);
            this.mTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.mTreeView_AfterCheck);
            this.mTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.mTreeView_AfterSelect);
            this.mTreeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.mTreeView_KeyDown);
            // 
            // mMoveUpButton
            // 
            this.mMoveUpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mMoveUpButton.Location = new System.Drawing.Point(179, 84);
            this.mMoveUpButton.Name = "mMoveUpButton";
            this.mMoveUpButton.Size = new System.Drawing.Size(23, 23);
            this.mMoveUpButton.TabIndex = 3;
            this.mMoveUpButton.UseVisualStyleBackColor = true;
            this.mMoveUpButton.Click += new System.EventHandler(this.mMoveUpButton_Click);
            // 
            // mMoveDownButton
            // 
            this.mMoveDownButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mMoveDownButton.Location = new System.Drawing.Point(179, 113);
            this.mMoveDownButton.Name = "mMoveDownButton";
            this.mMoveDownButton.Size = new System.Drawing.Size(23, 23);
            this.mMoveDownButton.TabIndex = 4;
            this.mMoveDownButton.UseVisualStyleBackColor = true;
            this.mMoveDownButton.Click += new System.EventHandler(this.mMoveDownButton_Click);
            // 
            // mAddButton
            // 
            this.mAddButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mAddButton.Location = new System.Drawing.Point(179, 25);
            this.mAddButton.Name = "mAddButton";
            this.mAddButton.Size = new System.Drawing.Size(23, 23);
            this.mAddButton.TabIndex = 1;
            this.mAddButton.UseVisualStyleBackColor = true;
            this.mAddButton.Click += new System.EventHandler(this.mAddButton_Click);
            // 
            // mPreviewAllButton
            // 
            this.mPreviewAllButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mPreviewAllButton.FlatAppearance.BorderSize = 1;
            this.mPreviewAllButton.Location = new System.Drawing.Point(732, 528);
            this.mPreviewAllButton.Name = "mPreviewAllButton";
            this.mPreviewAllButton.Size = new System.Drawing.Size(75, 23);
            this.mPreviewAllButton.TabIndex = 1;
            this.mPreviewAllButton.Text = "Preview";
            this.mPreviewAllButton.UseVisualStyleBackColor = true;
            this.mPreviewAllButton.Click += new System.EventHandler(this.mPreviewAllButton_Click);
            // 
            // ImportExportTool
            // 
            this.CancelButton = this.mCancelButton;
            this.ClientSize = new System.Drawing.Size(981, 563);
            this.Controls.Add(this.mPreviewAllButton);
            this.Controls.Add(this.mHelpButton);
            this.Controls.Add(this.mImportExportButton);
            this.Controls.Add(this.mCancelButton);
            this.Controls.Add(this.mSplitContainer);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportExportTool";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Import Export Tool";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ImportExportTool_HelpRequested);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ImportExportTool_FormClosing);
            this.mSplitContainer.Panel1.ResumeLayout(false);
            this.mSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mSplitContainer)).EndInit();
            this.mSplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// The Help button and the F1 help request lead to the same topic choice.
        /// </summary>
        void mHelpButton_Click(object sender, EventArgs e)
        {
            DisplayImportExportToolHelp();
        }

        void ImportExportTool_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            DisplayImportExportToolHelp();
        }

        void DisplayImportExportToolHelp()
        {
            // The help topic depends on whether export or import is shown and on which page of
            // that tab is selected. If neither page matches, no topic is displayed.
            if (mTreeView.SelectedNode == mExportTreeNode)
            {
                if (mExportTabs.Tab.SelectedTab == mExportTabs.OptionsTabPage)
                {
                    TSHelpManager.DisplayHelpTopic(mSequenceContext.Engine, 2802);
                }
                else if(mExportTabs.Tab.SelectedTab == mExportTabs.PropertySelectorTabPage)
                {
                    TSHelpManager.DisplayHelpTopic(mSequenceContext.Engine, 2803);
                }
            }
            else
            { 
                if (mImportTabs[ImportSelectedIndex].Tab.SelectedTab == mImportTabs[ImportSelectedIndex].OptionsTabPage)
                {
                    TSHelpManager.DisplayHelpTopic(mSequenceContext.Engine, 2801);
                }
                else if (mImportTabs[ImportSelectedIndex].Tab.SelectedTab == mImportTabs[ImportSelectedIndex].PropertySelectorTabPage)
                {
                    TSHelpManager.DisplayHelpTopic(mSequenceContext.Engine, 2804);
                }   
            }
        }

        /// <summary>
        /// Performs all the general actions when switching to import driven UI.
        /// </summary>
        private void ImportSelected(bool shouldChangeTabPages)
        {
            // AfterCheck is detached while the import UI state is applied, and reattached
            // afterwards so check changes are handled again.
            mTreeView.AfterCheck -= mTreeView_AfterCheck;
            mOperation = PropertySelectorOperation.Import;
            UpdateButtonStatus(); //updating the add, remove, moveup, movedown button visibility status
            // Only the main button's caption and the Preview visibility differ between import and
            // export mode. The tabs themselves are switched in UpdateTabControls.
            mImportExportButton.Text = mSequenceContext.Engine.RString(ImportExportToolSectionName, "IMPORT");
            mPreviewAllButton.Visible = true;
            mTreeView.AfterCheck += mTreeView_AfterCheck;
        }

        /// <summary>
        /// Performs all the general actions when switching to an export driven UI.
        /// </summary>
        private void ExportSelected()
        {
            // The operation flag is set before UpdateButtonStatus, because
            // UpdateImportExportPreviewButtonStatus branches on mOperation.
            mTreeView.AfterCheck -= mTreeView_AfterCheck;
            mOperation = PropertySelectorOperation.Export;
            mTreeView.SelectedNode = mExportTreeNode;

            UpdateButtonStatus(); //updating the add, remove, moveup, movedown button visibility status

            // Update the visibility of the Property Selector tab based on the operation.
            UpdateVisibilityOfPropertySelector(mExportPropertySource.PluginId, Operation.Export, 0);

            // The same button runs import or export; mImportExportButton_Click picks the action
            // from mOperation.
            mImportExportButton.Text = mSequenceContext.Engine.RString(ImportExportToolSectionName, "EXPORT");
            mPreviewAllButton.Visible = false;
            mTreeView.AfterCheck += mTreeView_AfterCheck;
        }

        private void mTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The mode is captured before switching, because the previous view's tab control is
            // the one whose selected page is read next.
            bool wasExportSelected = mOperation == PropertySelectorOperation.Export;
            bool IfItWasPropertySelectorTabPageBefore = false;
            //caching which tab was open last so can restore it after changing views
            if (wasExportSelected)
            {
                // Page index 1 is the property selector page in every tab control, and the options
                // page is always index 0, as built by the CreateTabControl methods.
                IfItWasPropertySelectorTabPageBefore = mExportTabs.Tab.SelectedIndex == 1; 
            }
            else
            {
                IfItWasPropertySelectorTabPageBefore = mCurrentImportTabInfo.Tab.SelectedIndex == 1; 
            }

            // The export node builds or shows the export tab. Import nodes record the selected
            // source index and then show that source's tab.
            if (e.Node == mExportTreeNode)
            {
                UpdateTabControls(Operation.Export, 0);
            }
            else if (e.Node.Parent == mImportTreeNode || e.Node == mImportTreeNode)
            {
                //if the selected node is the import parent node , the index is zero
                int selectedIndex = 0;
                // Selecting the Import root itself shows source 0, matching what
                // SelectedSourceIndex returns for a non-source node.
                if(e.Node != mImportTreeNode)
                {
                    selectedIndex = e.Node.Index;
                }

                // The index is stored before UpdateTabControls, so handlers and helpers that read
                // ImportSelectedIndex during the switch see the newly selected source.
                mImportPropertySource.SelectedSourceIndex = selectedIndex;
                UpdateButtonStatus();
                UpdateTabControls(Operation.Import, selectedIndex);
            }


            #region Switching between import and export UI.

            // The null check on Parent keeps root nodes, whose Parent is null, from being compared
            // further; roots are matched by identity instead.
            if ( e.Node == mImportTreeNode || (e.Node.Parent != null && e.Node.Parent == mImportTreeNode))   
            {
                ImportSelected(wasExportSelected);
            }
            else if (e.Node == mExportTreeNode)
            {
                ExportSelected();
            }
            #endregion

            #region Changed page when switching between Import and Export.

            if(e.Node == mExportTreeNode)
            {
                // The page that was open in the previous view is reopened when the new tab still
                // has a selector page. For example, going from export's Property Selector page to
                // an import source whose plugin needs a selector lands on that source's selector
                // page.
                if (mExportTabs.Tab.TabCount > 1 && IfItWasPropertySelectorTabPageBefore)
                {
                    mExportTabs.Tab.SelectedIndex =1;
                }
                else
                {
                    mExportTabs.Tab.SelectedIndex = 0;
                }
            }
            else
            {
                // The import branch uses ImportSelectedIndex, which the import path above has just
                // set.
                if(mImportTabs[ImportSelectedIndex].Tab.TabCount > 1 && IfItWasPropertySelectorTabPageBefore)
                {
                    mImportTabs[ImportSelectedIndex].Tab.SelectedIndex = 1;
                }
                else
                {
                    mImportTabs[ImportSelectedIndex].Tab.SelectedIndex = 0;
                }
            }

            #endregion
            //set focus on the treeview of the import tree , after the selection
            e.Node.TreeView.Focus();
			if (e.Node != null)
			{
                // Applies the source's check state to its tab pages after the selection has fully
                // switched.
                UpdateTabEnabledStatus(e.Node);
			}
		}
		/// <summary>
		/// Update the tab enabled status depending on the checked status
		/// </summary>
        private void UpdateTabEnabledStatus(TreeNode node)
		{
            // Only source nodes affect page enablement. An unchecked source gets both of its pages
            // disabled, so its settings cannot be edited while it is excluded from import.
            if (node != null && node.Parent != null && node.Parent == mImportTreeNode)
			{
                mCurrentImportTabInfo.OptionsTabPage.Enabled = node.Checked;
                mCurrentImportTabInfo.PropertySelectorTabPage.Enabled = node.Checked;
			}
		}

		/// <summary>
		/// Handler for after the check state of a node changes
		/// </summary>
		private void mTreeView_AfterCheck(object sender, TreeViewEventArgs e)
		{
			// Only source check boxes matter here, since root check boxes are hidden by
			// mTreeView_DrawNode.
			if (e.Node.Parent == mImportTreeNode)
			{
				//selecting the current node
                mTreeView.SelectedNode = e.Node;
				//disabling the source which is unchecked.

				int selectedIndex = e.Node.Index;
                // Selecting the node first raises AfterSelect, which makes this source's tab
                // current. The source's Enabled flag is then updated, and the buttons and pages
                // follow the new state.
                mImportPropertySource.UpdateEnabledForSource(selectedIndex, e.Node.Checked);
				UpdateImportExportPreviewButtonStatus();
                if (e.Node != null)
                {
                    UpdateTabEnabledStatus(e.Node);
                }
			}
		}

        /// <summary>
        /// handler for editing a tree node label. protects import and export nodes from being edited. Used in import source renaming
        /// </summary>
		private void mTreeView_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			// Only source nodes may be renamed; the two root labels are fixed.
			if (e.Node == mImportTreeNode || e.Node == mExportTreeNode)
			{
				e.CancelEdit = true;
			}
		}

        /// <summary>
        /// handle editing the import source name node label - calls appropriate property source method to update name changes
        /// </summary>
        private void mTreeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            //capture only in import source change name events
            if (e != null && e.Node != null && e.Node.Parent == mImportTreeNode && e.Label != null)
            {
                // A null Label, excluded above, occurs when the edit ends without a change, so
                // only real edits reach the rename.
                int selectedIndex = e.Node.Index;

                // A non-empty name is written to the property source object. The node keeps the
                // typed text because the edit is not cancelled.
                if (!MiscUtil.IsEmpty(e.Label))
                {
                    mImportPropertySource.RenamePropertySource(selectedIndex, e.Label);
                }
                else
                {
                    // Cancelling restores the previous label on the node before the error message
                    // box is shown.
                    e.CancelEdit = true;
                    TSMessageBox.Show(mSequenceContext.Engine,this, mSequenceContext.Engine.RString(ImportExportToolSectionName, "SOURCE_NAME_EMPTY"), mSequenceContext.Engine.RString("PROPERTY_LOADER_ERROR_PROVIDER", "ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        #region EventHandlers for import sources buttons
        /// <summary>
        /// Adds a property source in the list after the current selected index.
        /// </summary>
        private void mAddButton_Click(object sender, EventArgs e)
        {
            // A null slot is appended for the new source's tab. RefreshImportSourceList then
            // selects the returned index, and UpdateTabControls creates the tab in that slot.
            int indexAdded = mImportPropertySource.AddPropertySource();
            mImportTabs.Add(null);

            RefreshImportSourceList(indexAdded);
        }

        /// <summary>
        /// Removes a property source from the list.
        /// </summary>
        private void mRemoveButton_Click(object sender, EventArgs e)
        {
            // Remove is enabled only for a selected source when more than one exists, so this
            // index refers to an existing source and tab.
            int selectedIndex = SelectedSourceIndex();
            // The source is removed from the property source object first. The returned index is
            // the one to select once the tree is rebuilt.
            int selectedIndexAfterRemove = mImportPropertySource.RemovePropertySource(selectedIndex);

            // The layout is captured while the tab still exists, so the next visible tab can take
            // its splitter and column sizes.
            UpdateToolLayoutData();
            mImportTabs[selectedIndex].Tab.Visible = false;
            mImportTabs[selectedIndex].OptionsUserControl.OptionsPanel.RemoveStaticEventHandler();
            TabControl tabControl = mImportTabs[selectedIndex].Tab;

            // The tab control is detached from Panel2 and its slot removed, keeping mImportTabs
            // aligned with the remaining sources, and then it is disposed.
            mSplitContainer.Panel2.Controls.Remove(tabControl);
        
            mImportTabs.RemoveAt(selectedIndex);
            tabControl.Dispose();
            RefreshImportSourceList(selectedIndexAfterRemove);
        }

        /// <summary>
        /// utility method that swaps ImportTabControlInfo objects at the two index positions provided in the arguments
        /// </summary>
        void SwapTabControlInfo(int index1, int index2)
        {
            // Swaps two slots, including null ones for tabs not yet created. Each tab stays paired
            // with its source after the source list is reordered.
            ImportTabControlInfo tempInfo = mImportTabs[index1];
            mImportTabs[index1] = mImportTabs[index2];
            mImportTabs[index2] = tempInfo;
        }
        /// <summary>
        /// Moves the selected property source one position up.
        /// </summary>
        private void mMoveUpButton_Click(object sender, EventArgs e)
        {
            int selectedIndex = SelectedSourceIndex();
            int indexAfterMoveUp = mImportPropertySource.MovePropertySourceUp(selectedIndex);

            // Move Up is disabled on the first source, so selectedIndex - 1 refers to an existing
            // slot when reached through the button.
            SwapTabControlInfo(selectedIndex, selectedIndex - 1);
            RefreshImportSourceList(indexAfterMoveUp);
        }

        /// <summary>
        /// Moves the selected property source one position down.
        /// </summary>
        private void mMoveDownButton_Click(object sender, EventArgs e)
        {
            int selectedIndex = SelectedSourceIndex();
            int indexAfterMoveDown = mImportPropertySource.MovePropertySourceDown(selectedIndex);
            
            // Move Down is disabled on the last source, so selectedIndex + 1 refers to an existing
            // slot when reached through the button.
            SwapTabControlInfo(selectedIndex, selectedIndex + 1);
            RefreshImportSourceList(indexAfterMoveDown);
        }
        #endregion

        #region Create tab controls which contain the import/export options and property selector panels

        /// <summary>
        /// This method creates a tab control which houses import options and property selector panels.
        /// </summary>
        /// <param name="propertySourceImport">contains the property source details</param>
        /// <param name="parent">the parent panel</param>
        private ImportTabControlInfo CreateTabControlForImport(PropertySourceImport propertySourceImport, Control parent)
        {
            // Each import source gets its own tab control docked to fill Panel2. All of them share
            // that panel, and UpdateTabControls decides which one is visible.
            TabControl importTabControl = new TabControl();
            parent.Controls.Add(importTabControl);
            importTabControl.Dock = DockStyle.Fill;
            importTabControl.Location = new Point(0, 0);
            importTabControl.Name = "ImportTabControl";
            importTabControl.SelectedIndex = 0;
            importTabControl.TabIndex = 0;
            // All import tab controls and the export tab control share this handler, which
            // re-roots the current options panel and refreshes the selector whenever a page change
            // happens.
            importTabControl.SelectedIndexChanged += mTabControl_SelectedIndexChanged;

            // CreateTabPageForImportOptions adds the options page to the tab control itself, so it
            // becomes page 0. The selector page added next becomes page 1, an order that
            // mTreeView_AfterSelect and UpdateVisibilityOfPropertySelector rely on.
            TabPage tabPage = CreateTabPageForImportOptions(propertySourceImport, importTabControl);
            TabPage propertySelectorTabPage = CreateTabPageForImportPropertySelector();

            importTabControl.Controls.Add(propertySelectorTabPage);
            
            ImportTabControlInfo info = new ImportTabControlInfo();
            info.Tab = importTabControl;
            info.OptionsTabPage = tabPage;
            info.PropertySelectorTabPage = propertySelectorTabPage;
            // Each page holds exactly the one control created for it, so Controls[0] is that
            // control.
            info.OptionsUserControl = tabPage.Controls[0] as ImportOptionsUserControl;
            info.PropertySelector = propertySelectorTabPage.Controls[0] as PropertySelectorUndockedImportControl;

            return info;
        }

        /// <summary>
        /// This method creates a tab page which houses property selector for import
        /// </summary>
        /// <returns>The created tab page</returns>
        private TabPage CreateTabPageForImportPropertySelector()
        {
            // The page is created unparented; CreateTabControlForImport adds it as the second
            // page.
            TabPage tabPageForImportPropertySelector = new TabPage();
            tabPageForImportPropertySelector.Location = new Point(4, 22);
            tabPageForImportPropertySelector.Name = "ImportOptionsTab";
            tabPageForImportPropertySelector.Padding = new Padding(3);
            tabPageForImportPropertySelector.TabIndex = 3;
            tabPageForImportPropertySelector.UseVisualStyleBackColor = true;
            tabPageForImportPropertySelector.Text = mSequenceContext.Engine.RString(ImportExportToolSectionName, "PROPERTY_SELECTOR");
            PropertySelectorUndockedImportControl propertySelectorUndockedImportControl = new PropertySelectorUndockedImportControl();
 
            //property selector control
            propertySelectorUndockedImportControl.AutoScroll = true;
            propertySelectorUndockedImportControl.Dock = DockStyle.Fill;
            propertySelectorUndockedImportControl.Location = new Point(3, 3);
            propertySelectorUndockedImportControl.MinimumSize = new Size(500, 350);
            propertySelectorUndockedImportControl.Name = "ImportPropertySelector";
            propertySelectorUndockedImportControl.TabIndex = 0;
            // The control is initialized before its size and splitter are set from the settings
            // file.
            propertySelectorUndockedImportControl.Initialize(mSequenceContext, mTranslator, true);

            // Saved sizes are used whenever the settings instance exists; otherwise each property
            // keeps the value the control already has.
            propertySelectorUndockedImportControl.Size = ImportExportToolSettingsFile.Instance != null ? ImportExportToolSettingsFile.Instance.ImportPropertySelectorSplitContainerSize : propertySelectorUndockedImportControl.Size;
            propertySelectorUndockedImportControl.SplitterSize = ImportExportToolSettingsFile.Instance != null ? ImportExportToolSettingsFile.Instance.ImportPropertySelectorSplitContainerSize : propertySelectorUndockedImportControl.SplitterSize;
            propertySelectorUndockedImportControl.SplitterDistance = ImportExportToolSettingsFile.Instance != null ? ImportExportToolSettingsFile.Instance.ImportPropertySelectorSplitterDistance : propertySelectorUndockedImportControl.SplitterDistance;


            //event to save change of group properties in the import group property panel
            propertySelectorUndockedImportControl.PropertySelector.WritePropertiesToSource += WritePropertiesImport;

            //event to capture change in sequence in the import props selector
            propertySelectorUndockedImportControl.SequenceChanged += SequenceChanged;

            // The finished selector control becomes the page's only child, matching the
            // Controls[0] cast in CreateTabControlForImport.
            tabPageForImportPropertySelector.Controls.Add(propertySelectorUndockedImportControl);

            return tabPageForImportPropertySelector;
        }

        /// <summary>
        /// This method creates a tab page which houses import options creation panel
        /// </summary>
        /// <param name="propertySourceImport">contains the property source details</param>
        /// <param name="parent">the parent tab control</param>
        /// <returns>The created tab page</returns>
        private TabPage CreateTabPageForImportOptions(PropertySourceImport propertySourceImport, Control parent)
        {
            //options tabpage
            TabPage tabPageForImportOptions = new TabPage();
            // Unlike the selector page, the options page is attached to its tab control right
            // away, which makes it the first page.
            parent.Controls.Add(tabPageForImportOptions);
            tabPageForImportOptions.Location = new Point(4, 22);
            tabPageForImportOptions.Name = "ImportOptionsTab";
            tabPageForImportOptions.Padding = new Padding(3);
            tabPageForImportOptions.TabIndex = 2;
            tabPageForImportOptions.UseVisualStyleBackColor = true;
            tabPageForImportOptions.Text = mSequenceContext.Engine.RString(ImportExportToolSectionName, "IMPORT_OPTIONS");

            ImportOptionsUserControl importOptionsUserControl = new ImportOptionsUserControl();
            tabPageForImportOptions.Controls.Add(importOptionsUserControl);
            
            //importOptionsUserControl
            importOptionsUserControl.Dock = DockStyle.Fill;
            importOptionsUserControl.Location = new Point(3, 3);
            importOptionsUserControl.Name = "ImportOptionsUserControl";
            importOptionsUserControl.TabIndex = 0;
            // Every import options control receives the same PropertySourceImport instance. Its
            // three events report step, plugin and error changes back to this form.
            importOptionsUserControl.Initialize(mSequenceContext,propertySourceImport,mSequenceFile, mPluginsList);
            importOptionsUserControl.StepIdChanged += StepIdChangedEventImport;
            importOptionsUserControl.ImportPluginChanged += PluginChangedForImport;
            importOptionsUserControl.ErrorProviderValueChanged += ErrorProviderValueChangedEvent;

            return tabPageForImportOptions;
        }

        /// <summary>
        /// This method creates a tab control which houses export options and property selector panels.
        /// </summary>
        /// <param name="parent">the parent panel</param>
        private ExportTabControlInfo CreateTabControlForExport(Control parent)
        {
            // Only one export tab control is ever created, the first time the Export node is
            // selected.
            TabControl exportTabControl = new TabControl();
            parent.Controls.Add(exportTabControl);

            exportTabControl.Dock = DockStyle.Fill;
            exportTabControl.Location = new Point(0, 0);
            exportTabControl.Name = "ExportTabControl";
            exportTabControl.SelectedIndex = 0;
            exportTabControl.TabIndex = 0;
            exportTabControl.SelectedIndexChanged += mTabControl_SelectedIndexChanged;

            TabPage exportTabPage = CreateTabPageForExportOptions();
            TabPage exportPropertySelectorTabPage = CreateTabPageForExportPropertySelector();

            // Options is added first and the property selector second, giving the same page order
            // as import tabs.
            exportTabControl.Controls.Add(exportTabPage);
            exportTabControl.Controls.Add(exportPropertySelectorTabPage);

            ExportTabControlInfo info = new ExportTabControlInfo();
            info.Tab = exportTabControl;
            info.OptionsTabPage = exportTabPage;
            info.PropertySelectorTabPage = exportPropertySelectorTabPage;
            info.OptionsUserControl = exportTabPage.Controls[0] as ExportOptionsUserControl;
            info.PropertySelector = exportPropertySelectorTabPage.Controls[0] as PropertySelectorUndockedExportControl;

            return info;
        }

        /// <summary>
        /// This method creates a tab page which houses property selector for export
        /// </summary>
        /// <returns>The created tab page</returns>
        private TabPage CreateTabPageForExportPropertySelector()
        {
            TabPage tabPageForExportPropertySelector = new TabPage();
            tabPageForExportPropertySelector.Location = new Point(4, 22);
            tabPageForExportPropertySelector.Name = "ExportOptionsTab";
            tabPageForExportPropertySelector.Padding = new Padding(3);
            tabPageForExportPropertySelector.TabIndex = 3;
            tabPageForExportPropertySelector.UseVisualStyleBackColor = true;
            tabPageForExportPropertySelector.Text = mSequenceContext.Engine.RString(ImportExportToolSectionName, "PROPERTY_SELECTOR");
            // The export selector control is configured like the import one but initialized with
            // only the engine and translator, and it has no sequence-changed event.
            var propertySelectorUndockedExportControl =  new PropertySelectorUndockedExportControl();
            
            //propertyselector control
            propertySelectorUndockedExportControl.AutoScroll = true;
            propertySelectorUndockedExportControl.Dock = DockStyle.Fill;
            propertySelectorUndockedExportControl.Location = new Point(3, 3);
            propertySelectorUndockedExportControl.MinimumSize = new Size(500, 350);
            propertySelectorUndockedExportControl.Name = "ExportPropertySelector";
            propertySelectorUndockedExportControl.Size = ImportExportToolSettingsFile.Instance != null ? ImportExportToolSettingsFile.Instance.ExportPropertySelectorSplitContainerSize : propertySelectorUndockedExportControl.Size;
            propertySelectorUndockedExportControl.SplitterSize = ImportExportToolSettingsFile.Instance != null ? ImportExportToolSettingsFile.Instance.ExportPropertySelectorSplitContainerSize : propertySelectorUndockedExportControl.SplitterSize;
            propertySelectorUndockedExportControl.SplitterDistance = ImportExportToolSettingsFile.Instance != null ? ImportExportToolSettingsFile.Instance.ExportPropertySelectorSplitterDistance : propertySelectorUndockedExportControl.SplitterDistance;
            propertySelectorUndockedExportControl.TabIndex = 0;
            // Initialization happens after the saved sizes are applied, which is the reverse of
            // the import selector's order.
            propertySelectorUndockedExportControl.Initialize(mSequenceContext.Engine, mTranslator);

            //event to save change of group properties in the export group property panel
            propertySelectorUndockedExportControl.PropertySelector.WritePropertiesToSource += WritePropertiesExport;

            tabPageForExportPropertySelector.Controls.Add(propertySelectorUndockedExportControl);
            
            return tabPageForExportPropertySelector;
        }
   
        /// <summary>
        /// This method creates a tab page which houses export options creation panel
        /// </summary>
        /// <returns>The created tab page</returns>
        private TabPage CreateTabPageForExportOptions()
        {
            //options tabpage
            TabPage tabPageForExportOption = new TabPage();
            // Like the export selector page, this page is added to its tab control by
            // CreateTabControlForExport.
            tabPageForExportOption.Location = new Point(4, 22);
            tabPageForExportOption.Name = "ExportOptionsTab";
            tabPageForExportOption.Padding = new Padding(3);
            tabPageForExportOption.TabIndex = 2;
            tabPageForExportOption.UseVisualStyleBackColor = true;
            tabPageForExportOption.Text = mSequenceContext.Engine.RString(ImportExportToolSectionName, "EXPORT_OPTIONS");
            
            ExportOptionsUserControl exportOptionsUserControl = new ExportOptionsUserControl();
            
            //exportOptionsUserControl
            exportOptionsUserControl.Dock = DockStyle.Fill;
            exportOptionsUserControl.Location = new Point(3, 3);
            exportOptionsUserControl.Name = "ExportOptionsUserControl";
            exportOptionsUserControl.TabIndex = 0;
            // The export options control is not given a property source object here.
            // SetRootForExportPanel in UpdateTabControls roots it at the export source later.
            exportOptionsUserControl.Initialize(mSequenceContext, mSequenceFile, mPluginsList);
            exportOptionsUserControl.StepIdChanged += StepIdChangedEventExport;
            exportOptionsUserControl.ExportPluginChanged += PluginChangedForExport;
            exportOptionsUserControl.ErrorProviderValueChanged += ErrorProviderValueChangedEvent;
            
            tabPageForExportOption.Controls.Add(exportOptionsUserControl);

            return tabPageForExportOption;
        }

        #endregion

        /// <summary>
        /// Event handler that gets called when the selected index of a tab control changes
        /// </summary>
        private void mTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            //this would be called when the selection of a tree node changes. When this flag is set , we 
            //do not want to do an update.
            if (mTreeView.SelectedNode == null || mImportTreeNode == null || mExportTreeNode == null || (mTreeView.SelectedNode == mExportTreeNode ? mExportTabs == null : mImportTabs[SelectedSourceIndex()] == null))
            {
                // Page changes that happen while the tree or the relevant tab info is not ready
                // are ignored. For example, setting SelectedIndex while the first import tab is
                // built in the constructor arrives before any node is selected.
                return;
            }

            //if an import node is currently selected, we need to refresh the property panel of that particular source
            if (mTreeView.SelectedNode.Parent == mImportTreeNode)
            {
                // A source node refreshes the options panel of its own tab and re-runs the
                // selector's dirty check for that index.
                int index = mTreeView.SelectedNode.Index;
                PropertyObject importsource = mImportPropertySource.GetPropertySource(index);
                mImportPropertySource.SelectedSourceIndex = index;
                mImportTabs[index].OptionsUserControl.SetRootForImportPanel(importsource, mPluginsList);
                InitializeImportPropertySelector(index);
            }
            else if (mTreeView.SelectedNode == mImportTreeNode) //if the import node is selected, use the first source;
            {
                // The Import root stands for source 0, consistent with SelectedSourceIndex.
                int index = 0;
                PropertyObject importsource = mImportPropertySource.GetPropertySource(index);
                mImportPropertySource.SelectedSourceIndex = index;
                mImportTabs[index].OptionsUserControl.SetRootForImportPanel(importsource, mPluginsList);
                InitializeImportPropertySelector(index);
            }
            else if (mTreeView.SelectedNode == mExportTreeNode)
            {
                // The export branch roots the options panel at the current export source and
                // re-runs the export dirty check.
                PropertyObject exportSource = mExportPropertySource.GetPropertySource();
                mExportTabs.OptionsUserControl.SetRootForExportPanel(exportSource,mPluginsList);
                InitializeExportPropertySelector();
            }
        }

        #endregion

        #region Import Export

        /// <summary>
        /// Method for the click event of the import/export button
        /// </summary>
        private void mImportExportButton_Click(object sender, EventArgs e)
        {
            // The wait cursor stays for the whole import or export, including the summary message
            // box, and is restored when the using block ends.
            using (new AutoWaitCursor())
            {
                if (mOperation == PropertySelectorOperation.Import)
                {
                    CallImport();
                }
                else if (mOperation == PropertySelectorOperation.Export)
                {
                    CallExport();
                }
            }
        }

        /// <summary>
        /// Method that performs the import operation
        /// </summary>
        private void CallImport()
        {
            // Each element of the returned array is one source with Enabled, PluginId, PluginName,
            // Format and an Options subtree holding CommonOptions and PluginSpecific settings.
            PropertyObject rootPropertyObject = mImportPropertySource.GetAllSources();

			string importSummary = string.Empty;
			string testFilesAndSequenceFilesImported = string.Empty;

            // New undo object.
            UndoStack undoStackImport = mSequenceContext.Engine.NewUndoStack();

            // New undo object.
            UndoStack undoStackExport = mSequenceContext.Engine.NewUndoStack();

            // The summary starts with the sequence file label, three spaces and the file path, or
            // the file's display name when it has no path yet, followed by a blank line.
            importSummary = mSequenceContext.Engine.RString(ImportExportToolSectionName, "SEQUENCE_FILE") + SpaceString;
            if(MiscUtil.IsEmpty(mSequenceContext.SequenceFile.Path))
            {
                importSummary = importSummary + mSequenceContext.SequenceFile.AsPropertyObjectFile().DisplayName + Environment.NewLine;
            }
            else
            { 
                importSummary = importSummary + mSequenceContext.SequenceFile.Path + Environment.NewLine;
            }
            importSummary = importSummary + Environment.NewLine;
            
            // Both lists are pre-filled with one entry per source, so the loop below can assign by
            // source index even when some sources are disabled or skipped.
            int count = rootPropertyObject.GetNumElements();
            int totalLoaderObjectsCount = 0;
            bool exceptionCaught = false;
            bool atleastOneSourceEnabled = false;

            //track whether internal or external plugins are used in the sources
            List<bool> isInternalList = new List<bool>(count);
            List<string> loadLogList = new List<string>(count);
            bool legacyPluginsPresent = false;
            for (int index = 0; index < count; index++)
            {
                isInternalList.Add(false);
                loadLogList.Add("");
            }

            for (int index = 0; index < count; index++)
            {
				// Sources are processed in tree order, so later sources act on whatever earlier
				// ones already changed.
				PropertyObject source = rootPropertyObject.GetPropertyObjectByOffset(index,0);
                bool enabled = source.GetValBoolean("Enabled", 0);

                if (enabled)
                {
                    atleastOneSourceEnabled = true;

					// CommonOptions feeds both the import options object and the plugin context
					// used for the override query below.
					PropertyObject commonOptions = source.GetPropertyObject("Options.CommonOptions",0);
                    CImportOptions importOptions = new CImportOptions(commonOptions, source.GetPropertyObject("Options.PluginSpecific", 0), source.GetValString("Options.CommonOptions.SequenceFile.Sequence", 0));
                    UndoStack undoStackOutputImport = null;
                    UndoStack undoStackOutputExport = null;
                    try
                    {
						string pluginId = source.GetValString("PluginId", 0);
						string pluginName = source.GetValString("PluginName", 0);
						string format = source.GetValString("Format", 0);

						// The plugin is only used to decide the summary format. A source whose
						// plugin is not found still goes through EntryPoints.Import and simply
						// contributes no log section.
						IPropertyLoaderPlugin propertyLoaderPlugin = EntryPointsForStepSettingsPane.GetPlugins(mSequenceContext).GetPropertyLoaderPluginForPluginId(pluginId); //fetch new reference to the plugin module so dispose on cancel or closing doesnt conflict with the new reference.
                        if (propertyLoaderPlugin != null)
                        {
                            CPropertyLoaderContext propertyLoaderContext = new CPropertyLoaderContext(mSequenceContext, true, commonOptions, Operation.Import);
                            propertyLoaderContext.TargetSequenceFile = mSequenceFile;

                            COverrideOptions overrideOptions = new COverrideOptions();
                            propertyLoaderPlugin.GetOverrideOption(propertyLoaderContext, overrideOptions);
                            // Plugins that override the summary have their load log printed per
                            // source. All others mark that the properties-imported count may be
                            // shown instead.
                            if (overrideOptions.OverrideImportExportSummary)
                            {
                                isInternalList[index] = true;
                            }
                            else
                            {
                                legacyPluginsPresent = true;
                            }
                        }

                        string loadLog = "";
                        
						// Location, alias location and sequence name are stored as expressions and
						// evaluated in the current context before the call. The two output undo
						// stacks collect the changes this source made.
						CSequenceFileLoader sequenceLoader = EntryPoints.Import(mSequenceContext,
                                                                                source.GetValString("Options.CommonOptions.Source.Location", 0).EvaluateString(mSequenceContext),
                                                                                source.GetValString("Options.CommonOptions.Source.AliasLocation", 0).EvaluateString(mSequenceContext),
																				pluginId, 
																				pluginName, 
																				format, 
																				importOptions, 
																				source.GetPropertyObject("Options.PluginSpecific", 0),
                                                                                mSequenceContext.SequenceFile, 
                                                                                source.GetValString("Options.CommonOptions.SequenceFile.Sequence", 0).EvaluateString(mSequenceContext), 
                                                                                source.GetPropertyObject("Options.CommonOptions.SequenceFile.PropertyLoaderGroups", 0),
                                                                                source.GetValBoolean("Options.CommonOptions.Source.UseAlias", 0),
                                                                                out undoStackOutputImport,
                                                                                out undoStackOutputExport,
                                                                                out loadLog);

                        // The log is stored by source index, so the summary can print it under
                        // that source's name later.
                        loadLogList[index] = loadLog;

                        object found;
                        string summaryString = mSequenceContext.Engine.GetResourceString("PROPERTY_LOADER", "UNDO_DESCRIPTION", Type.Missing, out found);

                        //collapse undo objects from plugin list into a single undo object.
                        if (undoStackOutputImport.UndoItems.Count > 0)
                        {
                            // All undo items this source produced are merged into one labelled
                            // item. That single item is moved onto the import aggregate stack, so
                            // each source contributes exactly one entry.
                            undoStackOutputImport.AggregateTopUndoItems(undoStackOutputImport.UndoItems.Count,
                                                                        summaryString,
                                                                        null,
                                                                        null);

                            IUndoItem undoObject = undoStackOutputImport.UndoItems.Remove(0);
                            //rollback and exception with only one undo object otherwise nested transactions can end up causing issues with the query logging
                            undoStackImport.Push(undoObject);
                        }

                        // Export-side undo items from the same call get the same treatment on a
                        // separate aggregate stack.
                        if (undoStackOutputExport.UndoItems.Count > 0)
                        {
                            undoStackOutputExport.AggregateTopUndoItems(undoStackOutputExport.UndoItems.Count,
                                                                        summaryString,
                                                                        null,
                                                                        null);

                            IUndoItem undoObject = undoStackOutputExport.UndoItems.Remove(0);
                            //rollback and exception with only one undo object otherwise nested transactions can end up causing issues with the query logging
                            undoStackExport.Push(undoObject);
                        }

                        //Prevent any disposal on these because they are the source for more undo items.
                        undoStackOutputImport.Clear();
                        // The output stacks are emptied after their items have been moved, leaving
                        // the moved items to the aggregate stacks that still reference them.
                        undoStackOutputExport.Clear();

                        // The loader object count is summed over all successful sources, for the
                        // optional properties-imported line in the summary.
                        totalLoaderObjectsCount = totalLoaderObjectsCount + sequenceLoader.BasicTypeLoaderObjectCount;
                        // Each successful source adds its evaluated location on its own line under
                        // the source path heading.
                        testFilesAndSequenceFilesImported = testFilesAndSequenceFilesImported + source.GetValString("Options.CommonOptions.Source.Location", 0).EvaluateString(mSequenceContext) + Environment.NewLine;
                    }
                    catch (Exception ex)
                    {
                        // The failing source's partial changes are merged and undone right away.
                        // Changes from earlier sources are undone after the loop, because
                        // exceptionCaught is now true.
                        exceptionCaught = true;
                        string errorMessage;

                        //rollback all undo items
                        if (undoStackOutputImport != null && undoStackOutputImport.UndoItems.Count > 0)
                        {
                            // The null checks cover a failure before EntryPoints.Import assigned
                            // the output stacks.
                            undoStackOutputImport.AggregateTopUndoItems(undoStackOutputImport.UndoItems.Count,
                                                                        "",
                                                                        null,
                                                                        null);
                            IUndoItem undoObject = undoStackOutputImport.UndoItems.Remove(0);
                            undoObject.Undo();
                        }

                        if (undoStackOutputExport != null && undoStackOutputExport.UndoItems.Count > 0)
                        {
                            undoStackOutputExport.AggregateTopUndoItems(undoStackOutputExport.UndoItems.Count,
                                                                        "",
                                                                        null,
                                                                        null);
                            IUndoItem undoObject = undoStackOutputExport.UndoItems.Remove(0);
                            undoObject.Undo();
                        }

						// The message is built from the exception together with the failing
						// source's index and the sources array.
						errorMessage = PropertyLoaderUtil.GetErrorMessageForImportAndExport(ex,index,rootPropertyObject);
						TSMessageBox.Show(mSequenceContext.Engine, errorMessage, mSequenceContext.Engine.RString(ImportExportToolSectionName, "ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // Leaving the loop means sources after the failing one are never imported,
                        // so there is nothing of theirs to roll back.
                        break;
                    }
                }
            }

            //handle when not atleast one source is enabled
            if (!atleastOneSourceEnabled)
            {
                // The message is shown only when every source was disabled. Nothing was imported,
                // so no summary is shown and there are no undo items.
                object format;
                string noSourcesMessage = mSequenceContext.Engine.GetResourceString("PROPERTY_LOADER", "NO_SOURCE_CONFIGURED", Type.Missing, out format);
                TSMessageBox.Show(mSequenceContext.Engine, noSourcesMessage, mSequenceContext.Engine.RString(ImportExportToolSectionName, "ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }

            #region Show import summary
            // After a full success, the summary is shown and the aggregated undo items are posted
            // to the editor. After a failure, everything collected is undone instead.
            if (!exceptionCaught)
            {
                // With no successful location text, only the heading and a blank line are written.
                if (!MiscUtil.IsEmpty(testFilesAndSequenceFilesImported))
                {
                    importSummary = importSummary + mSequenceContext.Engine.RString(ImportExportToolSectionName, "SOURCE_PATH_SUMMARY") + SpaceString + testFilesAndSequenceFilesImported + Environment.NewLine;
                }
                else
                {
                    importSummary = importSummary + mSequenceContext.Engine.RString(ImportExportToolSectionName, "SOURCE_PATH_SUMMARY") + Environment.NewLine + Environment.NewLine; 
                }

                //add the total number of properties imported also to the details to be shown to the user only if atleast
                // one plugin used is a legacy plugin
                if (legacyPluginsPresent && !mImportPropertySource.OnlyLegacyPluginsUsed)
                {
                    // The count line appears only if some source used a plugin without its own
                    // summary and the import source object reports OnlyLegacyPluginsUsed as false.
                    importSummary = importSummary + mSequenceContext.Engine.RString(ImportExportToolSectionName, "NUM_PROPERTIES") + SpaceString + totalLoaderObjectsCount.ToString();
                }

                // For example, with sources A (summary plugin) and B (other plugin), only A gets a
                // bracketed name header followed by its load log.
                for (int index = 0; index < count; index++)
                {
                    if (isInternalList[index])
                    {
                        importSummary = importSummary + Environment.NewLine;
                        importSummary = importSummary + "[" + rootPropertyObject.GetPropertyObjectByOffset(index,0).Name + "]:";
                        importSummary = importSummary + Environment.NewLine;
                        importSummary = importSummary + loadLogList[index];
                    }

                }
                //show the summary
                TSMessageBox.Show(mSequenceContext.Engine, importSummary, mSequenceContext.Engine.RString(ImportExportToolSectionName, "IMPORT_SUMMARY"), MessageBoxButtons.OK, MessageBoxIcon.Information);

                // Post the undo item to the UI thread so it gets placed on the main undo stack.
                // Collapse undo stack so that we hide the details
                if (undoStackImport.UndoItems.Count > 0)
                {
                    // All per-source items are merged into a single entry, so one undo in the
                    // editor reverts the whole import.
                    undoStackImport.AggregateTopUndoItems(undoStackImport.UndoItems.Count,
                                                          "",
                                                          null,
                                                          null);

                    IUndoItem undoObject = undoStackImport.UndoItems.Remove(0);
                    // Posting a data-modified UI message carrying the undo item places it on the
                    // editor's undo stack.
                    mSequenceContext.Engine.PostUIMessage(mSequenceContext.Execution, mSequenceContext.Thread, UIMessageCodes.UIMsg_DataModified, 0.0, "", undoObject, true);
                }

                if (undoStackExport.UndoItems.Count > 0)
                {
                    undoStackExport.AggregateTopUndoItems(undoStackExport.UndoItems.Count, 
                                                          "", 
                                                          null, 
                                                          null);

                    IUndoItem undoObject = undoStackExport.UndoItems.Remove(0);
                    //post to the UI thread
                    mSequenceContext.Engine.PostUIMessage(mSequenceContext.Execution, mSequenceContext.Thread, UIMessageCodes.UIMsg_DataModified, 0.0, "", undoObject, true);
                }
            }
            else //undo whatever has gone among the various sources
            {
                // A failed run reverts every earlier source's changes that were collected on the
                // aggregate stacks, so the file is left as it was before the click.
                if (undoStackImport.UndoItems.Count > 0)
                {
                    undoStackImport.AggregateTopUndoItems(undoStackImport.UndoItems.Count, 
                                                          "", 
                                                          null, 
                                                          null);
                    IUndoItem undoObject = undoStackImport.UndoItems.Remove(0);
                    undoObject.Undo();
                }
                if (undoStackExport.UndoItems.Count > 0)
                {
                    undoStackExport.AggregateTopUndoItems(undoStackExport.UndoItems.Count, 
                                                          "", 
                                                          null, 
                                                          null);
                    IUndoItem undoObject = undoStackExport.UndoItems.Remove(0);
                    undoObject.Undo();
                }
            }

            #endregion
        }

        /// <summary>
        /// Method that performs the export operation
        /// </summary>
        private void CallExport()
        {
            // The property selector is refreshed and, for plugins that need no selector, every
            // visible property is selected before the export reads the group properties.
            SelectPropertiesAllowedByPluginIfAny();

            string exportSummary = string.Empty;
            int groupCount = 0;
            int loaderObjectCount = 0;
            bool exceptionCaught = false;
            string loadLog = "";
            bool showPackagedPluginsError = false;

            try
            {
                // The plugin is queried only to choose between the counts summary and the plugin's
                // own load log.
                CPropertyLoaderContext propertyLoaderContext = new CPropertyLoaderContext(mSequenceContext, true, mExportPropertySource.CommonOptionObject, Operation.Export);
                propertyLoaderContext.TargetSequenceFile = mSequenceFile;
                IPropertyLoaderPlugin propertyLoaderPlugin = EntryPointsForStepSettingsPane.GetPlugins(mSequenceContext).GetPropertyLoaderPluginForPluginId(mExportPropertySource.PluginId);
                if (propertyLoaderPlugin != null)
                {
                    COverrideOptions overrideOptions = new COverrideOptions();
                    propertyLoaderPlugin.GetOverrideOption(propertyLoaderContext, overrideOptions);
                    // A plugin that overrides the summary gets its load log printed instead of the
                    // group and property counts.
                    if (overrideOptions.OverrideImportExportSummary)
                    {
                        showPackagedPluginsError = true;
                    }
                }

                CExportOptions exportOptions = new CExportOptions(mExportPropertySource.CommonOptionObject, mExportPropertySource.PluginSpecificObject);
                // Paths are evaluated as expressions, and the sequence comes from the export
                // selector's current sequence. Aliases are taken from the selector cache through
                // GetAliasNames.
                CSequenceFileLoader sequenceLoader = EntryPoints.Export(mSequenceContext, mExportPropertySource.SourcePath.EvaluateString(mSequenceContext), mExportPropertySource.AliasPath.EvaluateString(mSequenceContext), mExportPropertySource.PluginId, mExportPropertySource.PluginName, mExportPropertySource.PluginFormat, exportOptions, mExportPropertySource.PluginSpecificObject, mSequenceFile, mExportTabs.PropertySelector.PropertySelector.CurrentSequence.EvaluateString(mSequenceContext), mExportPropertySource.GroupProperties, GetAliasNames(propertyLoaderContext),mExportPropertySource.UseAlias,out loadLog);

                // Group and property counts are read from the loader, for the default summary
                // format.
                groupCount = sequenceLoader.PropertyLoaderGroups.Count;
                loaderObjectCount = sequenceLoader.BasicTypeLoaderObjectCount;

				exportSummary = mSequenceContext.Engine.RString(ImportExportToolSectionName, "SEQUENCE_FILE") + SpaceString;
                if(MiscUtil.IsEmpty(mSequenceContext.SequenceFile.Path))
                {
                    exportSummary = exportSummary + mSequenceContext.SequenceFile.AsPropertyObjectFile().DisplayName + Environment.NewLine;
                }
                else
                { 
                    exportSummary = exportSummary + mSequenceContext.SequenceFile.Path + Environment.NewLine;
                }
                exportSummary = exportSummary + Environment.NewLine;

                // The sequence line of the export summary always names all sequences.
                exportSummary = exportSummary + mSequenceContext.Engine.RString(ImportExportToolSectionName, "SEQUENCE") + SpaceString + "<All Sequences>" + Environment.NewLine + Environment.NewLine;
                
                if (!MiscUtil.IsEmpty(mExportPropertySource.SourcePath))
                {
                    exportSummary = exportSummary + mSequenceContext.Engine.RString(ImportExportToolSectionName, "SOURCE_PATH_SUMMARY") + SpaceString + mExportPropertySource.SourcePath.EvaluateString(mSequenceContext) + Environment.NewLine;
                }
                else
                {
                    exportSummary = exportSummary + mSequenceContext.Engine.RString(ImportExportToolSectionName, "SOURCE_PATH_SUMMARY") + Environment.NewLine;
                }
            }
            catch (Exception ex)
            {
                exceptionCaught = true;
				// Any failure shows only the exception message. Unlike import, no undo handling is
				// done here.
				TSMessageBox.Show(mSequenceContext.Engine, ex.Message, mSequenceContext.Engine.RString(ImportExportToolSectionName, "ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            if (!exceptionCaught)
            {
                exportSummary = exportSummary + Environment.NewLine;
                // The summary ends either with group and property counts or with the plugin's load
                // log.
                if (!showPackagedPluginsError)
                {
                    exportSummary = exportSummary + mSequenceContext.Engine.RString(ImportExportToolSectionName, "NUM_GROUPS") + SpaceString + groupCount.ToString() + Environment.NewLine + Environment.NewLine; 
                    exportSummary = exportSummary + mSequenceContext.Engine.RString(ImportExportToolSectionName, "NUM_PROPERTIES") + SpaceString + loaderObjectCount.ToString();
                }
                else
                {
                    exportSummary += loadLog;
                }
                TSMessageBox.Show(mSequenceContext.Engine, exportSummary, mSequenceContext.Engine.RString(ImportExportToolSectionName, "EXPORT_SUMMARY"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Brings the export selector up to date and, when the chosen export plugin reports that it
        /// needs no property selector, selects every visible property in it.
        /// </summary>
        private void SelectPropertiesAllowedByPluginIfAny()
        {
            InitializeExportPropertySelector(); //update property selector tree
            string pluginId = mExportPropertySource.PluginId;
            //check if the plugin chosen needs all properties by default to be selected
            if (!string.IsNullOrEmpty(pluginId))
            {
                PropertyLoaderContext propertyLoaderContext = new CPropertyLoaderContext(mSequenceContext, true, mImportPropertySource.CommonOptions, Operation.Import);
                COverrideOptions overrideOptions = null;
                overrideOptions = OverrideOptionsManager.GetOverrideOptionsForPluginId(pluginId, propertyLoaderContext);

                if (overrideOptions != null && !overrideOptions.RequiresPropertySelector)
                {
                    // With no selector page shown for such a plugin, selecting everything keeps
                    // the export from running with a partial selection left over from earlier.
                    mExportTabs.PropertySelector.PropertySelector.SelectAllVisibleProperties();
                }
            }
        }

        private CAliasNames GetAliasNames(PropertyLoaderContext propertyLoaderContext)
        {           
            // An empty alias set is returned when any part of the selector chain is missing.
            CAliasNames aliasNames = new CAliasNames(propertyLoaderContext);
            // The checks cover the case where the selector chain has not been fully built, so no
            // alias dictionary exists to read.
            if (mExportTabs.PropertySelector == null || mExportTabs.PropertySelector.PropertySelector == null ||
                mExportTabs.PropertySelector.PropertySelector.VariablesViewControl == null)
                return aliasNames;

            //we are copying only the aliases which has an assigned name,so that user can disable alias if he wants.
            Dictionary<string, string> aliasMap = mExportTabs.PropertySelector.PropertySelector.VariablesViewControl.mCache.AliasObjects;
            foreach (KeyValuePair<string, string> pair in aliasMap)
            {
                if (!string.IsNullOrEmpty(pair.Key) && !string.IsNullOrEmpty(pair.Value))
                {
                    string variableName = pair.Key;
                    // Quoted indexers are turned into bare ones. For example, the key
                    // Locals.Arr["a"] is inserted as Locals.Arr[a].
                    variableName = variableName.Replace("[\"", "[");
                    variableName = variableName.Replace("\"]", "]");
                    aliasNames.Insert(variableName, pair.Value);
                }
            }
            return aliasNames;
        }

        /// <summary>
        /// checks whether the current situation warrants an init() of the property selector tab (because a previous initialization may not be valid anymore. )
        /// </summary>
        private bool IsPropertySelectorInitRequired(PropertySelectorOperation operation)
        {
            //if import
            if (operation == PropertySelectorOperation.Import)
            {
                // Each input that shapes the import selector is compared with the snapshot stored
                // on that tab at its last initialization, and the first difference returns true.
                // String comparisons ignore case.
                int index = mImportPropertySource.SelectedSourceIndex;
                if (!MiscUtil.StringEqualsIgnoreCase(mImportTabs[index].PreviousSourceID, mImportPropertySource.SourceId))
                    return true;

                if (!MiscUtil.StringEqualsIgnoreCase(mImportTabs[index].PreviousPluginID, mImportPropertySource.PluginId))
                    return true;

                if (!MiscUtil.StringEqualsIgnoreCase(mImportTabs[index].PreviousSourcePath, mImportPropertySource.SourcePath))
                    return true;

                if (!MiscUtil.StringEqualsIgnoreCase(mImportTabs[index].PreviousAliasPath, mImportPropertySource.AliasPath))
                    return true;

                if (mImportTabs[index].PreviousUseAlias != mImportPropertySource.UseAlias)
                    return true;

                if (!MiscUtil.StringEqualsIgnoreCase(mImportTabs[index].PreviousSequence, mImportPropertySource.SelectedSequence))
                    return true;

                if (!MiscUtil.StringEqualsIgnoreCase(mImportTabs[index].PreviousStepUniqueID, mImportPropertySource.StepUniqueId))
                    return true;

                if (mImportTabs[index].PreviousImportAll != mImportPropertySource.AllPropertiesToBeImported)
                    return true;

                // A plugin change counts as dirty even if the plugin id is unchanged by the time
                // of the check.
                if (mImportTabs[index].PluginChangedAfterRefreshPropertySelector)
                    return true;
            }
            else if (operation == PropertySelectorOperation.Export) //if export
            {
                if (!MiscUtil.StringEqualsIgnoreCase(mExportTabs.PreviousSourceID, mExportPropertySource.SourceId))
                    return true;

                if (!MiscUtil.StringEqualsIgnoreCase(mExportTabs.PreviousPluginID, mExportPropertySource.PluginId))
                    return true;

                if (!MiscUtil.StringEqualsIgnoreCase(mExportTabs.PreviousSourcePath, mExportPropertySource.SourcePath))
                    return true;

                if (mExportTabs.PreviousUseAlias != mExportPropertySource.UseAlias)
                    return true;

                if (!MiscUtil.StringEqualsIgnoreCase(mExportTabs.PreviousAliasPath, mExportPropertySource.AliasPath))
                    return true;

                if (!MiscUtil.StringEqualsIgnoreCase(mExportTabs.PreviousStepUniqueID, mExportPropertySource.StepUniqueId))
                    return true;

                if (mExportTabs.PluginChangedAfterRefreshPropertySelector)
                    return true;
            }

            // Returns false when every compared input matches its snapshot and no plugin change is
            // pending, so the selector keeps its current state.
            return false;
        }

        /// <summary>
        /// This method initializes the import property selector. This checks if explicit initialization is necessary for dirty checking as 
        /// well , then intializes it.
        /// </summary>
        private void InitializeImportPropertySelector(int selectedIndex)
        {
            // if (dirty) DirtyActions --> update the group properties panel if the import view source has changed.
            if (IsPropertySelectorInitRequired(PropertySelectorOperation.Import))
            {
                // The snapshot is refreshed before the selector is rebuilt, so the next dirty
                // check compares against exactly what this initialization used.
                mImportTabs[selectedIndex].PreviousSourceID = mImportPropertySource.SourceId;
                mImportTabs[selectedIndex].PreviousPluginID = mImportPropertySource.PluginId;
                mImportTabs[selectedIndex].PreviousSourcePath = mImportPropertySource.SourcePath;
                mImportTabs[selectedIndex].PreviousAliasPath = mImportPropertySource.AliasPath;
                mImportTabs[selectedIndex].PreviousUseAlias = mImportPropertySource.UseAlias;
                mImportTabs[selectedIndex].PreviousSequence = mImportPropertySource.SelectedSequence;
                mImportTabs[selectedIndex].PreviousStepUniqueID = mImportPropertySource.StepUniqueId;
                mImportTabs[selectedIndex].PreviousImportAll = mImportPropertySource.AllPropertiesToBeImported;
                // Clearing the flag here means a plugin change forces only one rebuild.
                mImportTabs[selectedIndex].PluginChangedAfterRefreshPropertySelector = false;

                //update context , in case the variables or sequence objects changed (temp files)
                mImportTabs[selectedIndex].PropertySelector.InitializePropertySelector(PropertySelectorOperation.Import,
                           mSequenceFile
                         , mSequenceContext
                         , mImportPropertySource.SelectedSequence.EvaluateString(mSequenceContext)
                         , mImportPropertySource.SourceId
                         , mImportPropertySource.PluginId
                         , mImportPropertySource.SourcePath.EvaluateString(mSequenceContext)
                         , mImportPropertySource.AliasPath.EvaluateString(mSequenceContext)
                         , mImportPropertySource.UseAlias
                         , mImportPropertySource.StepUniqueId
                         , !mImportPropertySource.AllPropertiesToBeImported
                         , mImportPropertySource.GroupDetails);
            }

            // These two assignments run whether or not the selector was rebuilt, so the selector
            // always points at the current source object and its plugin-specific options.
            PropertyObject allSources = mImportPropertySource.GetAllSources();
            PropertyObject source = allSources.GetPropertyObjectByOffset(selectedIndex, 0);

            // The source is looked up by the given index in the full sources array, with the
            // plugin-specific subtree under Options.
            mImportTabs[selectedIndex].PropertySelector.PluginSpecificObject = source.GetPropertyObject("Options.PluginSpecific", 0);
            mImportTabs[selectedIndex].PropertySelector.PropertyLoaderSourceObject = source;
        }

        /// <summary>
        /// This method initializes the export property selector. This checks if explicit initialization is necessary for dirty checking as 
        /// well , then intializes it.
        /// </summary>
        private void InitializeExportPropertySelector()
        {
            // if (dirty) DirtyActions --> update the group properties panel if the export view source has changed.
            if (IsPropertySelectorInitRequired(PropertySelectorOperation.Export))
            {
                // The export snapshot covers one field fewer than import, since the export
                // selector always uses all sequences.
                mExportTabs.PreviousSourceID = mExportPropertySource.SourceId;
                mExportTabs.PreviousPluginID = mExportPropertySource.PluginId;
                mExportTabs.PreviousSourcePath = mExportPropertySource.SourcePath;
                mExportTabs.PreviousAliasPath = mExportPropertySource.AliasPath;
                mExportTabs.PreviousUseAlias = mExportPropertySource.UseAlias;
                mExportTabs.PreviousStepUniqueID = mExportPropertySource.StepUniqueId;
                mExportTabs.PluginChangedAfterRefreshPropertySelector = false;
                // The current alias map is passed on, so aliases entered in the selector remain
                // after the rebuild.
                Dictionary<string, string> aliasObjects = mExportTabs?.PropertySelector?.PropertySelector?.VariablesViewControl?.mCache?.AliasObjects;
                //update context , in case the variables or sequence objects changed (temp files)
                mExportTabs.PropertySelector.InitializePropertySelector(PropertySelectorOperation.Export,
                          mSequenceFile
                        , mSequenceContext
                        , "\"<All Sequences>\""
                        , mExportPropertySource.SourceId
                        , mExportPropertySource.PluginId
                        , mExportPropertySource.SourcePath.EvaluateString(mSequenceContext)
                        , mExportPropertySource.AliasPath.EvaluateString(mSequenceContext)
                        , mExportPropertySource.UseAlias
                        , mExportPropertySource.StepUniqueId
                        , mExportPropertySource.GroupDetails
                        , aliasObjects);
            }
            // Like import, the plugin-specific object and the source object are reassigned on
            // every call, rebuilt or not.
            mExportTabs.PropertySelector.PluginSpecificObject = mExportPropertySource.PluginSpecificObject;
            mExportTabs.PropertySelector.PropertyLoaderSourceObject = mExportPropertySource.GetPropertySource();
        }


        /// <summary>
        /// This method is the handler for the PreviewAll button click event. It gathers the information to do a import preview of all import sources
        /// that need to be imported.
        /// </summary>
        private void mPreviewAllButton_Click(object sender, EventArgs e)
        {
            // Only enabled sources are previewed, each wrapped in an ImportPreviewSourceInfo built
            // with the current context.
            List<ImportPreviewSourceInfo> sourceInfoList = new List<ImportPreviewSourceInfo>();
            try
            {
                PropertyObject allSources = mImportPropertySource.GetAllSources();

                int length = allSources.GetNumElements();
                for (int index = 0; index < length; index++)
                {
                    PropertyObject source = allSources.GetPropertyObjectByOffset(index, 0);
                    bool enabled = source.GetValBoolean("Enabled", 0);
                    if (enabled)
                    {
                        ImportPreviewSourceInfo sourceInfo = new ImportPreviewSourceInfo(source, mSequenceContext);
                        sourceInfoList.Add(sourceInfo);
                    }
                }
                // The whole list is previewed in one call. Any exception is shown with the preview
                // UI's error caption instead of reaching the caller.
                EntryPointsForStepSettingsPane.ImportPreview(sourceInfoList, mSequenceContext);
            }
            catch (Exception exception)
            {
                object format;
                var errorCaption = mSequenceContext.Engine.GetResourceString("IMPORT_PREVIEW_UI", "ERROR_CAPTION", Type.Missing, out format);

                TSMessageBox.Show(mSequenceContext.Engine, exception.Message, errorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
            finally
            {
                // Every info object is disposed in finally, so they are released whether the
                // preview succeeded or threw.
                for (int index = sourceInfoList.Count, current  = 0; current < index; current++)
                {
                    sourceInfoList[current].Dispose();
                }
                sourceInfoList.Clear();
            }
         }
        #endregion

        void mTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            // F2 starts a label edit on the selected node, and mTreeView_BeforeLabelEdit then
            // cancels it for the two roots.
            if (e.KeyCode == Keys.F2)
            {
                mTreeView.SelectedNode.BeginEdit();
            }
        }

        void ImportExportTool_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Both property sources are copied into the settings object first, so SaveSettings at
            // the end writes the current import and export configuration.
            ImportExportToolSettingsFile.Instance.PropertySourceImportObject = mImportPropertySource.GetAllSources();
            ImportExportToolSettingsFile.Instance.PropertySourceExportObject = mExportPropertySource.GetPropertySource();
            
            //updating form/control size properties before saving
            ImportExportToolSettingsFile.Instance.AppSize = Size;
            // The form size and the tree/tab splitter distance are stored for the next opening;
            // the constructor reads them back.
            ImportExportToolSettingsFile.Instance.SplitterDistance = mSplitContainer.SplitterDistance;
            if (mExportTabs != null)
            {
                // Aliases are saved only if the export tab was ever opened, because that is where
                // the alias dictionary lives.
                ImportExportToolSettingsFile.Instance.AliasNameObject = CreateAliasObject(mExportTabs.PropertySelector.PropertySelector.VariablesViewControl.mCache.AliasObjects);
            }

            //figure out the dockimports property selector splitter distance and save it in settings file
            if (mImportTabs[ImportSelectedIndex] != null)
            {
                
                // Only the selector splitter of the currently selected import source is saved, and
                // it is applied to every import selector at the next opening.
                ImportExportToolSettingsFile.Instance.ImportPropertySelectorSplitterDistance = mImportTabs[ImportSelectedIndex].PropertySelector.SplitterDistance;
                ImportExportToolSettingsFile.Instance.ImportPropertySelectorSplitContainerSize = mImportTabs[ImportSelectedIndex].PropertySelector.SplitterSize;
                mImportTabs[ImportSelectedIndex].OptionsUserControl.SaveSettings();
            }
            if (mExportTabs != null)

            //figure out the dockexports property selector splitter distance and save it in settings file
            {
                ImportExportToolSettingsFile.Instance.ExportPropertySelectorSplitterDistance = mExportTabs.PropertySelector.SplitterDistance;
                ImportExportToolSettingsFile.Instance.ExportPropertySelectorSplitContainerSize = mExportTabs.PropertySelector.SplitterSize;
                mExportTabs.OptionsUserControl.SaveSettings();
            }

           
            // The static event handler is detached from every created import tab and from the
            // export tab before closing.
            for (int i=mImportTabs.Count,index=0;index<i;index++)
            {
                if(mImportTabs[index]!=null)
                {
                    mImportTabs[index].OptionsUserControl.OptionsPanel.RemoveStaticEventHandler();
                }
            }
            if (mExportTabs != null)
            {
                mExportTabs.OptionsUserControl.OptionsPanel.RemoveStaticEventHandler();
            }
            // Writes everything gathered above to the settings file. This must come last so all
            // updated values are included.
            ImportExportToolSettingsFile.Instance.SaveSettings();
        }

        private PropertyObject CreateAliasObject(Dictionary<string, string> aliasObjects)
        {
            int counter = 0;
            // Builds an array container in which each element holds one PropertyLookUp / AliasName
            // pair, the shape that InitializeAliasInformation reads back.
            PropertyObject aliasNameObject = mSequenceContext.Engine.NewPropertyObject(PropertyValueTypes.PropValType_Container, true, "", 0);
            foreach (var kvp in aliasObjects)
            {
                // Entries with an empty alias name are skipped. For example, a map with three
                // keys, one of them unnamed, yields a two-element array.
                if (!string.IsNullOrEmpty(kvp.Value))
                {
                    PropertyObject aliasPropObj = mSequenceContext.Engine.NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0);
                    aliasPropObj.SetValString("PropertyLookUp", 5, kvp.Key);
                    aliasPropObj.SetValString("AliasName", 5, kvp.Value);
                    // The array grows by one before each insert, and counter tracks the next free
                    // offset, which stays equal to the element count.
                    aliasNameObject.SetNumElements(aliasNameObject.GetNumElements() + 1, 0);
                    aliasNameObject.SetPropertyObjectByOffset(counter, 0, aliasPropObj);
                    counter++;
                }
            }
            return aliasNameObject;
        }

        #region Static Methods

        /// <summary>
        /// This method displays this tool and passes in the reference to the Engine.
        /// </summary>
        /// <param name="context">The invoking sequence context</param>
        /// <param name="selectedSequenceFile">The invoking sequenceFile</param>
        /// <param name="selectedSequence">The invoking sequence</param>
        public static void LaunchImportExportTool(SequenceContext context, SequenceFile selectedSequenceFile, Sequence selectedSequence)
        {
            // All three arguments are required; a null one throws before any dialog or engine
            // notification starts.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (selectedSequenceFile == null)
            {
                throw new ArgumentNullException("selectedSequenceFile");
            }

            if (selectedSequence == null)
            {
                throw new ArgumentNullException("selectedSequence");
            }

            Engine engine = context.Engine;
            bool selectModeLessOperationPreference;
            // The engine is told a modal dialog is starting, and the matching end notification
            // runs in finally even if the dialog throws.
            int dialogId = engine.NotifyStartOfModalDialogEx(context, out selectModeLessOperationPreference);
            try
            {
                object standardStaticProperties;
                // The edit context on the selected sequence lives for the whole dialog and is
                // disposed when the dialog closes.
                using (var disposableStaticProperties = new DisposableStaticProperties(engine.NewEditContext(selectedSequence.AsPropertyObject(),null, out standardStaticProperties)))
                {
                    using (var importExportTool = new ImportExportTool(engine, selectedSequenceFile, selectedSequence))
                    {
                        // With no host main window handle, the dialog is shown unparented.
                        // Otherwise it is centered on the host window obtained for this dialog id.
                        if (context.Engine.AppMainHwnd == 0)
                        {
                            importExportTool.ShowDialog();
                        }
                        else
                        {
                            importExportTool.StartPosition = FormStartPosition.CenterParent;
                            // The native window only wraps the host handle, and it is released in
                            // finally after the dialog closes.
                            NativeWindow parentWindow = MiscHelper.GetWindowFromHost(dialogId);
                            try
                            {
                                importExportTool.ShowDialog(parentWindow);
                            }
                            finally
                            {
                                parentWindow.ReleaseHandle();
                            }
                        }
                    }
                }
            }
            finally
            {
                engine.NotifyEndOfModalDialog(dialogId);
            }
        }

        #endregion
        #region Private Fields
        
        /// <summary>
        /// Import String
        /// </summary>
        private const string Import = "Import";

        /// <summary>
        /// Export String
        /// </summary>
        private const string Export = "Export";

        #endregion

        #region Public Fields

        /// <summary>
        /// The section name in the resx file
        /// </summary>
        public const string ImportExportToolSectionName = "IMPORT_EXPORT_TOOL";
	
        #endregion

        #region Private Fields

        private SplitContainer mSplitContainer;
        private TSButton mRemoveButton;
        /// <summary>
        /// The tree has two roots, Import (children are sources in list order) and Export, built by
        /// InitTreeView and RefreshImportSourceList.
        /// </summary>
        private TreeView mTreeView;
        private TSButton mMoveUpButton;
        private TSButton mMoveDownButton;
        private TSButton mAddButton;
        private TSButton mCancelButton;
        private TSButton mImportExportButton;
        private TSButton mHelpButton;

        /// <summary>
        /// Container for all the controls placed in this tool
        /// </summary>
        private IContainer components;

        /// <summary>
        /// A reference to the translator object to translate information about TestStand data.
        /// </summary>
        private Translator mTranslator;

        /// <summary>
        /// A list containing the information about plugins
        /// </summary>
        private IList<PluginModuleInformation> mPluginsList;

        /// <summary>
        /// Reference to the error provider that displays the error information
        /// </summary>
        private ErrorProvider mErrorProvider;

        /// <summary>
        /// Captures the configuration and the properties of the import options
        /// </summary>
        private PropertySourceImport mImportPropertySource;

        /// <summary>
        /// Captures the configurations and properties of the export options
        /// </summary>
        private PropertySourceExport mExportPropertySource;

        /// <summary>
        /// Reference to the import node of the treeview
        /// </summary>
        private TreeNode mImportTreeNode;

        /// <summary>
        /// Reference to the export node of the treeview
        /// </summary>
        private TreeNode mExportTreeNode;

        /// <summary>
        /// Reference to the SequenceContext
        /// </summary>
        private SequenceContext mSequenceContext;
        /// <summary>
        /// Reference to the SequenceFileClass
        /// </summary>
        private SequenceFile mSequenceFile;
        private ToolTip mToolTip;

        /// <summary>
        /// Captures the import/export tool operation - stores whether the current instance is for import or export 
        /// </summary>
        private PropertySelectorOperation mOperation;
        /// <summary>
        /// Visible only in import mode, because export has no preview.
        /// </summary>
        private TSButton mPreviewAllButton;
        #endregion

        /// <summary>
        /// All the details that belong to a import driven UI
        /// </summary>
        class ImportTabControlInfo
        {
            /// <summary>
            /// Groups the controls of one import source's tab with the inputs its property selector
            /// was last initialized from.
            /// </summary>
            internal TabControl Tab;
            internal TabPage OptionsTabPage;
            internal TabPage PropertySelectorTabPage;
            internal ImportOptionsUserControl OptionsUserControl;
            internal PropertySelectorUndockedImportControl PropertySelector;
            /// <summary>
            /// Set when the source's plugin changes, and cleared after the next selector
            /// initialization; while true, IsPropertySelectorInitRequired reports dirty.
            /// </summary>
            internal bool PluginChangedAfterRefreshPropertySelector;

            /// <summary>
            /// The snapshot fields start empty, with the two flags true. The first dirty check of a
            /// new tab is therefore true whenever any current input differs from these defaults.
            /// </summary>
            internal string PreviousSourceID = String.Empty;
            internal string PreviousPluginID = String.Empty;
            internal string PreviousSourcePath = String.Empty;
            internal string PreviousAliasPath = String.Empty;
            internal bool PreviousUseAlias = true;
            internal string PreviousSequence = String.Empty;
            internal string PreviousStepUniqueID = String.Empty;
            internal bool PreviousImportAll = true;
        }

        class ExportTabControlInfo
        {
            /// <summary>
            /// Export counterpart of ImportTabControlInfo; only one instance exists, held in
            /// mExportTabs.
            /// </summary>
            internal TabControl Tab;
            internal TabPage OptionsTabPage;
            internal TabPage PropertySelectorTabPage;
            internal ExportOptionsUserControl OptionsUserControl;
            internal PropertySelectorUndockedExportControl PropertySelector;
            internal bool PluginChangedAfterRefreshPropertySelector;

            internal string PreviousSourceID = String.Empty;
            internal string PreviousPluginID = String.Empty;
            internal string PreviousSourcePath = string.Empty;
            internal string PreviousAliasPath = string.Empty;
            internal bool PreviousUseAlias = true;
            internal string PreviousSequence = string.Empty;
            internal string PreviousStepUniqueID = string.Empty;
        }
        #region Generic String

        /// <summary>
        /// Three spaces separate each summary label from its value.
        /// </summary>
        private const string SpaceString = "   ";

        #endregion

        #region Specific strings
        
        /// <summary>
        /// Null until the Export node is first selected. Code that reads it outside
        /// UpdateTabControls checks it for null first or is only reachable after export has been
        /// shown.
        /// </summary>
        private ExportTabControlInfo mExportTabs;

        /// <summary>
        /// Index i holds the tab info for import source i, or null until that source is first
        /// shown. Add, remove and move keep this alignment with the source list.
        /// </summary>
        List<ImportTabControlInfo> mImportTabs = new List<ImportTabControlInfo>();

        /// <summary>
        /// The import tab most recently made visible; its layout is what UpdateToolLayoutData
        /// captures.
        /// </summary>
        ImportTabControlInfo mCurrentImportTabInfo;

        /// <summary>
        /// Reads the index straight from the import property source, so it follows every
        /// SelectedSourceIndex assignment in the tree handlers.
        /// </summary>
        private int ImportSelectedIndex { get { return mImportPropertySource.SelectedSourceIndex; } }
        #endregion
	}
}
