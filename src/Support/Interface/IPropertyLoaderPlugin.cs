/*
 * Contract a property loader plugin implements. It reports its information and override options
 * and manages its own options as a TestStand PropertyObject. It also imports, exports, validates
 * imports, imports and exports aliases, and views or browses its source. Most methods take a
 * PropertyLoaderContext and a pluginSpecificOptions PropertyObject, the type
 * GetPluginSpecificOptions returns. Import and Export hand their summary text back through an out
 * parameter.
 */
using Microsoft.Win32;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoader
{
    public interface IPropertyLoaderPlugin
    {
        /// <summary>
        /// Fills the PropertyLoaderPluginInfo passed in rather than returning one.
        /// </summary>
        void GetPluginInformation(PropertyLoaderPluginInfo pluginInformation);

        // Extended for plugin
        PropertyObject GetPluginSpecificOptions(PropertyLoaderContext propertyLoaderContext);

        // Extended for plugin
        string GetPluginSpecificOptionsSummary(PropertyLoaderContext propertyLoaderContext, PropertyObject pluginSpecificOptions);

        // Extended for plugin
        void DisplayPluginSpecificOptionsHelp(PropertyLoaderContext propertyLoaderContext, PropertyObject pluginSpecificOptions);

        // Extended for plugin
        void GetOverrideOption(PropertyLoaderContext propertyLoaderContext, OverrideOptions overrideOptions);

        // Extended for plugin
        void ConfigurePluginSpecificOptions(PropertyLoaderContext propertyLoaderContext, PropertyObject pluginSpecificOptions,
                                                SequenceFileLoader sequenceFileLoader);

        /// <summary>
        /// Both alias methods receive an AliasNames collection rather than returning one.
        /// </summary>
        void ImportAlias(PropertyLoaderContext propertyLoaderContext, AliasNames aliasNames);

        void ExportAlias(PropertyLoaderContext propertyLoaderContext, AliasNames aliasNames);

        // Extended for plugin
        void Import(PropertyLoaderContext propertyLoaderContext, SequenceFileLoader sequenceFileLoader, ImportOptions importOptions,
                        PropertyObject pluginSpecificOptions, out string importSummary);

        // Extended for plugin
        void Export(PropertyLoaderContext propertyLoaderContext, SequenceFileLoader sequenceFileLoader, ExportOptions exportOptions,
                        PropertyObject pluginSpecificOptions, out string exportSummary);

        //ValidateImport operation
        void ValidateImport(PropertyLoaderContext propertyLoaderContext, SequenceFileLoader sequenceFileLoader, ImportOptions importOptions,
                                PropertyObject pluginSpecificOptions);

        /// <summary>
        /// Results go into the ImportPropertyItems collection passed in; this method takes the base
        /// Options type, not ImportOptions.
        /// </summary>
        void GetImportPropertyItems(PropertyLoaderContext propertyLoaderContext, ImportPropertyItems importPropertyItems,
                                    PropertySourceGroups propertySourceGroups, Options options, PropertyObject pluginSpecificOptions);

        // Extended for plugin
        void ViewPropertyLoaderSource(PropertyLoaderContext propertyLoaderContext, PropertyObject pluginSpecificOptions);

        // Extended for plugin
        string BrowsePropertyLoaderSource(PropertyLoaderContext propertyLoaderContext, string sourceLocation,
                                                PropertyObject pluginSpecificOptions);
    }
}
