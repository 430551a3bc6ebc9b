/*
 * COM-visible dual interface for one node in a tree of loader objects. It has a lookup string, an
 * alias, a Parent and child LoaderObjects, a settable TestStand PropertyObject and a settable
 * UserObject.
 */
using System;
using System.Runtime.InteropServices;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoader
{
    [Guid("300EEE32-2DD9-4EC3-B770-7E04CF7B27C6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface LoaderObject
    {
        string LookupString { get; }
        string AliasName { get; }
        PropertyObject PropertyObject { get; set; }
        LoaderObjects LoaderObjects { get; }
        LoaderObject Parent { get; }
        bool EntireHierarchySelected { get; }
        object UserObject { get; set; }
    }
}
