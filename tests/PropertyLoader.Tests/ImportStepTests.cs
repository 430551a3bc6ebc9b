/*
 * Runs the Import step with its only source disabled and checks that it fails with code -17500 and
 * with the engine's NO_SOURCE_CONFIGURED string. The expected text is read from the engine's
 * PROPERTY_LOADER resources, so the check follows whatever text the engine has loaded.
 */
using NationalInstruments.TestStand.Interop.API;
using Xunit;

namespace NationalInstruments.TestStand.PropertyLoader.Tests
{
    public class ImportStepTests
    {
        [Fact]
        public void StepWithNoEnabledSourceFailsWithNoSourceConfigured()
        {
            using (var host = new TestHost())
            {
                SequenceFile file = host.OpenSequenceFile(TestHost.Sources(TestHost.Source(false, TestHost.CsvId, "CSV", "limits.csv")));
                PropertyObject step = host.RunStep(file).Step.AsPropertyObject();

                Assert.True(step.GetValBoolean("Result.Error.Occurred", 0));
                Assert.Equal(-17500, step.GetValNumber("Result.Error.Code", 0));
                object found;
                Assert.Equal(host.Engine.GetResourceString("PROPERTY_LOADER", "NO_SOURCE_CONFIGURED", "", out found), step.GetValString("Result.Error.Msg", 0));
            }
        }
    }
}
