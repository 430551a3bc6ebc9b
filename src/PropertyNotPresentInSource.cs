using System;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Describes what happens when a property is not present in the source
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("57BBF5D4-96EC-4CE4-A5C3-FC466AB54ACC")]
    public enum PropertyNotPresentInSource
    {
        /// <summary>
        /// Values 0 and 1 match PropertyNotPresentInDestination, which also offers Create.
        /// </summary>
        Error = 0,
        Skip = 1
    }
}
