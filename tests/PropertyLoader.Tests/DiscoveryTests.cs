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
                using (root.SetStaticProperties())
                {
                    Assert.NotNull(PluginModules.Instance.GetPropertyLoaderPluginForPluginId(TestHost.CsvId));
                }
            }
        }
    }
}
