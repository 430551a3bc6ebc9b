using System;
using System.IO;
using System.Linq;
using NationalInstruments.TestStand.Interop.API;
using Xunit;

namespace NationalInstruments.TestStand.PropertyLoader.Tests
{
    public class DiscoveryTests
    {
        [Fact]
        public void SecondModuleWithTheSameIdCarriesMultiplePluginsError()
        {
            string installed = Path.Combine(Engine.RootFolder, "Components");
            string root = Path.Combine(Path.GetTempPath(), "PropertyLoaderTests", Guid.NewGuid().ToString("N"));
            string pluginFolder = Path.Combine(root, "Components", "PropertyLoader");
            Directory.CreateDirectory(pluginFolder);
            File.Copy(Path.Combine(installed, "PropertyLoader", "CsvTxtPlugins.dll"), Path.Combine(pluginFolder, "A.dll"));
            File.Copy(Path.Combine(installed, "PropertyLoader", "CsvTxtPlugins.dll"), Path.Combine(pluginFolder, "B.dll"));
            Directory.CreateDirectory(Path.Combine(root, "Components", "Language", "English"));
            File.Copy(Path.Combine(installed, "Language", "English", "PropertyLoaderStrings.ini"), Path.Combine(root, "Components", "Language", "English", "PropertyLoaderStrings.ini"));

            var engine = new Engine();
            object editArgs;
            using (new DisposableStaticProperties(engine.NewEditContext(engine.NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0), null, out editArgs)))
            {
                Environment.SetEnvironmentVariable("TESTSTAND_STANDIN_ROOT", root);
                try
                {
                    PluginModules.Instance.RePopulatePlugins();
                    var modules = PluginModules.Instance.ToList();

                    // The module discovered second carries the error; the first stays usable.
                    Assert.Equal(2, modules.Count);
                    Assert.False(modules[0].PluginContainError);
                    Assert.True(modules[1].PluginContainError);
                    Assert.Contains("41DC9DED-3DD3-4F46-89E2-BA08B660973B", modules[1].ErrorDescription);
                    Assert.Contains("More than one plug-in has the ID", modules[1].ErrorDescription);
                    Assert.NotNull(PluginModules.Instance.GetPropertyLoaderPluginForPluginId("41DC9DED-3DD3-4F46-89E2-BA08B660973B"));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("TESTSTAND_STANDIN_ROOT", null);
                    PluginModules.Instance.RePopulatePlugins();
                }
            }
        }
    }
}
