/*
 * Edits the database export settings held in a TestStand property object: the group and properties
 * table names, whether existing records are overwritten or new ones inserted, and a bitmask of
 * optional columns. The constructor builds and localizes the controls, fills the column checklist,
 * hooks its ItemChecked event, then calls Initialize, which loads the stored values into the
 * controls and starts a background fetch of the database's table names. Every control change is
 * written straight back to the property object. Editing either table box revalidates both, because
 * each check compares the two names. The worker thread and the UI thread share the mTableNames and
 * mErrMsg fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.PropertyLoaderUI;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
	public class DatabaseExportControl : System.Windows.Forms.UserControl
	{
		#region Private Enums
		/// <summary>
		/// Bit flags read from the stored OptionalColumnsToExport number. Bits 1, 2 and 4 map to
		/// checklist rows 0, 1 and 2 in SetInitialState.
		/// </summary>
		[Flags]
		internal enum OptionalColumns
		{
			None = 0,
			Sequence = 1,
			Type = 2,
			SequenceFile = 4
		}
		#endregion

		#region Private Members

		/// <summary>
		/// Error text set by the background fetch and read on completion. It is reset to empty
		/// before each fetch starts.
		/// </summary>
		string mErrMsg = "";

		System.Windows.Forms.Label mPropertiesTableLabel;
		System.Windows.Forms.Label mGroupTableLabel;
		System.Windows.Forms.GroupBox mGroupBox;
		System.Windows.Forms.RadioButton mInsertNew;
		System.Windows.Forms.RadioButton mOverWrite;
		NationalInstruments.TestStand.Interop.API.PropertyObject mPluginSpecificObject;
		NationalInstruments.TestStand.Interop.API.Engine mEngine;

		/// <summary>
		/// Table names fetched for the current connection string. Null means no fetch has finished
		/// yet, and the validators then show no error. An empty list means the fetch found no
		/// tables or failed.
		/// </summary>
		List<string> mTableNames;

		/// <summary>
		/// Connection string the cached mTableNames was fetched with. A fetch under a different
		/// string, compared case-insensitively, replaces the cache.
		/// </summary>
		string mPreviousConnectionString;

		SequenceContext mSequenceContext;

		BackgroundWorker mWorker; // Take connection string value outside the sequence editor thread.

		private const string OverwriteExistingRecord = "OverwriteExistingRecord";

		#endregion

		#region Constructors

		/// <summary>
		/// The order matters here. FillListView must add the three checklist rows before
		/// SetInitialState checks them by index. ItemChecked is hooked before Initialize, so the
		/// stored flags are rewritten from the row tags as the boxes get checked.
		/// </summary>
		internal DatabaseExportControl(NationalInstruments.TestStand.Interop.API.PropertyObject obj, NationalInstruments.TestStand.Interop.API.SequenceContext sequenceContext)
		{
			InitializeComponent();

			mGroupTableErrorProvider.Icon = TestStand.TSUtils.TSImages.ImageToIcon(TestStand.TSUtils.TSImages.ImageList.Images["Error.ico"]);
			mPropertyTableErrorProvider.Icon = TestStand.TSUtils.TSImages.ImageToIcon(TestStand.TSUtils.TSImages.ImageList.Images["Error.ico"]);

			mSequenceContext = sequenceContext;
			mPluginSpecificObject = obj;
			mEngine = sequenceContext.Engine;

			Localize();

			FillListView();

			mOptionalColumnsListView.ItemChecked += mOptionalColumnsListView_ItemChecked;

			Initialize();
		}

		/// <summary>
		/// Public, so it can be called again to reload the stored settings and fetch the table
		/// names again.
		/// </summary>
		public void Initialize()
		{
			SetInitialState();

			FetchTableName();
		}

		void Localize()
		{
			mGroupTableLabel.Text = mEngine.RString("IMPORT_EXPORT_TOOL", "DATABASE_GROUP_TABLE");
			mPropertiesTableLabel.Text = mEngine.RString("IMPORT_EXPORT_TOOL", "DATABASE_PROPERTIES_TABLE");
			mGroupBox.Text = mEngine.RString("IMPORT_EXPORT_TOOL", "DATABASE_RECORDS");
			mOverWrite.Text = mEngine.RString("IMPORT_EXPORT_TOOL", "DATABASE_OVERWRITE_RECORDS");
			mInsertNew.Text  = mEngine.RString("IMPORT_EXPORT_TOOL", "DATABASE_INSERT_NEW_RECORDS");
		}

		void SetInitialState()
		{
			// Setting these texts raises TextChanged, which writes the same names back. Their
			// validation shows nothing yet because mTableNames is still null before the first
			// fetch.
			mGroupTable.Text = mPluginSpecificObject.GetValString("GroupTableName", 0);
			mPropertiesTable.Text = mPluginSpecificObject.GetValString("PropertyTableName", 0);

			// Checking a radio button raises its CheckedChanged handler, which stores the same
			// boolean back.
			bool overwriteOption = mPluginSpecificObject.GetValBoolean(OverwriteExistingRecord, 0);

			if (overwriteOption)
			{
				mOverWrite.Checked = true;
			}
			else
			{
				mInsertNew.Checked = true;
			}

			// For example, a stored value of 5 (1 | 4) checks rows 0 and 2 and leaves row 1
			// unchecked.
			int optionalColumnsValues = (int)mPluginSpecificObject.GetValNumber("OptionalColumnsToExport", 0);

			if ((optionalColumnsValues & (int)OptionalColumns.Sequence) != 0)
			{
				mOptionalColumnsListView.Items[0].Checked = true;
			}

			if ((optionalColumnsValues & (int)OptionalColumns.Type) != 0)
			{
				mOptionalColumnsListView.Items[1].Checked = true;
			}

			if ((optionalColumnsValues & (int)OptionalColumns.SequenceFile) != 0)
			{
				mOptionalColumnsListView.Items[2].Checked = true;
			}
		}

		/// <summary>
		/// Runs GetTableNamesFromDatabase on a worker thread so that a slow database connection
		/// does not block the editor. The completion handler then fills the combo boxes. The wait
		/// cursor stays until completion.
		/// </summary>
		void FetchTableName()
		{
			mWorker = new BackgroundWorker();
			mWorker.DoWork += Worker_DoWork;
			mWorker.RunWorkerCompleted += Worker_RunWorkerCompleted;
			mWorker.WorkerSupportsCancellation = true;
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			mErrMsg = string.Empty;
			mWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Runs after the worker finishes, so the combo boxes are updated only once mTableNames has
		/// been settled.
		/// </summary>
		void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			PopulateAndValidateTableNameCombobox();
			this.Cursor = System.Windows.Forms.Cursors.Default;
		}

		void Worker_DoWork(object sender, DoWorkEventArgs e)
		{
			GetTableNamesFromDatabase();
		}

		/// <summary>
		/// Decides which error the group table box shows, in this order: nothing while the names
		/// are not yet fetched; a fetch error when the list is empty; otherwise the passed error if
		/// one is given, or else an empty-name or same-as-properties check. Each call clears the
		/// provider first, so the last call decides what is shown.
		/// </summary>
		void SetGroupTableError(string error)
		{
			string errMsg = string.Empty;
			mGroupTableErrorProvider.Clear();
			if (mTableNames != null)
			{
				if (mTableNames.Count == 0)
				{
					errMsg = mEngine.RString("IMPORT_EXPORT_TOOL", "ERROR_FETCHING_TABLE");
				}
				else if (string.IsNullOrEmpty(error))
				{
					if (string.IsNullOrEmpty(mGroupTable.Text))
					{
						errMsg = mEngine.RString("IMPORT_EXPORT_TOOL", "GROUP_TABLE_EMPTY_ERROR");
					}
					else if (mGroupTable.Text.StringEqualsIgnoreCase(mPropertiesTable.Text))
					{
						errMsg = mEngine.RString("IMPORT_EXPORT_TOOL", "GROUP_PROPERTIES_TABLE_SAME_ERROR");
					}
				}
				else
				{
					errMsg = error;
				}
			}

			if (!errMsg.IsEmpty())
			{
				mGroupTableErrorProvider.SetError(mGroupTable, errMsg);
				mGroupTableErrorProvider.SetIconAlignment(mGroupTable, System.Windows.Forms.ErrorIconAlignment.TopRight);
			}
		}

		/// <summary>
		/// Mirrors SetGroupTableError for the properties table box. It applies the same precedence
		/// but checks the properties name for being empty.
		/// </summary>
		void SetPropertyTableError(string error)
		{
			string errMsg = string.Empty;
			mPropertyTableErrorProvider.Clear();
			if (mTableNames != null)
			{
				if (mTableNames.Count == 0)
				{
					errMsg = mEngine.RString("IMPORT_EXPORT_TOOL", "ERROR_FETCHING_TABLE");
				}
				else if (string.IsNullOrEmpty(error))
				{
					if (string.IsNullOrEmpty(mPropertiesTable.Text))
					{
						errMsg = mEngine.RString("IMPORT_EXPORT_TOOL", "PROPERTY_TABLE_EMPTY_ERROR");
					}
					else if (mGroupTable.Text.StringEqualsIgnoreCase(mPropertiesTable.Text))
					{
						errMsg = mEngine.RString("IMPORT_EXPORT_TOOL", "GROUP_PROPERTIES_TABLE_SAME_ERROR");
					}
				}
				else
				{
					errMsg = error;
				}
			}

			if (!errMsg.IsEmpty())
			{
				mPropertyTableErrorProvider.SetError(mPropertiesTable, errMsg);
				mPropertyTableErrorProvider.SetIconAlignment(mPropertiesTable, System.Windows.Forms.ErrorIconAlignment.TopRight);
			}
		}

        void GetTableNamesFromDatabase()
        {
            // The connection string is an expression stored two levels up the property tree. It is
            // evaluated in the sequence context, so it can depend on runtime values.
            string connectionStr = StringUtility.EvaluateString(mPluginSpecificObject.Parent.Parent.GetValString("Options.CommonOptions.Source.Location", 0), mSequenceContext);
            // Fetches again only on the first call or when the evaluated connection string has
            // changed. Otherwise the cached names are reused.
            if (mTableNames == null || !mPreviousConnectionString.StringEqualsIgnoreCase(connectionStr))
            {
                try
                {
                    string databaseAdapter = mEngine.GetTestStandPath(TestStandPaths.TS_PLUGINS) + @"\PropertyLoader\AldeLor.dll";
                    PluginSpecificHelper helper = new PluginSpecificHelper(databaseAdapter, connectionStr, mEngine);
                    mTableNames = helper.GetNameList();
                    // This is updated only on success, so a failed fetch is retried on the next
                    // call even with the same string.
                    mPreviousConnectionString = connectionStr;
                }
                catch
                {
                    mErrMsg = mEngine.RString("IMPORT_EXPORT_TOOL", "TABLE_FETCH_ERROR");
                    // On failure the earlier names are kept if any exist. Otherwise an empty list
                    // is used, so the completion handler never sees null.
                    mTableNames = mTableNames ?? new List<string>();
                }
            }
        }

		/// <summary>
		/// Rebuilds both combo lists from the fetched names and then sets the error marks. With an
		/// empty list, both boxes end up showing the fetch-table error whatever message is passed,
		/// because an empty list takes precedence.
		/// </summary>
		void PopulateAndValidateTableNameCombobox()
		{
			mGroupTable.Items.Clear();
			mPropertiesTable.Items.Clear();

			int size = mTableNames.Count;

			if (size == 0)
			{
				string errmsg = mEngine.RString("IMPORT_EXPORT_TOOL", "TABLE_FETCH_ERROR");
				SetGroupTableError(errmsg);
				SetPropertyTableError(errmsg);
			}

			// Sorts a copy, so mTableNames keeps the order the database returned.
			string[] sortedArray = mTableNames.ToArray();
			Array.Sort(sortedArray);

			for (int i = 0; i < size; i++)
			{
				mGroupTable.Items.Add(sortedArray[i]);
				mPropertiesTable.Items.Add(sortedArray[i]);
			}

			// Runs for every fetch, so a caught fetch failure in mErrMsg is shown even when
			// earlier names were kept.
			SetGroupTableError(mErrMsg);
			SetPropertyTableError(mErrMsg);
		}

		/// <summary>
		/// Adds one checklist row per optional column. Each row's Tag holds a value from
		/// CSVandTXTExportControl.OptionalColumns, and ItemChecked ORs these values into the stored
		/// number.
		/// </summary>
		void FillListView()
		{
			mOptionalColumnsListView.Columns.Add(mEngine.RString("IMPORT_EXPORT_TOOL", "OPTIONAL_COLUMNS"));

			//Load Properties.
			System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem();
			item.Text = mEngine.RString("IMPORT_EXPORT_TOOL", "OPTIONAL_COLUMN_SEQUENCE");
			item.Tag = CSVandTXTExportControl.OptionalColumns.Sequence;
			mOptionalColumnsListView.Items.Add(item);

			item = new System.Windows.Forms.ListViewItem();
			item.Text = mEngine.RString("IMPORT_EXPORT_TOOL", "OPTIONAL_COLUMN_TYPE");
			item.Tag = CSVandTXTExportControl.OptionalColumns.Category;
			mOptionalColumnsListView.Items.Add(item);

			item = new System.Windows.Forms.ListViewItem();
			item.Text = mEngine.RString("IMPORT_EXPORT_TOOL", "OPTIONAL_COLUMN_SEQUENCE_FILE");
			item.Tag = CSVandTXTExportControl.OptionalColumns.Type;
			mOptionalColumnsListView.Items.Add(item);

			// Makes the single header column span the list width, less 5 pixels.
			mOptionalColumnsListView.Columns[0].Width = mOptionalColumnsListView.Width - 5;
		}

		#endregion

		#region Designer generated code

		private System.Windows.Forms.ListView mOptionalColumnsListView;
		private System.Windows.Forms.ComboBox mPropertiesTable;
		private System.Windows.Forms.ComboBox mGroupTable;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				// If a fetch is still running, the completion handler is detached so that it does
				// not update combo boxes that are being disposed.
				if (mWorker != null)
				{
					if (mWorker.IsBusy)
					{
						mWorker.CancelAsync();
						mWorker.RunWorkerCompleted -= Worker_RunWorkerCompleted;
					}
					mWorker.Dispose();
					mWorker = null;
				}
			}

			base.Dispose(disposing);
		}

		#region Code generated by the Windows Form Designer

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mPropertiesTableLabel = new System.Windows.Forms.Label();
			this.mGroupTableLabel = new System.Windows.Forms.Label();
			this.mGroupBox = new System.Windows.Forms.GroupBox();
			this.mInsertNew = new System.Windows.Forms.RadioButton();
			this.mOverWrite = new System.Windows.Forms.RadioButton();
			this.mOptionalColumnsListView = new System.Windows.Forms.ListView();
			this.mPropertiesTable = new System.Windows.Forms.ComboBox();
			this.mGroupTable = new System.Windows.Forms.ComboBox();
			this.mGroupTableErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.mPropertyTableErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.mGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.mGroupTableErrorProvider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mPropertyTableErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// mPropertiesTableLabel
			// 
			this.mPropertiesTableLabel.AutoSize = true;
			this.mPropertiesTableLabel.Location = new System.Drawing.Point(18, 52);
			this.mPropertiesTableLabel.Name = "mPropertiesTableLabel";
			this.mPropertiesTableLabel.Size = new System.Drawing.Size(87, 13);
			this.mPropertiesTableLabel.TabIndex = 3;
			this.mPropertiesTableLabel.Text = "Properties Table:";
			// 
			// mGroupTableLabel
			// 
			this.mGroupTableLabel.AutoSize = true;
			this.mGroupTableLabel.Location = new System.Drawing.Point(18, 5);
			this.mGroupTableLabel.Name = "mGroupTableLabel";
			this.mGroupTableLabel.Size = new System.Drawing.Size(72, 13);
			this.mGroupTableLabel.TabIndex = 1;
			this.mGroupTableLabel.Text = "Group Table: ";
			// 
			// mGroupBox
			// 
			this.mGroupBox.Controls.Add(this.mInsertNew);
			this.mGroupBox.Controls.Add(this.mOverWrite);
			this.mGroupBox.Location = new System.Drawing.Point(18, 99);
			this.mGroupBox.Name = "mGroupBox";
			this.mGroupBox.Size = new System.Drawing.Size(225, 69);
			this.mGroupBox.TabIndex = 5;
			this.mGroupBox.TabStop = false;
			this.mGroupBox.Text = "Database Records";
			// 
			// mInsertNew
			// 
			this.mInsertNew.AutoSize = true;
			this.mInsertNew.Location = new System.Drawing.Point(15, 44);
			this.mInsertNew.Name = "mInsertNew";
			this.mInsertNew.Size = new System.Drawing.Size(119, 17);
			this.mInsertNew.TabIndex = 1;
			this.mInsertNew.TabStop = true;
			this.mInsertNew.Text = "Insert New Records";
			this.mInsertNew.UseVisualStyleBackColor = true;
			this.mInsertNew.CheckedChanged += new System.EventHandler(this.mInsertNew_CheckedChanged);
			// 
			// mOverWrite
			// 
			this.mOverWrite.AutoSize = true;
			this.mOverWrite.Location = new System.Drawing.Point(15, 21);
			this.mOverWrite.Name = "mOverWrite";
			this.mOverWrite.Size = new System.Drawing.Size(152, 17);
			this.mOverWrite.TabIndex = 0;
			this.mOverWrite.TabStop = true;
			this.mOverWrite.Text = "Overwrite Existing Records";
			this.mOverWrite.UseVisualStyleBackColor = true;
			this.mOverWrite.CheckedChanged += new System.EventHandler(this.mOverWrite_CheckedChanged);
			// 
			// mOptionalColumnsListView
			// 
			this.mOptionalColumnsListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mOptionalColumnsListView.CheckBoxes = true;
			this.mOptionalColumnsListView.Location = new System.Drawing.Point(279, 7);
			this.mOptionalColumnsListView.Name = "mOptionalColumnsListView";
			this.mOptionalColumnsListView.Size = new System.Drawing.Size(332, 153);
			this.mOptionalColumnsListView.TabIndex = 6;
			this.mOptionalColumnsListView.UseCompatibleStateImageBehavior = false;
			this.mOptionalColumnsListView.View = System.Windows.Forms.View.Details;
			// 
			// mPropertiesTable
			// 
			this.mPropertiesTable.FormattingEnabled = true;
			this.mPropertiesTable.Location = new System.Drawing.Point(21, 71);
			this.mPropertiesTable.Name = "mPropertiesTable";
			this.mPropertiesTable.Size = new System.Drawing.Size(222, 21);
			this.mPropertiesTable.TabIndex = 8;
			this.mPropertiesTable.SelectedIndexChanged += new System.EventHandler(this.mPropertiesTable_SelectedIndexChanged);
			this.mPropertiesTable.TextChanged += new System.EventHandler(this.mPropertiesTable_TextChanged);
			// 
			// mGroupTable
			// 
			this.mGroupTable.FormattingEnabled = true;
			this.mGroupTable.Location = new System.Drawing.Point(21, 22);
			this.mGroupTable.Name = "mGroupTable";
			this.mGroupTable.Size = new System.Drawing.Size(222, 21);
			this.mGroupTable.TabIndex = 7;
			this.mGroupTable.SelectedIndexChanged += new System.EventHandler(this.mGroupTable_SelectedIndexChanged);
			this.mGroupTable.TextChanged += new System.EventHandler(this.mGroupTable_TextChanged);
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
			// DatabaseExportControl
			// 
			this.AutoScroll = true;
			this.Controls.Add(this.mPropertiesTable);
			this.Controls.Add(this.mGroupTable);
			this.Controls.Add(this.mOptionalColumnsListView);
			this.Controls.Add(this.mGroupBox);
			this.Controls.Add(this.mPropertiesTableLabel);
			this.Controls.Add(this.mGroupTableLabel);
			this.Name = "DatabaseExportControl";
			this.Size = new System.Drawing.Size(614, 172);
			this.mGroupBox.ResumeLayout(false);
			this.mGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.mGroupTableErrorProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mPropertyTableErrorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

        private System.Windows.Forms.ErrorProvider mGroupTableErrorProvider;
        private System.Windows.Forms.ErrorProvider mPropertyTableErrorProvider;
        #endregion

        #region Event Handler

		const string ExportOptionalColumnValues = "OptionalColumnsToExport";

		/// <summary>
		/// Rebuilds the whole bitmask from every checked row instead of toggling only the changed
		/// one, so the stored value always matches the visible checks.
		/// </summary>
		void mOptionalColumnsListView_ItemChecked(object sender, System.Windows.Forms.ItemCheckedEventArgs e)
		{
			int optionalColumnsValue = 0;

			foreach (System.Windows.Forms.ListViewItem item in mOptionalColumnsListView.Items)
			{
				if (item.Checked)
				{
					CSVandTXTExportControl.OptionalColumns col = (CSVandTXTExportControl.OptionalColumns)item.Tag;
					optionalColumnsValue |= (int)col;
				}
			}

			mPluginSpecificObject.SetValNumber(ExportOptionalColumnValues, 0, optionalColumnsValue);
		}

		/// <summary>
		/// Skips the FETCHING_TABLE_NAME placeholder text so that it is never stored as a table
		/// name. Otherwise it stores the text and revalidates both boxes, since the same-name check
		/// involves both.
		/// </summary>
		void mGroupTable_TextChanged(object sender, EventArgs e)
		{
			if (!mGroupTable.Text.StringEqualsIgnoreCase(mEngine.RString("IMPORT_EXPORT_TOOL", "FETCHING_TABLE_NAME")))
			{
				mPluginSpecificObject.SetValString("GroupTableName", 0, mGroupTable.Text);
				SetGroupTableError(null);
				SetPropertyTableError(null);
			}
		}

		void mPropertiesTable_TextChanged(object sender, EventArgs e)
		{
			if (!mPropertiesTable.Text.StringEqualsIgnoreCase(mEngine.RString("IMPORT_EXPORT_TOOL", "FETCHING_TABLE_NAME")))
			{
				mPluginSpecificObject.SetValString("PropertyTableName", 0, mPropertiesTable.Text);
				SetPropertyTableError(null);
				SetGroupTableError(null);
			}
		}

		/// <summary>
		/// Only the button that becomes checked writes the option. The button that loses its check
		/// is ignored, so each switch writes the option once.
		/// </summary>
		void mOverWrite_CheckedChanged(object sender, EventArgs e)
		{
			if (mOverWrite.Checked)
			{
				mPluginSpecificObject.SetValBoolean(OverwriteExistingRecord, 0, true);
			}
		}

		void mInsertNew_CheckedChanged(object sender, EventArgs e)
		{
			if (mInsertNew.Checked)
			{
				mPluginSpecificObject.SetValBoolean(OverwriteExistingRecord, 0, false);
			}
		}

		/// <summary>
		/// If the placeholder text is selected, the list is replaced by the single stored name and
		/// that name is selected again, so the stored value stays in effect.
		/// </summary>
		void mPropertiesTable_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!mPropertiesTable.Text.StringEqualsIgnoreCase(mEngine.RString("IMPORT_EXPORT_TOOL", "FETCHING_TABLE_NAME")))
			{
				mPluginSpecificObject.SetValString("PropertyTableName", 0, mPropertiesTable.Text);
				SetPropertyTableError(null);
				SetGroupTableError(null);
			}
			else
			{
				// to restore the selected item to previous value.
				mPropertiesTable.Items.Clear();
				mPropertiesTable.Items.Add (mPluginSpecificObject.GetValString("PropertyTableName", 0));
				mPropertiesTable.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Mirrors mPropertiesTable_SelectedIndexChanged for the group table, storing or restoring
		/// GroupTableName.
		/// </summary>
		void mGroupTable_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!mGroupTable.Text.StringEqualsIgnoreCase(mEngine.RString("IMPORT_EXPORT_TOOL", "FETCHING_TABLE_NAME")))
			{
				mPluginSpecificObject.SetValString("GroupTableName", 0, mGroupTable.Text);
				SetGroupTableError(null);
				SetPropertyTableError(null);
			}
			else
			{
				// to restore the selected item to previous value.
				mGroupTable.Items.Clear();
				mGroupTable.Items.Add (mPluginSpecificObject.GetValString("GroupTableName", 0));
				mGroupTable.SelectedIndex = 0;
			}
		}
		#endregion

	}
}
