// Stand-in for NI's TSDotNetUIControls (VariablesViewNet, the variables view control of TestStand's .NET UI controls).
// Not NI's code: a plain Windows Forms grid that shows a sequence file's variables as a tree (StationGlobals,
// FileGlobals, each sequence's Locals, Parameters and its steps' properties, as the stand-in engine's PropertyObject
// tree holds them; rows indented by depth) with a check box column, an alias column, a filter, a view (tree or flat
// list of lookups) and a search string. Each row carries the Property Loader lookup of its property
// (StationGlobals.X, FileGlobals.X, Sequence["S"].Locals.X, Sequence["S"].Parameters.X, Sequence["S"].Step["Id"].X).
// The check state comes from the owner (VariablesViewCache.CheckStateProvider); a click on a check box raises
// ItemCheckChanged. Also keeps the static ReferenceValueIsPropertyObject the plug-ins call.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.TSDotNetUIControls
{
    /// <summary>Which items the view shows.</summary>
    public enum VariablesViewFilter
    {
        /// <summary>Every item.</summary>
        All,
        /// <summary>Checked items (and the items above them).</summary>
        Checked,
        /// <summary>Unchecked items (and the items above them).</summary>
        Unchecked
    }

    /// <summary>How the view lays out its items.</summary>
    public enum VariablesViewMode
    {
        /// <summary>A tree of names, indented by depth.</summary>
        Tree,
        /// <summary>A flat list of the full lookups of the checkable items.</summary>
        Flat
    }

    /// <summary>One row of the view: a property or a heading (category, sequence, step).</summary>
    public class VariablesViewItem
    {
        /// <summary>Text shown in tree view.</summary>
        public string Name { get; internal set; }
        /// <summary>Property Loader lookup of the property, or null for a heading.</summary>
        public string Lookup { get; internal set; }
        /// <summary>Depth in the tree.</summary>
        public int Depth { get; internal set; }
        /// <summary>Item above, or null.</summary>
        public VariablesViewItem Parent { get; internal set; }
        /// <summary>Items below.</summary>
        public List<VariablesViewItem> Children { get; } = new List<VariablesViewItem>();
        /// <summary>True for a property (it has a check box).</summary>
        public bool Checkable => Lookup != null;
    }

    /// <summary>
    /// The data behind the view: the items of the sequence file, their check states, the aliases, and the current filter,
    /// view and search string.
    /// </summary>
    public class VariablesViewCache
    {
        private readonly List<VariablesViewItem> mRoots = new List<VariablesViewItem>();
        private readonly Dictionary<string, bool> mChecked = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Which items are shown.</summary>
        public VariablesViewFilter SelectedFilter { get; set; }

        /// <summary>Tree or flat list.</summary>
        public VariablesViewMode SelectedView { get; set; }

        /// <summary>Text the shown items contain (in name or lookup), or "" for all.</summary>
        public string SearchString { get; private set; } = "";

        /// <summary>Alias of each property lookup (export).</summary>
        public Dictionary<string, string> AliasObjects { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Gives the check state of a lookup; the view asks it in RefreshCheckState.</summary>
        public Func<string, bool> CheckStateProvider { get; set; }

        /// <summary>Sets the search string.</summary>
        public void SetSearchString(string searchString)
        {
            SearchString = searchString ?? "";
        }

        /// <summary>Reads the check state of every property again from CheckStateProvider.</summary>
        public void RefreshCheckState()
        {
            mChecked.Clear();
            foreach (VariablesViewItem item in AllItems().Where(i => i.Checkable))
            {
                mChecked[item.Lookup] = CheckStateProvider != null && CheckStateProvider(item.Lookup);
            }
        }

        /// <summary>Removes the aliases of properties the view no longer holds and the empty ones.</summary>
        public void RemoveUnusedAlias()
        {
            HashSet<string> lookups = new HashSet<string>(AllItems().Where(i => i.Checkable).Select(i => i.Lookup), StringComparer.OrdinalIgnoreCase);
            foreach (string key in AliasObjects.Keys.ToList())
            {
                if (!lookups.Contains(key) || string.IsNullOrEmpty(AliasObjects[key]))
                {
                    AliasObjects.Remove(key);
                }
            }
        }

        /// <summary>Check state of an item.</summary>
        public bool IsChecked(VariablesViewItem item) => item.Checkable && mChecked.TryGetValue(item.Lookup, out bool isChecked) && isChecked;

        internal void SetChecked(string lookup, bool isChecked) => mChecked[lookup] = isChecked;

        /// <summary>Every item, depth first.</summary>
        public IEnumerable<VariablesViewItem> AllItems()
        {
            Stack<VariablesViewItem> stack = new Stack<VariablesViewItem>(mRoots.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                VariablesViewItem item = stack.Pop();
                yield return item;
                for (int i = item.Children.Count - 1; i >= 0; i--) stack.Push(item.Children[i]);
            }
        }

        /// <summary>
        /// Reads the variables: station globals, the file's globals and, for the sequence named (every sequence when
        /// sequenceName is null or empty), its locals, parameters and steps' properties. stepId gives the id a step has in
        /// lookups.
        /// </summary>
        public void Load(PropertyObject stationGlobals, SequenceFile sequenceFile, string sequenceName, Func<Step, string> stepId)
        {
            mRoots.Clear();
            if (stationGlobals != null) AddRoot("StationGlobals", stationGlobals, "StationGlobals.", 0);
            if (sequenceFile == null) return;
            AddRoot("FileGlobals", sequenceFile.FileGlobalsDefaultValues, "FileGlobals.", 0);
            for (int s = 0; s < sequenceFile.NumSequences; s++)
            {
                Sequence sequence = sequenceFile.GetSequence(s);
                if (!string.IsNullOrEmpty(sequenceName) && !string.Equals(sequence.Name, sequenceName, StringComparison.OrdinalIgnoreCase)) continue;
                VariablesViewItem sequenceItem = new VariablesViewItem { Name = sequence.Name };
                mRoots.Add(sequenceItem);
                string prefix = "Sequence[\"" + sequence.Name + "\"].";
                AddChild(sequenceItem, "Locals", sequence.Locals, prefix + "Locals.");
                AddChild(sequenceItem, "Parameters", sequence.Parameters, prefix + "Parameters.");
                foreach (StepGroups group in new[] { StepGroups.StepGroup_Setup, StepGroups.StepGroup_Main, StepGroups.StepGroup_Cleanup })
                {
                    for (int i = 0; i < sequence.GetNumSteps(group); i++)
                    {
                        Step step = sequence.GetStep(i, group);
                        string id = stepId != null ? stepId(step) : step.Name;
                        AddChild(sequenceItem, step.Name, step.AsPropertyObject(), prefix + "Step[\"" + id + "\"].");
                    }
                }
            }
        }

        private void AddRoot(string name, PropertyObject container, string prefix, int depth)
        {
            VariablesViewItem root = new VariablesViewItem { Name = name, Depth = depth };
            mRoots.Add(root);
            AddProperties(root, container, prefix);
        }

        private static void AddChild(VariablesViewItem parent, string name, PropertyObject container, string prefix)
        {
            VariablesViewItem item = new VariablesViewItem { Name = name, Depth = parent.Depth + 1, Parent = parent };
            parent.Children.Add(item);
            AddProperties(item, container, prefix);
        }

        // Sub-properties of a container; a step's TS properties, its run-time Result and the Property Loader's sources are not variables.
        private static void AddProperties(VariablesViewItem parent, PropertyObject container, string prefix)
        {
            if (container == null || container.Type.ValueType != PropertyValueTypes.PropValType_Container) return;
            for (int i = 0; i < container.GetNumSubProperties(""); i++)
            {
                PropertyObject sub = container.GetNthSubProperty("", i, 0);
                if (sub.Name == "TS" || sub.Name == "Result" || sub.Name == "PropertyLoaderSources") continue;
                VariablesViewItem item = new VariablesViewItem { Name = sub.Name, Lookup = prefix + sub.Name, Depth = parent.Depth + 1, Parent = parent };
                parent.Children.Add(item);
                AddProperties(item, sub, item.Lookup + ".");
            }
        }

        /// <summary>The items to show under the filter, view and search string.</summary>
        public List<VariablesViewItem> VisibleItems()
        {
            Func<VariablesViewItem, bool> matches = item => item.Checkable
                && (SelectedFilter == VariablesViewFilter.All || IsChecked(item) == (SelectedFilter == VariablesViewFilter.Checked))
                && (SearchString.Length == 0 || item.Lookup.IndexOf(SearchString, StringComparison.OrdinalIgnoreCase) >= 0);
            if (SelectedView == VariablesViewMode.Flat)
            {
                return AllItems().Where(matches).ToList();
            }
            HashSet<VariablesViewItem> shown = new HashSet<VariablesViewItem>();
            foreach (VariablesViewItem item in AllItems().Where(matches))
            {
                for (VariablesViewItem up = item; up != null && shown.Add(up); up = up.Parent) { }
            }
            if (SelectedFilter == VariablesViewFilter.All && SearchString.Length == 0)
            {
                shown.UnionWith(AllItems());
            }
            return AllItems().Where(shown.Contains).ToList();
        }
    }

    /// <summary>
    /// The variables view: a grid of the cache's visible items with a check box column, the name (indented in tree view,
    /// the full lookup in flat view) and an alias column.
    /// </summary>
    public class VariablesViewNet : UserControl
    {
        private readonly DataGridView mGrid;
        private readonly DataGridViewCheckBoxColumn mCheckColumn;
        private readonly DataGridViewTextBoxColumn mNameColumn;
        private readonly DataGridViewTextBoxColumn mAliasColumn;
        private bool mAutomaticStateHandling = true;
        private bool mRebuilding;

        /// <summary>The data behind the view.</summary>
        public VariablesViewCache mCache { get; } = new VariablesViewCache();

        /// <summary>Raised when the user checks or unchecks a property: its lookup and new state.</summary>
        public event Action<string, bool> ItemCheckChanged;

        /// <summary>Creates an empty view.</summary>
        public VariablesViewNet()
        {
            mCheckColumn = new DataGridViewCheckBoxColumn { HeaderText = "", Width = 24, Name = "Check" };
            mNameColumn = new DataGridViewTextBoxColumn { HeaderText = "Name", ReadOnly = true, AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill, Name = "Name" };
            mAliasColumn = new DataGridViewTextBoxColumn { HeaderText = "Alias", Width = 150, Visible = false, Name = "Alias" };
            mGrid = new DataGridView
            {
                Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false,
                AllowUserToResizeRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, BackgroundColor = SystemColors.Window,
                Name = "VariablesGrid"
            };
            mGrid.Columns.AddRange(mCheckColumn, mNameColumn, mAliasColumn);
            mGrid.CurrentCellDirtyStateChanged += (s, e) => { if (mGrid.IsCurrentCellDirty && mGrid.CurrentCell.ColumnIndex == 0) mGrid.CommitEdit(DataGridViewDataErrorContexts.Commit); };
            mGrid.CellValueChanged += Grid_CellValueChanged;
            mGrid.CellPainting += (s, e) =>
            {
                // Headings (categories, sequences, steps) have no check box.
                if (e.ColumnIndex == 0 && e.RowIndex >= 0 && !((mGrid.Rows[e.RowIndex].Tag as VariablesViewItem)?.Checkable ?? true))
                {
                    e.PaintBackground(e.ClipBounds, false);
                    e.Handled = true;
                }
            };
            Controls.Add(mGrid);
        }

        /// <summary>True to show the alias column.</summary>
        public bool ShowAliasColumn
        {
            get { return mAliasColumn.Visible; }
            set { mAliasColumn.Visible = value; }
        }

        /// <summary>When false, the check boxes cannot be changed by the user.</summary>
        public void SetAutomaticStateHandling(bool automatic)
        {
            mAutomaticStateHandling = automatic;
            mCheckColumn.ReadOnly = !automatic;
        }

        /// <summary>Shows the cache's visible items again.</summary>
        public void Rebuild()
        {
            mRebuilding = true;
            mGrid.Rows.Clear();
            foreach (VariablesViewItem item in mCache.VisibleItems())
            {
                string text = mCache.SelectedView == VariablesViewMode.Flat ? item.Lookup : new string(' ', item.Depth * 4) + item.Name;
                string alias = item.Checkable && mCache.AliasObjects.TryGetValue(item.Lookup, out string a) ? a : "";
                int index = mGrid.Rows.Add(mCache.IsChecked(item), text, alias);
                DataGridViewRow row = mGrid.Rows[index];
                row.Tag = item;
                row.Cells[0].ReadOnly = !item.Checkable || !mAutomaticStateHandling;
                row.Cells[2].ReadOnly = !item.Checkable;
                if (!item.Checkable) row.DefaultCellStyle.Font = new Font(mGrid.Font, FontStyle.Bold);
            }
            mRebuilding = false;
        }

        private void Grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (mRebuilding || e.RowIndex < 0) return;
            VariablesViewItem item = mGrid.Rows[e.RowIndex].Tag as VariablesViewItem;
            if (item == null || !item.Checkable) return;
            object value = mGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
            if (e.ColumnIndex == 0)
            {
                bool isChecked = value is bool b && b;
                mCache.SetChecked(item.Lookup, isChecked);
                ItemCheckChanged?.Invoke(item.Lookup, isChecked);
            }
            else if (e.ColumnIndex == 2)
            {
                mCache.AliasObjects[item.Lookup] = value as string ?? "";
            }
        }

        /// <summary>True when the reference property holds a property object.</summary>
        public static bool ReferenceValueIsPropertyObject(PropertyObject propertyObject) =>
            propertyObject != null && propertyObject.Type.ValueType == PropertyValueTypes.PropValType_Reference && propertyObject.GetValInterface("", 0) is PropertyObject;
    }
}
