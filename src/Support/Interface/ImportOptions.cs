using System;
using System.Runtime.InteropServices;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// This interface specifies the operation options passed back
    /// to plugins during 'Import' operation
    /// </summary>
    [Guid("D5185F22-DEBB-42EF-80ED-CB218FF88B9A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ImportOptions : Options // Note: This inherits Options
    {
        /// <summary>
        /// Repeated from Options so COM clients can reach it through this interface.
        /// </summary>
        string StepUniqueIdLookup { get; }
        bool ImportAllDataFromSource { get; }
        bool ImportToRelatedExecutions { get; }
        /// <summary>
        /// Tells the plugin what to do with a property the source lacks.
        /// </summary>
        PropertyNotPresentInSource PropertyNotPresentInSourceAction { get; }
        /// <summary>
        /// Tells the plugin what to do with a source property the destination lacks.
        /// </summary>
        PropertyNotPresentInDestination PropertyNotPresentInDestinationAction { get; }
        string TargetSequence { get; }
    }

}
