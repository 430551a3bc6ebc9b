using System;
using System.Runtime.InteropServices;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Base of ImportOptions and ExportOptions, both of which repeat StepUniqueIdLookup for their
    /// own COM interface.
    /// </summary>
    [Guid("01B3D184-A8D7-48D9-A333-078BEF308CB6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface  Options
    {
        /// <summary>
        /// Specifies the lookup string used to get the step's unique ID
        /// </summary>
        string StepUniqueIdLookup { get; }
    }
}
