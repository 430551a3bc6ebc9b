/*
 * COM-visible enum naming the kinds of TestStand location a property can belong to.
 */
using System;
using NationalInstruments.TestStand.Interop.API;
using System.Runtime.InteropServices;

namespace NationalInstruments.TestStand.PropertyLoader
{
    [Guid("8E20DE7D-A8B0-493F-9DA1-5F4550CB4583")]
    [ComVisible(true)]
    public enum Category
    {
        /// <summary>
        /// Values count up from zero, so StationGlobals is 0 and Unknown is 7.
        /// </summary>
        StationGlobals,
        FileGlobals,
        Locals,
        Parameters,
        Step,
        SequenceFileAttributes,
        SequenceAttributes,
        Unknown, // Must be the last item
    }
}
