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
                SequenceFile file = host.OpenSequenceFile(TestHost.Sources(TestHost.Source(false, "41DC9DED-3DD3-4F46-89E2-BA08B660973B", "CSV", "limits.csv")));
                PropertyObject step = host.RunStep(file).Step.AsPropertyObject();

                Assert.True(step.GetValBoolean("Result.Error.Occurred", 0));
                Assert.Equal(-17500, step.GetValNumber("Result.Error.Code", 0));
                object found;
                Assert.Equal(host.Engine.GetResourceString("PROPERTY_LOADER", "NO_SOURCE_CONFIGURED", "", out found), step.GetValString("Result.Error.Msg", 0));
            }
        }

        [Fact]
        public void SourceWhosePluginIsMissingNamesThePlugin()
        {
            using (var host = new TestHost())
            {
                SequenceFile file = host.OpenSequenceFile(TestHost.Sources(TestHost.Source(true, "00000000-1111-2222-3333-444444444444", "NoSuchFormat", "limits.nsf")));
                PropertyObject step = host.RunStep(file).Step.AsPropertyObject();

                Assert.Equal(-17500, step.GetValNumber("Result.Error.Code", 0));
                string message = step.GetValString("Result.Error.Msg", 0);
                Assert.Contains("NoSuchFormat", message);
                Assert.Contains("00000000-1111-2222-3333-444444444444", message);
            }
        }
    }
}
