using System;
using System.Runtime.InteropServices;
using API = NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// The underlying type that holds the Property Loader export options
    /// </summary>
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("B5349E3D-BA95-418A-9E77-29A46F7E2A82")]
    public class CExportOptions : ExportOptions, Options
    {
        /// <summary>
        /// Creates a new instance of CExportOptions
        /// </summary>
        internal CExportOptions()
        {
            // Defaults to an empty string rather than null, so readers of StepUniqueIdLookup need
            // no null check. PluginSpecificOptions stays null until it is built from property
            // objects.
            StepUniqueIdLookup = String.Empty;
            PluginSpecificOptions = null;
        }

        /// <summary>
        /// Creates a new instance of CExportOptions from the given Common and Plugin Specific Options.
        /// </summary>
        /// <param name="commonOptions">The common options holding Export properties.</param>
        /// <param name="pluginOptions">The plugin specific options holding loader specific options.</param>
        internal CExportOptions(API.PropertyObject commonOptions, API.PropertyObject pluginOptions)
        {
            // Only StepUniqueIdLookup is read from the common options. Every other setting reaches
            // the plugin through pluginOptions, which is stored as the same object passed in.
            StepUniqueIdLookup = commonOptions.GetValString("StepUniqueIdLookup", 0);
            PluginSpecificOptions = pluginOptions;
        }

        /// <summary>
        /// Allows to represent a step using a user define property.
        /// StepID will be extracted from this property from every step.
        /// </summary>
        public string StepUniqueIdLookup { get; internal set; }

        /// <summary>
        /// This member holds the defined options from the Loader specific class that extends the ExportOptions type.
        /// </summary>
        internal API.PropertyObject PluginSpecificOptions { get; set; }
    }
}
