using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoader.ImportExportTool;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// The property selector tab of the export source in the Import/Export tool: the groups and properties to export,
    /// with the alias each property is written under.
    /// </summary>
    public class PropertySelectorUndockedExportControl : UserControl
    {
        #region Private Fields

        private readonly PropertySelector mPropertySelector;
        private Engine mEngine;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the control.
        /// </summary>
        public PropertySelectorUndockedExportControl()
        {
            mPropertySelector = new PropertySelector { Dock = DockStyle.Fill, Name = "PropertySelector" };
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
        /// The export source.
        /// </summary>
        public PropertyObject PropertyLoaderSourceObject { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the engine the selector works with.
        /// </summary>
        /// <param name="engine">The engine.</param>
        /// <param name="translator">The tool's translator.</param>
        public void Initialize(Engine engine, ITranslator translator)
        {
            mEngine = engine;
        }

        /// <summary>
        /// Shows the groups and properties of the export source, with the aliases the tool keeps.
        /// </summary>
        public void InitializePropertySelector(PropertySelectorOperation operation, SequenceFile sequenceFile, SequenceContext sequenceContext,
            string currentSequence, string sourceId, string pluginId, string sourcePath, string aliasPath, bool useAlias, string stepUniqueId,
            List<PropertyLoaderGroupDetails> groups, Dictionary<string, string> aliasObjects)
        {
            mPropertySelector.Initialize(mEngine, operation, sequenceFile, sequenceContext, currentSequence, sourceId, pluginId,
                sourcePath, aliasPath, useAlias, stepUniqueId, true, groups, aliasObjects);
        }

        #endregion
    }
}
