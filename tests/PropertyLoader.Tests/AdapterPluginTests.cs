using System;
using System.IO;
using System.Linq;
using System.Text;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.Interop.API;
using Xunit;

namespace NationalInstruments.TestStand.PropertyLoader.Tests
{
    /// <summary>
    /// Native (DLL) and LabVIEW (LLB) plug-ins running on the stand-in adapters, found by PluginModules in a TestStand root of the
    /// test's own and run by the Import step. Each fake plug-in reports two formats, lists Locals.Limit of MainSequence in group G,
    /// and its Import sets that loader object to 40 + the format's index (or fails with its own message).
    /// </summary>
    public class AdapterPluginTests
    {
        /// <summary>
        /// Locals of the opened sequence file: Limit starts at 0, so any other value after the run
        /// comes from the plug-in's Import.
        /// </summary>
        private const string kLocals = "<Prop Name=\"Limit\" Type=\"Number\" Value=\"0\"/>";

        [Fact]
        public void NativePluginIsFoundByIdAndItsImportSetsTheLoaderObject()
        {
            using (var host = new TestHost())
            using (var root = new PluginRoot(host, "FakeNative.dll", null))
            {
                // In the native Import arguments, a[0] is the format index, a[2] the sequence file
                // loader and a[5] a summary builder. Returning 0 reports success.
                RegisterNative(root.PluginPath, a => { SetLimit((SequenceFileLoader)a[2], (int)a[0]); ((StringBuilder)a[5]).Append("imported"); return 0; });
                AssertImportSetsLimit(host, root, PluginType.NativePlugin, "FakeNative");
            }
        }

        [Fact]
        public void NativeImportReturningAnErrorCodeFailsTheStepWithThePluginMessage()
        {
            using (var host = new TestHost())
            using (var root = new PluginRoot(host, "FakeNative.dll", null))
            {
                // A nonzero return is the error path. The message goes into the builder at a[7],
                // which the step's error message is expected to quote.
                RegisterNative(root.PluginPath, a => { ((StringBuilder)a[7]).Append("native import failed"); return -5; });
                AssertImportFails(host, root, "FakeNative-1", "native import failed");
            }
        }

        [Fact]
        public void LabVIEWPluginIsFoundByIdAndItsImportSetsTheLoaderObject()
        {
            using (var host = new TestHost())
            using (var root = new PluginRoot(host, "FakeLV.llb", null))
            {
                // The LabVIEW index arrives as a double because the Index parameter is a Number.
                // The offsets follow RegisterLabVIEW's Import.vi pane: a[3] is the loader's In
                // value and a[9] the Import Summary.
                RegisterLabVIEW(root.PluginPath, a => { SetLimit((SequenceFileLoader)a[3], (int)(double)a[0]); a[9] = "imported"; });
                AssertImportSetsLimit(host, root, PluginType.LabVIEWPlugin, "FakeLV");
            }
        }

        [Fact]
        public void LabVIEWImportSettingTheErrorClusterFailsTheStepWithThePluginMessage()
        {
            using (var host = new TestHost())
            using (var root = new PluginRoot(host, "FakeLV.llb", null))
            {
                // a[10] is the Error Out cluster, the last parameter that RegisterLabVIEW appends
                // to every VI. Setting its first element to true makes the step fail.
                RegisterLabVIEW(root.PluginPath, a => a[10] = new object[] { true, 5000, "lv import failed" });
                AssertImportFails(host, root, "FakeLV-1", "lv import failed");
            }
        }

        #region Helpers

        private static void AssertImportSetsLimit(TestHost host, PluginRoot root, PluginType type, string name)
        {
            // The test imports through the second format, name-1, so SetLimit writes 40 + 1.
            string pluginId = name + "-1";
            root.Discover();
            // Single requires that discovery found exactly one module in the test's root.
            IPluginModule module = PluginModules.Instance.Single();
            Assert.Equal(type, module.Type);
            Assert.False(module.PluginContainError, module.ErrorDescription);
            // Both ids come from GetPluginInformation called with indexes 0 and 1, in that order,
            // because the count function reports 2.
            Assert.Equal(new[] { name + "-0", pluginId }, module.PluginInformations.Cast<CPropertyLoaderPluginInfo>().Select(info => info.Id));
            var information = new CPropertyLoaderPluginInfo();
            // The lookup by id and the information call run inside the scope that
            // root.SetStaticProperties opens and then disposes.
            using (root.SetStaticProperties())
            {
                PluginModules.Instance.GetPropertyLoaderPluginForPluginId(pluginId).GetPluginInformation(information);
            }
            Assert.Equal(pluginId, information.Id);

            // Opens a sequence file whose sources hold one entry naming pluginId, with the Locals
            // from kLocals, and runs its Import step.
            SequenceContext context = host.RunStep(host.OpenSequenceFile(TestHost.Sources(TestHost.Source(true, pluginId, "Fake", "fake.src")), kLocals));

            PropertyObject step = context.Step.AsPropertyObject();
            // The step's error message is the assertion text, so a failure shows what the plug-in
            // reported.
            Assert.False(step.GetValBoolean("Result.Error.Occurred", 0), step.GetValString("Result.Error.Msg", 0));
            // The expected 41 is 40 plus format index 1 of pluginId.
            Assert.Equal(41, context.Locals.GetValNumber("Limit", 0));
        }

        private static void AssertImportFails(TestHost host, PluginRoot root, string pluginId, string pluginMessage)
        {
            root.Discover();
            SequenceContext context = host.RunStep(host.OpenSequenceFile(TestHost.Sources(TestHost.Source(true, pluginId, "Fake", "fake.src")), kLocals));

            PropertyObject step = context.Step.AsPropertyObject();
            // -17500 is the code the step reports when the plug-in's Import fails, whatever code
            // the plug-in itself returned (-5 or 5000 in these tests).
            Assert.Equal(-17500, step.GetValNumber("Result.Error.Code", 0));
            Assert.Contains("'Import': " + pluginMessage, step.GetValString("Result.Error.Msg", 0));
            // Limit keeps the 0 from kLocals because the failing Import never touches the loader.
            Assert.Equal(0, context.Locals.GetValNumber("Limit", 0));
        }

        /// <summary>What both fakes' GetPluginInformation report for a format.</summary>
        private static void Describe(object information, int index, string name)
        {
            ((PropertyLoaderPluginInfo)information).Id = name + "-" + index;
            ((PropertyLoaderPluginInfo)information).Description = name + " format " + index;
        }

        /// <summary>What both fakes' GetImportPropertyItems list: Locals.Limit of MainSequence in group G.</summary>
        private static void ListLimit(object items, object groups)
        {
            // The item must match SetLimit's GetLoaderObjects query exactly: group G, Locals,
            // Limit, MainSequence, and an empty step id.
            ImportPropertyItem item = ((ImportPropertyItems)items).Create();
            item.GroupId = "G";
            item.SequenceName = "MainSequence";
            item.StepId = "";
            item.PropertyLookupOrAlias = "Limit";
            item.Category = Category.Locals;
            item.TypeName = "Number";
            item.LowerDimension = "";
            item.UpperDimension = "";
            ((ImportPropertyItems)items).Insert(item);
            // Group G is inserted as well as the item, because the item's GroupId refers to it.
            PropertySourceGroup group = ((PropertySourceGroups)groups).Create();
            group.ID = "G";
            group.Name = "G";
            group.Description = "";
            ((PropertySourceGroups)groups).Insert(group);
        }

        /// <summary>What both fakes' Import do: set the loader object of Locals.Limit to 40 + the format's index.</summary>
        private static void SetLimit(SequenceFileLoader loader, int index)
        {
            // Sets every loader object the query returns. If the item listed in ListLimit was not
            // loaded, the loop sets nothing and Limit stays 0.
            foreach (LoaderObject loaderObject in loader.GetLoaderObjects("G", Category.Locals, "Limit", "MainSequence", ""))
            {
                loaderObject.PropertyObject.SetValNumber("", 0, 40 + index);
            }
        }

        /// <summary>Registers a native plug-in with two formats and the given Import at the DLL path.</summary>
        private static void RegisterNative(string dllPath, Func<object[], object> import)
        {
            // These functions only need to exist and succeed; each returns 0 without touching its
            // arguments.
            foreach (string name in new[] { "GetPluginSpecificOptions", "GetPluginSpecificOptionsSummary", "DisplayPluginSpecificOptionsHelp",
                                            "ConfigurePluginSpecificOptions", "GetOverrideOption", "Export", "ValidateImport" })
            {
                DllAdapter.RegisterFunction(dllPath, name, a => 0);
            }
            // a[0] is an out count. Setting it to 2 makes discovery ask GetPluginInformation for
            // indexes 0 and 1.
            DllAdapter.RegisterFunction(dllPath, "GetNumPropertyLoaderSourceFormat", a => { a[0] = 2; return 0; });
            DllAdapter.RegisterFunction(dllPath, "GetPluginInformation", a => { Describe(a[1], (int)a[0], "FakeNative"); return 0; });
            DllAdapter.RegisterFunction(dllPath, "GetImportPropertyItems", a => { ListLimit(a[2], a[3]); return 0; });
            DllAdapter.RegisterFunction(dllPath, "Import", import);
        }

        /// <summary>Registers a LabVIEW plug-in with two formats and the given Import.vi in the LLB.</summary>
        private static void RegisterLabVIEW(string llbPath, Action<object[]> import)
        {
            // inOut[0] marks input parameters and inOut[1] output parameters. The factories below
            // build the Number, string-array and COM parameter kinds of the VI connector panes.
            var inOut = new[] { LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn, LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut };
            Func<string, LabVIEWParameter> index = name => new LabVIEWParameter(name, inOut[0], LabVIEWParameterCategories.LabVIEWParameterCategories_Scalar, LabVIEWParameterTypes.LabVIEWParameterTypes_Number);
            Func<string, LabVIEWParameter> count = name => new LabVIEWParameter(name, inOut[1], LabVIEWParameterCategories.LabVIEWParameterCategories_Scalar, LabVIEWParameterTypes.LabVIEWParameterTypes_Number);
            Func<string, LabVIEWParameter> text = name => new LabVIEWParameter(name, inOut[1], LabVIEWParameterCategories.LabVIEWParameterCategories_Array, LabVIEWParameterTypes.LabVIEWParameterTypes_String);
            // Every COM parameter is a pair: an input named "<name> In" followed by an output
            // named "<name> Out". This pairing is why the VI bodies see two slots per COM name.
            Func<string, LabVIEWParameter[]> com = name => inOut.Select((direction, i) => new LabVIEWParameter(name + (i == 0 ? " In" : " Out"), direction,
                LabVIEWParameterCategories.LabVIEWParameterCategories_COM, LabVIEWParameterTypes.LabVIEWParameterTypes_IDispatch)).ToArray();
            var errorOut = new LabVIEWParameter("Error Out", inOut[1], LabVIEWParameterCategories.LabVIEWParameterCategories_Cluster, LabVIEWParameterTypes.LabVIEWParameterTypes_ErrorClust);
            // Flattens the pane groups in order and always appends Error Out last. The VI is
            // registered under llbPath plus a backslash and its name.
            Action<string, Action<object[]>, LabVIEWParameter[][]> vi = (name, body, pane) =>
                LabVIEWAdapter.RegisterVI(llbPath + "\\" + name, pane.SelectMany(p => p).Concat(new[] { errorOut }).ToArray(), body);

            var I = new[] { index("Index") };
            var C = com("Property Loader Context");
            var P = com("Plugin Specific Options");
            var F = com("Sequence File Loader");
            Action<object[]> nothing = a => { };
            vi("PropertyLoaderSourceFormatCount.vi", a => a[0] = 2, new[] { new[] { count("Count") } });
            vi("PluginInformation.vi", a => Describe(a[1], (int)(double)a[0], "FakeLV"), new[] { I, com("Plugin Information") });
            // PluginSpecificOptions.vi takes only the output half of the options pair.
            vi("PluginSpecificOptions.vi", nothing, new[] { I, C, new[] { P[1] } });
            vi("PluginSpecificOptionsSummary.vi", nothing, new[] { I, C, P, new[] { text("Plugin Specific Options Summary") } });
            vi("DisplayPluginSpecificOptionsHelp.vi", nothing, new[] { I, C, P });
            vi("OverrideOptions.vi", nothing, new[] { I, C, com("Override Options") });
            vi("ConfigurePluginSpecificOptions.vi", nothing, new[] { I, C, P, F });
            vi("Import.vi", import, new[] { I, C, F, com("Import Options"), P, new[] { text("Import Summary") } });
            vi("Export.vi", nothing, new[] { I, C, F, com("Export Options"), P, new[] { text("Export Summary") } });
            vi("ValidateImport.vi", nothing, new[] { I, C, F, com("Import Options"), P });
            // With Index at a[0] and the Context pair at a[1] and a[2], the Import Property Items
            // input lands at a[3] and the Property Source Groups input at a[5].
            vi("GetImportPropertyItems.vi", a => ListLimit(a[3], a[5]), new[] { I, C, com("Import Property Items"), com("Property Source Groups"), com("Options"), P });
        }
        #endregion
    }
}
