using System;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Describes what happens when a property from the source is not present in the destination
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("7C875C63-5DD1-4B40-8868-710E216A39E7")]
    public enum PropertyNotPresentInDestination
    {
        /// <summary>
        /// COM clients pass these explicit values as plain integers, so renumbering changes what
        /// existing callers mean.
        /// </summary>
        Error = 0,
        Skip = 1,
        Create = 2
    }
}
