/*
 * Wraps a plugin module's IPropertyLoaderPlugins collection so that each plugin it yields sits
 * behind a private forwarding wrapper, and exposes that wrapped list as the collection itself. The
 * constructor enumerates the source once and keeps the result, so Count and enumeration reflect
 * the plugins present at construction. Each wrapper passes calls straight to its stored plugin.
 * The import, export, alias, validation and property-item calls also catch any exception and
 * rethrow it as a DllPluginException carrying the message and the wrapper method's name. The
 * option, help, information and source calls let exceptions pass unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace NationalInstruments.TestStand.PropertyLoader
{
    internal class ManagedPropertyLoaderPlugins : IPropertyLoaderPlugins
    {
        IPropertyLoaderPlugins mPropertyLoaderPluginsInPluginModule;//PropertyLoaderPlugin will not marshal the interface object across AppDomains, so we store the object.

        /// <summary>
        /// Wrapped plugins, in the order the source enumerated them; this list, not the stored
        /// source, backs Count and enumeration.
        /// </summary>
        List<IPropertyLoaderPlugin> mPropertyLoaderPlugins;

        internal ManagedPropertyLoaderPlugins(IPropertyLoaderPlugins propertyLoaderPlugins)
        {
            mPropertyLoaderPluginsInPluginModule = propertyLoaderPlugins;
            mPropertyLoaderPlugins = new List<IPropertyLoaderPlugin>();

            // The source is walked only here, so any later change in what it yields is not
            // reflected in this collection.
            foreach (IPropertyLoaderPlugin pluginInModule in mPropertyLoaderPluginsInPluginModule)
            {
                mPropertyLoaderPlugins.Add(new ManagedPropertyLoaderPlugin(pluginInModule));
            }
        }

        /// <summary>
        /// Forwards each IPropertyLoaderPlugin member to the single stored plugin instance, adding
        /// exception wrapping on the data-moving operations.
        /// </summary>
        private class ManagedPropertyLoaderPlugin : IPropertyLoaderPlugin
        {

            private IPropertyLoaderPlugin mPropertyLoaderPlugin;//PropertyLoaderPlugin will not marshal the interface object across AppDomains, so we store the object.

            internal ManagedPropertyLoaderPlugin(IPropertyLoaderPlugin propertyLoaderPlugin)
            {
                mPropertyLoaderPlugin = propertyLoaderPlugin;
            }

            public void GetPluginInformation(PropertyLoaderPluginInfo pluginInformation)
            {
                mPropertyLoaderPlugin.GetPluginInformation(pluginInformation);
            }

            public NationalInstruments.TestStand.Interop.API.PropertyObject GetPluginSpecificOptions(PropertyLoaderContext propertyLoaderContext)
            {
                return mPropertyLoaderPlugin.GetPluginSpecificOptions(propertyLoaderContext);
            }

            public string GetPluginSpecificOptionsSummary(PropertyLoaderContext propertyLoaderContext, NationalInstruments.TestStand.Interop.API.PropertyObject pluginSpecificOptions)
            {
                return mPropertyLoaderPlugin.GetPluginSpecificOptionsSummary(propertyLoaderContext, pluginSpecificOptions);
            }

            public void DisplayPluginSpecificOptionsHelp(PropertyLoaderContext propertyLoaderContext, NationalInstruments.TestStand.Interop.API.PropertyObject pluginSpecificOptions)
            {
                mPropertyLoaderPlugin.DisplayPluginSpecificOptionsHelp(propertyLoaderContext, pluginSpecificOptions);
            }

            public void GetOverrideOption(PropertyLoaderContext propertyLoaderContext, OverrideOptions overrideOptions)
            {
                mPropertyLoaderPlugin.GetOverrideOption(propertyLoaderContext, overrideOptions);
            }

            public void ConfigurePluginSpecificOptions(PropertyLoaderContext propertyLoaderContext, NationalInstruments.TestStand.Interop.API.PropertyObject pluginSpecificOptions, SequenceFileLoader sequenceFileLoader)
            {
                mPropertyLoaderPlugin.ConfigurePluginSpecificOptions(propertyLoaderContext, pluginSpecificOptions, sequenceFileLoader);
            }

            public void ImportAlias(PropertyLoaderContext propertyLoaderContext, AliasNames aliasNames)
            {
                // The plugin's exception is replaced by a DllPluginException built only from its
                // message and this method's name, ImportAlias, so callers can tell which operation
                // failed; the original exception object is not handed to the new one.
                try
                {
                    mPropertyLoaderPlugin.ImportAlias(propertyLoaderContext, aliasNames);
                }
                catch (Exception ex)
                {
                    throw new DllPluginException(ex.Message, MethodBase.GetCurrentMethod().Name);
                }
            }

            public void ExportAlias(PropertyLoaderContext propertyLoaderContext, AliasNames aliasNames)
            {
                // Same wrapping as ImportAlias; the reported method name is ExportAlias.
                try
                {
                    mPropertyLoaderPlugin.ExportAlias(propertyLoaderContext, aliasNames);
                }
                catch (Exception ex)
                {
                    throw new DllPluginException(ex.Message, MethodBase.GetCurrentMethod().Name);
                }
            }

            public void Import(PropertyLoaderContext propertyLoaderContext, SequenceFileLoader sequenceFileLoader, ImportOptions importOptions, NationalInstruments.TestStand.Interop.API.PropertyObject pluginSpecificOptions, out string importSummary)
            {
                // If the plugin throws, no importSummary reaches the caller, who gets the
                // DllPluginException naming Import instead.
                try
                {
                    mPropertyLoaderPlugin.Import(propertyLoaderContext, sequenceFileLoader, importOptions, pluginSpecificOptions, out importSummary);
                }
                catch (Exception ex)
                {
                    throw new DllPluginException(ex.Message, MethodBase.GetCurrentMethod().Name);
                }
            }

            public void Export(PropertyLoaderContext propertyLoaderContext, SequenceFileLoader sequenceFileLoader, ExportOptions exportOptions, NationalInstruments.TestStand.Interop.API.PropertyObject pluginSpecificOptions, out string exportSummary)
            {
                // As with Import, exportSummary reaches the caller only when the plugin returns
                // normally; failures name Export.
                try
                {
                    mPropertyLoaderPlugin.Export(propertyLoaderContext, sequenceFileLoader, exportOptions, pluginSpecificOptions, out exportSummary);
                }
                catch (Exception ex)
                {
                    throw new DllPluginException(ex.Message, MethodBase.GetCurrentMethod().Name);
                }
            }

            public void ValidateImport(PropertyLoaderContext propertyLoaderContext, SequenceFileLoader sequenceFileLoader, ImportOptions importOptions, NationalInstruments.TestStand.Interop.API.PropertyObject pluginSpecificOptions)
            {
                // Validation failures are rethrown as a DllPluginException naming ValidateImport,
                // with the plugin's message.
                try
                {
                    mPropertyLoaderPlugin.ValidateImport(propertyLoaderContext, sequenceFileLoader, importOptions, pluginSpecificOptions);
                }
                catch (Exception ex)
                {
                    throw new DllPluginException(ex.Message, MethodBase.GetCurrentMethod().Name);
                }
            }

            public void GetImportPropertyItems(PropertyLoaderContext propertyLoaderContext, ImportPropertyItems importPropertyItems, PropertySourceGroups propertySourceGroups, Options options, NationalInstruments.TestStand.Interop.API.PropertyObject pluginSpecificOptions)
            {
                // Failures while filling importPropertyItems are rethrown as a DllPluginException
                // naming GetImportPropertyItems.
                try
                {
                    mPropertyLoaderPlugin.GetImportPropertyItems(propertyLoaderContext, importPropertyItems, propertySourceGroups, options, pluginSpecificOptions);
                }
                catch (Exception ex)
                {
                    throw new DllPluginException(ex.Message, MethodBase.GetCurrentMethod().Name);
                }
            }

            public void ViewPropertyLoaderSource(PropertyLoaderContext propertyLoaderContext, NationalInstruments.TestStand.Interop.API.PropertyObject pluginSpecificOptions)
            {
                // No exception wrapping here, so any error from the plugin reaches the caller with
                // its original type.
                mPropertyLoaderPlugin.ViewPropertyLoaderSource(propertyLoaderContext, pluginSpecificOptions);
            }

            public string BrowsePropertyLoaderSource(PropertyLoaderContext propertyLoaderContext, string sourceLocation, NationalInstruments.TestStand.Interop.API.PropertyObject pluginSpecificOptions)
            {
                // Returns the plugin's string as is; errors are not wrapped.
                return mPropertyLoaderPlugin.BrowsePropertyLoaderSource(propertyLoaderContext, sourceLocation, pluginSpecificOptions);
            }
        }

        /// <summary>
        /// Number of wrappers created in the constructor, which equals the number of plugins the
        /// source yielded at that time.
        /// </summary>
        public int Count
        {
            get
            {
                return mPropertyLoaderPlugins.Count;
            }
        }

        public IEnumerator<IPropertyLoaderPlugin> GetEnumerator()
        {
            return mPropertyLoaderPlugins.GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator walks the same wrapped list as the generic one.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return mPropertyLoaderPlugins.GetEnumerator();
        }
    }
}
