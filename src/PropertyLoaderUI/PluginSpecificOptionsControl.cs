using System;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoader;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// The plug-in specific options of a source whose plug-in has no editor of its own in the Import/Export tool: the
    /// summary the plug-in gives of its options, a button that lets the plug-in configure them and a help button.
    /// </summary>
    internal class PluginSpecificOptionsControl : UserControl
    {
        #region Private Fields

        private readonly string mPluginId;
        private readonly PropertyObject mPluginSpecificObject;
        private readonly SequenceContext mSequenceContext;
        private readonly Operation mOperation;
        private TextBox mSummaryTextBox;
        private Button mConfigureButton;
        private Button mHelpButton;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the control for the plug-in specific options of a source.
        /// </summary>
        /// <param name="pluginId">The id of the plug-in of the source.</param>
        /// <param name="pluginSpecificObject">The plug-in specific options (Options.PluginSpecific of the source).</param>
        /// <param name="sequenceContext">The sequence context of the tool.</param>
        /// <param name="operation">Import or export.</param>
        internal PluginSpecificOptionsControl(string pluginId, PropertyObject pluginSpecificObject, SequenceContext sequenceContext, Operation operation)
        {
            mPluginId = pluginId;
            mPluginSpecificObject = pluginSpecificObject;
            mSequenceContext = sequenceContext;
            mOperation = operation;
            InitializeComponent();
            Initialize();
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Shows the summary of the current options; the buttons are enabled when the plug-in is present.
        /// </summary>
        internal void Initialize()
        {
            IPropertyLoaderPlugin plugin = GetPlugin();
            mConfigureButton.Enabled = plugin != null;
            mHelpButton.Enabled = plugin != null;
            mSummaryTextBox.Text = plugin != null ? plugin.GetPluginSpecificOptionsSummary(CreateContext(), mPluginSpecificObject) : string.Empty;
        }

        #endregion

        #region Private Methods

        private IPropertyLoaderPlugin GetPlugin()
        {
            return string.IsNullOrEmpty(mPluginId) ? null : PluginModules.Instance.GetPropertyLoaderPluginForPluginId(mPluginId);
        }

        private CPropertyLoaderContext CreateContext()
        {
            PropertyObject commonOptions = mPluginSpecificObject.Parent.GetPropertyObject("CommonOptions", 0);
            return new CPropertyLoaderContext(mSequenceContext, true, commonOptions, mOperation);
        }

        private void mConfigureButton_Click(object sender, EventArgs e)
        {
            GetPlugin().ConfigurePluginSpecificOptions(CreateContext(), mPluginSpecificObject, null);
            Initialize();
        }

        private void mHelpButton_Click(object sender, EventArgs e)
        {
            GetPlugin().DisplayPluginSpecificOptionsHelp(CreateContext(), mPluginSpecificObject);
        }

        private void InitializeComponent()
        {
            mSummaryTextBox = new TextBox();
            mConfigureButton = new Button();
            mHelpButton = new Button();
            SuspendLayout();
            // 
            // mSummaryTextBox
            // 
            mSummaryTextBox.Location = new Point(3, 3);
            mSummaryTextBox.Multiline = true;
            mSummaryTextBox.Name = "mSummaryTextBox";
            mSummaryTextBox.ReadOnly = true;
            mSummaryTextBox.Size = new Size(400, 60);
            mSummaryTextBox.TabIndex = 0;
            // 
            // mConfigureButton
            // 
            mConfigureButton.Location = new Point(3, 69);
            mConfigureButton.Name = "mConfigureButton";
            mConfigureButton.Size = new Size(75, 23);
            mConfigureButton.TabIndex = 1;
            mConfigureButton.Text = "Configure...";
            mConfigureButton.Click += mConfigureButton_Click;
            // 
            // mHelpButton
            // 
            mHelpButton.Location = new Point(84, 69);
            mHelpButton.Name = "mHelpButton";
            mHelpButton.Size = new Size(75, 23);
            mHelpButton.TabIndex = 2;
            mHelpButton.Text = "Help";
            mHelpButton.Click += mHelpButton_Click;
            // 
            // PluginSpecificOptionsControl
            // 
            Controls.Add(mSummaryTextBox);
            Controls.Add(mConfigureButton);
            Controls.Add(mHelpButton);
            Name = "PluginSpecificOptionsControl";
            Size = new Size(410, 100);
            ResumeLayout(false);
        }

        #endregion
    }
}
