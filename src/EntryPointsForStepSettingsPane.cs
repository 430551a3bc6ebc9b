/*
 * Static entry points that the managed step settings pane calls to build property loader contexts
 * and import options, query plugins, run the import preview dialog and create a sequence file
 * loader. Most of them convert internal collections into separate PropertyLoaderUI data objects by
 * copying fields one by one. The context from CreatePropertyLoaderContext is what
 * GetImportPropertyItems, GetAliasNames, GetPropertyLoaderOverrideOption and GetSequenceFileLoader
 * expect, and GetSequenceFileLoader further needs its Options to be import options such as those
 * from GetImportOptions. PluginModules.Instance is shared state across calls, and plugin work runs
 * inside a DisposableStaticProperties scope built from the sequence context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using NationalInstruments.TestStand.TSUtils;
using TSAP = NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// This class is used as entry points for managed UI part.
    /// Any methods in this class could be serialized (Marshaling by value)
    /// to managed UI part.
    /// 
    /// Note: Since serializing classes need to be Serializable, thus classes
    /// could be used when attempting to serialize have to be Serializable
    /// </summary>
    public static class EntryPointsForStepSettingsPane
    {
        /// <summary>
        /// Create Property Loader Context from given arguments
        /// </summary>
        /// <param name="sequenceContext"></param>
        /// <param name="sourceLocation"></param>
        /// <param name="aliasLocation"></param>
        /// <param name="operation"></param>
        /// <param name="options"></param>
        /// <param name="targetSequenceFile"></param>
        /// <param name="isUsingTool"></param>
        /// <param name="useAlias"></param>
        /// <returns>PropertyLoaderContext</returns>
        public static PropertyLoaderContext CreatePropertyLoaderContext(TSAP.SequenceContext sequenceContext
                , string sourceLocation
                , string aliasLocation
                , Operation operation
                , ImportOptions options
                , TSAP.SequenceFile targetSequenceFile
                , bool isUsingTool
                , bool useAlias)
        {
            // No argument is checked and no execution hierarchy helper is set here;
            // GetSequenceFileLoader adds one when it builds its own context.
            CPropertyLoaderContext loaderContext = new CPropertyLoaderContext();
            loaderContext.SequenceContext = sequenceContext;
            loaderContext.SourceLocation = sourceLocation;
            loaderContext.AliasLocation = aliasLocation;
            loaderContext.Operation = operation;
            loaderContext.TargetSequenceFile = targetSequenceFile;
            loaderContext.Options = options;
            loaderContext.IsUsingTool = isUsingTool;
            loaderContext.UseAlias = useAlias;

            return loaderContext;
        }

        /// <summary>
        /// Get Import Property Items by calling GetImportPropertyItems in
        /// Property Loader plugin
        /// </summary>
        /// <param name="pluginId"></param>
        /// <param name="propertyLoaderContext"></param>
        /// <param name="pluginSpecificOption"></param>
        /// <param name="propertyLoaderSourceObject"></param>
        /// <param name="importPropertyItemsInSource"></param>
        /// <param name="propertySourceGroupsInSource"></param>
        public static void GetImportPropertyItems(string pluginId
                , PropertyLoaderContext propertyLoaderContext
                , TSAP.PropertyObject pluginSpecificOption
                , TSAP.PropertyObject propertyLoaderSourceObject
                , out List<PropertyLoaderUI.ImportPropertyItemInSouce> importPropertyItemsInSource
                , out List<PropertyLoaderUI.PropertySourceGroupInSouce> propertySourceGroupsInSource)
        {
            // propertyLoaderSourceObject is not checked but must be non-null, because its options
            // are read below.
            if (null == propertyLoaderContext)
            {
                throw new ArgumentNullException("propertyLoaderContext");
            }
            if (null == pluginSpecificOption)
            {
                throw new ArgumentNullException("pluginSpecificOption");
            }

            // The using block ties this object to the call, so it is disposed even when the plugin
            // throws.
            using (new DisposableStaticProperties(propertyLoaderContext.SequenceContext))
            {
                // Get Plugin specified Property Loader ( Format Handler )
                IPropertyLoaderPlugin propertyLoaderPlugin = PluginModules.Instance.GetPropertyLoaderPluginForPluginId(pluginId);

                // Both out parameters are assigned up front so every path that returns normally
                // has set them.
                importPropertyItemsInSource = null;
                propertySourceGroupsInSource = null;

                TSAP.PropertyObject commonOptions = propertyLoaderSourceObject.GetPropertyObject(
                            "Options.CommonOptions", (int)TSAP.PropertyOptions.NoOptions);

                // Create Import or Export Option
                Options defaultOptions = null;
                // Export gets export options; any other operation is treated as an import.
                if (propertyLoaderContext.Operation == Operation.Export)
                {
                    defaultOptions = new CExportOptions(commonOptions
                            , pluginSpecificOption);
                }
                else
                {
                    // The stored value is an expression; when it is non-empty it is evaluated in
                    // the sequence context without changing any values, and the resulting string
                    // becomes the step unique id lookup.
                    string stepUniqueIdLookup = propertyLoaderSourceObject.GetValString(  
                                "Options.CommonOptions.SequenceFile.Sequence", (int)TSAP.PropertyOptions.NoOptions);

                    if (!string.IsNullOrEmpty(stepUniqueIdLookup))
                    {
                        stepUniqueIdLookup = propertyLoaderContext.SequenceContext.AsPropertyObject()
                            .EvaluateEx(stepUniqueIdLookup, (int)TSAP.EvaluationOptions.DoNotAlterValues).GetValString("",
                            (int)TSAP.PropertyOptions.DefaultValue);
                    }

                    defaultOptions = new CImportOptions(commonOptions
                            , pluginSpecificOption, stepUniqueIdLookup);
                }

                if (null != propertyLoaderPlugin)
                {
                    // Add Property Loader Context as Extra Data
                    CPropertyLoaderContext propertyLoaderContextAsExtraData = propertyLoaderContext
                            as CPropertyLoaderContext;

                    // Call Property Loader Plugin to get name based data if any
                    CImportPropertyItems nameBaseImportPropertyItems = new CImportPropertyItems(
                            propertyLoaderContextAsExtraData);
                    CPropertySourceGroups sourceGroups = new CPropertySourceGroups(
                            propertyLoaderContextAsExtraData);
                    // The plugin fills both the item and group collections in one call.
                    propertyLoaderPlugin.GetImportPropertyItems(propertyLoaderContext
                            , nameBaseImportPropertyItems
                            , sourceGroups
                            , defaultOptions
                            , pluginSpecificOption);

                    // Convert aliases in name based objects
                    nameBaseImportPropertyItems.RemoveSequenceForGlobals();
                    IntermediateStructureHelper.ReplaceAliasInImportPropertyItems(
                            propertyLoaderContextAsExtraData
                            , propertyLoaderPlugin
                            , nameBaseImportPropertyItems);

                    // Get an list of ImportPropertyItem from nameBaseImportPropertyItems
                    importPropertyItemsInSource = new List<PropertyLoaderUI.ImportPropertyItemInSouce>();
                    // Eight fields are copied from each item, including type name and dimensions,
                    // which the import preview later uses to create missing properties.
                    int numItems = nameBaseImportPropertyItems.Count;
                    for (int i = 0; i < numItems; i++)
                    {
                        CImportPropertyItem item = nameBaseImportPropertyItems[i] as CImportPropertyItem;
                        PropertyLoaderUI.ImportPropertyItemInSouce itemInSource
                            = new PropertyLoaderUI.ImportPropertyItemInSouce();
                        itemInSource.GroupId = item.GroupId;
                        itemInSource.SequenceName = item.SequenceName;
                        itemInSource.StepId = item.StepId;
                        itemInSource.PropertyLookupOrAlias = item.PropertyLookupOrAlias;
                        itemInSource.Category = item.Category;
                        itemInSource.TypeName = item.TypeName;
                        itemInSource.LowerDimension = item.LowerDimension;
                        itemInSource.UpperDimension = item.UpperDimension;
                        importPropertyItemsInSource.Add(itemInSource);
                    }

                    // Get an List of groups from sourceGroups
                    propertySourceGroupsInSource = new List<PropertyLoaderUI.PropertySourceGroupInSouce>();
                    // Only the name, ID and description of each group reach the UI.
                    int numGroup = sourceGroups.Count;
                    for (int i = 0; i < numGroup; ++i)
                    {
                        PropertyLoaderUI.PropertySourceGroupInSouce groupInSource
                            = new NationalInstruments.TestStand.PropertyLoaderUI.PropertySourceGroupInSouce();
                        groupInSource.Name = (sourceGroups[i] as CPropertySourceGroup).Name;
                        groupInSource.ID = (sourceGroups[i] as CPropertySourceGroup).ID;
                        groupInSource.Description = (sourceGroups[i] as CPropertySourceGroup).Description;
                        propertySourceGroupsInSource.Add(groupInSource);
                    }
                }
            }
        }

        /// <summary>
        /// Get Plugins Introduced from Property Loader
        /// </summary>
        /// <param name="sequenceContext"></param>
        /// <returns>PluginModules</returns>
        public static PluginModules GetPlugins(TSAP.SequenceContext sequenceContext)
        {
            if (null == sequenceContext)
            {
                throw new ArgumentNullException("sequenceContext");
            }

            using (new DisposableStaticProperties(sequenceContext))
            {
                // Plugins are rediscovered only if discovery is incomplete; the shared singleton
                // itself is returned.
                if (!PluginModules.Instance.AllPluginModuleDiscovered)
                {
                    PluginModules.Instance.RePopulatePlugins();
                }
                return PluginModules.Instance;
            }
        }

        /// <summary>
        /// Get Plugins Information Introduced from Property Loader.
        /// </summary>
        /// <param name="sequenceContext"></param>
        /// <returns>IList of PluginModuleInformation</returns>
        public static IList<PropertyLoaderUI.PluginModuleInformation> GetPluginsInformation(TSAP.SequenceContext sequenceContext
                , bool forcePluginDiscover)
        {
            if (null == sequenceContext)
            {
                throw new ArgumentNullException("sequenceContext");
            }

            using (new DisposableStaticProperties(sequenceContext))
            {
                // forcePluginDiscover repopulates even when every module was already found, for
                // example after new plugin files are added.
                if (!PluginModules.Instance.AllPluginModuleDiscovered
                        || forcePluginDiscover)
                {
                    // All plugins were not discovered yet, need to re-populate to find all plugin
                    PluginModules.Instance.RePopulatePlugins();
                }

                List<PropertyLoaderUI.PluginModuleInformation> pluginModuleInformations
                    = new List<PropertyLoaderUI.PluginModuleInformation>();
                // One information entry is produced per module, including modules that report an
                // error, with their error description.
                foreach (IPluginModule pluginModule in PluginModules.Instance)
                {
                    PropertyLoaderUI.PluginModuleInformation pluginModuleInformation
                        = new PropertyLoaderUI.PluginModuleInformation();
                    pluginModuleInformation.PluginPath = pluginModule.PluginPath;
                    pluginModuleInformation.IsPlugin = pluginModule.IsPlugin;
                    pluginModuleInformation.PluginContainError = pluginModule.PluginContainError;
                    pluginModuleInformation.ErrorDescription = pluginModule.ErrorDescription;
                    pluginModuleInformation.Type = pluginModule.Type;

                    // Add all Property Loader Plugin infomation to pluginModuleInformation
                    foreach (CPropertyLoaderPluginInfo pInfo in pluginModule.PluginInformations)
                    {
                        PropertyLoaderUI.PropertyLoaderPluginInformation info
                            = new PropertyLoaderUI.PropertyLoaderPluginInformation();
                        info.Id = pInfo.Id;
                        // The plugin type is converted to the UI enum by numeric value, so both
                        // enums must keep matching values.
                        info.Type = (PropertyLoaderUI.PropertySelectorSourceType)pInfo.Type;
                        info.Description = pInfo.Description;
                        info.FormatDescription = pInfo.FormatDescription;
                        info.Extension = pInfo.Extension;
                        info.IconName = pInfo.IconName;
                        pluginModuleInformation.PluginInformations.Add(info);
                    }

                    pluginModuleInformations.Add(pluginModuleInformation);
                }
                return pluginModuleInformations;
            }
        }


        /// <summary>
        ///  Get Alias Names for given Property Loader Context and Property Loader Plugin.
        /// </summary>
        /// <param name="propertyLoaderContext"></param>
        /// <param name="propertyLoaderPlugin"></param>
        /// <returns>IList of AliasNamesInformation</returns>
        public static IList<PropertyLoaderUI.AliasNamesInformation> GetAliasNames(PropertyLoaderContext propertyLoaderContext
            , IPropertyLoaderPlugin propertyLoaderPlugin)
        {
            // Neither argument is checked; the helper receives the context cast to its concrete
            // type, which is null for any other implementation.
            AliasHelper aliasHelper = new AliasHelper(
                    propertyLoaderContext as CPropertyLoaderContext,
                    propertyLoaderPlugin);

            AliasNames pluginAliasNames = new CAliasNames(propertyLoaderContext);
            List<PropertyLoaderUI.AliasNamesInformation> aliasNamesInformations
                = new List<NationalInstruments.TestStand.PropertyLoaderUI.AliasNamesInformation>();
            // The helper fills the collection; each alias lookup is then parsed to recover its
            // category, sequence and step id.
            aliasHelper.GetAlias(pluginAliasNames);

            int count = pluginAliasNames.Count;
            for (int i = 0; i < count; ++i)
            {
                PropertyLoaderUI.AliasNamesInformation aliasNamesInfo =
                    new PropertyLoaderUI.AliasNamesInformation();
                aliasNamesInfo.Alias = pluginAliasNames[i].Alias;
                aliasNamesInfo.LookUp = pluginAliasNames[i].Lookup;
                // Category parsing needs the instance, while sequence and step parsing use static
                // helpers that work on the lookup string alone.
                aliasNamesInfo.Category = (pluginAliasNames as CAliasNames).GetCategoryFromAliasLookup(aliasNamesInfo.LookUp);
                aliasNamesInfo.Sequence = CAliasNames.GetSequenceFromAliasLookup(aliasNamesInfo.LookUp);
                aliasNamesInfo.StepId = CAliasNames.GetStepIdFromAliasLookup(aliasNamesInfo.LookUp);

                aliasNamesInformations.Add(aliasNamesInfo);
            }

            return aliasNamesInformations;
        }

        /// <summary>
        /// Get Property Loader Override Option for given Property Loader Context
        /// and Property Loader Plugin.
        /// </summary>
        /// <param name="propertyLoaderContext"></param>
        /// <param name="propertyLoaderPlugin"></param>
        /// <returns>PropertyLoaderOverrideOption</returns>
        public static PropertyLoaderUI.PropertyLoaderOverrideOption GetPropertyLoaderOverrideOption(PropertyLoaderContext propertyLoaderContext
            , IPropertyLoaderPlugin propertyLoaderPlugin)
        {
            if (null == propertyLoaderContext)
            {
                throw new ArgumentNullException("propertyLoaderContext");
            }
            if (null == propertyLoaderPlugin)
            {
                throw new ArgumentNullException("propertyLoaderPlugin");
            }

            // The plugin fills a fresh override object, whose values are then copied into the UI
            // type.
            COverrideOptions plugOverrideOption = new COverrideOptions();
            propertyLoaderPlugin.GetOverrideOption(propertyLoaderContext, plugOverrideOption);

            PropertyLoaderUI.PropertyLoaderOverrideOption overrideOption
                = new PropertyLoaderUI.PropertyLoaderOverrideOption();
            // The alias override enum becomes a plain flag that is true only for Override.
            overrideOption.OverrideAlias = (OverrideAlias.Override == plugOverrideOption.OverrideAlias);
            // SupportedProperties is assumed to be a CSupportedProperties; its lookups and type
            // names are passed on as two separate collections.
            overrideOption.SupportedPropertiesLookup = (plugOverrideOption.SupportedProperties as CSupportedProperties).PropertyLookups;
            overrideOption.SupportedPropertiesType = (plugOverrideOption.SupportedProperties as CSupportedProperties).TypeNames;
            overrideOption.SupportsBrowseSource = plugOverrideOption.SupportsBrowseSource;
            overrideOption.SupportsExport = plugOverrideOption.SupportsExport;
            overrideOption.SupportsImportAllData = plugOverrideOption.SupportsImportAllData;
            overrideOption.SupportsViewSource = plugOverrideOption.SupportsViewSource;
            overrideOption.SupportsAlias = plugOverrideOption.SupportsAliases;
            overrideOption.SupportsPropertySelector = plugOverrideOption.RequiresPropertySelector;
            overrideOption.SupportedStepUniqueId = plugOverrideOption.StepUniqueId;
            overrideOption.SupportedTargetSequence = plugOverrideOption.TargetSequenceName;
            overrideOption.OverrideImportExportSummary = plugOverrideOption.OverrideImportExportSummary;
            overrideOption.SupportsGroups = plugOverrideOption.SupportsGroups;
            overrideOption.OverridePropertyNotPresentInSource = plugOverrideOption.OverridePropertyNotPresentInSource;
            overrideOption.PropertyNotPresentInSourceAction
                = plugOverrideOption.PropertyNotPresentInSourceAction;
            overrideOption.OverridePropertyNotPresentInDestination
                = plugOverrideOption.OverridePropertyNotPresentInDestination;
            overrideOption.PropertyNotPresentInDestinationAction
                = plugOverrideOption.PropertyNotPresentInDestinationAction;
            overrideOption.SourceLocation = plugOverrideOption.SourceLocation;

            return overrideOption;
        }

        /// <summary>
        /// Call Import Preview Dialog.
        /// </summary>
        /// <param name="sources">
        /// An IList of ImportPreviewSourceInfo which is a serializable class.
        /// </param>
        /// <param name="sequenceContext"></param>
        public static void ImportPreview(IList<PropertyLoaderUI.ImportPreviewSourceInfo> sources
                , TSAP.SequenceContext sequenceContext)
        {
            if (null == sources)
            {
                throw new ArgumentNullException("sources");
            }
            if (null == sequenceContext)
            {
                throw new ArgumentNullException("sequenceContext");
            }

            // An empty list is rejected before the dialog opens, with a message taken from the
            // engine's "PROPERTY_LOADER" resources.
            if (sources.Count == 0)
            {
                Object unused;
                string errorMessage = sequenceContext.Engine.GetResourceString(
                        "PROPERTY_LOADER", "NO_SOURCE_CONFIGURED"
                        , Type.Missing, out unused);
                throw new InvalidOperationException(errorMessage);
            }

            using (new DisposableStaticProperties(sequenceContext))
            {
                // The dialog is disposed once ShowDialog returns, and its result is not used.
                using (PropertyLoaderUI.ImportPreviewDialog importPreviewDialog
                    = new PropertyLoaderUI.ImportPreviewDialog(sources, sequenceContext))
                {
                    importPreviewDialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Get Options with given arguments.
        /// </summary>
        /// <param name="uniqueId"></param>
        /// <param name="importAllData"></param>
        /// <param name="importToRelatedExecutions"></param>
        /// <param name="propertyNotPresentInSource">
        /// An int which is casted from PropertyLoaderUI.PropertyNotPresentInSource.
        /// </param>
        /// <param name="propertyNotPresentInDestination">
        /// An int which is casted from PropertyLoaderUI.PropertyNotPresentInDestination.
        /// </param>
        /// <param name="targetSequence"></param>
        /// <returns>ImportOptions</returns>
        public static ImportOptions GetImportOptions(string uniqueId
                , bool importAllData
                , bool importToRelatedExecutions
                , int propertyNotPresentInSource
                , int propertyNotPresentInDestination
                , string targetSequence)
        {
            // The two integers are cast to the enums without a range check, so callers must pass
            // the enums' own numeric values.
            CImportOptions importOptions = new CImportOptions();
            importOptions.StepUniqueIdLookup = uniqueId;
            importOptions.ImportAllDataFromSource = importAllData;
            importOptions.ImportToRelatedExecutions = importToRelatedExecutions;
            importOptions.PropertyNotPresentInSourceAction
                = (PropertyNotPresentInSource)propertyNotPresentInSource;
            importOptions.PropertyNotPresentInDestinationAction
                = (PropertyNotPresentInDestination)propertyNotPresentInDestination;
            importOptions.TargetSequence = targetSequence;

            return importOptions;
        }

        /// <summary>
        ///  Get Sequence File Loader for given arguments.
        /// </summary>
        /// <param name="sequenceFile"></param>
        /// <param name="propertyLoaderContext"></param>
        /// <param name="pluginSpecificOptions"></param>
        /// <returns>SequenceFileLoader</returns>
        public static SequenceFileLoader GetSequenceFileLoader(TSAP.SequenceFile sequenceFile
                , PropertyLoaderContext propertyLoaderContext
                , TSAP.PropertyObject pluginSpecificOptions)
        {
            if (null == sequenceFile)
            {
                throw new ArgumentNullException("sequenceFile");
            }
            if (null == propertyLoaderContext)
            {
                throw new ArgumentNullException("propertyLoaderContext");
            }
            if (null == pluginSpecificOptions)
            {
                throw new ArgumentNullException("pluginSpecificOptions");
            }

            // Transcribe infomation from Property Loader Context to CPropertyLoaderContext
            CPropertyLoaderContext transcribeContext = new CPropertyLoaderContext();
            transcribeContext.SequenceContext = propertyLoaderContext.SequenceContext;
            transcribeContext.SourceLocation = propertyLoaderContext.SourceLocation;
            transcribeContext.AliasLocation = propertyLoaderContext.AliasLocation;
            transcribeContext.Operation = Operation.Import;
            transcribeContext.IsUsingTool = false;
            transcribeContext.ExecutionHierarchyHelper = new ExecutionHierarchyHelper(propertyLoaderContext.SequenceContext);
            // The caller's context must be a CPropertyLoaderContext whose Options are import
            // options, since both casts are used without a null check.
            transcribeContext.UseAlias = (propertyLoaderContext as CPropertyLoaderContext).UseAlias;

            ImportOptions originalOption = (propertyLoaderContext as CPropertyLoaderContext)
                    .Options as ImportOptions;
            // The import settings are copied into fresh options that also carry the given
            // plugin-specific options, leaving the caller's options unchanged.
            CImportOptions convertedOption = new CImportOptions();
            convertedOption.PluginSpecificOptions = pluginSpecificOptions;
            convertedOption.ImportAllDataFromSource = originalOption.ImportAllDataFromSource;
            convertedOption.ImportToRelatedExecutions = originalOption.ImportToRelatedExecutions;
            convertedOption.PropertyNotPresentInDestinationAction = originalOption.PropertyNotPresentInDestinationAction;
            convertedOption.PropertyNotPresentInSourceAction = originalOption.PropertyNotPresentInSourceAction;
            convertedOption.StepUniqueIdLookup = originalOption.StepUniqueIdLookup;
            convertedOption.TargetSequence = originalOption.TargetSequence;

            transcribeContext.Options = convertedOption;

            return new CSequenceFileLoader(sequenceFile
                , transcribeContext
                , null);
        }
    }
}
