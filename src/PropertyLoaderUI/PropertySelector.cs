/*
 * A user control that lets one Property Loader source's groups be chosen on the left and the
 * sequence file's variables be checked on the right, keeping each group's SelectedLookUpStrings in
 * step with the check boxes. The variables view asks IsSelectedInCurrentGroup for every check
 * mark, so the marks always show the group selected in the list box, and choosing another group
 * only re-reads check state. Initialize must run first, since it sets the engine, file, context
 * and groups every other method uses; for import, AddGroupsInSource then merges in the groups the
 * plug-in reads from the source. Each change to groups or selection raises WritePropertiesToSource
 * with the whole group list, and import selectors copy their filter, view and search into
 * PropertyLoaderSharedData. The mUpdating flag keeps handlers quiet while the code itself fills
 * the combo boxes and the list box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoader;
using NationalInstruments.TestStand.TSDotNetUIControls;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// The property selector of the Import/Export tool: the Property Loader groups of one source on the left, the sequence
    /// file's variables with check boxes (and, on export, their aliases) on the right, with a filter, a view and a search
    /// box above. Checking a property adds its lookup to the selected group; every change of the selection is handed to
    /// the owner through WritePropertiesToSource, to be written into the source's PropertyLoaderGroups.
    /// </summary>
    public class PropertySelector : UserControl
    {
        #region Private Fields

        /// <summary>
        /// First item of the sequence combo box; when it is chosen, the cache is loaded with a null
        /// sequence instead of one sequence's name.
        /// </summary>
        private const string AllSequences = "<All Sequences>";
        // The Precondition of a new group: NI_PropertyLoaderGroup's default, the group is always loaded.
        private const string DefaultPrecondition = "True";

        private Engine mEngine;
        private SequenceContext mSequenceContext;
        private SequenceFile mSequenceFile;
        private PropertySelectorOperation mOperation;
        /// <summary>
        /// Held as an expression, a quoted string literal such as "\"MainSequence\"", and stripped
        /// with StripEscapedString before it is compared or passed on.
        /// </summary>
        private string mCurrentSequence = "";
        private string mSourceId = "";
        private string mPluginId = "";
        private string mSourcePath = "";
        private string mAliasPath = "";
        private bool mUseAlias;
        /// <summary>
        /// Expression GetStepId evaluates on each step to build the Step["..."] part of lookups;
        /// empty means step names are used.
        /// </summary>
        private string mStepUniqueId = "";
        /// <summary>
        /// Item i of the groups list box always shows mGroups[i], because FillGroups rebuilds the
        /// list box from this list after every change.
        /// </summary>
        private readonly List<PropertyLoaderGroupDetails> mGroups = new List<PropertyLoaderGroupDetails>();
        /// <summary>
        /// Group created only because there was none to select; AddGroupsInSource drops it again if
        /// the source brings its own groups and nothing was checked in it.
        /// </summary>
        private PropertyLoaderGroupDetails mDefaultGroup;
        /// <summary>
        /// True while the code itself sets combo or text box values, so the change handlers skip
        /// their work and do not echo the change back.
        /// </summary>
        private bool mUpdating;

        private readonly SplitContainer mSplitContainer;
        private readonly ListBox mGroupsListBox;
        private readonly Button mAddGroupButton;
        private readonly Button mRemoveGroupButton;
        private readonly Label mSequenceLabel;
        private readonly ComboBox mSequenceComboBox;
        private readonly ComboBox mFilterComboBox;
        private readonly ComboBox mViewComboBox;
        private readonly TextBox mSearchTextBox;
        private readonly VariablesViewNet mVariablesView;

        #endregion

        #region Events

        /// <summary>
        /// Raised when the groups or the selected properties change, with the groups of the source.
        /// </summary>
        public event WritePropertiesToSourceEventHandler WritePropertiesToSource;

        /// <summary>
        /// Raised when another sequence is chosen (import), with the sequence as an expression.
        /// </summary>
        internal event SequenceChangedEventHandler SequenceChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the selector's controls.
        /// </summary>
        public PropertySelector()
        {
            mSequenceLabel = NewLabel("Sequence:");
            mSequenceComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160, Name = "SequenceComboBox" };
            mFilterComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 100, Name = "FilterComboBox" };
            mFilterComboBox.Items.AddRange(Enum.GetNames(typeof(VariablesViewFilter)));
            mViewComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 80, Name = "ViewComboBox" };
            mViewComboBox.Items.AddRange(Enum.GetNames(typeof(VariablesViewMode)));
            mSearchTextBox = new TextBox { Width = 160, Name = "SearchTextBox" };
            FlowLayoutPanel topPanel = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 30, WrapContents = false };
            topPanel.Controls.AddRange(new Control[] { mSequenceLabel, mSequenceComboBox, NewLabel("Filter:"), mFilterComboBox, NewLabel("View:"), mViewComboBox, NewLabel("Search:"), mSearchTextBox });

            mGroupsListBox = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false, Name = "GroupsListBox" };
            mAddGroupButton = new Button { Text = "Add Group", AutoSize = true, Name = "AddGroupButton" };
            mRemoveGroupButton = new Button { Text = "Remove Group", AutoSize = true, Name = "RemoveGroupButton" };
            FlowLayoutPanel groupButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32 };
            groupButtons.Controls.AddRange(new Control[] { mAddGroupButton, mRemoveGroupButton });

            mVariablesView = new VariablesViewNet { Dock = DockStyle.Fill, Name = "VariablesView" };
            mSplitContainer = new SplitContainer { Dock = DockStyle.Fill, Name = "SplitContainer" };
            mSplitContainer.Panel1.Controls.Add(mGroupsListBox);
            mSplitContainer.Panel1.Controls.Add(groupButtons);
            mSplitContainer.Panel2.Controls.Add(mVariablesView);
            // The Fill-docked split container is added before the Top-docked panel, so the panel
            // is docked first and the split container fills only the remaining space; Panel1 uses
            // the same order for the list and its Bottom button row.
            Controls.Add(mSplitContainer);
            Controls.Add(topPanel);

            // The view gets each item's check mark from this callback, so check state always comes
            // from the selected group rather than from the view.
            mVariablesView.mCache.CheckStateProvider = IsSelectedInCurrentGroup;
            mVariablesView.ItemCheckChanged += VariablesView_ItemCheckChanged;
            // Choosing a group only re-reads check marks: no reload of variables and nothing is
            // written to the source.
            mGroupsListBox.SelectedIndexChanged += (sender, e) => RefreshPropertySelector(false, false);
            mAddGroupButton.Click += AddGroupButton_Click;
            mRemoveGroupButton.Click += RemoveGroupButton_Click;
            mSequenceComboBox.SelectedIndexChanged += SequenceComboBox_SelectedIndexChanged;
            mFilterComboBox.SelectedIndexChanged += FilterOrView_Changed;
            mViewComboBox.SelectedIndexChanged += FilterOrView_Changed;
            mSearchTextBox.TextChanged += SearchTextBox_TextChanged;
            // Puts the cache's starting filter and view in the combo boxes under mUpdating, so
            // FilterOrView_Changed does not run for them.
            SetFilterViewTextBox();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The variables view with the check boxes and aliases.
        /// </summary>
        public VariablesViewNet VariablesViewControl
        {
            get { return mVariablesView; }
        }

        /// <summary>
        /// The sequence whose variables are shown, as the expression the selector was given.
        /// </summary>
        public string CurrentSequence
        {
            get { return mCurrentSequence; }
        }

        /// <summary>
        /// Expression that gives a step's unique id in lookups (the source's StepUniqueIdLookup); setting it shows the
        /// steps under their new ids.
        /// </summary>
        public string StepUniqueID
        {
            get { return mStepUniqueId; }
            set
            {
                // Null becomes "" so that GetStepId falls back to step names.
                mStepUniqueId = value ?? "";
                // Reloads, because every step lookup depends on the id expression.
                RefreshPropertySelector(true, false);
            }
        }

        /// <summary>The split container of groups and variables.</summary>
        internal SplitContainer SplitContainer
        {
            get { return mSplitContainer; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Shows the selector for a source: its groups and the variables of the sequence file.
        /// </summary>
        internal void Initialize(PropertySelectorOperation operation, SequenceFile sequenceFile, SequenceContext sequenceContext,
            string currentSequence, string sourceId, string pluginId, string sourcePath, string aliasPath, bool useAlias, string stepUniqueId,
            bool selectionEnabled, List<PropertyLoaderGroupDetails> groups, Dictionary<string, string> aliasObjects)
        {
            // The sequence context must not be null; its engine is used for globals and for
            // evaluating step ids.
            mEngine = sequenceContext.Engine;
            mOperation = operation;
            mSequenceFile = sequenceFile;
            mSequenceContext = sequenceContext;
            mCurrentSequence = currentSequence ?? "";
            mSourceId = sourceId ?? "";
            mPluginId = pluginId ?? "";
            mSourcePath = sourcePath ?? "";
            mAliasPath = aliasPath ?? "";
            mUseAlias = useAlias;
            mStepUniqueId = stepUniqueId ?? "";
            mGroups.Clear();
            // The caller's group objects themselves are kept, so selection changes made here show
            // up in the caller's objects as well.
            mGroups.AddRange(groups ?? new List<PropertyLoaderGroupDetails>());
            mDefaultGroup = null;
            // Copies the given aliases into the cache's dictionary, skipping the copy when it is
            // that very dictionary.
            if (aliasObjects != null && aliasObjects != mVariablesView.mCache.AliasObjects)
            {
                foreach (KeyValuePair<string, string> pair in aliasObjects)
                {
                    mVariablesView.mCache.AliasObjects[pair.Key] = pair.Value;
                }
            }
            // Aliases only matter when exporting, so the column only shows then.
            mVariablesView.ShowAliasColumn = operation == PropertySelectorOperation.Export;
            mVariablesView.Enabled = selectionEnabled;
            // Only import lets the user pick a sequence.
            mSequenceComboBox.Enabled = operation == PropertySelectorOperation.Import;
            FillSequences();
            // An export source with no groups gets "Group 1" at once, so checking a property has a
            // group to go into; import waits for AddGroupsInSource.
            if (mGroups.Count == 0 && operation == PropertySelectorOperation.Export)
            {
                mDefaultGroup = AddGroup();
            }
            // With no groups, FillGroups clamps index 0 to -1, leaving nothing selected.
            FillGroups(0);
            RefreshPropertySelector(true, false);
        }

        /// <summary>
        /// Adds the groups of the import source, as its plug-in reads them, to the groups shown, with every property of
        /// each group in the source. When the source can't be read (no file yet), only the groups the source holds are shown.
        /// </summary>
        /// <param name="source">The source (an element of the Property Loader sources).</param>
        /// <param name="pluginSpecificObject">The plug-in specific options of the source.</param>
        internal void AddGroupsInSource(PropertyObject source, PropertyObject pluginSpecificObject)
        {
            List<ImportPropertyItemInSouce> items = null;
            List<PropertySourceGroupInSouce> groupsInSource = null;
            // Any failure reading the source is swallowed; the lists stay as the call left them
            // and only the groups already known are shown.
            try
            {
                PropertyObject commonOptions = source.GetPropertyObject("Options.CommonOptions", 0);
                ImportOptions options = EntryPointsForStepSettingsPane.GetImportOptions(mStepUniqueId, false, false,
                    (int)commonOptions.GetValNumber("PropertiesMissingInSourceAction", 0), (int)commonOptions.GetValNumber("PropertiesMissingInDestinationAction", 0),
                    StringUtility.StripEscapedString(mCurrentSequence));
                PropertyLoaderContext context = EntryPointsForStepSettingsPane.CreatePropertyLoaderContext(mSequenceContext, mSourcePath, mAliasPath,
                    Operation.Import, options, mSequenceFile, true, mUseAlias);
                EntryPointsForStepSettingsPane.GetImportPropertyItems(mPluginId, context, pluginSpecificObject, source, out items, out groupsInSource);
            }
            catch (Exception)
            {
            }
            // Example: the source could not be read, "Group 1" was made up and nothing was checked
            // in it; once the source yields its own groups, "Group 1" is removed.
            if (groupsInSource != null && groupsInSource.Count > 0 && mDefaultGroup != null && mDefaultGroup.SelectedLookUpStrings.Count == 0)
            {
                // The group made up while the source could not be read gives way to the source's groups.
                mGroups.Remove(mDefaultGroup);
                mDefaultGroup = null;
            }
            foreach (PropertySourceGroupInSouce groupInSource in groupsInSource ?? new List<PropertySourceGroupInSouce>())
            {
                // Groups are matched by id ignoring case; an existing group keeps its own name,
                // description and precondition, and only unknown ids get a new group.
                PropertyLoaderGroupDetails group = mGroups.FirstOrDefault(g => string.Equals(g.Id, groupInSource.ID, StringComparison.OrdinalIgnoreCase));
                if (group == null)
                {
                    group = new PropertyLoaderGroupDetails(groupInSource.ID, groupInSource.Name, groupInSource.Description, DefaultPrecondition);
                    mGroups.Add(group);
                }
                // Each item of the group adds its lookup to AllLookUpStrings once; duplicates are
                // skipped.
                foreach (ImportPropertyItemInSouce item in items.Where(i => string.Equals(i.GroupId, groupInSource.ID, StringComparison.OrdinalIgnoreCase)))
                {
                    string lookup = GetLookup(item);
                    if (!group.AllLookUpStrings.Contains(lookup))
                    {
                        group.AllLookUpStrings.Add(lookup);
                    }
                }
            }
            // Keeps at least one group, so checking always has a target.
            if (mGroups.Count == 0)
            {
                mDefaultGroup = AddGroup();
            }
            // Keeps the current selection; -1 becomes 0, and FillGroups clamps an index that is
            // now past the end.
            FillGroups(Math.Max(mGroupsListBox.SelectedIndex, 0));
        }

        /// <summary>
        /// Shows or hides the choice of the sequence.
        /// </summary>
        internal void ShowSequenceSelection(bool show)
        {
            mSequenceLabel.Visible = show;
            mSequenceComboBox.Visible = show;
        }

        /// <summary>
        /// Shows the variables again.
        /// </summary>
        /// <param name="reloadVariables">True to read the sequence file's variables again.</param>
        /// <param name="writeProperties">True to hand the selection to the owner afterwards.</param>
        public void RefreshPropertySelector(bool reloadVariables, bool writeProperties)
        {
            if (reloadVariables)
            {
                string sequence = StringUtility.StripEscapedString(mCurrentSequence);
                // Reads station globals, the sequence file and one sequence (or all of them when
                // <All Sequences> is chosen), naming steps through GetStepId.
                mVariablesView.mCache.Load(mEngine != null ? mEngine.Globals : null, mSequenceFile, sequence == AllSequences ? null : sequence, GetStepId);
            }
            // Check state is re-read from the selected group before the view is rebuilt, so the
            // rebuilt view shows the current group.
            mVariablesView.mCache.RefreshCheckState();
            mVariablesView.Rebuild();
            if (writeProperties)
            {
                WriteProperties();
            }
        }

        /// <summary>
        /// Selects every property the view shows, in the selected group.
        /// </summary>
        public void SelectAllVisibleProperties()
        {
            PropertyLoaderGroupDetails group = SelectedGroup;
            if (group == null)
            {
                return;
            }
            // Only items that are visible under the current filter and search and can be checked
            // are added; items already in the group are left alone.
            foreach (VariablesViewItem item in mVariablesView.mCache.VisibleItems().Where(i => i.Checkable))
            {
                if (!group.SelectedLookUpStrings.Contains(item.Lookup))
                {
                    group.SelectedLookUpStrings.Add(item.Lookup);
                }
            }
            RefreshPropertySelector(false, true);
        }

        /// <summary>
        /// Shows the view's filter and view in their boxes.
        /// </summary>
        public void SetFilterViewTextBox()
        {
            // mUpdating stops FilterOrView_Changed from writing back into the cache and shared
            // data.
            mUpdating = true;
            mFilterComboBox.SelectedItem = mVariablesView.mCache.SelectedFilter.ToString();
            mViewComboBox.SelectedItem = mVariablesView.mCache.SelectedView.ToString();
            mUpdating = false;
        }

        /// <summary>
        /// Shows a search string in the search box.
        /// </summary>
        public void SetSearchTextInTextBox(string searchString)
        {
            mUpdating = true;
            // Under mUpdating the handler still hands the text to the cache but neither rebuilds
            // the view nor updates shared data; the caller refreshes when needed.
            mSearchTextBox.Text = searchString ?? "";
            mUpdating = false;
        }

        #endregion

        #region Private Methods

        private static Label NewLabel(string text)
        {
            return new Label { Text = text, AutoSize = true, Margin = new Padding(3, 7, 0, 0) };
        }

        // The lookup of an item of a source, as the property selector and the Import step write it.
        private static string GetLookup(ImportPropertyItemInSouce item)
        {
            // Example: SequenceName "Main", category Locals and lookup "X" give
            // Sequence["Main"].Locals.X; a step item with StepId "S1" gives
            // Sequence["Main"].Step["S1"].X. These forms match those GetDetailsForLookup splits.
            string sequence = "Sequence[\"" + item.SequenceName + "\"].";
            switch (item.Category)
            {
                case Category.StationGlobals:
                    return "StationGlobals." + item.PropertyLookupOrAlias;
                case Category.FileGlobals:
                    return "FileGlobals." + item.PropertyLookupOrAlias;
                case Category.SequenceFileAttributes:
                    return "Attributes." + item.PropertyLookupOrAlias;
                case Category.Locals:
                    return sequence + "Locals." + item.PropertyLookupOrAlias;
                case Category.Parameters:
                    return sequence + "Parameters." + item.PropertyLookupOrAlias;
                case Category.SequenceAttributes:
                    return sequence + "Attributes." + item.PropertyLookupOrAlias;
                // Every category not named above is treated as a step property.
                default:
                    return sequence + "Step[\"" + item.StepId + "\"]." + item.PropertyLookupOrAlias;
            }
        }

        private PropertyLoaderGroupDetails SelectedGroup
        {
            // Null when nothing is selected or the index runs past the group list, as can happen
            // while the list box is being rebuilt.
            get { return mGroupsListBox.SelectedIndex >= 0 && mGroupsListBox.SelectedIndex < mGroups.Count ? mGroups[mGroupsListBox.SelectedIndex] : null; }
        }

        private bool IsSelectedInCurrentGroup(string lookup)
        {
            PropertyLoaderGroupDetails group = SelectedGroup;
            return group != null && group.SelectedLookUpStrings.Contains(lookup);
        }

        // The id a step has in lookups: the source's step unique id expression evaluated on the step.
        private string GetStepId(Step step)
        {
            // Before Initialize, or with no id expression, the step name is the id.
            if (string.IsNullOrEmpty(mStepUniqueId) || mEngine == null)
            {
                return step.Name;
            }
            try
            {
                object editArgs;
                // Evaluates the id expression in an edit context built on the step, so it is
                // evaluated against that step, and reads the result as a string.
                return mEngine.NewEditContext(step.AsPropertyObject(), Type.Missing, out editArgs).AsPropertyObject()
                    .EvaluateEx(mStepUniqueId, 0).GetValString("", 0);
            }
            catch (Exception)
            {
                // A failed evaluation falls back to the step name instead of stopping the whole
                // load.
                return step.Name;
            }
        }

        private void FillSequences()
        {
            mUpdating = true;
            mSequenceComboBox.Items.Clear();
            mSequenceComboBox.Items.Add(AllSequences);
            for (int i = 0; mSequenceFile != null && i < mSequenceFile.NumSequences; i++)
            {
                mSequenceComboBox.Items.Add(mSequenceFile.GetSequence(i).Name);
            }
            // The stored expression is stripped before matching; an unknown sequence selects <All
            // Sequences> in the box but leaves mCurrentSequence unchanged.
            int index = mSequenceComboBox.Items.IndexOf(StringUtility.StripEscapedString(mCurrentSequence));
            mSequenceComboBox.SelectedIndex = index < 0 ? 0 : index;
            mUpdating = false;
        }

        private void FillGroups(int selectedIndex)
        {
            // Set while items are cleared and re-added; the list box's own handler does not check
            // the flag, and SelectedGroup copes with the brief -1 index.
            mUpdating = true;
            mGroupsListBox.Items.Clear();
            foreach (PropertyLoaderGroupDetails group in mGroups)
            {
                mGroupsListBox.Items.Add(group.Name);
            }
            mUpdating = false;
            // Setting the index fires the list box handler, which refreshes the check marks.
            // Example: index 3 with two groups selects 1; with no groups, -1 selects nothing.
            mGroupsListBox.SelectedIndex = Math.Min(selectedIndex, mGroups.Count - 1);
        }

        private PropertyLoaderGroupDetails AddGroup()
        {
            // Starts from count + 1 and skips ids already used, ignoring case: with groups "Group
            // 2" and "Group 3", next goes from 3 to 4, giving "Group 4", used as both id and name.
            int next = mGroups.Count + 1;
            while (mGroups.Any(g => string.Equals(g.Id, "Group " + next, StringComparison.OrdinalIgnoreCase)))
            {
                next++;
            }
            PropertyLoaderGroupDetails group = new PropertyLoaderGroupDetails("Group " + next, "Group " + next, "", DefaultPrecondition);
            mGroups.Add(group);
            return group;
        }

        private void WriteProperties()
        {
            // The whole group list goes to the owner, not just the change; with no subscriber
            // nothing happens.
            WritePropertiesToSource?.Invoke(this, new SelectedPropertiesList(mSourceId, mGroups));
        }

        #endregion

        #region Event Handlers

        private void VariablesView_ItemCheckChanged(string lookup, bool isChecked)
        {
            PropertyLoaderGroupDetails group = SelectedGroup;
            if (group == null)
            {
                return;
            }
            // Adding skips lookups already present, so a lookup is held at most once per group.
            if (isChecked && !group.SelectedLookUpStrings.Contains(lookup))
            {
                group.SelectedLookUpStrings.Add(lookup);
            }
            else if (!isChecked)
            {
                group.SelectedLookUpStrings.Remove(lookup);
            }
            // The view already shows the new mark, so only the source is updated; no rebuild.
            WriteProperties();
        }

        private void AddGroupButton_Click(object sender, EventArgs e)
        {
            AddGroup();
            // Selects the new last group; its empty selection clears every check mark.
            FillGroups(mGroups.Count - 1);
            WriteProperties();
        }

        private void RemoveGroupButton_Click(object sender, EventArgs e)
        {
            int index = mGroupsListBox.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            mGroups.RemoveAt(index);
            // Selects the group before the removed one, or the first; removing the only group
            // leaves nothing selected.
            FillGroups(Math.Max(index - 1, 0));
            // Re-reads check marks for the newly selected group and writes the shortened list.
            RefreshPropertySelector(false, true);
        }

        private void SequenceComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (mUpdating)
            {
                return;
            }
            // Stores the choice as a quoted expression, matching the form Initialize receives.
            mCurrentSequence = "\"" + mSequenceComboBox.SelectedItem + "\"";
            // Reloads the variables before telling the owner, so the view already shows the new
            // sequence.
            RefreshPropertySelector(true, false);
            SequenceChanged?.Invoke(this, new SequenceChangedEventArgs(mCurrentSequence));
        }

        private void FilterOrView_Changed(object sender, EventArgs e)
        {
            if (mUpdating)
            {
                return;
            }
            // Combo index -1 (nothing chosen) maps to the first value; otherwise the index is cast
            // straight to the enum, relying on the item order from Enum.GetNames.
            mVariablesView.mCache.SelectedFilter = (VariablesViewFilter)Math.Max(mFilterComboBox.SelectedIndex, 0);
            mVariablesView.mCache.SelectedView = (VariablesViewMode)Math.Max(mViewComboBox.SelectedIndex, 0);
            if (mOperation == PropertySelectorOperation.Import)
            {
                // Import selectors share filter and view through PropertyLoaderSharedData; export
                // selectors keep theirs to themselves.
                PropertyLoaderSharedData.ToolImportPropertySelectorFilter = mVariablesView.mCache.SelectedFilter;
                PropertyLoaderSharedData.ToolImportPropertySelectorView = mVariablesView.mCache.SelectedView;
            }
            mVariablesView.Rebuild();
        }

        private void SearchTextBox_TextChanged(object sender, EventArgs e)
        {
            // The cache always gets the text, even during a code-side update, so a later rebuild
            // filters on it.
            mVariablesView.mCache.SetSearchString(mSearchTextBox.Text);
            if (!mUpdating)
            {
                if (mOperation == PropertySelectorOperation.Import)
                {
                    PropertyLoaderSharedData.ToolImportPropertySelectorSearch = mSearchTextBox.Text;
                }
                mVariablesView.Rebuild();
            }
        }

        #endregion
    }
}
