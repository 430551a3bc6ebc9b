using System;
using NationalInstruments.TestStand.PropertyLoader;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// The options a plug-in overrides and the features it supports, for the step settings pane.
    /// </summary>
    [Serializable]
    public class PropertyLoaderOverrideOption
    {
        /// <summary>True when the plug-in overrides the aliases.</summary>
        public bool OverrideAlias { get; set; }
        /// <summary>Lookups of the properties the plug-in supports.</summary>
        public string[] SupportedPropertiesLookup { get; set; }
        /// <summary>Type names of the properties the plug-in supports.</summary>
        public string[] SupportedPropertiesType { get; set; }
        /// <summary>True when the source can be browsed.</summary>
        public bool SupportsBrowseSource { get; set; }
        /// <summary>True when the plug-in exports.</summary>
        public bool SupportsExport { get; set; }
        /// <summary>True when the plug-in can import all data of the source.</summary>
        public bool SupportsImportAllData { get; set; }
        /// <summary>True when the source can be viewed.</summary>
        public bool SupportsViewSource { get; set; }
        /// <summary>True when the plug-in supports aliases.</summary>
        public bool SupportsAlias { get; set; }
        /// <summary>True when the plug-in requires the property selector.</summary>
        public bool SupportsPropertySelector { get; set; }
        /// <summary>Step unique id lookup the plug-in sets.</summary>
        public string SupportedStepUniqueId { get; set; }
        /// <summary>Target sequence the plug-in sets.</summary>
        public string SupportedTargetSequence { get; set; }
        /// <summary>True when the plug-in writes its own import/export summary.</summary>
        public bool OverrideImportExportSummary { get; set; }
        /// <summary>True when the plug-in supports property loader groups.</summary>
        public bool SupportsGroups { get; set; }
        /// <summary>True when the plug-in overrides the action for properties missing in the source.</summary>
        public bool OverridePropertyNotPresentInSource { get; set; }
        /// <summary>Action for properties missing in the source.</summary>
        public PropertyNotPresentInSource PropertyNotPresentInSourceAction { get; set; }
        /// <summary>True when the plug-in overrides the action for properties missing in the destination.</summary>
        public bool OverridePropertyNotPresentInDestination { get; set; }
        /// <summary>Action for properties missing in the destination.</summary>
        public PropertyNotPresentInDestination PropertyNotPresentInDestinationAction { get; set; }
        /// <summary>Source location the plug-in sets.</summary>
        public string SourceLocation { get; set; }
    }
}
