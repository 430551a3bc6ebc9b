/*
 * Drives the step settings pane's static entry points against a host with one CSV source on the
 * Property Loader step. The tests cover listing the plug-ins, reading a source's items and groups,
 * the error ImportPreview raises with no enabled source, and building preview rows. Preview rows
 * pair each property's current value in the file with the value from the table, and the file
 * itself must keep its current values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoaderUI;
using Xunit;

namespace NationalInstruments.TestStand.PropertyLoader.Tests
{
    /// <summary>
    /// The calls of the step settings pane (EntryPointsForStepSettingsPane), made at edit time on the Property Loader step.
    /// </summary>
    public class SettingsPaneTests
    {
        private const string TxtId = "28EE5C36-0A80-4E4D-BFB9-19FE8A294614";
        /// <summary>
        /// These are the current values the preview compares against: Limit is 10 and Points is a
        /// two-element array of zeros, Upper [1].
        /// </summary>
        private const string Locals = "<Prop Name=\"Limit\" Type=\"Number\" Value=\"10\"/><Prop Name=\"Points\" Type=\"Number\" Upper=\"[1]\"><Prop Value=\"0\"/><Prop Value=\"0\"/></Prop>";
        private const string FileGlobals = "<Prop Name=\"Mode\" Type=\"String\" Value=\"Fast\"/>";
        /// <summary>
        /// There are four rows: only the first names a group (Limits). The third row targets step
        /// Measure through its StepId. The last row gives Points the dimensions [0..1] and the
        /// value [1; 2].
        /// </summary>
        private const string Table = TestHost.CsvHeader +
            "Limits,MainSequence,,Locals,Limit,Number,,5\n,,,FileGlobals,Mode,String,,Slow\n,MainSequence,Measure,Step,Limit,Number,,2\n" +
            ",MainSequence,,Locals,Points,Number[],[0..1],[1; 2]\n";

        [Fact]
        public void GetPluginsInformationListsTheCsvAndTxtPlugins()
        {
            using (var host = new TestHost())
            {
                SequenceContext context = host.EditContext(host.OpenSequenceFile(TestHost.Sources(TestHost.Source(true, TestHost.CsvId, "CSV", "limits.csv"))));

                List<PropertyLoaderPluginInformation> plugins = EntryPointsForStepSettingsPane.GetPluginsInformation(context, true)
                    .SelectMany(module => module.PluginInformations).ToList();

                // Single across all modules' plug-ins requires each id to appear exactly once.
                Assert.Equal("csv", plugins.Single(plugin => plugin.Id == TestHost.CsvId).Extension);
                Assert.Equal("txt", plugins.Single(plugin => plugin.Id == TxtId).Extension);
            }
        }

        [Fact]
        public void GetImportPropertyItemsListsTheItemsAndGroupsOfTheSource()
        {
            using (var host = new TestHost())
            {
                host.WriteFile("limits.csv", Table);
                SequenceContext context = host.EditContext(host.OpenSequenceFile(TestHost.Sources(TestHost.Source(true, TestHost.CsvId, "CSV", "limits.csv"))));
                PropertyObject source = context.Step.AsPropertyObject().GetPropertyObject("PropertyLoaderSources[0]", 0);
                ImportOptions options = EntryPointsForStepSettingsPane.GetImportOptions("Step.Name", true, false, 0, 0, "MainSequence");
                PropertyLoaderContext loaderContext = EntryPointsForStepSettingsPane.CreatePropertyLoaderContext(context, "limits.csv", "",
                    Operation.Import, options, context.SequenceFile, true, false);

                List<ImportPropertyItemInSouce> items;
                List<PropertySourceGroupInSouce> groups;
                EntryPointsForStepSettingsPane.GetImportPropertyItems(TestHost.CsvId, loaderContext, source.GetPropertyObject("Options.PluginSpecific", 0),
                    source, out items, out groups);

                // Items come in the table's row order. The step row's lookup is the bare name
                // Limit, with the step kept apart in StepId.
                Assert.Equal(new[] { "Limit", "Mode", "Limit", "Points" }, items.Select(item => item.PropertyLookupOrAlias));
                Assert.Equal(new[] { "Locals", "FileGlobals", "Step", "Locals" }, items.Select(item => item.Category.ToString()));
                // The lower bound is taken from the Dimensions column [0..1] of the Points row.
                Assert.Equal("[0]", items[3].LowerDimension);
                Assert.Equal("Number", items[0].TypeName);
                Assert.Equal("Limits", items[0].GroupId);
                Assert.Equal("Measure", items[2].StepId);
                // Expected groups are Limits and one with an empty id, which matches the rows
                // whose Group column is blank.
                Assert.Equal(new[] { "Limits", "" }, groups.Select(group => group.ID));
            }
        }

        [Fact]
        public void ImportPreviewWithNoSourceThrowsNoSourceConfigured()
        {
            using (var host = new TestHost())
            {
                // The only source is disabled (false) and the list passed is empty, so no source
                // is configured.
                SequenceContext context = host.EditContext(host.OpenSequenceFile(TestHost.Sources(TestHost.Source(false, TestHost.CsvId, "CSV", "limits.csv"))));

                var exception = Assert.Throws<InvalidOperationException>(() => EntryPointsForStepSettingsPane.ImportPreview(new List<ImportPreviewSourceInfo>(), context));

                object found;
                // The message must equal the engine's NO_SOURCE_CONFIGURED resource string in the
                // PROPERTY_LOADER category.
                Assert.Equal(host.Engine.GetResourceString("PROPERTY_LOADER", "NO_SOURCE_CONFIGURED", "", out found), exception.Message);
            }
        }

        [Fact]
        public void ImportPreviewRowsShowCurrentAndNewValuesAndLeaveTheFileUnchanged()
        {
            using (var host = new TestHost())
            {
                host.WriteFile("limits.csv", Table);
                SequenceFile file = host.OpenSequenceFile(TestHost.Sources(TestHost.Source(true, TestHost.CsvId, "CSV", "limits.csv")), Locals, FileGlobals);
                SequenceContext context = host.EditContext(file);

                IList<ImportPreviewRow> rows;
                using (var source = new ImportPreviewSourceInfo(context.Step.AsPropertyObject().GetPropertyObject("PropertyLoaderSources[0]", 0), context))
                {
                    // The rows are built inside the using block, before the source info is
                    // disposed.
                    rows = ImportPreviewDialog.GetPreviewRows(new[] { source }, context);
                }

                // Ordinal sorting makes the check independent of row order. As a trace, the local
                // Limit goes from 10 in the file to 5 from the table, and the Measure step's Limit
                // goes from 1 to 2. Points shows [0, 0] and [1, 2], written with commas where the
                // table used semicolons.
                Assert.Equal(new[] { "FileGlobals.Mode|Fast|Slow", "Sequence[MainSequence].Locals.Limit|10|5", "Sequence[MainSequence].Locals.Points|[0, 0]|[1, 2]",
                    "Sequence[MainSequence].Step[Measure].Limit|1|2" },
                    rows.Select(row => row.Lookup + "|" + row.CurrentValue + "|" + row.NewValue).OrderBy(row => row, StringComparer.Ordinal));
                // A preview must not apply values, so the local still holds 10 rather than the
                // table's 5.
                Assert.Equal(10, file.GetSequenceByName("MainSequence").Locals.GetValNumber("Limit", 0));
                Assert.Equal("Fast", file.FileGlobalsDefaultValues.GetValString("Mode", 0));
            }
        }
    }
}
