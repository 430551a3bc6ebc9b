using System;
using System.Runtime.InteropServices;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// This class holds the actual data on plugin information, and each PropertyLoader plugin implements this data type. This is the first data type PropertyLoader
    /// gets by calling GetPluginInformation method of a PropertyLoader plugin.
    /// </summary>
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("87F29189-D45D-4C97-A683-95D8502F02A4")]
    public class CPropertyLoaderPluginInfo : PropertyLoaderPluginInfo
    {
        /// <summary>
        /// PluginID property holds the unique string for a specific PropertyLoader plugin. Each PropertyLoader plugin should initialize this variable in its
        /// implementation of IPropertyLoader::GetPluginInformation.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// The Type member of the PropertyLoaderPluginInformation object specifies the type of source supported by the plugin.
        /// </summary>
        public SourceType Type { get; set; }
        /// <summary>
        /// This member of the object PropertyLoaderPluginInformation object provides a plugin description which is displayed in the plugin
        /// selection dialog and options dialog.
        /// </summary>
        public string Description { set; get; }
        /// <summary>
        /// This member of the <see cref="PropertyLoaderPluginInfo"/> object contains the description of what your plugin supports.
        /// </summary>
        public string FormatDescription { set; get; }
        /// <summary>
        /// This member of the <see cref="PropertyLoaderPluginInfo"/> is the extension of the source, a simple extension, there is no leading "." for this extension
        /// </summary>
        public string Extension { set; get; }
        /// <summary>
        /// PluginIcon holds the location from within the plugin's directory where the loader should find the icon image file for the plugin.
        /// The format of the icon image is PNG with a suggested dimension of 16x16.
        /// </summary>
        public string IconName { set; get; }
    }
}
