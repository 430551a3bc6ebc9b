using System;
using System.IO;
using System.Reflection;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// Lets the Import/Export tool, started from the sequence editor's Tools menu, load the assemblies it references from
    /// its own folder and from the TestStand folders, which are not in the host's probing path.
    /// </summary>
    internal static class PropertyLoaderReflection
    {
        #region Private Fields

        private static string[] mFolders;

        #endregion

        #region Internal Methods

        /// <summary>
        /// Resolves the assemblies that the host cannot find from the folder of the assembly and the TestStand component
        /// folders of the engine. Calling it again only updates the folders.
        /// </summary>
        /// <param name="assembly">The assembly whose folder holds its references.</param>
        /// <param name="engine">The TestStand engine.</param>
        internal static void LoadAssemblies(Assembly assembly, Engine engine)
        {
            bool registered = mFolders != null;
            mFolders = new[]
            {
                Path.GetDirectoryName(assembly.Location),
                engine.GetTestStandPath(TestStandPaths.TestStandPath_ProgramFilesComponent),
                engine.GetTestStandPath(TestStandPaths.TS_PLUGINS)
            };
            if (!registered)
            {
                AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
            }
        }

        #endregion

        #region Private Methods

        private static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
        {
            string fileName = new AssemblyName(args.Name).Name + ".dll";
            foreach (string folder in mFolders)
            {
                string path = Path.Combine(folder, fileName);
                if (File.Exists(path))
                {
                    return Assembly.LoadFrom(path);
                }
            }
            return null;
        }

        #endregion
    }
}
