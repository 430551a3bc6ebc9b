using System;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Describes the type of source
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("80C41AF7-C4AE-4F73-B5C4-C46B6742DED4")]
    public enum SourceType
    {
        /// <summary>
        /// A file source that can be imported into TestStand .
        /// </summary>
        File = 0,
        /// <summary>
        /// A database source that can be imported into TestStand .
        /// </summary>
        Database = 1,
        /// <summary>
        /// This source type is used for custom source providers.
        /// </summary>
        Custom = 2
    }

    /// <summary>
    /// Defines two different programmatic interfaces. One to manage the data in this object and one that implements a dual-interface for the TestStand API to all scripting clients, such as CVI, LabVIEW, as well as Python, C#, and JavaScript code for Windows Script Host (WSH).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("892B09F9-4702-4BEE-A0DB-02D1F37E3DF1"), System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface PropertyLoaderPluginInfo
    {
        /// <summary>
        /// Sets the id of the plugin.
        /// </summary>
        String Id { set; }

        /// <summary>
        /// Sets the type of the Property Loader Plugin.
        /// </summary>
        SourceType Type { set; }

        /// <summary>
        /// Sets the description of the property loader plugin.
        /// </summary>
        String Description { set; }

        /// <summary>
        /// Sets the Source Format Name of the source.
        /// </summary>
        String FormatDescription { set; }

        /// <summary>
        /// Sets the extension of the source if applicable.
        /// </summary>
        String Extension { set; }

        /// <summary>
        /// Sets the name of the icon file  is available.
        /// The icon file and the plugin dll should be in the same folder.
        /// </summary>
        String IconName { set; }
    }

}
