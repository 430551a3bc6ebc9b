/*
 * Moves locals through database tables with the Database plug-in: an export and then an import
 * that must restore them, and an import from a property table that was never created. Each test
 * gets a new instance with its own random table name. Open points the source's group and property
 * table options at that name, and Dispose drops both tables after every test.
 */
using System;
using NationalInstruments.TestStand.Interop.API;
using Xunit;

namespace NationalInstruments.TestStand.PropertyLoader.Tests
{
    /// <summary>Export and Import steps through the Database stand-in plug-in, on the database of PL_ODBC_CONNECTION.</summary>
    public class DatabasePluginTests : IDisposable
    {
        private const string kDatabaseId = "76806EE6-BD0D-41AE-A58B-B3809508C92B";
        private const string kLocals = "<Prop Name=\"Limit\" Type=\"Number\" Value=\"0\"/><Prop Name=\"Points\" Type=\"Number\" Upper=\"[1]\"><Prop Value=\"0\"/><Prop Value=\"0\"/></Prop>";
        /// <summary>
        /// Keeps the first 12 of the 32 hex digits of the GUID's "N" form, for example
        /// "pl_test_3f2a9c0b1d4e", so that runs do not share tables.
        /// </summary>
        private readonly string mTable = "pl_test_" + Guid.NewGuid().ToString("N").Substring(0, 12);

        /// <summary>A sequence file whose step's source is the test's tables, with the group given.</summary>
        private SequenceFile Open(TestHost host, string groupXml)
        {
            // The step's source is given the ODBC connection string as its location.
            SequenceFile file = host.OpenSequenceFile(TestHost.Sources(TestHost.Source(true, kDatabaseId, "Database", TestHost.OdbcConnectionString, 0, 0, groupXml)), kLocals);
            PropertyObject source = TestHost.LoadStep(file).AsPropertyObject().GetPropertyObject("PropertyLoaderSources[0]", 0);
            // InsertIfMissing adds the option property if the step does not have it yet, then sets
            // it; without it, the set could fail on a step that lacks the option.
            source.SetValString("Options.PluginSpecific.GroupTableName", (int)PropertyOptions.PropOption_InsertIfMissing, mTable + "_groups");
            source.SetValString("Options.PluginSpecific.PropertyTableName", (int)PropertyOptions.PropOption_InsertIfMissing, mTable);
            return file;
        }

        [Fact]
        public void ExportThenImportMovesTheValuesThroughTheTables()
        {
            using (var host = new TestHost())
            {
                SequenceFile file = Open(host, TestHost.Group("G", "Sequence[\"MainSequence\"].Locals.Limit", "Sequence[\"MainSequence\"].Locals.Points"));
                Sequence sequence = file.GetSequenceByName("MainSequence");
                sequence.Locals.SetValNumber("Limit", 0, 4.25);
                sequence.Locals.SetValVariant("Points", 0, new double[] { 5, 6 });

                // Export, reset, then import: the run can show 4.25 and {5, 6} only if the tables
                // held them.
                host.ExportStep(file);
                sequence.Locals.SetValNumber("Limit", 0, 0);
                sequence.Locals.SetValVariant("Points", 0, new double[] { 0, 0 });
                SequenceContext context = host.RunStep(file);

                PropertyObject step = context.Step.AsPropertyObject();
                Assert.False(step.GetValBoolean("Result.Error.Occurred", 0), step.GetValString("Result.Error.Msg", 0));
                Assert.Equal(4.25, context.Locals.GetValNumber("Limit", 0));
                Assert.Equal(new double[] { 5, 6 }, (double[])context.Locals.GetValVariant("Points", 0));
            }
        }

        [Fact]
        public void MissingPropertyTableFailsTheStepNamingIt()
        {
            using (var host = new TestHost())
            {
                // No export runs and the group is empty, so the import reads a property table that
                // does not exist.
                SequenceContext context = host.RunStep(Open(host, ""));

                PropertyObject step = context.Step.AsPropertyObject();
                Assert.Equal(-17500, step.GetValNumber("Result.Error.Code", 0));
                // The message must quote the property table, mTable, and not the groups table.
                Assert.Contains("table '" + mTable + "'", step.GetValString("Result.Error.Msg", 0));
            }
        }

        public void Dispose()
        {
            // IF EXISTS keeps Dispose from failing after the missing-table test, which creates no
            // tables.
            TestHost.Sql(mTable, "DROP TABLE IF EXISTS {0}, {0}_groups");
        }
    }
}
