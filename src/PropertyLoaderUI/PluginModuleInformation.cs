using System;
using System.Collections.Generic;
using NationalInstruments.TestStand.PropertyLoader;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// Information about a plug-in module (a file in the plug-in folders) for the step settings pane: whether it is a
    /// plug-in, its error if it failed to load, and the Property Loader plug-ins it holds.
    /// </summary>
    [Serializable]
    public class PluginModuleInformation
    {
        private readonly List<PropertyLoaderPluginInformation> mPluginInformations = new List<PropertyLoaderPluginInformation>();

        /// <summary>
        /// Path of the plug-in module file.
        /// </summary>
        public string PluginPath { get; set; }

        /// <summary>
        /// True when the file is a Property Loader plug-in module.
        /// </summary>
        public bool IsPlugin { get; set; }

        /// <summary>
        /// True when the module failed to load or holds an invalid plug-in.
        /// </summary>
        public bool PluginContainError { get; set; }

        /// <summary>
        /// Description of the error of the module.
        /// </summary>
        public string ErrorDescription { get; set; }

        /// <summary>
        /// Kind of the module: managed, native or LabVIEW.
        /// </summary>
        public PluginType Type { get; set; }

        /// <summary>
        /// Information of each Property Loader plug-in in the module.
        /// </summary>
        public List<PropertyLoaderPluginInformation> PluginInformations
        {
            get { return mPluginInformations; }
        }
    }

    /// <summary>
    /// Information about one Property Loader plug-in (one format) for the step settings pane.
    /// </summary>
    [Serializable]
    public class PropertyLoaderPluginInformation
    {
        /// <summary>
        /// Unique id of the plug-in.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Kind of source the plug-in reads and writes (file or database), as the property selector and the tool name it.
        /// </summary>
        public PropertySelectorSourceType Type { get; set; }

        /// <summary>
        /// Description of the plug-in.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Description of the format, as shown in the format list.
        /// </summary>
        public string FormatDescription { get; set; }

        /// <summary>
        /// File extension of the source.
        /// </summary>
        public string Extension { get; set; }

        /// <summary>
        /// Name of the icon of the format.
        /// </summary>
        public string IconName { get; set; }
    }
}
