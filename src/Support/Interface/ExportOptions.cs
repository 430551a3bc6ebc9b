using System;
using System.Runtime.InteropServices;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// StepUniqueIdLookup is repeated from Options so it is reachable through this COM interface
    /// directly.
    /// </summary>
    [Guid("6038D80E-72E5-444C-86AE-8F1638224C67")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface  ExportOptions : Options // Note: this extends Options
    {
        /// <summary>
        /// Specifies the lookup string used to get the step's unique ID
        /// </summary>
        string StepUniqueIdLookup { get; }
    }
}
