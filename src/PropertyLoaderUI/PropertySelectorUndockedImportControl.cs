using System.Collections.Generic;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoader.ImportExportTool;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// The property selector tab of an import source in the Import/Export tool: the sequence, groups and properties to
    /// import. The groups of the source (read through its plug-in) are shown beside the groups the source already holds.
    /// </summary>
    public class PropertySelectorUndockedImportControl : PropertySelectorUndockedControl
    {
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
            PropertySelector.SequenceChanged += (source, e) => SequenceChanged?.Invoke(this, e);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The source (an element of the Property Loader sources).
        /// </summary>
        public PropertyObject PropertyLoaderSourceObject
        {
            set { PropertySelector.AddGroupsInSource(value, PluginSpecificObject); }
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
            PropertySelector.ShowSequenceSelection(showSequenceSelection);
        }

        /// <summary>
        /// Shows the groups and properties of a source.
        /// </summary>
        public void InitializePropertySelector(PropertySelectorOperation operation, SequenceFile sequenceFile, SequenceContext sequenceContext,
            string selectedSequence, string sourceId, string pluginId, string sourcePath, string aliasPath, bool useAlias, string stepUniqueId,
            bool selectionEnabled, List<PropertyLoaderGroupDetails> groups)
        {
            PropertySelector.Initialize(operation, sequenceFile, sequenceContext, selectedSequence, sourceId, pluginId,
                sourcePath, aliasPath, useAlias, stepUniqueId, selectionEnabled, groups, null);
        }

        #endregion
    }
}
