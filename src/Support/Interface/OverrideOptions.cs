/*
 * Declares the OverrideAlias choice and the OverrideOptions interface that
 * IPropertyLoaderPlugin.GetOverrideOption receives. Every member except SupportedProperties is
 * write-only, so capability flags, override switches, actions, step and sequence names and the
 * source location can be set but not read back. SupportedProperties is the only getter and returns
 * an object instead of taking a value.
 */
using System;
using NationalInstruments.TestStand.Interop.API;
using System.Runtime.InteropServices;

namespace NationalInstruments.TestStand.PropertyLoader
{
    [Guid("936DB119-08EA-4713-B9B4-8C87ED254E6B")]
    [ComVisible(true)]
    public enum OverrideAlias
    {
        /// <summary>
        /// None is 0 and Override is 1, so an unset OverrideAlias value is None.
        /// </summary>
        None,
        Override
    }

    [Guid("B046F946-7A00-473F-839C-8C1C368DA1E1")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface  OverrideOptions
    {
        OverrideAlias OverrideAlias
        {
            set;
        }
        SupportedProperties SupportedProperties
        {
            get;
        }
        bool SupportsImportAllData
        {
            set;
        }
        bool SupportsExport
        {
            set;
        }
        bool SupportsViewSource
        {
            set;
        }
        bool SupportsBrowseSource
        {
            set;
        }
        bool SupportsAliases
        {
            set;
        }
        bool RequiresPropertySelector
        {
            set;
        }
        string StepUniqueId
        {
            set;
        }
        string TargetSequenceName
        {
            set;
        }
        bool SupportsGroups
        {
            set;
        }
        bool OverrideImportExportSummary
        {
            set;
        }
        bool OverridePropertyNotPresentInSource
        {
            set;
        }
        /// <summary>
        /// Uses the same PropertyNotPresentInSource enum that ImportOptions exposes as
        /// PropertyNotPresentInSourceAction.
        /// </summary>
        PropertyNotPresentInSource PropertyNotPresentInSourceAction
        {
            set;
        }
        bool OverridePropertyNotPresentInDestination
        {
            set;
        }
        PropertyNotPresentInDestination PropertyNotPresentInDestinationAction
        {
            set;
        }
        string SourceLocation
        {
            set;
        }
    }
}
