using System;
using System.Runtime.InteropServices;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// The underlying type that holds properties passed into the PopulateOverrides method in the interface.
    /// These properties help the plugin developer control how the filtering GUI looks.
    /// </summary>
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("FB1921B9-F5B8-48CD-8306-14346BB3D148")]
    public class COverrideOptions : OverrideOptions
    {
        /// <summary>
        /// Creates a new instance of COverridOptions
        /// </summary>
        internal COverrideOptions()
        {
            // Most members here have a public setter and an internal getter, so a plugin can write
            // them but only this assembly reads them back. These are the values the loader sees
            // for any member the plugin leaves untouched. Export, import-all-data and the export
            // property selector start enabled. View source, browse, aliases and groups start
            // disabled, and both missing-property overrides start off.
            OverrideAlias = OverrideAlias.None;
            SupportsImportAllData = true;
            // SupportedProperties has an internal setter, so a plugin cannot replace it and fills
            // this pre-built instance instead. It is therefore never null and starts with empty
            // arrays.
            SupportedProperties = new CSupportedProperties();
            SupportsExport = true;
            SupportsViewSource = false;
            SupportsBrowseSource = false;
            SupportsAliases = false;
            RequiresPropertySelector = true;
            // StepUniqueId and TargetSequenceName start as empty strings, not null. A plugin that
            // sets neither leaves the loader reading empty strings.
            StepUniqueId = String.Empty;
            TargetSequenceName = String.Empty;
            OverrideImportExportSummary = false;
            SupportsGroups = false;
            OverridePropertyNotPresentInSource = false;
            // Each action only matters together with its Override flag. Setting an action while
            // leaving the flag false keeps Error as the default.
            PropertyNotPresentInSourceAction = PropertyNotPresentInSource.Error;
            OverridePropertyNotPresentInDestination = false;
            PropertyNotPresentInDestinationAction = PropertyNotPresentInDestination.Error;
            // This SourceLocation starts empty, unlike CPropertyLoaderContext.SourceLocation,
            // which can remain null.
            SourceLocation = String.Empty;
        }

        /// <summary>
        /// Gets or sets the alias property for TestStand's Master Data Aliasing functionality.
        /// </summary>
        public OverrideAlias OverrideAlias { internal get; set; }

        /// <summary>
        /// Gets or sets the list of supported properties by the Source file. 
        /// </summary>
        /// <remarks>
        /// This list will be used to populate the PropertyWizard. It will contain all the supported properties as well as the options supported
        /// for each of those properties.
        /// </remarks>
        public SupportedProperties SupportedProperties { get; internal set; }

        /// <summary>
        /// Determines whether or not to enable/disable the 'Complete Import job even if some properties in source file are not in destination'
        /// checkbox in the import properties dialog.
        /// </summary>
        public bool SupportsImportAllData { internal get; set; }

        /// <summary>
        /// Determines whether this source file supports export or not. Setting this to true will enable showing export dialog.
        /// </summary>
        public bool SupportsExport { internal get; set; }

        /// <summary>
        /// Determines whether or not a 'View Source' button will be enabled in the the TestStand Settings dialog.
        /// The 'VIEW SOURCE BUTTON' is added into the dialog by the host application if required.
        /// SetHostButton must be called to let the plugin to disable or enable it.
        /// If this method doesn't get called then 'View Source' is disabled.
        /// </summary>
        public bool SupportsViewSource { internal get; set; }

        /// <summary>
        /// Determines whether or not the TestStand Settings dialog has a 'Browse' button.
        /// The 'BROWSE BUTTON' is added into the dialog by the host application if required.
        /// Set to False to disable the 'Browse Button' in the TestStand Settings dialog.
        /// By default, this is set to false.
        /// </summary>
        public bool SupportsBrowseSource { internal get; set; }

        /// <summary>
        /// Determines whether or not the PropertyLoaderInterface is going to use TestStand's Alias functionality.
        /// </summary>
        public bool SupportsAliases { internal get; set; }

        /// <summary>
        /// Determines whether or not the TestStand Settings Dialog will prompt for an 'Export Property Selector' to select the properties to export. 
        /// Default value will be true.
        /// </summary>
        public bool RequiresPropertySelector { internal get; set; }

        /// <summary>
        /// Specifies a run-time (dynamic) property lookup to determine the unique ID of a given step.
        /// </summary>
        public string StepUniqueId { internal get; set; }

        /// <summary>
        /// Specifies the path to a sequence or sequence file whose properties the loader should import.
        /// </summary>
        public string TargetSequenceName { internal get; set; }

        /// <summary>
        /// Determines whether the consolidated MessagePopup appears after import is succeeded or not.
        /// If set true, sequence's summary message appears in a different message popup. It does not appears with the consolidated message popup.
        /// In this case, if the sequence's summary message has nothing to display, a default message will be fired. Otherwise, the sequence's 
        /// custom summary message will be fired with the sequence's status information.
        /// </summary>
        public bool OverrideImportExportSummary { internal get; set; }

        /// <summary>
        /// Specifies whether the loader interface supports Property Source Grouping or not. 
        /// This enables the 'Group' context menu item that pops up when user right-clicks on the 'Source Property List'.
        /// </summary>
        /// <example>
        /// In excel plug-in, it is possible to group source properties under different worksheets within the same workbook.
        /// In such a scenario, if this variable is set to true, then an extra button 'Group' will be visible when user selects
        /// a source property in the Source Property List.
        /// </example>
        public bool SupportsGroups { internal get; set; }

        #region "Property Not Present In Source Overrides"

        /// <summary>
        /// Determines whether or not the 'On Property Not Present In Source' section header is enabled in the Import options dialog.
        /// This section is then used to determine 'How the loader will behave if a property is to import / export is not present in source?'
        /// </summary>
        public bool OverridePropertyNotPresentInSource { internal get; set; }

        /// <summary>
        /// Determines the default value of the loader option 'How the loader will behave if a property is to import / export is not present
        /// in source?'.
        /// This setting will be ignored if the bOverridePropertyNotPresentInSource is set to false. bOverridePropertyNotPresentInSource is
        /// used to determine whether or not the import / export dialog will hide the 'On Property Not Present In Source' section header.
        /// The default value will always be Error, unless bOverridePropertyNotPresentInSource is set to true and the plugin wants to override it with another value.
        /// </summary>
        public PropertyNotPresentInSource PropertyNotPresentInSourceAction { internal get; set; }

        #endregion

        #region "Property Not Present In Destination Overrides"

        /// <summary>
        /// Determines whether or not the 'On Property Not Present In Destination' section header is enabled in the Import options dialog.
        /// This section is then used to determine 'How the loader will behave if a property to import is not present in destination?'
        /// </summary>
        public bool OverridePropertyNotPresentInDestination { internal get; set; }

        /// <summary>
        /// Determines the default value of the loader option 'How the loader will behave if a property to import is not present
        /// in destination?'.
        /// This setting will be ignored if the bOverridePropertyNotPresentInDestination is set to false. bOverridePropertyNotPresentInDestination is
        /// used to determine whether or not the import / export dialog will hide the 'On Property Not Present In Destination' section header.
        /// The default value will always be Error.
        /// </summary>
        public PropertyNotPresentInDestination PropertyNotPresentInDestinationAction { internal get; set; }

        #endregion

        /// <summary>
        /// Specifies the file path or location of the source.
        /// </summary>
        public string SourceLocation { internal get; set; }
    }
}
