/*
 * COM-visible dual interface pairing a property lookup string with its alias; both values are
 * read-only through it.
 */
using System;
using NationalInstruments.TestStand.Interop.API;
using System.Runtime.InteropServices;

namespace NationalInstruments.TestStand.PropertyLoader
{
    [Guid("DBC96AEB-EE2D-414E-8DB2-3ED918244E6F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface AliasName
    {
        string Lookup { get; }
        string Alias { get; }
    }
}
