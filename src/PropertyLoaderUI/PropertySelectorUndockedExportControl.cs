using System.Collections.Generic;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoader.ImportExportTool;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// The property selector tab of the export source in the Import/Export tool: the groups and properties to export,
    /// with the alias each property is written under.
    /// </summary>
    public class PropertySelectorUndockedExportControl : PropertySelectorUndockedControl
    {
        #region Properties

        /// <summary>
        /// The export source.
        /// </summary>
        public PropertyObject PropertyLoaderSourceObject { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the engine the selector works with (the selector takes it from the context it is shown for).
        /// </summary>
        /// <param name="engine">The engine.</param>
        /// <param name="translator">The tool's translator.</param>
        public void Initialize(Engine engine, ITranslator translator)
        {
        }

        /// <summary>
        /// Shows the groups and properties of the export source, with the aliases the tool keeps.
        /// </summary>
        public void InitializePropertySelector(PropertySelectorOperation operation, SequenceFile sequenceFile, SequenceContext sequenceContext,
            string currentSequence, string sourceId, string pluginId, string sourcePath, string aliasPath, bool useAlias, string stepUniqueId,
            List<PropertyLoaderGroupDetails> groups, Dictionary<string, string> aliasObjects)
        {
            PropertySelector.Initialize(operation, sequenceFile, sequenceContext, currentSequence, sourceId, pluginId,
                sourcePath, aliasPath, useAlias, stepUniqueId, true, groups, aliasObjects);
        }

        #endregion
    }
}
