/*
 * Tests how the PluginModules singleton discovers plug-ins under a PluginRoot. In one test two
 * modules share a plug-in ID. In the other, managed files fail to load for different reasons. The
 * second test compiles small MEF assemblies at run time into the host's Components/PropertyLoader
 * folder, then discovers them, and discovers again while it enumerates the modules. Each module's
 * failure is read from PluginContainError and ErrorDescription.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using NationalInstruments.TestStand.Interop.API;
using Xunit;

namespace NationalInstruments.TestStand.PropertyLoader.Tests
{
    public class DiscoveryTests
    {
        [Fact]
        public void SecondModuleWithTheSameIdCarriesMultiplePluginsError()
        {
            // The installed CSV/TXT plug-in file is handed to PluginRoot with the names A.dll and
            // B.dll; the asserts below expect both modules to expose TestHost.CsvId.
            string installedPlugin = Path.Combine(Engine.RootFolder, "Components", "PropertyLoader", "CsvTxtPlugins.dll");
            using (var host = new TestHost())
            using (var root = new PluginRoot(host, "A.dll,B.dll", installedPlugin))
            {
                root.Discover();
                var modules = PluginModules.Instance.ToList();

                // The module discovered second carries the error; the first stays usable.
                Assert.Equal(2, modules.Count);
                Assert.False(modules[0].PluginContainError);
                Assert.True(modules[1].PluginContainError);
                Assert.Contains(TestHost.CsvId, modules[1].ErrorDescription);
                Assert.Contains("More than one plug-in has the ID", modules[1].ErrorDescription);
                // Inside SetStaticProperties, a lookup by ID still finds a plug-in even though the
                // second module is in error.
                using (root.SetStaticProperties())
                {
                    Assert.NotNull(PluginModules.Instance.GetPropertyLoaderPluginForPluginId(TestHost.CsvId));
                }
            }
        }

        [Fact]
        public void ManagedFilesThatFailToLoadAreListedWithTheirErrors()
        {
            // {0} is the class name, {1} the base class and {2} the body; the doubled braces come
            // out as literal braces from string.Format. For example, Format(kExport, "First",
            // kList, "") declares First : List<IPropertyLoaderPlugin>, IPropertyLoaderPlugins with
            // an empty body.
            const string kExport = "[Export(typeof(IPropertyLoaderPlugins))] public class {0} : {1}, IPropertyLoaderPlugins {{ {2} }}\n";
            const string kList = "List<IPropertyLoaderPlugin>";
            using (var host = new TestHost())
            using (var root = new PluginRoot(host, "Two.dll", null))
            {
                string folder = Path.Combine(host.Folder, "TestStand", "Components", "PropertyLoader");
                // Two.dll exports two plug-in lists, so it is expected to report more than one
                // export.
                Compile(Path.Combine(folder, "Two.dll"), string.Format(kExport, "First", kList, "") + string.Format(kExport, "Second", kList, ""));
                // The constructor throws, and the test expects the exception's message in the
                // module's error.
                Compile(Path.Combine(folder, "Throws.dll"), string.Format(kExport, "Failing", kList, "public Failing() { throw new System.InvalidOperationException(\"Plug-in list failed.\"); }"));
                // A plug-in list whose base class is in an assembly that is not beside it: its types do not load.
                string missing = Path.Combine(host.Folder, "Missing.dll");
                Compile(missing, "public class MissingBase : " + kList + " { }");
                Compile(Path.Combine(folder, "Broken.dll"), string.Format(kExport, "Broken", "MissingBase", ""), missing);
                root.Discover();

                var modules = new List<IPluginModule>();
                // The enumerator is taken before the second Discover, and it must still finish and
                // give three modules, with no duplicates, under the exact-name comparison below.
                using (IEnumerator<IPluginModule> enumerator = PluginModules.Instance.GetEnumerator())
                {
                    // Another thread discovers the plug-ins again while this one goes through them.
                    root.Discover();
                    while (enumerator.MoveNext())
                    {
                        modules.Add(enumerator.Current);
                    }
                }

                // The names are sorted before the comparison, so the result does not depend on
                // discovery order.
                Assert.Equal(new[] { "Broken.dll", "Throws.dll", "Two.dll" }, modules.Select(module => Path.GetFileName(module.PluginPath)).OrderBy(name => name));
                Assert.Contains("exports more than one IPropertyLoaderPlugins", modules.Single(module => module.PluginPath.EndsWith("Two.dll")).ErrorDescription);
                Assert.Contains("Plug-in list failed.", modules.Single(module => module.PluginPath.EndsWith("Throws.dll")).ErrorDescription);
                IPluginModule broken = modules.Single(module => module.PluginPath.EndsWith("Broken.dll"));
                Assert.True(broken.PluginContainError);
                // The test does not fix the exact text of Broken.dll's error, only that there is
                // one.
                Assert.NotEmpty(broken.ErrorDescription);
            }
        }

        /// <summary>Compiles the C# source into an assembly that uses MEF, the Property Loader and the given assemblies.</summary>
        private static void Compile(string path, string source, params string[] references)
        {
            // The assembly references System, MEF and the Property Loader assembly, plus any extra
            // references given. The path is the output file.
            var parameters = new CompilerParameters(new[] { "System.dll", "System.ComponentModel.Composition.dll", typeof(IPropertyLoaderPlugins).Assembly.Location }.Concat(references).ToArray(), path);
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
                "using System.Collections.Generic; using System.ComponentModel.Composition; using NationalInstruments.TestStand.PropertyLoader;\n" + source);
            // Every compiler error is joined into the failure message.
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
        }
    }
}
