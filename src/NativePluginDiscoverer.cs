/*
 * Finds native, non-.NET DLLs in a folder that act as property loader plugins and describes each
 * one as a native-type PluginModule. A DLL counts as a plugin when TestStand's DLL Flexible
 * Prototype Adapter lists a function whose display name matches GetPluginInformation, ignoring
 * case. For such files a NativePropertyLoaderPlugins is built from the path. If that fails, the
 * module is still created, with no plugins object, marked in error and holding the exception
 * message.
 */
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;
using System;
using System.Collections.Generic;
using System.IO;

namespace NationalInstruments.TestStand.PropertyLoader
{
    internal class NativePluginDiscoverer : IPluginDiscoverer
    {

        internal NativePluginDiscoverer()
        {
        }

        public List<IPluginModule> GetPluginModulesInDirectory(string directory)
        {
            List<IPluginModule> pluginList = new List<IPluginModule>();

            if (Directory.Exists(directory))
            {
                string[] files = Directory.GetFiles(directory, "*.dll");
                foreach (string file in files)
                {
                    FileInformation fileInformation = StaticProperties.TestStandEngine.GetFileInformation(file);
                    // .NET assemblies are left out here; the managed discoverer applies the
                    // opposite filter.
                    if (!fileInformation.IsDotNetAssembly)
                    {
                        IPluginModule pluginModule = GetPluginModuleInFile(file);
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
            // Stays null only when the file does not exist; every existing file yields a module.
            PluginModule pluginModule = null;
            if (File.Exists(filePath))
            {
                if (IsPlugin(filePath))
                {
                    bool pluginContainsError = false;
                    string errorDescription = "";
                    IPropertyLoaderPlugins nativePropertyLoaderPlugins = null;
                    try
                    {
                        nativePropertyLoaderPlugins = new NativePropertyLoaderPlugins(filePath);
                    }
                    catch (Exception ex)
                    {
                        nativePropertyLoaderPlugins = null;
                        pluginContainsError = true;
                        errorDescription = ex.Message;

                    }
                    // Built on both paths, so a failed load still gives a module with a null
                    // plugins object, with the error flag and message set below.
                    pluginModule = new PluginModule(nativePropertyLoaderPlugins, filePath, PluginType.NativePlugin);
                    pluginModule.PluginContainError = pluginContainsError;
                    pluginModule.ErrorDescription = errorDescription;

                }
                else 
                {
                    // DLLs without the function are reported as examined but not plugins.
                    pluginModule = new PluginModule(null, filePath, PluginType.NativePlugin);
                    pluginModule.IsPlugin = false;
                }
            }
            return pluginModule;
        }

        private static bool IsPlugin(string filePath)
        {
            bool isPlugin = false;

            // The adapter is looked up by its key name and asked to list the DLL's functions.
            CommonCAdapter flexProtAdapter = StaticProperties.TestStandEngine.GetAdapterByKeyName("DLL Flexible Prototype Adapter") as CommonCAdapter;
            DllFunctions dllFunctions = flexProtAdapter.GetDllFunctions(filePath);
            foreach (DllFunction dllFunction in dllFunctions)
            {
                // Only the display name is compared, so getplugininformation in any letter case
                // also matches; the first match ends the search.
                if (MiscUtil.StringEqualsIgnoreCase(dllFunction.UniqueDisplayName, "GetPluginInformation"))
                {
                    isPlugin = true;
                    break;
                }
            }
            return isPlugin;
        }
    }
}
