using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DragonNet;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoaderUI;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;
using static NationalInstruments.TestStand.PropertyLoaderUI.DatabaseUtility;
using static NationalInstruments.TestStand.PropertyLoaderUI.StringUtility;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
        /// <summary>
        /// Settings live in the property object rather than in the control, so closing and
        /// recreating it loses only the cached table list.
        /// </summary>
        public class DatabaseImportControl : System.Windows.Forms.UserControl
        {
                /// <summary>
                /// Subproperty names used on the plug-in object and on each filter element;
                /// ColumnName and ExpectedValue are the same fields DatabaseFilterData reads and
                /// writes for panel columns 0 and 1.
                /// </summary>
                public const string PropertyTableName = "PropertyTableName";
                public const string GroupTableName = "GroupTableName";
                public const string Filter = "Filter";
                public const string ExpectedValue = "ExpectedValue";
                public const string ColumnName = "ColumnName";
                public const string Format = "Format";

                /// <summary>
                /// Gets property and engine related with property loader step.
                /// </summary>
                /// <param name="propertyObject"></param>
                /// <param name="sequenceContext"></param>
                internal DatabaseImportControl(NationalInstruments.TestStand.Interop.API.PropertyObject propertyObject, NationalInstruments.TestStand.Interop.API.SequenceContext sequenceContext)
                {
                        // Must run first, because the lines below set icons, images and columns on
                        // the controls it creates.
                        this.InitializeComponent();
                        mGroupTableErrorProvider.Icon = NationalInstruments.TestStand.TSUtils.TSImages.ImageToIcon(NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images["Error.ico"]);
                        mPropertyTableErrorProvider.Icon = NationalInstruments.TestStand.TSUtils.TSImages.ImageToIcon(NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images["Error.ico"]);
                        mFilterErrorProvider.Icon = NationalInstruments.TestStand.TSUtils.TSImages.ImageToIcon(NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images["Error.ico"]);
                        mAddButton.Image = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images["insert.ico"];
                        mRemoveButton.Image = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images["delete.ico"];
                        mSequenceContext = sequenceContext;
                        mPluginSpecificObject = propertyObject;
                        mEngine = sequenceContext.Engine;
                        // Localize reads mEngine, so it has to follow the assignment above.
                        this.Localize();
                        mWndPropertyPanel.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
                        // The last argument is the column id that DatabaseFilterData receives as
                        // args.columnId: 0 edits ColumnName, and any other id edits ExpectedValue.
                        mWndPropertyPanel.Columns.Add(NationalInstruments.TestStand.TSUtils.MiscUtil.RString(mEngine, "PROPERTY_LOADER_STEP_TYPE", "FILTER_COLUMN_NAME"), 150, true, 0);
                        mWndPropertyPanel.Columns.Add(NationalInstruments.TestStand.TSUtils.MiscUtil.RString(mEngine, "PROPERTY_LOADER_STEP_TYPE", "FILTER_COLUMN_EXPECTED_VALUE"), 170, true, 1);
                        // Each element of this array is one filter row; the root
                        // DatabaseFilterData reports the element count as its child count and
                        // wraps each element by offset.
                        mFilterObject = mPluginSpecificObject.GetPropertyObject(Filter, 0);
                        mWndPropertyPanel.RootObject = new DatabaseFilterData(mFilterObject, mWndPropertyPanel, true);
                        // Runs last because it needs mFilterObject, the panel and the combo boxes
                        // set up above.
                        this.Initialize();
                }

                /// <summary>
                /// Initializes the necessary controls.
                /// </summary>
                public void Initialize()
                {
                        // The Remove button is enabled only when the Filter array already has
                        // elements.
                        this.SetButtonStatus();
                        // Setting Text raises the TextChanged handlers, which write the same value
                        // back and run both table checks while mTableNames is still null.
                        this.SetInitialState();
                        // Starts the asynchronous fetch; the combo box lists stay empty until it
                        // completes.
                        this.FetchTableName();
                }

                /// <summary>
                /// Localize the string in all the controls.
                /// </summary>
                private void Localize()
                {
                        mGroupTableLabel.Text = NationalInstruments.TestStand.TSUtils.MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "DATABASE_GROUP_TABLE");
                        mPropertiesTableLabel.Text = NationalInstruments.TestStand.TSUtils.MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "DATABASE_PROPERTIES_TABLE");
                        mFilterOptionsLabel.Text = NationalInstruments.TestStand.TSUtils.MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "DATABASE_FILTER_OPTIONS");
                        mValidateButton.Text = NationalInstruments.TestStand.TSUtils.MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "TABLE_VALIDATE");
                        mToolTip.SetToolTip(mAddButton, NationalInstruments.TestStand.TSUtils.MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "DATABASE_ADD_FILTER"));
                        mToolTip.SetToolTip(mRemoveButton, NationalInstruments.TestStand.TSUtils.MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "DATABASE_DELETE_FILTER"));
                }

                /// <summary>
                /// Sets the initial state of table name combobox.
                /// </summary>
                private void SetInitialState()
                {
                        mGroupTable.Text = mPluginSpecificObject.GetValString(GroupTableName, 0);
                        mPropertiesTable.Text = mPluginSpecificObject.GetValString(PropertyTableName, 0);
                }

                /// <summary>
                /// Fetches the table name from database.
                /// </summary>
                private void FetchTableName()
                {
                        // A new worker is created on each call; Dispose cancels and releases the
                        // one currently held.
                        mWorker = new BackgroundWorker();
                        mWorker.DoWork += new DoWorkEventHandler(this.Worker_DoWork);
                        mWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.Worker_RunWorkerCompleted);
                        mWorker.WorkerSupportsCancellation = true;
                        Cursor = Cursors.WaitCursor;
                        // Returns at once; the wait cursor set above stays until
                        // Worker_RunWorkerCompleted restores it.
                        mWorker.RunWorkerAsync();
                }

                /// <summary>
                /// Handles run workerCompleted event.
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
                {
                        // A BackgroundWorker started from the UI thread raises this event back on
                        // that thread, so the combo boxes can be changed here.
                        this.PopulateAndValidateTableNameCombobox();
                        Cursor = Cursors.Default;
                }

                /// <summary>
                /// Populate and calls validation for the table name combobox.
                /// </summary>
                private void PopulateAndValidateTableNameCombobox()
                {
                        // Both lists are rebuilt from the same items, so group and properties
                        // tables offer identical choices.
                        mGroupTable.Items.Clear();
                        mPropertiesTable.Items.Clear();
                        var count = mTableNames.Count;
                        // Only DisplayText is added; whatever the user selects or types is what
                        // gets stored in the property object.
                        foreach (ComboBoxItem item in mComboBoxItems)
                        {
                                mGroupTable.Items.Add(item.DisplayText);
                                mPropertiesTable.Items.Add(item.DisplayText);
                        }

                        // Fetches again only if the location now evaluates to a different string
                        // or no list was obtained; otherwise the cached names are kept.
                        this.GetTableNamesFromDatabase();
                        // Both checks run after the lists are filled so the error icons reflect
                        // the fetched names.
                        this.SetGroupTableError();
                        this.SetPropertyTableError();
                }

                /// <summary>
                /// Runs when worker process runs.
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void Worker_DoWork(object sender, DoWorkEventArgs e)
                {
                        // Runs on a worker thread and only reads property objects and updates the
                        // cache fields; no control is touched here.
                        this.GetTableNamesFromDatabase();
                }

                /// <summary>
                /// Sets the error provider error text for group table combobox.
                /// </summary>
                private void SetGroupTableError()
                {
                        // Cleared first so a name that has become valid loses its earlier icon.
                        mGroupTableErrorProvider.Clear();
                        string error = string.Empty;
                        // true selects the group-table check; both current names are passed, so
                        // the result can depend on the other combo box too.
                        error = DatabaseUtility.GetErrorString(
                                                                        mEngine,
                                                                        mGroupTableErrorProvider,
                                                                        mTableNames,
                                                                        true,
                                                                        mGroupTable.Text,
                                                                        mPropertiesTable.Text);
                        // Entered when there is error text or when no table list has been
                        // obtained.
                        if (!NationalInstruments.TestStand.TSUtils.MiscUtil.IsEmpty(error) || mTableNames == null)
                        {
                                mGroupTableErrorProvider.SetError(mGroupTable, error);
                                mGroupTableErrorProvider.SetIconAlignment(mGroupTable, ErrorIconAlignment.TopRight);
                        }
                }

                /// <summary>
                /// Sets the error provider error text for property table combobox.
                /// </summary>
                private void SetPropertyTableError()
                {
                        // Cleared first so a previously reported error does not linger once the
                        // name is valid.
                        mPropertyTableErrorProvider.Clear();
                        string error = string.Empty;
                        // false selects the properties-table check, again with both names so it
                        // can compare them.
                        error = DatabaseUtility.GetErrorString(mEngine,
                                                                        mPropertyTableErrorProvider,
                                                                        mTableNames,
                                                                        false,
                                                                        mGroupTable.Text,
                                                                        mPropertiesTable.Text);
                        if (!NationalInstruments.TestStand.TSUtils.MiscUtil.IsEmpty(error) || mTableNames == null)
                        {
                                mPropertyTableErrorProvider.SetError(mPropertiesTable, error);
                                mPropertyTableErrorProvider.SetIconAlignment(mPropertiesTable, ErrorIconAlignment.TopRight);
                        }
                }

                /// <summary>
                /// Gets the property objects for table name combobox.
                /// </summary>
                private void GetTableNamesFromDatabase()
                {
                        // The stored location is an expression evaluated in the sequence context,
                        // so the connection string reflects the current values it refers to.
                        var connectionString = StringUtility.EvaluateString(mPluginSpecificObject.Parent.Parent.GetValString("Options.CommonOptions.Source.Location", 0), mSequenceContext);

                        // Cache test: refetch when there is no list yet or the connection string
                        // differs ignoring case, so "DSN=A" followed by "dsn=a" reuses the cached
                        // names.
                        if (mTableNames == null || !NationalInstruments.TestStand.TSUtils.MiscUtil.StringEqualsIgnoreCase(mPreviousConnectionString, connectionString))
                        {
                                // The table names and the combo box items are replaced together
                                // through the out parameter, keeping the two in step.
                                mTableNames = DatabaseUtility.GetTableNamesAndPopulateComboBox(mEngine, out mComboBoxItems, connectionString);
                                // Recorded only after the fetch, so the next call compares against
                                // the location actually used.
                                mPreviousConnectionString = connectionString;
                        }
                }

                /// <summary>
                /// Initialize the necessary controls.
                /// </summary>
                private void InitializeComponent()
                {
                        this.components = new System.ComponentModel.Container();
                        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DatabaseImportControl));
                        this.mFilterOptionsLabel = new System.Windows.Forms.Label();
                        this.mWndPropertyPanel = new DragonNet.WndPropertyPanel();
                        this.mAddButton = new System.Windows.Forms.Button();
                        this.mRemoveButton = new System.Windows.Forms.Button();
                        this.mSplitContainer = new System.Windows.Forms.SplitContainer();
                        this.mValidateButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
                        this.mPropertiesTable = new System.Windows.Forms.ComboBox();
                        this.mGroupTable = new System.Windows.Forms.ComboBox();
                        this.mPropertiesTableLabel = new System.Windows.Forms.Label();
                        this.mGroupTableLabel = new System.Windows.Forms.Label();
                        this.mToolTip = new System.Windows.Forms.ToolTip(this.components);
                        this.mFilterErrorProvider = new NationalInstruments.TestStand.SeqEdit.Support.TSErrorProvider(this.components);
                        this.mGroupTableErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
                        this.mPropertyTableErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
                        ((System.ComponentModel.ISupportInitialize)(this.mSplitContainer)).BeginInit();
                        this.mSplitContainer.Panel1.SuspendLayout();
                        this.mSplitContainer.Panel2.SuspendLayout();
                        this.mSplitContainer.SuspendLayout();
                        ((System.ComponentModel.ISupportInitialize)(this.mGroupTableErrorProvider)).BeginInit();
                        ((System.ComponentModel.ISupportInitialize)(this.mPropertyTableErrorProvider)).BeginInit();
                        this.SuspendLayout();
                        // 
                        // mFilterOptionsLabel
                        // 
                        this.mFilterOptionsLabel.AutoSize = true;
                        this.mFilterOptionsLabel.Location = new System.Drawing.Point(10, 8);
                        this.mFilterOptionsLabel.Name = "mFilterOptionsLabel";
                        this.mFilterOptionsLabel.Size = new System.Drawing.Size(71, 13);
                        this.mFilterOptionsLabel.TabIndex = 0;
                        this.mFilterOptionsLabel.Text = "Filter Options:";
                        // 
                        // mWndPropertyPanel
                        // 
                        this.mWndPropertyPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                                    | System.Windows.Forms.AnchorStyles.Left)
                                    | System.Windows.Forms.AnchorStyles.Right)));
                        this.mWndPropertyPanel.AutomaticStateHandling = false;
                        this.mWndPropertyPanel.BackColor = System.Drawing.SystemColors.Window;
                        this.mWndPropertyPanel.Location = new System.Drawing.Point(13, 32);
                        this.mWndPropertyPanel.Name = "mWndPropertyPanel";
                        this.mWndPropertyPanel.ScrollPosition = new System.Drawing.Point(0, 0);
                        this.mWndPropertyPanel.Size = new System.Drawing.Size(359, 132);
                        this.mWndPropertyPanel.TabIndex = 1;
                        this.mWndPropertyPanel.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.mWndPropertyPanel_KeyPress);
                        // 
                        // mAddButton
                        // 
                        this.mAddButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
                        this.mAddButton.Location = new System.Drawing.Point(378, 52);
                        this.mAddButton.Name = "mAddButton";
                        this.mAddButton.Size = new System.Drawing.Size(24, 24);
                        this.mAddButton.TabIndex = 2;
                        this.mAddButton.UseVisualStyleBackColor = true;
                        this.mAddButton.Click += new System.EventHandler(this.mAddButton_Click);
                        // 
                        // mRemoveButton
                        // 
                        this.mRemoveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
                        this.mRemoveButton.Location = new System.Drawing.Point(378, 82);
                        this.mRemoveButton.Name = "mRemoveButton";
                        this.mRemoveButton.Size = new System.Drawing.Size(24, 24);
                        this.mRemoveButton.TabIndex = 3;
                        this.mRemoveButton.UseVisualStyleBackColor = true;
                        this.mRemoveButton.Click += new System.EventHandler(this.mRemoveButton_Click);
                        // 
                        // mSplitContainer
                        // 
                        this.mSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
                        this.mSplitContainer.Location = new System.Drawing.Point(0, 0);
                        this.mSplitContainer.Name = "mSplitContainer";
                        // 
                        // mSplitContainer.Panel1
                        // 
                        this.mSplitContainer.Panel1.Controls.Add(this.mValidateButton);
                        this.mSplitContainer.Panel1.Controls.Add(this.mPropertiesTable);
                        this.mSplitContainer.Panel1.Controls.Add(this.mGroupTable);
                        this.mSplitContainer.Panel1.Controls.Add(this.mPropertiesTableLabel);
                        this.mSplitContainer.Panel1.Controls.Add(this.mGroupTableLabel);
                        // 
                        // mSplitContainer.Panel2
                        // 
                        this.mSplitContainer.Panel2.Controls.Add(this.mFilterOptionsLabel);
                        this.mSplitContainer.Panel2.Controls.Add(this.mRemoveButton);
                        this.mSplitContainer.Panel2.Controls.Add(this.mWndPropertyPanel);
                        this.mSplitContainer.Panel2.Controls.Add(this.mAddButton);
                        this.mSplitContainer.Size = new System.Drawing.Size(661, 176);
                        this.mSplitContainer.SplitterDistance = 247;
                        this.mSplitContainer.TabIndex = 0;
                        // 
                        // mValidateButton
                        // 
                        this.mValidateButton.Location = new System.Drawing.Point(15, 123);
                        this.mValidateButton.Name = "mValidateButton";
                        this.mValidateButton.Size = new System.Drawing.Size(75, 23);
                        this.mValidateButton.TabIndex = 7;
                        this.mValidateButton.Text = "VALIDATE";
                        this.mValidateButton.UseVisualStyleBackColor = true;
                        this.mValidateButton.FlatAppearance.BorderSize = 1;
                        this.mValidateButton.Click += new System.EventHandler(this.mValidateButton_Click);
                        // 
                        // mPropertiesTable
                        // 
                        this.mPropertiesTable.FormattingEnabled = true;
                        this.mPropertiesTable.Location = new System.Drawing.Point(15, 84);
                        this.mPropertiesTable.Name = "mPropertiesTable";
                        this.mPropertiesTable.Size = new System.Drawing.Size(204, 21);
                        this.mPropertiesTable.TabIndex = 6;
                        this.mPropertiesTable.SelectedIndexChanged += new System.EventHandler(this.mPropertiesTable_SelectedIndexChanged);
                        this.mPropertiesTable.TextChanged += new System.EventHandler(this.mPropertiesTable_TextChanged);
                        // 
                        // mGroupTable
                        // 
                        this.mGroupTable.FormattingEnabled = true;
                        this.mGroupTable.Location = new System.Drawing.Point(15, 27);
                        this.mGroupTable.Name = "mGroupTable";
                        this.mGroupTable.Size = new System.Drawing.Size(204, 21);
                        this.mGroupTable.TabIndex = 5;
                        this.mGroupTable.SelectedIndexChanged += new System.EventHandler(this.mGroupTable_SelectedIndexChanged);
                        this.mGroupTable.TextChanged += new System.EventHandler(this.mGroupTable_TextChanged);
                        // 
                        // mPropertiesTableLabel
                        // 
                        this.mPropertiesTableLabel.AutoSize = true;
                        this.mPropertiesTableLabel.Location = new System.Drawing.Point(12, 59);
                        this.mPropertiesTableLabel.Name = "mPropertiesTableLabel";
                        this.mPropertiesTableLabel.Size = new System.Drawing.Size(87, 13);
                        this.mPropertiesTableLabel.TabIndex = 3;
                        this.mPropertiesTableLabel.Text = "Properties Table:";
                        // 
                        // mGroupTableLabel
                        // 
                        this.mGroupTableLabel.AutoSize = true;
                        this.mGroupTableLabel.Location = new System.Drawing.Point(12, 9);
                        this.mGroupTableLabel.Name = "mGroupTableLabel";
                        this.mGroupTableLabel.Size = new System.Drawing.Size(72, 13);
                        this.mGroupTableLabel.TabIndex = 1;
                        this.mGroupTableLabel.Text = "Group Table: ";
                        // 
                        // mFilterErrorProvider
                        // 
                        this.mFilterErrorProvider.BlinkingRate = 250;
                        this.mFilterErrorProvider.ControlName = null;
                        this.mFilterErrorProvider.Press += new System.EventHandler(this.mFilterErrorProvider_Press);
                        // 
                        // mGroupTableErrorProvider
                        // 
                        this.mGroupTableErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
                        this.mGroupTableErrorProvider.ContainerControl = this;
                        // 
                        // mPropertyTableErrorProvider
                        // 
                        this.mPropertyTableErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
                        this.mPropertyTableErrorProvider.ContainerControl = this;
                        // 
                        // DatabaseImportControl
                        // 
                        this.Controls.Add(this.mSplitContainer);
                        this.Name = "DatabaseImportControl";
                        this.Size = new System.Drawing.Size(661, 176);
                        this.mSplitContainer.Panel1.ResumeLayout(false);
                        this.mSplitContainer.Panel1.PerformLayout();
                        this.mSplitContainer.Panel2.ResumeLayout(false);
                        this.mSplitContainer.Panel2.PerformLayout();
                        ((System.ComponentModel.ISupportInitialize)(this.mSplitContainer)).EndInit();
                        this.mSplitContainer.ResumeLayout(false);
                        ((System.ComponentModel.ISupportInitialize)(this.mGroupTableErrorProvider)).EndInit();
                        ((System.ComponentModel.ISupportInitialize)(this.mPropertyTableErrorProvider)).EndInit();
                        this.ResumeLayout(false);
                }

                /// <summary>
                /// Event handles group table combobox's text change.
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void mGroupTable_TextChanged(object sender, System.EventArgs e)
                {
                        // Written through immediately; there is no separate apply step, so the
                        // property object always holds the typed text.
                        mPluginSpecificObject.SetValString(GroupTableName, 0, mGroupTable.Text);
                        // Both checks run because each check is given both names and one name's
                        // validity can change with the other.
                        this.SetGroupTableError();
                        this.SetPropertyTableError();
                }

                /// <summary>
                /// Event handles property table combobox's text change.
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void mPropertiesTable_TextChanged(object sender, System.EventArgs e)
                {
                        // Writes the typed properties table name straight to the property object.
                        mPluginSpecificObject.SetValString(PropertyTableName, 0, mPropertiesTable.Text);
                        // Re-checks both tables, since the group check also receives this name.
                        this.SetPropertyTableError();
                        this.SetGroupTableError();
                }

                /// <summary>
                /// Event handles add button click event.
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void mAddButton_Click(object sender, System.EventArgs e)
                {
                        // Grows the array by one; with 2 filters, numElements becomes 3 and the
                        // new row has index 2.
                        var numElements = mFilterObject.GetNumElements() + 1;
                        mFilterObject.SetNumElements(numElements, 0);
                        // A fresh root object is assigned so the panel re-reads the element count
                        // and shows the new row.
                        mWndPropertyPanel.RootObject = new DatabaseFilterData(mFilterObject, mWndPropertyPanel, true);
                        // Highlights the added row, which is at index numElements - 1.
                        mWndPropertyPanel.SelectedRows.SetRowHilite(numElements - 1, true);
                        this.SetButtonStatus();
                        // The new row starts empty, so the filter check runs at once to report it.
                        this.ValidateFilter();
                }

                /// <summary>
                /// Event handles remove button click event.
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void mRemoveButton_Click(object sender, System.EventArgs e)
                {
                        // The row to delete is the first selected row, or the last element when
                        // nothing is selected.
                        var row = 0;
                        if (mWndPropertyPanel.SelectedRows.Count > 0)
                        {
                                row = mWndPropertyPanel.SelectedRows.ElementAt(0);
                        }
                        else
                        {
                                // SetButtonStatus disables the Remove button whenever the array is
                                // empty, so this fallback is reached with at least one element
                                // present.
                                row = mFilterObject.GetNumElements() - 1;
                        }

                        // The row above the deleted one is highlighted afterwards: deleting row 3
                        // highlights row 2; deleting row 0 gives -1, clamped to 0 below.
                        var deleteRow = row - 1;
                        mFilterObject.DeleteElements(row, 1, 0);
                        // Rebuilding the root makes the panel drop the deleted row.
                        mWndPropertyPanel.RootObject = new DatabaseFilterData(mFilterObject, mWndPropertyPanel, true);
                        // When the last filter was removed there are no lines and nothing is
                        // highlighted.
                        if (mWndPropertyPanel.GetNumberOfLines() > 0)
                        {
                                if (deleteRow < 0)
                                {
                                        deleteRow = 0;
                                }

                                mWndPropertyPanel.SelectedRows.SetRowHilite(deleteRow, true);
                        }

                        // Disables Remove once the array becomes empty, then re-checks the
                        // remaining filters.
                        this.SetButtonStatus();
                        this.ValidateFilter();
                }

                /// <summary>
                /// Updates the remove button status depending on number of filters.
                /// </summary>
                private void SetButtonStatus()
                {
                        // An empty Filter array leaves nothing to remove; the Add button is never
                        // disabled here.
                        if (mFilterObject.GetNumElements() == 0)
                        {
                                mRemoveButton.Enabled = false;
                                return;
                        }

                        mRemoveButton.Enabled = true;
                }

                /// <summary>
                /// Validates the entered filter and sets error.
                /// </summary>
                private void ValidateFilter()
                {
                        // The error text is computed from the whole Filter array, not only the
                        // edited row.
                        string errorString = DatabaseUtility.GetFilterErrorString(mEngine, mFilterObject);
                        // Cleared before setting so a fixed filter loses its icon.
                        mFilterErrorProvider.Clear();
                        if (!string.IsNullOrEmpty(errorString))
                        {
                                // The icon is attached to the whole property panel rather than to
                                // a single row.
                                mFilterErrorProvider.SetError(mWndPropertyPanel, errorString, false);
                                mFilterErrorProvider.SetIconPadding(mWndPropertyPanel, 7);
                                mFilterErrorProvider.SetIconAlignment(mWndPropertyPanel, ErrorIconAlignment.TopRight);
                        }
                }

                /// <summary>
                /// Evevnt handles group table combo box selected index change.
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void mGroupTable_SelectedIndexChanged(object sender, System.EventArgs e)
                {
                        mPluginSpecificObject.SetValString(GroupTableName, 0, mGroupTable.Text);
                        this.SetGroupTableError();
                        this.SetPropertyTableError();
                }

                /// <summary>
                /// Event handles property table combobox selected index change.
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void mPropertiesTable_SelectedIndexChanged(object sender, System.EventArgs e)
                {
                        mPluginSpecificObject.SetValString(PropertyTableName, 0, mPropertiesTable.Text);
                        this.SetPropertyTableError();
                        this.SetGroupTableError();
                }

                /// <summary>
                /// Event handles limit column and sequence filter error provider press event.
                /// Deletes the invalid filter option.
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void mFilterErrorProvider_Press(object sender, System.EventArgs e)
                {
                        // Clicking the filter error icon removes every filter whose column name is
                        // SEQUENCE_NAME or SEQUENCE_FILE_NAME, ignoring case.
                        var columnName = string.Empty;
                        var numChildren = mFilterObject.GetNumElements();
                        for (int i = 0; i < numChildren; i++)
                        {
                                columnName = string.Empty;
                                // An element without a ColumnName subproperty is treated as an
                                // empty name and is kept.
                                if (mFilterObject.GetPropertyObjectByOffset(i, 0).Exists(ColumnName, 0))
                                {
                                        columnName = mFilterObject.GetPropertyObjectByOffset(i, 0).GetValString(ColumnName, 0);
                                }

                                if (NationalInstruments.TestStand.TSUtils.MiscUtil.StringEqualsIgnoreCase("SEQUENCE_NAME", columnName)
                                        || NationalInstruments.TestStand.TSUtils.MiscUtil.StringEqualsIgnoreCase("SEQUENCE_FILE_NAME", columnName))
                                {
                                        // After a deletion the next element shifts into index i,
                                        // so i is stepped back and the count re-read: for
                                        // [SEQUENCE_NAME, SEQUENCE_FILE_NAME, X] index 0 is
                                        // examined three times, deleting the first two and keeping
                                        // X.
                                        mFilterObject.DeleteElements(i, 1, 0);
                                        mWndPropertyPanel.RootObject = new DatabaseFilterData(mFilterObject, mWndPropertyPanel, true);
                                        i--;
                                        numChildren = mFilterObject.GetNumElements();
                                }
                        }

                        // The icon is cleared directly; ValidateFilter is not re-run here.
                        mFilterErrorProvider.Clear();
                }

                /// <summary>
                /// Event handles the filter panel key press event.
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void mWndPropertyPanel_KeyPress(object sender, KeyPressEventArgs e)
                {
                        // Re-validates on every key press in the panel so the filter icon follows
                        // edits as they are typed.
                        this.ValidateFilter();
                }

                /// <summary>
                /// Cleanup and dispose of managed and unamanged resources.
                /// </summary>
                /// <param name="disposing"></param>
                protected override void Dispose(bool disposing)
                {
                        if (disposing)
                        {
                                if (components != null)
                                {
                                        // The container owns the tooltip and all three error
                                        // providers, which were created with it.
                                        components.Dispose();
                                }

                                if (mWorker != null)
                                {
                                        // CancelAsync only sets CancellationPending, which
                                        // Worker_DoWork does not read; unhooking the completed
                                        // handler is what keeps the combo box refresh from running
                                        // on a disposed control.
                                        if (mWorker.IsBusy)
                                        {
                                                mWorker.CancelAsync();
                                                mWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(this.Worker_RunWorkerCompleted);
                                        }

                                        mWorker.Dispose();
                                        mWorker = null;
                                }
                        }

                        base.Dispose(disposing);
                }

                /// <summary>
                /// Event handles the validation button click event.
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void mValidateButton_Click(object sender, System.EventArgs e)
                {
                        // Validation fetches synchronously on the UI thread, so the wait cursor
                        // covers the whole call.
                        Cursor = Cursors.WaitCursor;
                        // Emptying the remembered connection string makes the cache test fail, so
                        // the table names are fetched again from the database.
                        mPreviousConnectionString = string.Empty;
                        // The call inside PopulateAndValidateTableNameCombobox then finds the
                        // location unchanged and does not fetch a second time.
                        this.GetTableNamesFromDatabase();
                        this.PopulateAndValidateTableNameCombobox();
                        Cursor = Cursors.Default;
                        // An empty table list is reported as a failure to fetch tables rather than
                        // as a name error.
                        if (mTableNames.Count > 0)
                        {
                                string resultString = string.Empty;
                                // ErrorProvider.GetError returns an empty string when no error is
                                // set, so both empty means both names passed the checks just run.
                                if (string.IsNullOrEmpty(mGroupTableErrorProvider.GetError(mGroupTable))
                                        && string.IsNullOrEmpty(mPropertyTableErrorProvider.GetError(mPropertiesTable)))
                                {
                                        resultString += NationalInstruments.TestStand.TSUtils.MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "NO_ERROR_DETECTED");
                                }
                                else
                                {
                                        resultString += NationalInstruments.TestStand.TSUtils.MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "FOUND_ERROR");
                                }

                                // Both outcomes use the same caption and the information icon;
                                // only the message text differs.
                                NationalInstruments.TestStand.TSUtils.TSMessageBox.Show(mEngine, this, resultString, NationalInstruments.TestStand.TSUtils.MiscUtil.RString(mEngine, "PROPERTY_LOADER_ERROR_PROVIDER", "ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                return;
                        }

                        // Reached when no table names were found; this message uses the error
                        // icon.
                        NationalInstruments.TestStand.TSUtils.TSMessageBox.Show(mEngine, this, NationalInstruments.TestStand.TSUtils.MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "ERROR_FETCHING_TABLE"), NationalInstruments.TestStand.TSUtils.MiscUtil.RString(mEngine, "PROPERTY_LOADER_ERROR_PROVIDER", "ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }

                /// <summary>
                /// Label for filter option in database panel.
                /// </summary>
                private System.Windows.Forms.Label mFilterOptionsLabel;

                /// <summary>
                /// Property panel companion showing the filter property panel.
                /// </summary>
                private WndPropertyPanel mWndPropertyPanel;

                /// <summary>
                /// Add button companion to add filter.
                /// </summary>
                private System.Windows.Forms.Button mAddButton;

                /// <summary>
                /// Remove button companion to remove filter.
                /// </summary>
                private System.Windows.Forms.Button mRemoveButton;

                /// <summary>
                /// Necessity variable for designer.
                /// </summary>
                private IContainer components;

                /// <summary>
                /// The split panel containing database info.
                /// </summary>
                private SplitContainer mSplitContainer;

                /// <summary>
                /// The label for property table name in database panel.
                /// </summary>
                private System.Windows.Forms.Label mPropertiesTableLabel;

                /// <summary>
                /// The label for group table name in database panel.
                /// </summary>
                private System.Windows.Forms.Label mGroupTableLabel;

                /// <summary>
                /// The combobox to hold group table name.
                /// </summary>
                private System.Windows.Forms.ComboBox mGroupTable;

                /// <summary>
                /// The combobox to hold property table name.
                /// </summary>
                private System.Windows.Forms.ComboBox mPropertiesTable;

                /// <summary>
                /// Property object from plugin object.
                /// </summary>
                private PropertyObject mPluginSpecificObject;

                /// <summary>
                /// TestStand engine.
                /// </summary>
                private Engine mEngine;

                /// <summary>
                /// The error icon to show error related with filter.
                /// </summary>
                private TSErrorProvider mFilterErrorProvider;

                /// <summary>
                /// The property object to hold filter details.
                /// </summary>
                private PropertyObject mFilterObject;

                /// <summary>
                /// Validate button companion to validate property and group table.
                /// </summary>
                private TSButton mValidateButton;

                /// <summary>
                /// The error icon to show error related with group table.
                /// </summary>
                private ErrorProvider mGroupTableErrorProvider;

                /// <summary>
                /// The error icon to show error related with property table.
                /// </summary>
                private ErrorProvider mPropertyTableErrorProvider;

                /// <summary>
                /// Holds the fetched table names.
                /// </summary>
                private IReadOnlyList<string> mTableNames;

                /// <summary>
                /// Holds the combobox item display and real values.
                /// </summary>
                private List<ComboBoxItem> mComboBoxItems;

                /// <summary>
                /// Holds the previous connection string.
                /// </summary>
                private string mPreviousConnectionString;

                /// <summary>
                /// The sequence context.
                /// </summary>
                private SequenceContext mSequenceContext;

                /// <summary>
                /// The background worker to fetch table names.
                /// </summary>
                private BackgroundWorker mWorker;

                /// <summary>
                /// The tooltip to show help tip.
                /// </summary>
                private ToolTip mToolTip;
        }
}
