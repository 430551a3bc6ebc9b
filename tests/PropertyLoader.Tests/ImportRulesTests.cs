/*
 * Writes small CSV sources into a test host, runs or exports the Import/Export step on a sequence
 * opened with kLocals, and checks the step's Result.Error fields and the properties it changed.
 * Each case uses its own TestHost. The missing-in-destination case runs its body once per action,
 * each time with a new host.
 */
using System;
using System.IO;
using NationalInstruments.TestStand.Interop.API;
using Xunit;

namespace NationalInstruments.TestStand.PropertyLoader.Tests
{
    /// <summary>The rules the Import and Export steps rest on: lookups, the missing-property actions, undo on failure.</summary>
    public class ImportRulesTests
    {
        /// <summary>
        /// Starting locals: Limit 0 and a container Settings. Missing and Counts are absent, and
        /// the tests rely on that.
        /// </summary>
        private const string kLocals = "<Prop Name=\"Limit\" Type=\"Number\" Value=\"0\"/><Prop Name=\"Settings\" Type=\"Container\"><Prop Name=\"Name\" Type=\"String\" Value=\"a\"/></Prop>";

        [Fact]
        public void StepPropertyWithoutStepIdLoadsIntoTheStepsThatHaveIt()
        {
            using (var host = new TestHost())
            {
                // An empty StepId with the Step category: the row is meant for the steps of
                // MainSequence that have a Limit property.
                host.WriteFile("limits.csv", TestHost.CsvHeader + "G,MainSequence,,Step,Limit,Number,,42\n");
                // The last argument carries the action for properties missing in the destination;
                // Skip lets steps without Limit be passed over.
                SequenceFile file = host.OpenSequenceFile(TestHost.Sources(TestHost.Source(true, TestHost.CsvId, "CSV", "limits.csv", 0, (int)PropertyNotPresentInDestination.Skip)), kLocals);

                SequenceContext context = host.RunStep(file);

                Assert.False(context.Step.AsPropertyObject().GetValBoolean("Result.Error.Occurred", 0), context.Step.AsPropertyObject().GetValString("Result.Error.Msg", 0));
                Assert.Equal(42, context.Sequence.GetStepByUniqueId("ID#:Measure").AsPropertyObject().GetValNumber("Limit", 0));
                // The Import step itself has no Limit, and with Skip it is left as it is rather
                // than given one.
                Assert.False(context.Step.AsPropertyObject().Exists("Limit", 0));
            }
        }

        [Fact]
        public void PropertyMissingInDestinationFailsOrIsSkippedAsTheActionSays()
        {
            string csv = TestHost.CsvHeader + "G,MainSequence,,Locals,Limit,Number,,5\nG,MainSequence,,Locals,Missing,Number,,1\n";
            // The same CSV for both actions: Limit exists in kLocals and Missing does not.
            foreach (PropertyNotPresentInDestination action in new[] { PropertyNotPresentInDestination.Error, PropertyNotPresentInDestination.Skip })
            {
                using (var host = new TestHost())
                {
                    host.WriteFile("limits.csv", csv);
                    SequenceFile file = host.OpenSequenceFile(TestHost.Sources(TestHost.Source(true, TestHost.CsvId, "CSV", "limits.csv", 0, (int)action)), kLocals);

                    SequenceContext context = host.RunStep(file);

                    PropertyObject step = context.Step.AsPropertyObject();
                    // Missing is not created under either action. Error fails the step with a
                    // message naming it, and Skip loads Limit as usual.
                    Assert.False(context.Locals.Exists("Missing", 0));
                    if (action == PropertyNotPresentInDestination.Error)
                    {
                        Assert.Equal(-17500, step.GetValNumber("Result.Error.Code", 0));
                        Assert.Contains("Missing", step.GetValString("Result.Error.Msg", 0));
                    }
                    else
                    {
                        Assert.False(step.GetValBoolean("Result.Error.Occurred", 0), step.GetValString("Result.Error.Msg", 0));
                        Assert.Equal(5, context.Locals.GetValNumber("Limit", 0));
                    }
                }
            }
        }

        [Fact]
        public void MissingArrayOf64BitIntegersIsCreatedWithTheirRepresentation()
        {
            using (var host = new TestHost())
            {
                // 9007199254740993 is 2^53 + 1, which a double cannot hold exactly. The assert
                // therefore checks that the values travel as 64-bit integers and are not rounded
                // through a Number.
                host.WriteFile("limits.csv", TestHost.CsvHeader + "G,MainSequence,,Locals,Counts,Number {Signed 64-bit Integer}[],[0..1],[9007199254740993; 2]\n");
                // Create makes Counts, which kLocals lacks, with the representation named in the
                // type column.
                SequenceFile file = host.OpenSequenceFile(TestHost.Sources(TestHost.Source(true, TestHost.CsvId, "CSV", "limits.csv", 0, (int)PropertyNotPresentInDestination.Create)), kLocals);

                SequenceContext context = host.RunStep(file);

                Assert.False(context.Step.AsPropertyObject().GetValBoolean("Result.Error.Occurred", 0), context.Step.AsPropertyObject().GetValString("Result.Error.Msg", 0));
                Assert.Equal(PropertyRepresentations.PropRep_Int64, context.Locals.GetPropertyObject("Counts", 0).Type.ElementType.Representation);
                Assert.Equal(new long[] { 9007199254740993, 2 }, context.Locals.GetValVariant("Counts", 0));
            }
        }

        [Fact]
        public void FailingSourceUndoesWhatEarlierSourcesChanged()
        {
            using (var host = new TestHost())
            {
                host.WriteFile("globals.csv", TestHost.CsvHeader + "G,,,StationGlobals,Operator,String,,Jane\n");
                // The first source creates StationGlobals.Operator; the second names a plug-in id
                // and format the step cannot load, so it fails after the first has run.
                SequenceFile file = host.OpenSequenceFile(TestHost.Sources(
                    TestHost.Source(true, TestHost.CsvId, "CSV", "globals.csv", 0, (int)PropertyNotPresentInDestination.Create),
                    TestHost.Source(true, "00000000-1111-2222-3333-444444444444", "NoSuchFormat", "limits.nsf")));

                SequenceContext context = host.RunStep(file);

                PropertyObject step = context.Step.AsPropertyObject();
                Assert.Equal(-17500, step.GetValNumber("Result.Error.Code", 0));
                string message = step.GetValString("Result.Error.Msg", 0);
                // [1] is the zero-based index of the failing source, and the message also names
                // its format and id.
                Assert.Contains("[1]", message);
                Assert.Contains("NoSuchFormat", message);
                Assert.Contains("00000000-1111-2222-3333-444444444444", message);
                // Operator is absent again, so the first source's change was undone, and no undo
                // stack item was posted for the failed run.
                Assert.False(context.StationGlobals.Exists("Operator", 0));
                Assert.DoesNotContain(host.Engine.UIMessages, m => m.Event == UIMessageCodes.UIMsg_NewUndoStackItem);
            }
        }

        [Fact]
        public void ExportOfAnInvalidLookupFailsNamingIt()
        {
            using (var host = new TestHost())
            {
                // The group carries Limits.Low, the lookup the asserts expect the error to quote.
                string group = TestHost.Group("G", "Sequence[\"MainSequence\"].Locals.Limit", "Limits.Low");
                SequenceFile file = host.OpenSequenceFile(TestHost.Sources(TestHost.Source(true, TestHost.CsvId, "CSV", "exported.csv", 0, 0, group)), kLocals);

                // Export reports this failure by throwing out of ExportStep rather than through
                // Result.Error, so the test catches the exception and checks its exact type.
                Exception error = Assert.ThrowsAny<Exception>(() => host.ExportStep(file));

                Assert.IsType<InvalidDataException>(error);
                Assert.Contains("'Limits.Low'", error.Message);
                // Failing on the lookup leaves no output file behind.
                Assert.False(File.Exists(Path.Combine(host.Folder, "exported.csv")));
            }
        }
    }
}
