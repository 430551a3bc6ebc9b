/*
 * Builds a sequence file whose Property Loader step has one enabled CSV source with a one-row
 * table, wraps that source in a PropertySourceImport and opens the import property selector on it.
 * The selector's write event is routed to the source's WriteSelectedGroups. The test then ticks
 * the grid row of the local Limit and checks that the source's first property loader group now has
 * the table's group id and exactly that one lookup.
 */
using System.Linq;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoader.ImportExportTool;
using NationalInstruments.TestStand.PropertyLoaderUI;
using NationalInstruments.TestStand.TSDotNetUIControls;
using Xunit;

namespace NationalInstruments.TestStand.PropertyLoader.Tests
{
    /// <summary>
    /// The property selector of the Import/Export tool on an import source, wired to the source as the tool wires it.
    /// </summary>
    public class PropertySelectorTests
    {
        [Fact]
        public void CheckingAPropertyWritesItToTheGroupOfTheSource()
        {
            using (var host = new TestHost())
            {
                string path = host.WriteFile("limits.csv", TestHost.CsvHeader + "Limits,MainSequence,,Locals,Limit,Number,,5\n");
                SequenceFile file = host.OpenSequenceFile(TestHost.Sources(TestHost.Source(true, TestHost.CsvId, "CSV", path)),
                    "<Prop Name=\"Limit\" Type=\"Number\" Value=\"0\"/>");
                SequenceContext context = host.EditContext(file);
                PropertyObject sources = TestHost.LoadStep(file).AsPropertyObject().GetPropertyObject("PropertyLoaderSources", 0);
                PropertySourceImport importSource;
                // PropertySourceImport is built while the edit context is set as the static
                // properties, as an entry point sets them, and only for the span of this using
                // block.
                using (new DisposableStaticProperties(context))
                {
                    importSource = new PropertySourceImport(context, sources) { SelectedSourceIndex = 0 };
                }
                var selector = new PropertySelectorUndockedImportControl();
                // Ticking a row raises WritePropertiesToSource; this handler sends the event to
                // the import source, which writes the selected groups into the same sources object
                // the assertions read.
                selector.PropertySelector.WritePropertiesToSource += (source, e) => importSource.WriteSelectedGroups(e);
                selector.InitializePropertySelector(PropertySelectorOperation.Import, file, context, "<All Sequences>", importSource.SourceId, importSource.PluginId,
                    path, "", false, importSource.StepUniqueId, true, importSource.GroupDetails);
                // The selector is given the very PropertyObjects that importSource wraps, so what
                // it writes lands in sources and not in a copy.
                selector.PluginSpecificObject = sources.GetPropertyObject("[0].Options.PluginSpecific", 0);
                selector.PropertyLoaderSourceObject = sources.GetPropertyObjectByOffset(0, 0);

                const string lookup = "Sequence[\"MainSequence\"].Locals.Limit";
                ((DataGridView)selector.Controls.Find("VariablesGrid", true)[0]).Rows.Cast<DataGridViewRow>().Single(row => ((VariablesViewItem)row.Tag).Lookup == lookup).Cells[0].Value = true;

                // The CSV row's Group column, Limits, is expected as the group at index 0.
                PropertyObject group = sources.GetPropertyObject("[0].Options.CommonOptions.SequenceFile.PropertyLoaderGroups[0]", 0);
                Assert.Equal("Limits", group.GetValString("GroupId", 0));
                Assert.Equal(new[] { lookup }, (string[])group.GetValVariant("SelectedProperties", 0));
            }
        }
    }
}
