/*
 * Internal contract for finding plugin modules: every module in a directory, or the one in a given
 * file.
 */
using System.Collections.Generic;

namespace NationalInstruments.TestStand.PropertyLoader
{
    internal interface IPluginDiscoverer 
    {
        List<IPluginModule> GetPluginModulesInDirectory(string directory);
        IPluginModule GetPluginModuleInFile(string filePath);
    }
}
