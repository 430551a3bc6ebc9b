using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoader.ImportExportTool;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// The property selector tab of an import source in the Import/Export tool: the sequence, groups and properties to
    /// import. The groups of the source (read through its plug-in) are shown beside the groups the source already holds.
    /// </summary>
    public class PropertySelectorUndockedImportControl : UserControl
    {
        #region Private Fields

        private readonly PropertySelector mPropertySelector;
        private PropertyObject mPropertyLoaderSourceObject;

        #endregion

        #region Events

        /// <summary>
        /// Raised when another sequence is chosen in the selector.
        /// </summary>
        public event SequenceChangedEventHandler SequenceChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the control.
        /// </summary>
        public PropertySelectorUndockedImportControl()
        {
            mPropertySelector = new PropertySelector { Dock = DockStyle.Fill, Name = "PropertySelector" };
            mPropertySelector.SequenceChanged += (source, e) => SequenceChanged?.Invoke(this, e);
            Controls.Add(mPropertySelector);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The selector.
        /// </summary>
        public PropertySelector PropertySelector
        {
            get { return mPropertySelector; }
        }

        /// <summary>
        /// Size of the split container of groups and variables.
        /// </summary>
        public Size SplitterSize
        {
            get { return mPropertySelector.SplitContainer.Size; }
            set { mPropertySelector.SplitContainer.Size = value; }
        }

        /// <summary>
        /// Position of the splitter between groups and variables.
        /// </summary>
        public int SplitterDistance
        {
            get { return mPropertySelector.SplitContainer.SplitterDistance; }
            set { mPropertySelector.SplitContainer.SplitterDistance = value; }
        }

        /// <summary>
        /// The plug-in specific options of the source.
        /// </summary>
        public PropertyObject PluginSpecificObject { get; set; }

        /// <summary>
        /// The source (an element of the Property Loader sources).
        /// </summary>
        public PropertyObject PropertyLoaderSourceObject
        {
            set
            {
                mPropertyLoaderSourceObject = value;
                mPropertySelector.AddGroupsInSource(mPropertyLoaderSourceObject, PluginSpecificObject);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the context the selector works in.
        /// </summary>
        /// <param name="sequenceContext">The context of the tool.</param>
        /// <param name="translator">The tool's translator.</param>
        /// <param name="showSequenceSelection">True to let the user choose the sequence.</param>
        public void Initialize(SequenceContext sequenceContext, ITranslator translator, bool showSequenceSelection)
        {
            mPropertySelector.ShowSequenceSelection(showSequenceSelection);
        }

        /// <summary>
        /// Shows the groups and properties of a source.
        /// </summary>
        public void InitializePropertySelector(PropertySelectorOperation operation, SequenceFile sequenceFile, SequenceContext sequenceContext,
            string selectedSequence, string sourceId, string pluginId, string sourcePath, string aliasPath, bool useAlias, string stepUniqueId,
            bool selectionEnabled, List<PropertyLoaderGroupDetails> groups)
        {
            mPropertySelector.Initialize(sequenceContext.Engine, operation, sequenceFile, sequenceContext, selectedSequence, sourceId, pluginId,
                sourcePath, aliasPath, useAlias, stepUniqueId, selectionEnabled, groups, null);
        }

        #endregion
    }
}
