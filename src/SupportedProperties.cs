using System;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Represents the data required by the PropertyLoaderPlugin.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("D29666D8-1E35-4985-84AB-7A660AA9DE5E"), System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface SupportedProperties
    {
        /// <summary>
        /// Set the type names supported by the plugin.
        /// </summary>
        String[] TypeNames { set; }
        /// <summary>
        /// Set the property lookup supported by the plugin.
        /// </summary>
        String[] PropertyLookups { set; }
    }

}
