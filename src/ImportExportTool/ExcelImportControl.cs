using System.Collections.Generic;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoaderUI;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    /// <summary>
    /// This is a user control class which contains the options associated with the import tool with default plugin selected
    /// </summary>
    public class ExcelImportControl : UserControl
    {
        private Label mWorkSheetLabel;
        private ComboBox mWorkSheet;

        /// <summary>
        /// Provides the PluginSpecificOptions PropertyObject
        /// </summary>
        private PropertyObject mPluginSpecificOptions;

        /// <summary>
        /// Provides the Engine object
        /// </summary>
        private Engine mEngine;

        /// <summary>
        /// Provides the SequenceContext object
        /// </summary>
        private SequenceContext mSequenceContext;

        /// <summary>
        /// Specifies the Worksheet name
        /// </summary>
        public const string Worksheet = "Worksheet";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="obj">plugin specific options</param>
        /// <param name="engine">TestStand Engine Object</param>
        /// <param name="sequenceContext">TestStand Active context</param>
        public ExcelImportControl(PropertyObject obj, Engine engine, SequenceContext sequenceContext)
        {
            // The controls must exist before Localize sets the label text. The three fields must
            // be set before Initialize, which reads all of them.
            InitializeComponent();
            mPluginSpecificOptions = obj;
            mEngine = engine;
            mSequenceContext = sequenceContext;
            Localize();
            Initialize();
        }

        /// <summary>
        /// Fills the worksheet list and sets the initial selection
        /// </summary>
        public void Initialize()
        {

            // The list is filled first because a DropDownList combo box can only show text that
            // matches one of its items.
            FindExcelFileAndFillCombobox();
            
            SetInitialState();
        }

        /// <summary>
        /// Loclaziation for controls on this control
        /// </summary>
        private void Localize()
        {
            mWorkSheetLabel.Text = MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "WORKSHEET");
        }

        private void SetInitialState()
        {
            // If the stored name was not among the worksheets, the first sheet has already been
            // selected and written back to the option, so this reads that name.
            mWorkSheet.Text = mPluginSpecificOptions.GetValString(Worksheet, 0);
        }

        private void FindExcelFileAndFillCombobox()
        {
            // Resolve file relative to file containing interface definition
            string fileLocationSelected = StringUtility.EvaluateString(mPluginSpecificOptions.Parent.Parent.GetValString("Options.CommonOptions.Source.Location", (int)PropOption.NoOptions),mSequenceContext);
            List<string> workSheetNames = new List<string>();
            string fullFilename = null;
            bool userCancelled = false;

            // FindFile may prompt the user, depending on preferences. On failure or cancel, the
            // combo box keeps its previous items and selection.
            bool success = mEngine.FindFile(
                fileLocationSelected,
                out fullFilename,
                out userCancelled,
                FindFilePromptOptions.FindFile_PromptHonorUserPreference,
                FindFileSearchListOptions.FindFile_AddDirToSrchList_Ask,
                false,
                mSequenceContext.SequenceFile);

            if (success)
            {
                workSheetNames = ExcelUtility.GetExcelWorkSheetNames(mEngine, fullFilename);
                string workSheetTestStandVariable = mPluginSpecificOptions.GetValString(Worksheet, 0);
                bool found = false;
                mWorkSheet.Items.Clear();
                foreach (var workSheetName in workSheetNames)
                {
                    mWorkSheet.Items.Add(workSheetName);
                    // The match ignores case, so a stored "sheet1" counts as found for an item
                    // "Sheet1".
                    if (MiscUtil.StringEqualsIgnoreCase(workSheetName, workSheetTestStandVariable))
                    {
                        found = true;
                    }
                }
                // Since we add worksheetNames to the combobox before adding mWorkSheetTestStandVariable; It fails to stay selcted.
                // To avoid this, we explcitly select the first worksheet in this case
                if (found == false && mWorkSheet.Items.Count != 0)
                {
                    // Setting SelectedIndex raises SelectedIndexChanged, which stores this sheet
                    // name in the Worksheet option.
                    mWorkSheet.SelectedIndex = 0;
                }
            }
        }
        
        /// <summary>
        /// This method is called from the constructor to initialize the controls
        /// </summary>
        private void InitializeComponent()
        {
            this.mWorkSheetLabel = new System.Windows.Forms.Label();
            this.mWorkSheet = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // mWorkSheetLabel
            // 
            this.mWorkSheetLabel.AutoSize = true;
            this.mWorkSheetLabel.Location = new System.Drawing.Point(3, 12);
            this.mWorkSheetLabel.Name = "mWorkSheetLabel";
            this.mWorkSheetLabel.Size = new System.Drawing.Size(59, 13);
            this.mWorkSheetLabel.TabIndex = 1;
            this.mWorkSheetLabel.Text = "Worksheet";
            // 
            // mWorkSheet
            // 
            this.mWorkSheet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mWorkSheet.FormattingEnabled = true;
            this.mWorkSheet.Location = new System.Drawing.Point(83, 9);
            this.mWorkSheet.Name = "mWorkSheet";
            this.mWorkSheet.Size = new System.Drawing.Size(225, 21);
            this.mWorkSheet.TabIndex = 2;
            this.mWorkSheet.SelectedIndexChanged += new System.EventHandler(this.mWorkSheet_SelectedIndexChanged);
            this.mWorkSheet.TextUpdate += new System.EventHandler(this.mWorkSheet_TextUpdate);
            // 
            // ExcelImportControl
            // 
            this.Controls.Add(this.mWorkSheet);
            this.Controls.Add(this.mWorkSheetLabel);
            this.Name = "ExcelImportControl";
            this.Size = new System.Drawing.Size(418, 125);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void mWorkSheet_TextUpdate(object sender, System.EventArgs e)
        {
            mPluginSpecificOptions.SetValString(Worksheet, 0, mWorkSheet.Text);
        }

        /// <summary>
        /// This also fires when the selection is set in code, as in FindExcelFileAndFillCombobox,
        /// so the option follows the shown item.
        /// </summary>
        private void mWorkSheet_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            mPluginSpecificOptions.SetValString(Worksheet, 0, mWorkSheet.Text);
        }
    }
}
