/*
 * Runs Property Loader Import and Export steps end to end against CSV files in the host's folder.
 * One test imports into station globals, file globals, locals, an array and a step property. One
 * imports from a source that lacks a listed property and must fail. One exports values and imports
 * them back. Each test opens a sequence file with one CSV source and the kLocals and kFileGlobals
 * definitions, runs the step, and reads the results from the execution's SequenceContext rather
 * than from the file.
 */
using System.IO;
using System.Linq;
using NationalInstruments.TestStand.Interop.API;
using Xunit;

namespace NationalInstruments.TestStand.PropertyLoader.Tests
{
    /// <summary>The Import and Export steps end to end through the CSV plug-in found by discovery.</summary>
    public class CsvPluginTests
    {
        /// <summary>
        /// Limit starts at 0, Points is a two-element number array (upper bound 1), and
        /// Settings.Name starts at "a". Every test value differs from these, so each load can be
        /// seen.
        /// </summary>
        private const string kLocals = "<Prop Name=\"Limit\" Type=\"Number\" Value=\"0\"/><Prop Name=\"Points\" Type=\"Number\" Upper=\"[1]\"><Prop Value=\"0\"/><Prop Value=\"0\"/></Prop>" +
            "<Prop Name=\"Settings\" Type=\"Container\"><Prop Name=\"Name\" Type=\"String\" Value=\"a\"/></Prop>";
        /// <summary>
        /// Only the default "Slow" lives in the file; an import that sets "Fast" must change the
        /// execution's copy only.
        /// </summary>
        private const string kFileGlobals = "<Prop Name=\"Mode\" Type=\"String\" Value=\"Slow\"/>";

        [Fact]
        public void ImportLoadsRunTimeCopiesLogsResultsAndPostsUndo()
        {
            using (var host = new TestHost())
            {
                // Points gets the range [0..2], three elements where kLocals has two, so the
                // import must resize the array. StationGlobals.Operator exists in no definition,
                // so the import creates it.
                host.WriteFile("limits.csv", TestHost.CsvHeader +
                    "G,,,StationGlobals,Operator,String,,Jane\nG,,,FileGlobals,Mode,String,,Fast\n" +
                    "G,MainSequence,,Locals,Limit,Number,,10\nG,MainSequence,,Locals,Points,Number[],[0..2],[1; 2; 3]\n" +
                    "G,MainSequence,Measure,Step,Limit,Number,,7.5\n");
                SequenceFile file = host.OpenSequenceFile(TestHost.Sources(TestHost.Source(true, TestHost.CsvId, "CSV", "limits.csv", 0, 2)), kLocals, kFileGlobals);

                SequenceContext context = host.RunStep(file);

                PropertyObject step = context.Step.AsPropertyObject();
                // The error message is passed as the assertion message, so a failing run shows why
                // the step failed.
                Assert.False(step.GetValBoolean("Result.Error.Occurred", 0), step.GetValString("Result.Error.Msg", 0));
                Assert.Equal("Jane", context.StationGlobals.GetValString("Operator", 0));
                Assert.Equal("Fast", context.FileGlobals.GetValString("Mode", 0));
                Assert.Equal(10, context.Locals.GetValNumber("Limit", 0));
                Assert.Equal(new double[] { 1, 2, 3 }, (double[])context.Locals.GetValVariant("Points", 0));
                Assert.Equal(7.5, context.Sequence.GetStepByUniqueId("ID#:Measure").AsPropertyObject().GetValNumber("Limit", 0));
                // The file itself keeps its values: the step loads the execution's copies.
                Assert.Equal(0, file.GetSequenceByName("MainSequence").Locals.GetValNumber("Limit", 0));
                Assert.Equal("Slow", file.FileGlobalsDefaultValues.GetValString("Mode", 0));

                // Flattens the log: it takes each result's ListOfUpdatedProperties, then each
                // entry of every list, into one list.
                PropertyObject results = step.GetPropertyObject("Result.PropertyLoaderResults", 0);
                var logged = Enumerable.Range(0, results.GetNumElements()).Select(i => results.GetPropertyObjectByOffset(i, 0).GetPropertyObject("ListOfUpdatedProperties", 0))
                    .SelectMany(list => Enumerable.Range(0, list.GetNumElements()).Select(i => list.GetPropertyObjectByOffset(i, 0))).ToList();
                // The lookup is matched by its end, so the test does not depend on how the lookup
                // starts.
                Assert.Contains(logged, p => p.GetValString("PropertyLookup", 0).EndsWith("Locals.Limit") && p.GetValString("NewValue", 0) == "10");
                // Single also proves that Points is logged exactly once; its NewValue is an array
                // property whose three elements show the resize.
                PropertyObject points = logged.Single(p => p.GetValString("PropertyLookup", 0).EndsWith("Locals.Points")).GetPropertyObject("NewValue", 0);
                Assert.Equal(3, points.GetNumElements());

                // The station global change is posted as one undo item, which really undoes it.
                UIMessage undoMessage = host.Engine.UIMessages.Single(m => m.Event == UIMessageCodes.UIMsg_NewUndoStackItem);
                ((IUndoItem)undoMessage.ActiveXData).Undo();
                // Operator did not exist before the import, so undoing the item removes the
                // property instead of restoring an old value.
                Assert.False(context.StationGlobals.Exists("Operator", 0));
            }
        }

        [Fact]
        public void PropertyMissingInSourceWithErrorActionFailsNamingTheSource()
        {
            using (var host = new TestHost())
            {
                host.WriteFile("limits.csv", TestHost.CsvHeader + "G,MainSequence,,Locals,Limit,Number,,10\n");
                // The group lists FileGlobals.Mode, which limits.csv lacks.
                string group = TestHost.Group("G", "Sequence[\"MainSequence\"].Locals.Limit", "FileGlobals.Mode");
                SequenceFile file = host.OpenSequenceFile(TestHost.Sources(TestHost.Source(true, TestHost.CsvId, "CSV", "limits.csv", 0, 0, group)), kLocals, kFileGlobals);
                // With ImportAllDataInSource off, the step must find the listed FileGlobals.Mode,
                // which is absent, and the test expects this to fail.
                TestHost.LoadStep(file).AsPropertyObject()
                    .SetValBoolean("PropertyLoaderSources[0].Options.CommonOptions.ImportAllDataInSource", 0, false);

                SequenceContext context = host.RunStep(file);

                PropertyObject step = context.Step.AsPropertyObject();
                Assert.Equal(-17500, step.GetValNumber("Result.Error.Code", 0));
                // "[0]" ties the error to the first source, and the property name tells which
                // value was missing.
                Assert.Contains("[0]", step.GetValString("Result.Error.Msg", 0));
                Assert.Contains("FileGlobals.Mode", step.GetValString("Result.Error.Msg", 0));
                // The failed import leaves Mode at its default value.
                Assert.Equal("Slow", context.FileGlobals.GetValString("Mode", 0));
            }
        }

        [Fact]
        public void ExportThenImportGivesTheSameValues()
        {
            using (var host = new TestHost())
            {
                // The group covers a file global, a number, an array, a container and a step
                // property, so the round trip checks each kind.
                string group = TestHost.Group("G", "FileGlobals.Mode", "Sequence[\"MainSequence\"].Locals.Limit", "Sequence[\"MainSequence\"].Locals.Points",
                    "Sequence[\"MainSequence\"].Locals.Settings", "Sequence[\"MainSequence\"].Step[\"Measure\"].Limit");
                SequenceFile file = host.OpenSequenceFile(TestHost.Sources(TestHost.Source(true, TestHost.CsvId, "CSV", "exported.csv", 0, 0, group)), kLocals, kFileGlobals);
                Sequence sequence = file.GetSequenceByName("MainSequence");
                // The values set here differ from both the definitions and the reset values set
                // below, so only a real export and import can bring them back.
                sequence.Locals.SetValNumber("Limit", 0, 4.25);
                sequence.Locals.SetValVariant("Points", 0, new double[] { 5, 6 });
                sequence.Locals.SetValString("Settings.Name", 0, "b");
                sequence.GetStepByUniqueId("ID#:Measure").AsPropertyObject().SetValNumber("Limit", 0, -3);

                // exported.csv was never written beforehand, so the file check below proves that
                // the export created it.
                host.ExportStep(file);
                Assert.True(File.Exists(Path.Combine(host.Folder, "exported.csv")));
                // Resets every value to its kLocals default before running the import.
                sequence.Locals.SetValNumber("Limit", 0, 0);
                sequence.Locals.SetValVariant("Points", 0, new double[] { 0, 0 });
                sequence.Locals.SetValString("Settings.Name", 0, "a");
                sequence.GetStepByUniqueId("ID#:Measure").AsPropertyObject().SetValNumber("Limit", 0, 0);
                SequenceContext context = host.RunStep(file);

                Assert.False(context.Step.AsPropertyObject().GetValBoolean("Result.Error.Occurred", 0), context.Step.AsPropertyObject().GetValString("Result.Error.Msg", 0));
                // Mode keeps its default, so the export wrote "Slow" and the import read it back
                // unchanged.
                Assert.Equal("Slow", context.FileGlobals.GetValString("Mode", 0));
                Assert.Equal(4.25, context.Locals.GetValNumber("Limit", 0));
                Assert.Equal(new double[] { 5, 6 }, (double[])context.Locals.GetValVariant("Points", 0));
                Assert.Equal("b", context.Locals.GetValString("Settings.Name", 0));
                Assert.Equal(-3, context.Sequence.GetStepByUniqueId("ID#:Measure").AsPropertyObject().GetValNumber("Limit", 0));
            }
        }
    }
}
