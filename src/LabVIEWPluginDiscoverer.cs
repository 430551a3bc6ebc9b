using System;
using System.Collections.Generic;
using System.IO;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Finds LabVIEW plug-ins, which are LLB files that hold the plug-in VIs.
    /// </summary>
    class LabVIEWPluginDiscoverer : IPluginDiscoverer
    {
        internal LabVIEWPluginDiscoverer()
        {

        }

        public List<IPluginModule> GetPluginModulesInDirectory(string directory)
        {
            var pluginModules = new List<IPluginModule>();

            // A directory that does not exist gives an empty list, not an exception.
            if (Directory.Exists(directory))
            {
                // Only files directly in the directory are searched, not subdirectories.
                var fileCandidates = Directory.GetFiles(directory, "*.llb");

                foreach (var file in fileCandidates)
                {
                    var module = GetPluginModuleInFile(file);
                    // A null module is returned only for a path that no longer exists. Files that
                    // are not plug-ins still produce a module.
                    if (module != null)
                        pluginModules.Add(module);
                }
            }

            return pluginModules;
        }

        public IPluginModule GetPluginModuleInFile(string filePath)
        {
            PluginModule pluginModule = null;

            // A path that does not exist returns null.
            if (File.Exists(filePath))
            {
                if (IsPlugin(filePath))
                {
                    // A plug-in that fails to load still gets a module, with the error recorded in
                    // it, so the failure can be shown for that file instead of the file being
                    // dropped.
                    bool error = false;
                    string errorDesc = "";
                    IPropertyLoaderPlugins plugin = null;
                    try
                    {
                        // This may throw an exception 
                        plugin = new LabVIEWPropertyLoaderPlugins(filePath);
                    }
                    catch (Exception ex)
                    {
                        plugin = null;
                        error = true;
                        errorDesc = ex.Message;
                    }
                    // The plug-ins object is null whenever the error flag is set.
                    pluginModule = new PluginModule(plugin, filePath, PluginType.LabVIEWPlugin);
                    pluginModule.PluginContainError = error;
                    pluginModule.ErrorDescription = errorDesc;
                }
                else
                {
                    //We still need to populate the module, with IsPlugin set to false so that it could be label as "Not a valid plugin" in Plugin Tester.
                    pluginModule = new PluginModule(null, filePath, PluginType.LabVIEWPlugin);
                    pluginModule.IsPlugin = false;
                }
            }

            return pluginModule;
        }

        /// <summary>
        /// Only PluginInformation.vi is checked here. The full set of VIs is checked when the
        /// plug-ins object is constructed, and that can still fail.
        /// </summary>
        private static bool IsPlugin(string filePath)
        {
            //All of the plug-ins we support must have a PluginInformation.vi that the TestStand 
            //LabVIEW adapter can check to see if this is a valid type. 
            var labviewAdapter = StaticProperties.TestStandEngine.GetAdapterByKeyName("G Flexible VI Adapter")
                as NationalInstruments.TestStand.Interop.AdapterAPI.LabVIEWAdapter;

            // A VI inside an LLB is addressed by the LLB path, a backslash and the VI name.
            return labviewAdapter.FileExistsInLLB(filePath + "\\PluginInformation.vi");
        }
    }

}
