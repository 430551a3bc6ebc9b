/*
 * Edits the Excel export options stored in a TestStand plugin-specific property object: the
 * worksheet name, the file format type and a bit mask of optional columns. The constructor builds
 * and localizes the controls, adds the three column items, hooks their check event, and then calls
 * Initialize. Initialize lists the worksheets of the resolved source file and copies the stored
 * values onto the controls. After that, every control event writes its current value straight back
 * into the same property object, so that object is the only shared state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoaderUI;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    public class ExcelExportControl : UserControl
    {
        private GroupBox mGroupBox;
        private RadioButton mUseFlattenedType;
        private RadioButton mUseDefault;
        private ListView mOptionalColumnsListView;
        private ComboBox mWorkSheet;
        private Label mWorkSheetLabel;

        /// <summary>
        /// Keys of the values read and written in mPluginSpecificOptions.
        /// </summary>
        private const string OptionalColumnsToExport = "OptionalColumnsToExport";
        private const string WorkSheet = "Worksheet";
        private const string FileFormatType = "FileFormatType";

        /// <summary>
        /// Provides the PluginSpecificObject
        /// </summary>
        private PropertyObject mPluginSpecificOptions;

        /// <summary>
        /// Provides Engine object
        /// </summary>
        private Engine mEngine;

        /// <summary>
        /// Provides SequenceContext object
        /// </summary>
        private SequenceContext mSequenceContext;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pluginSpecificObject">plugin specific options</param>
        /// <param name="engine">TestStand Engine</param>
        /// <param name="sequenceContext">TestStand active context</param>
        public ExcelExportControl(PropertyObject pluginSpecificObject, Engine engine, SequenceContext sequenceContext)
        {
            InitializeComponent();
            mPluginSpecificOptions = pluginSpecificObject;
            mEngine = engine;
            mSequenceContext = sequenceContext;
            Localize();
            FillListView();
            // The check handler is hooked after the items exist. SetInitialState then checks
            // items, and each check fires the handler, which rewrites the stored mask.
            mOptionalColumnsListView.ItemChecked += mOptionalColumnsListView_ItemChecked;
            Initialize();
        }

        /// <summary>
        /// Worksheets are listed before the stored name is restored, so the restored text is
        /// applied after the item list has been cleared and refilled.
        /// </summary>
        public void Initialize()
        {
            FindExcelFileAndFillCombobox();
            SetInitialState();
        }

        /// <summary>
        /// Localizes the controls on this control
        /// </summary>
        private void Localize()
        {
            mWorkSheetLabel.Text = MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "WORKSHEET");
            mGroupBox.Text = MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "FILE_FORMAT_TYPE");
            mUseDefault.Text = MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "FILE_FORMAT_DEFAULT");
            mUseFlattenedType.Text = MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "FILE_FORMAT_FLATTENED");
        }

        /// <summary>
        /// Sets initial state for the controls
        /// </summary>
        private void SetInitialState()
        {
            mWorkSheet.Text = mPluginSpecificOptions.GetValString(WorkSheet, 0);
            // The stored number is cast to the flatten enum. Only None and All select a radio
            // button; any other value leaves both unchecked.
            int fileFormatType = (int)mPluginSpecificOptions.GetValNumber(FileFormatType, 0);
            CSVandTXTExportControl.FlattenPropertyLoaderFile fileFormatValue = (CSVandTXTExportControl.FlattenPropertyLoaderFile)fileFormatType;

            switch (fileFormatValue)
            {
                case CSVandTXTExportControl.FlattenPropertyLoaderFile.None:
                    {
                        mUseDefault.Checked = true;
                        break;
                    }
                case CSVandTXTExportControl.FlattenPropertyLoaderFile.All:
                    {
                        mUseFlattenedType.Checked = true;
                        break;
                    }
            }

            // Item indexes 0, 1 and 2 match the order in which FillListView adds Sequence,
            // Category and Type. For example, a mask holding Sequence and Type checks items 0 and
            // 2. As each item is checked, the handler recomputes the mask from the items checked
            // so far, so after the last one the stored mask holds just these three flags.
            int optionalColumnsToExport = (int)mPluginSpecificOptions.GetValNumber(OptionalColumnsToExport, 0);

            if ((optionalColumnsToExport & (int)CSVandTXTExportControl.OptionalColumns.Sequence) != 0)
            {
                mOptionalColumnsListView.Items[0].Checked = true;
            }
            if ((optionalColumnsToExport & (int)CSVandTXTExportControl.OptionalColumns.Category) != 0)
            {
                mOptionalColumnsListView.Items[1].Checked = true;
            }
            if ((optionalColumnsToExport & (int)CSVandTXTExportControl.OptionalColumns.Type) != 0)
            {
                mOptionalColumnsListView.Items[2].Checked = true;
            }
        }

        /// <summary>
        /// The source location is read from the grandparent's Options.CommonOptions.Source.Location
        /// and evaluated as an expression in the sequence context. FindFile then resolves it
        /// relative to the sequence file and may prompt, depending on user preference. If the file
        /// is not found, the worksheet list is left as it was.
        /// </summary>
        private void FindExcelFileAndFillCombobox()
        {
            // Resolve file relative to file containing interface definition
            string fileLocationSelected = StringUtility.EvaluateString(mPluginSpecificOptions.Parent.Parent.GetValString("Options.CommonOptions.Source.Location", (int)PropOption.NoOptions), mSequenceContext);
            string fullFilename = null;
            bool userCancelled;

            bool success = mEngine.FindFile(
                fileLocationSelected,
                out fullFilename,
                out userCancelled,
                FindFilePromptOptions.FindFile_PromptHonorUserPreference,
                FindFileSearchListOptions.FindFile_AddDirToSrchList_Ask,
                false,
                mSequenceContext.SequenceFile);

            // We only need to get worksheets when the file exists, otherwise, at a later stage, an appropriate error notice is displayed
            if (success)
            {
                // Worksheet names are read through NI_Excel.dll in the TestStand local directory's
                // PropertyLoader folder.
                string dllPath = mEngine.GetTestStandPath(TestStandPaths.TS_PATHS_LOCAL_DIR) + "\\PropertyLoader\\" + "NI_Excel.dll";
                PluginSpecificHelper pluginSpecificHelper = new PluginSpecificHelper(dllPath, fullFilename);
                List<string> workSheets = pluginSpecificHelper.GetNameList();
                // Names are sorted alphabetically before display.
                workSheets.Sort();
                // Clearing first keeps a repeated Initialize call from adding duplicate entries.
                mWorkSheet.Items.Clear();
                foreach (var workSheet in workSheets)
                {
                    mWorkSheet.Items.Add(workSheet);
                }
            }
        }

        private void FillListView()
        {
            mOptionalColumnsListView.Columns.Add(MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "OPTIONAL_COLUMNS"));
            ListViewItem sequenceListViewItem = new ListViewItem();
            sequenceListViewItem.Text = MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "OPTIONAL_COLUMN_SEQUENCE");
            sequenceListViewItem.Tag = CSVandTXTExportControl.OptionalColumns.Sequence;
            mOptionalColumnsListView.Items.Add(sequenceListViewItem);

            ListViewItem categoryListViewItem = new ListViewItem();
            categoryListViewItem.Text = MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "OPTIONAL_COLUMN_CATEGORY");
            categoryListViewItem.Tag = CSVandTXTExportControl.OptionalColumns.Category;
            mOptionalColumnsListView.Items.Add(categoryListViewItem);

            ListViewItem typeListViewItem = new ListViewItem();
            typeListViewItem.Text = MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "OPTIONAL_COLUMN_TYPE");
            typeListViewItem.Tag = CSVandTXTExportControl.OptionalColumns.Type;
            mOptionalColumnsListView.Items.Add(typeListViewItem);
            // Sized after the items are added so the single column fills the list width less 5
            // pixels.
            mOptionalColumnsListView.Columns[0].Width = mOptionalColumnsListView.Width - 5;
        }

        /// <summary>
        /// Switching radio buttons raises CheckedChanged on both of them; only the newly checked
        /// one writes the format.
        /// </summary>
        private void mUseDefault_CheckedChanged(object sender, EventArgs e)
        {
            if (mUseDefault.Checked)
            {
                mPluginSpecificOptions.SetValNumber(FileFormatType, 0, (int)CSVandTXTExportControl.FlattenPropertyLoaderFile.None);
            }
        }

        private void mUseFlattenedType_CheckedChanged(object sender, EventArgs e)
        {
            if (mUseFlattenedType.Checked)
            {
                mPluginSpecificOptions.SetValNumber(FileFormatType, 0, (int)CSVandTXTExportControl.FlattenPropertyLoaderFile.All);
            }    
        }

        private void mOptionalColumnsListView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // The mask is rebuilt from every item rather than from e.Item alone, so the result
            // does not depend on which item changed. For example, Sequence and Category checked
            // gives Sequence | Category, and nothing checked stores None.
            CSVandTXTExportControl.OptionalColumns optionalColumnsToExportEnum = CSVandTXTExportControl.OptionalColumns.None;
            foreach (ListViewItem lvi in mOptionalColumnsListView.Items)
            {
                if (lvi.Checked)
                {
                    CSVandTXTExportControl.OptionalColumns optionalColumnEnum = (CSVandTXTExportControl.OptionalColumns)lvi.Tag;
                    optionalColumnsToExportEnum = optionalColumnsToExportEnum | optionalColumnEnum;
                }
            }
            mPluginSpecificOptions.SetValNumber(OptionalColumnsToExport, 0, (int)(optionalColumnsToExportEnum));
        }

        /// <summary>
        /// This method is called from the constructor to initialize the controls
        /// </summary>
        private void InitializeComponent()
        {
            this.mGroupBox = new System.Windows.Forms.GroupBox();
            this.mUseFlattenedType = new System.Windows.Forms.RadioButton();
            this.mUseDefault = new System.Windows.Forms.RadioButton();
            this.mOptionalColumnsListView = new System.Windows.Forms.ListView();
            this.mWorkSheet = new System.Windows.Forms.ComboBox();
            this.mWorkSheetLabel = new System.Windows.Forms.Label();
            this.mGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // mGroupBox
            // 
            this.mGroupBox.Controls.Add(this.mUseFlattenedType);
            this.mGroupBox.Controls.Add(this.mUseDefault);
            this.mGroupBox.Location = new System.Drawing.Point(15, 57);
            this.mGroupBox.Name = "mGroupBox";
            this.mGroupBox.Size = new System.Drawing.Size(236, 85);
            this.mGroupBox.TabIndex = 3;
            this.mGroupBox.TabStop = false;
            this.mGroupBox.Text = "File Format Type";
            // 
            // mUseFlattenedType
            // 
            this.mUseFlattenedType.AutoSize = true;
            this.mUseFlattenedType.Location = new System.Drawing.Point(28, 52);
            this.mUseFlattenedType.Name = "mUseFlattenedType";
            this.mUseFlattenedType.Size = new System.Drawing.Size(91, 17);
            this.mUseFlattenedType.TabIndex = 1;
            this.mUseFlattenedType.TabStop = true;
            this.mUseFlattenedType.Text = "Use Flattened";
            this.mUseFlattenedType.UseVisualStyleBackColor = true;
            this.mUseFlattenedType.CheckedChanged += new System.EventHandler(this.mUseFlattenedType_CheckedChanged);
            // 
            // mUseDefault
            // 
            this.mUseDefault.AutoSize = true;
            this.mUseDefault.Location = new System.Drawing.Point(28, 29);
            this.mUseDefault.Name = "mUseDefault";
            this.mUseDefault.Size = new System.Drawing.Size(81, 17);
            this.mUseDefault.TabIndex = 0;
            this.mUseDefault.TabStop = true;
            this.mUseDefault.Text = "Use Default";
            this.mUseDefault.UseVisualStyleBackColor = true;
            this.mUseDefault.CheckedChanged += new System.EventHandler(this.mUseDefault_CheckedChanged);
            // 
            // mOptionalColumnsListView
            // 
            this.mOptionalColumnsListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mOptionalColumnsListView.CheckBoxes = true;
            this.mOptionalColumnsListView.Location = new System.Drawing.Point(271, 3);
            this.mOptionalColumnsListView.Name = "mOptionalColumnsListView";
            this.mOptionalColumnsListView.Size = new System.Drawing.Size(340, 139);
            this.mOptionalColumnsListView.TabIndex = 4;
            this.mOptionalColumnsListView.UseCompatibleStateImageBehavior = false;
            this.mOptionalColumnsListView.View = System.Windows.Forms.View.Details;
            // 
            // mWorkSheet
            // 
            this.mWorkSheet.FormattingEnabled = true;
            this.mWorkSheet.Location = new System.Drawing.Point(15, 20);
            this.mWorkSheet.Name = "mWorkSheet";
            this.mWorkSheet.Size = new System.Drawing.Size(236, 21);
            this.mWorkSheet.TabIndex = 2;
            this.mWorkSheet.SelectedIndexChanged += new System.EventHandler(this.mWorkSheet_SelectedIndexChanged);
            this.mWorkSheet.TextUpdate += new System.EventHandler(this.mWorkSheet_TextUpdate);
            // 
            // mWorkSheetLabel
            // 
            this.mWorkSheetLabel.AutoSize = true;
            this.mWorkSheetLabel.Location = new System.Drawing.Point(12, 3);
            this.mWorkSheetLabel.Name = "mWorkSheetLabel";
            this.mWorkSheetLabel.Size = new System.Drawing.Size(59, 13);
            this.mWorkSheetLabel.TabIndex = 1;
            this.mWorkSheetLabel.Text = "Worksheet";
            // 
            // ExcelExportControl
            // 
            this.Controls.Add(this.mWorkSheet);
            this.Controls.Add(this.mWorkSheetLabel);
            this.Controls.Add(this.mOptionalColumnsListView);
            this.Controls.Add(this.mGroupBox);
            this.Name = "ExcelExportControl";
            this.Size = new System.Drawing.Size(614, 151);
            this.mGroupBox.ResumeLayout(false);
            this.mGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Covers names typed by hand, which need not be in the list.
        /// </summary>
        private void mWorkSheet_TextUpdate(object sender, EventArgs e)
        {
            mPluginSpecificOptions.SetValString(WorkSheet, 0, mWorkSheet.Text);
        }

        /// <summary>
        /// Covers names picked from the drop-down; together with TextUpdate, the stored worksheet
        /// follows every change the user makes.
        /// </summary>
        private void mWorkSheet_SelectedIndexChanged(object sender, EventArgs e)
        {
            mPluginSpecificOptions.SetValString(WorkSheet, 0, mWorkSheet.Text);
        }
    }
}
