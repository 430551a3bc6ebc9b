using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using API = NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// The underlying type that holds the Property Loader import options
    /// </summary>
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("9828A486-8C8F-4F8A-862C-3E70A5002F37")]
    public class CImportOptions : ImportOptions, Options
    {
        /// <summary>
        /// Creates a new instance of CImportOptions
        /// </summary>
        internal CImportOptions()
        {
            // These defaults are the most restrictive. Both missing-property actions are Error,
            // nothing expands to related executions, and a partial import is not completed.
            ImportAllDataFromSource = false;
            StepUniqueIdLookup = String.Empty;
            PluginSpecificOptions = null;
            ImportToRelatedExecutions = false;
            PropertyNotPresentInDestinationAction = PropertyNotPresentInDestination.Error;
            PropertyNotPresentInSourceAction = PropertyNotPresentInSource.Error;
            TargetSequence = String.Empty;
        }

        /// <summary>
        /// Creates a new instance of CImportOptions from the given Common and Plugin Specific Options.
        /// </summary>
        /// <param name="commonOptions">The common options holding Import properties.</param>
        /// <param name="pluginOptions">The plugin specific options holding loader specific options.</param>
        /// <param name="targetSequence">The path of the sequence whose properties will be import.</param>
        internal CImportOptions(API.PropertyObject commonOptions, API.PropertyObject pluginOptions, string targetSequence)
        {
            // The option names in commonOptions differ from the property names here, for example
            // ExpandToRelatedExecutions and ImportAllDataInSource. Renaming either side means
            // keeping this mapping in step.
            ImportToRelatedExecutions = commonOptions.GetValBoolean("ExpandToRelatedExecutions", 0);
            ImportAllDataFromSource = commonOptions.GetValBoolean("ImportAllDataInSource", 0); ;
            // The stored value is a double. Casting it through int truncates any fraction. A
            // number with no matching enum member still converts without error, so the property
            // can hold an undefined enum value.
            PropertyNotPresentInSourceAction = (PropertyNotPresentInSource)(int)commonOptions.GetValNumber("PropertiesMissingInSourceAction", 0);
            PropertyNotPresentInDestinationAction = (PropertyNotPresentInDestination)(int)commonOptions.GetValNumber("PropertiesMissingInDestinationAction", 0);
            StepUniqueIdLookup = commonOptions.GetValString("StepUniqueIdLookup", 0);
            // TargetSequence comes from the caller, not from commonOptions.
            TargetSequence = targetSequence;
            PluginSpecificOptions = pluginOptions;
        }

        /// <summary>
        /// Specifies whether to complete the import job even if some properties in the source file are not present in the destination file.
        /// </summary>
        public bool ImportAllDataFromSource { get; internal set; }
        /// <summary>
        /// Specifies a run-time (dynamic) property lookup to determine the unique ID of a given step.
        /// </summary>
        public string StepUniqueIdLookup { get; internal set; }
        /// <summary>
        /// Specifies whether to expand options to import related execution history.
        /// </summary>
        public bool ImportToRelatedExecutions { get; internal set; }
        /// <summary>
        /// Specifies how to handle the situation when a property is not found in the source file.
        /// </summary>
        public PropertyNotPresentInSource PropertyNotPresentInSourceAction { get; internal set; }
        /// <summary>
        /// Specifies how to handle the situation when a property is not found in the destination file.
        /// </summary>
        public PropertyNotPresentInDestination PropertyNotPresentInDestinationAction { get; internal set; }
        /// <summary>
        /// Specifies the path to a sequence or sequence file whose properties the loader should import.
        /// </summary>
        public string TargetSequence { get; internal set; }

        /// <summary>
        /// This member holds the defined options from the Loader specific class that extends the ImportOptions type.
        /// </summary>
        internal API.PropertyObject PluginSpecificOptions { get; set; }
    }
}
