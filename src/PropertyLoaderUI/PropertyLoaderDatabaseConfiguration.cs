using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// Dialog that edits the connection string of a database source.
    /// </summary>
    public class PropertyLoaderDatabaseConfiguration : Form
    {
        #region Private Members

        private Engine mEngine;
        private Label mConnectionStringLabel;
        private TextBox mConnectionString;
        private Button mOKButton;
        private Button mCancelButton;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the dialog.
        /// </summary>
        /// <param name="engine">TestStand engine, for the localized texts.</param>
        /// <param name="sequenceContext">Context of the source being edited.</param>
        /// <param name="readOnly">True to only show the connection string.</param>
        public PropertyLoaderDatabaseConfiguration(Engine engine, SequenceContext sequenceContext, bool readOnly)
        {
            mEngine = engine;
            InitializeComponent();
            mConnectionString.ReadOnly = readOnly;
            Localize();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The connection string of the dialog.
        /// </summary>
        public string ConnectionString
        {
            get { return mConnectionString.Text; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Shows the dialog on a connection string; DialogResult and ConnectionString tell the outcome.
        /// </summary>
        /// <param name="connectionString">The connection string to start from.</param>
        public void LaunchDialog(string connectionString)
        {
            mConnectionString.Text = connectionString;
            ShowDialog();
        }

        #endregion

        #region Private Methods

        private void Localize()
        {
            Text = MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "DATABASE_CONFIGURATION_TITLE");
            mConnectionStringLabel.Text = MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "DATABASE_CONNECTION_STRING");
            mOKButton.Text = MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "OK");
            mCancelButton.Text = MiscUtil.RString(mEngine, "IMPORT_EXPORT_TOOL", "CANCEL");
        }

        private void InitializeComponent()
        {
            mConnectionStringLabel = new Label { AutoSize = true, Location = new Point(12, 12), Name = "mConnectionStringLabel" };
            mConnectionString = new TextBox { Location = new Point(15, 32), Size = new Size(460, 60), Multiline = true, Name = "mConnectionString" };
            mOKButton = new Button { Location = new Point(319, 104), Size = new Size(75, 23), DialogResult = DialogResult.OK, Name = "mOKButton" };
            mCancelButton = new Button { Location = new Point(400, 104), Size = new Size(75, 23), DialogResult = DialogResult.Cancel, Name = "mCancelButton" };
            AcceptButton = mOKButton;
            CancelButton = mCancelButton;
            ClientSize = new Size(490, 139);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Controls.AddRange(new Control[] { mConnectionStringLabel, mConnectionString, mOKButton, mCancelButton });
        }

        #endregion
    }
}
