/*
 * Opens the Import/Export Properties tool on a freshly written sequence file and drives it through
 * its tree, buttons, options panel and property grid. It then checks what the tool saved as import
 * sources and what it changed in the sequence file. OpenTool owns the form and the edit context's
 * static properties for one test. WriteFiles supplies a CSV source and a sequence file with a name
 * unique to the run, and Source reads back a saved import source. Modal dialogs raised by a click
 * are recorded and closed by a timer, so clicks return instead of blocking.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DragonNet;
using NationalInstruments.TestStand.Interop.API;
using Xunit;
using Tool = NationalInstruments.TestStand.PropertyLoader.ImportExportTool.ImportExportTool;

namespace NationalInstruments.TestStand.PropertyLoader.Tests
{
    /// <summary>The Import/Export Properties tool, opened on a sequence file and driven through its controls.</summary>
    public class ImportExportToolTests
    {
        // Rows of the import options panel (PropertyLoaderImportData) and of the export options panel.
        private const int kFormat = 0, kLocation = 1, kSequence = 2, kMissingInDestination = 5, kStepId = 6, kExportLocation = 1, kExportAlias = 2;

        /// <summary>The tool, opened as LaunchImportExportTool opens it (in the static properties of an edit context of the
        /// sequence) but shown modeless, so that the test can drive it.</summary>
        private sealed class OpenTool : IDisposable
        {
            /// <summary>
            /// Released last in Dispose, after the form has been closed and disposed.
            /// </summary>
            private readonly IDisposable mStaticProperties;
            internal readonly Tool Form;

            internal OpenTool(Engine engine, SequenceFile file)
            {
                Sequence sequence = file.GetSequenceByName("MainSequence");
                object editArgs;
                // The edit context is made on MainSequence and wrapped, so its static properties
                // stay in place while the form is open and are released when the test ends.
                mStaticProperties = new DisposableStaticProperties(engine.NewEditContext(sequence.AsPropertyObject(), null, out editArgs));
                Form = new Tool(engine, file, sequence);
                Form.Show();
            }

            /// <summary>The visible control of the name (each source has its own tab of controls).</summary>
            internal T Find<T>(string name) where T : Control => Form.Controls.Find(name, true).OfType<T>().First(control => control.Visible);

            /// <summary>
            /// Nodes[0] is the import branch and Nodes[1] the export branch, as the tests select
            /// them.
            /// </summary>
            internal TreeView Tree => Find<TreeView>("mTreeView");
            internal TreeNode ImportNode => Tree.Nodes[0];

            /// <summary>Sets the value of a row of the visible options panel, as its input window does when the edit ends.</summary>
            internal void SetOption(int row, string value) => Find<WndPropertyPanel>("mWndPropertyPanel").RootObject.CreateChildData(row).SetStringValue(null, value);

            /// <summary>Shows the property selector tab and returns its grid of the file's properties.</summary>
            internal DataGridView Selector(string tabControl)
            {
                // Index 1 is the property selector tab. Selecting it makes that tab's grid
                // visible, which Find needs because it returns only visible controls.
                TabControl tabs = Find<TabControl>(tabControl);
                tabs.SelectedIndex = 1;
                return Find<DataGridView>("VariablesGrid");
            }

            /// <summary>Clicks the button and returns the captions of the modal dialogs it showed, closing each.</summary>
            internal List<string> Click(string button)
            {
                var captions = new List<string>();
                // A Windows Forms timer ticks through the UI thread's message loop, which a modal
                // dialog keeps pumping. Its handler therefore runs while PerformClick is still
                // inside the dialog.
                var timer = new Timer { Interval = 200 };
                timer.Tick += (sender, e) =>
                {
                    // ToList copies the open modal forms first, because closing a dialog changes
                    // Application.OpenForms during the loop.
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(form => form.Modal).ToList())
                    {
                        captions.Add(dialog.Text);
                        dialog.Close();
                    }
                };
                timer.Start();
                // Returns only once every dialog the click opened has been closed; a click that
                // opens none returns at once with an empty list.
                Find<Button>(button).PerformClick();
                // Disposing stops the timer, so it cannot close dialogs of a later click.
                timer.Dispose();
                return captions;
            }

            public void Dispose()
            {
                // Tests read the saved sources right after Form.Close, so closing writes the
                // tool's settings; the static properties are released only after that.
                Form.Close();
                Form.Dispose();
                mStaticProperties.Dispose();
            }
        }

        /// <summary>A sequence file of the test's own name (the tool keeps its settings per file name) and a CSV source.</summary>
        private static SequenceFile WriteFiles(TestHost host, string name)
        {
            // CSV rows set FileGlobals Gain to 2.5 (no sequence) and MainSequence's Locals Limit
            // to 10. The sequence file written next holds 1 and 0 for them, so an import shows as
            // changed values.
            host.WriteFile("Limits.csv", TestHost.CsvHeader + "Limits,,,FileGlobals,Gain,Number,,2.5\nLimits,MainSequence,,Locals,Limit,Number,,10\n");
            // A fresh GUID in the name keeps each file distinct, so settings saved for one file
            // name are not picked up by another test.
            string path = host.WriteFile(name + Guid.NewGuid().ToString("N") + ".seq.xml",
                "<SequenceFile><FileGlobals><Prop Name=\"Gain\" Type=\"Number\" Value=\"1\"/><Prop Name=\"Mode\" Type=\"String\" Value=\"Slow\"/></FileGlobals>" +
                "<Sequence Name=\"MainSequence\"><Locals><Prop Name=\"Limit\" Type=\"Number\" Value=\"0\"/></Locals><Main/></Sequence></SequenceFile>");
            return host.Engine.GetSequenceFileEx(path);
        }

        /// <summary>
        /// An offset into the saved import sources of the tool's settings singleton; offset 0 is
        /// the first node of the import branch, as the rename test shows.
        /// </summary>
        private static PropertyObject Source(int index) =>
            ImportExportTool.ImportExportToolSettingsFile.Instance.PropertySourceImportObject.GetPropertyObjectByOffset(index, 0);

        private static void Check(DataGridView grid, string lookup, string alias = null)
        {
            // Finds the row by the lookup held in its Tag, and First throws if no row has it.
            // Column 0 is the check box and column 2 the alias, as the export test uses them.
            DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().First(r => ((TSDotNetUIControls.VariablesViewItem)r.Tag).Lookup == lookup);
            row.Cells[0].Value = true;
            if (alias != null)
            {
                row.Cells[2].Value = alias;
            }
        }

        [Fact]
        public void SourcesAreAddedRenamedMovedDisabledAndRemoved()
        {
            using (var host = new TestHost())
            using (var tool = new OpenTool(host.Engine, WriteFiles(host, "Sources")))
            {
                // The tool starts with one source, so two clicks give three.
                tool.Click("mAddButton");
                tool.Click("mAddButton");
                Assert.Equal(new[] { "Source 1", "Source 2", "Source 3" }, tool.ImportNode.Nodes.Cast<TreeNode>().Select(node => node.Text));

                TreeNode third = tool.ImportNode.Nodes[2];
                // Raises the tree's protected label-edit handler directly, as ending an in-place
                // edit would, renaming the third source to Limits.
                typeof(TreeView).GetMethod("OnAfterLabelEdit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tool.Tree, new object[] { new NodeLabelEditEventArgs(third, "Limits") });
                tool.Tree.SelectedNode = third;
                // Trace: [Source 1, Source 2, Limits] becomes [Source 1, Limits, Source 2], so
                // Nodes[2] is Source 2, which is unchecked. Removing the selected first node then
                // leaves Limits and the unchecked Source 2.
                tool.Click("mMoveUpButton");
                tool.ImportNode.Nodes[2].Checked = false;
                tool.Tree.SelectedNode = tool.ImportNode.Nodes[0];
                tool.Click("mRemoveButton");

                Assert.Equal(new[] { "Limits", "Source 2" }, tool.ImportNode.Nodes.Cast<TreeNode>().Select(node => node.Text));
                Assert.False(tool.ImportNode.Nodes[1].Checked);
                tool.Form.Close();
                // After closing, the saved sources follow the tree: the unchecked node is saved
                // with Enabled false and the first one carries the new name.
                Assert.False(Source(1).GetValBoolean("Enabled", 0));
                Assert.Equal("Limits", Source(0).Name);
            }
        }

        [Fact]
        public void ReopenedToolShowsTheSavedSources()
        {
            using (var host = new TestHost())
            {
                SequenceFile file = WriteFiles(host, "Reopen");
                using (var tool = new OpenTool(host.Engine, file))
                {
                    tool.Click("mAddButton");
                    // The location lands on Source(1), so the panel shows the source just added.
                    // It is typed without quotes and saved quoted, as the reopen assert shows.
                    tool.SetOption(kLocation, "Limits.csv");
                }
                // Disposing the first tool closed it and saved its settings; a second tool on the
                // same file reads them back.
                using (var tool = new OpenTool(host.Engine, file))
                {
                    Assert.Equal(new[] { "Source 1", "Source 2" }, tool.ImportNode.Nodes.Cast<TreeNode>().Select(node => node.Text));
                    Assert.Equal("\"Limits.csv\"", Source(1).GetValString("Options.CommonOptions.Source.Location", 0));
                }
            }
        }

        [Fact]
        public void ValidationErrorsShowOnTheButtons()
        {
            using (var host = new TestHost())
            using (var tool = new OpenTool(host.Engine, WriteFiles(host, "Validation")))
            {
                // The error provider is a private field, read by reflection to get the messages
                // attached to the buttons.
                ErrorProvider errors = (ErrorProvider)typeof(Tool).GetField("mErrorProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tool.Form);
                // With the location of the starting source empty, Import is disabled and the
                // preview button carries the reason.
                Assert.False(tool.Find<Button>("mImportExportButton").Enabled);
                Assert.Contains("source location is empty", errors.GetError(tool.Find<Button>("mPreviewAllButton")));

                tool.SetOption(kLocation, "Limits.csv");
                Assert.True(tool.Find<Button>("mImportExportButton").Enabled);
                // GetError returns an empty string once the error is cleared, so Equal with "" is
                // used rather than a null check.
                Assert.Equal("", errors.GetError(tool.Find<Button>("mPreviewAllButton")));

                // Selecting the export branch validates the export side, whose destination
                // location is still empty.
                tool.Tree.SelectedNode = tool.Tree.Nodes[1];
                Assert.False(tool.Find<Button>("mImportExportButton").Enabled);
                Assert.Contains("destination location is empty", errors.GetError(tool.Find<Button>("mImportExportButton")));
            }
        }

        [Fact]
        public void OptionsGridKeepsAllItsRowsWhenAnErrorComesBack()
        {
            using (var host = new TestHost())
            using (var tool = new OpenTool(host.Engine, WriteFiles(host, "Grid")))
            {
                tool.SetOption(kLocation, "Limits.csv");
                // A valid location followed by an empty one brings the error back. The panel must
                // then still be at least as tall as its scroll size, so every row shows without
                // scrolling.
                tool.SetOption(kLocation, "");
                WndPropertyPanel grid = tool.Find<WndPropertyPanel>("mWndPropertyPanel");
                Assert.True(grid.Height >= grid.AutoScrollMinSize.Height, grid.Height + " < " + grid.AutoScrollMinSize.Height);
            }
        }

        [Fact]
        public void OptionsSetInThePanelAreWrittenToTheSource()
        {
            using (var host = new TestHost())
            using (var tool = new OpenTool(host.Engine, WriteFiles(host, "Options")))
            {
                // Rows are written as the panel's input window would write them. The format row
                // takes a display name, and the tool stores a plug-in id for it, checked below.
                tool.SetOption(kFormat, "NI Tab Delimited Text (*.txt)");
                tool.SetOption(kLocation, "Limits.txt");
                // The Sequence value is passed with its quotes and kept as given; Location is
                // typed bare and saved quoted, and the StepId lookup stays bare.
                tool.SetOption(kSequence, "\"MainSequence\"");
                tool.SetOption(kMissingInDestination, "2");
                tool.SetOption(kStepId, "Step.TS.Id");

                tool.Form.Close();
                PropertyObject source = Source(0);
                Assert.Equal("28EE5C36-0A80-4E4D-BFB9-19FE8A294614", source.GetValString("PluginId", 0));
                Assert.Equal("\"Limits.txt\"", source.GetValString("Options.CommonOptions.Source.Location", 0));
                Assert.Equal("\"MainSequence\"", source.GetValString("Options.CommonOptions.SequenceFile.Sequence", 0));
                Assert.Equal(2, source.GetValNumber("Options.CommonOptions.PropertiesMissingInDestinationAction", 0));
                Assert.Equal("Step.TS.Id", source.GetValString("Options.CommonOptions.StepUniqueIdLookup", 0));
            }
        }

        [Fact]
        public void PreviewShowsThePreviewDialog()
        {
            using (var host = new TestHost())
            using (var tool = new OpenTool(host.Engine, WriteFiles(host, "Preview")))
            {
                tool.SetOption(kLocation, "Limits.csv");
                // Click returns the captions of the dialogs it opened, so exactly one Import
                // Preview dialog is expected.
                Assert.Equal(new[] { "Import Preview" }, tool.Click("mPreviewAllButton"));
            }
        }

        [Fact]
        public void ImportLoadsTheSourceIntoTheFileAndShowsTheSummary()
        {
            using (var host = new TestHost())
            {
                SequenceFile file = WriteFiles(host, "Import");
                using (var tool = new OpenTool(host.Engine, file))
                {
                    tool.SetOption(kLocation, "Limits.csv");
                    // Click's timer closes the summary dialog; the import itself has already
                    // changed the open file.
                    Assert.Equal(new[] { "Import Summary" }, tool.Click("mImportExportButton"));
                }
                // Checked after the tool is disposed, on the same SequenceFile object the tool
                // edited.
                Assert.Equal(2.5, file.FileGlobalsDefaultValues.GetValNumber("Gain", 0));
                Assert.Equal(10, file.GetSequenceByName("MainSequence").Locals.GetValNumber("Limit", 0));
            }
        }

        [Fact]
        public void ExportWritesTheChosenPropertiesWithTheirAliasesForTheCsvPluginToReadBack()
        {
            using (var host = new TestHost())
            {
                SequenceFile file = WriteFiles(host, "Export");
                // 7 differs from both the file's 1 and the CSV's 2.5, so the read-back below can
                // get it only from the export.
                file.FileGlobalsDefaultValues.SetValNumber("Gain", 0, 7);
                string exported = Path.Combine(host.Folder, "Out.csv"), aliases = Path.Combine(host.Folder, "Out.aliases.csv");
                File.WriteAllText(exported, "");    // the tool exports into existing files only
                File.WriteAllText(aliases, "");
                using (var tool = new OpenTool(host.Engine, file))
                {
                    tool.Tree.SelectedNode = tool.Tree.Nodes[1];
                    tool.SetOption(kExportLocation, exported);
                    tool.SetOption(kExportAlias, aliases);
                    // Only FileGlobals.Gain is checked for export, with the alias GainAlias.
                    Check(tool.Selector("ExportTabControl"), "FileGlobals.Gain", "GainAlias");
                    Assert.Equal(new[] { "Export Summary" }, tool.Click("mImportExportButton"));
                }

                // A CSV source on the exported file with AliasLocation and UseAlias spliced in
                // before its Location element. The &quot; entities quote the alias path as an
                // expression, so the plug-in reads the alias file when loading.
                string source = TestHost.Source(true, TestHost.CsvId, "CsvTxtPlugins.dll", exported)
                    .Replace("<Prop Name=\"Location\"", "<Prop Name=\"AliasLocation\" Value=\"&quot;" + aliases + "&quot;\"/><Prop Name=\"UseAlias\" Value=\"True\"/><Prop Name=\"Location\"");
                // A new file with FileGlobals Gain at 1 and no locals; running its Import step
                // must set Gain to the exported 7.
                SequenceContext context = host.RunStep(host.OpenSequenceFile(TestHost.Sources(source), "", "<Prop Name=\"Gain\" Type=\"Number\" Value=\"1\"/>"));
                Assert.Equal(7, context.FileGlobals.GetValNumber("Gain", 0));
                // The exported file holds the alias, not the lookup, so a Gain of 7 means the
                // read-back went through the alias file.
                Assert.Contains("<GainAlias>", File.ReadAllText(exported));
            }
        }
    }
}
