/*
 * Scans a folder for .NET assembly DLLs and uses MEF composition to find the
 * IPropertyLoaderPlugins implementations each one exports, turning every examined file into a
 * managed-type PluginModule. GetPluginModulesInDirectory keeps only .NET assemblies, going by the
 * TestStand engine's file information, and passes each one to GetPluginModuleInFile. That method
 * composes the assembly into this object and then reads the imported list. Composition writes into
 * an instance field, so the field only ever holds the exports of the file composed most recently,
 * and each file's result is read straight after its own composition.
 */
using NationalInstruments.TestStand.Interop.API;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;

namespace NationalInstruments.TestStand.PropertyLoader
{
    internal class ManagedPluginDiscoverer : IPluginDiscoverer
    {
        /// <summary>
        /// Filled by ComposeParts in GetPluginModuleInFile with every IPropertyLoaderPlugins export
        /// of the file just composed; each composition replaces the previous contents.
        /// </summary>
        [ImportMany(typeof(IPropertyLoaderPlugins))]
        IEnumerable<IPropertyLoaderPlugins> mPropertyLoaderPluginsList;

        internal ManagedPluginDiscoverer()
        {
        }

        public List<IPluginModule> GetPluginModulesInDirectory(string directory)
        {
            List<IPluginModule> pluginList = new List<IPluginModule>();

            if (Directory.Exists(directory))
            {
                // Only the top folder is searched; non-.NET DLLs are skipped here, and
                // NativePluginDiscoverer applies the opposite filter.
                string[] files = Directory.GetFiles(directory, "*.dll");
                foreach (string file in files)
                {
                    FileInformation fileInformation = StaticProperties.TestStandEngine.GetFileInformation(file);
                    if (fileInformation.IsDotNetAssembly)
                    {
                        IPluginModule pluginModule = GetPluginModuleInFile(file);
                        // GetPluginModuleInFile returns null only when the file no longer exists,
                        // so such files are dropped rather than reported.
                        if (pluginModule != null)
                        {
                            pluginList.Add(pluginModule);
                        }
                    }
                }
            }
            return pluginList;
        }

        public IPluginModule GetPluginModuleInFile(string filePath)
        {
            // Each branch below adds exactly one module, so the list holds at most one entry and
            // its first item is the result; when the file does not exist nothing is added and null
            // is returned.
            List<IPluginModule> pluginList = new List<IPluginModule>();
            IPluginModule pluginModule;

            if (File.Exists(filePath))
            {
                try
                {
                    int count;
                    using (AggregateCatalog catalog = new AggregateCatalog())
                    {
                        // The catalog covers just this assembly, so the imports reflect this file
                        // alone; type-load failures raised during composition land in the first
                        // catch.
                        catalog.Catalogs.Add(new AssemblyCatalog(filePath));
                        using (CompositionContainer container = new CompositionContainer(catalog))
                        {
                            container.ComposeParts(this);
                        }
                    }
                    count = mPropertyLoaderPluginsList.Count();

                    if (count == 0)//no IPropertyLoaderPlugins found so it is not a plugin
                    {
                        // The module has no plugins object and is flagged as not a plugin, so the
                        // caller still sees that the DLL was examined.
                        PluginModule notAPluginModule = new PluginModule(null, filePath, PluginType.ManagedPlugin);
                        notAPluginModule.IsPlugin = false;
                        pluginList.Add(notAPluginModule);
                    }
                    else if (count != 1) //multiple IPropertyLoaderPlugins found
                    {
                        // Two or more exports, for example two classes both exporting
                        // IPropertyLoaderPlugins, make the file ambiguous, so none is used and the
                        // error text looked up under MANAGED_PLUGIN_MULTIPLE_EXPORT with the file
                        // path is stored.
                        PluginModule pluginWithErrorModule = new PluginModule(null, filePath, PluginType.ManagedPlugin);
                        pluginWithErrorModule.PluginContainError = true;
                        pluginWithErrorModule.ErrorDescription = MiscHelper.GetErrorDescription(StaticProperties.TestStandEngine, "MANAGED_PLUGIN_MULTIPLE_EXPORT", filePath);
                        pluginList.Add(pluginWithErrorModule);
                    }
                    else
                    {
                        // Runs once here because count is 1; the single export is wrapped so its
                        // plugins are captured through ManagedPropertyLoaderPlugins.
                        foreach (IPropertyLoaderPlugins propertyLoaderPluginsModule in mPropertyLoaderPluginsList)
                        {
                            PluginModule pluginModuleWStatusAndDescription = new PluginModule(new ManagedPropertyLoaderPlugins(propertyLoaderPluginsModule), filePath, PluginType.ManagedPlugin);
                            pluginList.Add(pluginModuleWStatusAndDescription);
                        }
                    }
                }
                catch (ReflectionTypeLoadException ex)
                {
                    // Loader messages are joined one per line: with loader exceptions A and B the
                    // text becomes A, a newline, then B, because a newline is added only once the
                    // description is non-empty. IsPlugin is left unchanged here, unlike in the
                    // general catch below.
                    PluginModule pluginModuleUnknownError = new PluginModule(null, filePath, PluginType.ManagedPlugin);
                    pluginModuleUnknownError.PluginContainError = true;
                    pluginModuleUnknownError.ErrorDescription = "";
                    foreach (Exception loaderException in ex.LoaderExceptions)
                    {
                        if (!String.IsNullOrEmpty(pluginModuleUnknownError.ErrorDescription))
                        {
                            pluginModuleUnknownError.ErrorDescription += Environment.NewLine;
                        }
                        pluginModuleUnknownError.ErrorDescription += loaderException.Message;
                    }
                    pluginList.Add(pluginModuleUnknownError);
                }
                catch (Exception ex)
                {
                    // Any other failure marks the file as both not a plugin and in error, keeping
                    // the exception message.
                    PluginModule pluginModuleUnknownError = new PluginModule(null, filePath, PluginType.ManagedPlugin);
                    pluginModuleUnknownError.IsPlugin = false;
                    pluginModuleUnknownError.PluginContainError = true;
                    pluginModuleUnknownError.ErrorDescription = ex.Message;
                    pluginList.Add(pluginModuleUnknownError);
                }
            }
            pluginModule = null;
            if (pluginList.Count > 0)
                pluginModule = pluginList[0];
            return pluginModule;
        }
    }
}
