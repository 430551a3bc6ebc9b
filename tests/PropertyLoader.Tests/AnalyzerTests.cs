/*
 * Runs the Sequence Analyzer rule for Property Loader steps on a step that TestHost builds with
 * one source, and checks the rule IDs of the messages it reports. Analyze writes limits.csv and
 * opens a sequence file whose step has the given plug-in ID, location and sequence-file XML. It
 * then wraps the step in an AnalysisContext, disables at most one rule, validates, and returns the
 * context's messages.
 */
using System.Collections.Generic;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.SequenceAnalyzer;
using Xunit;

namespace NationalInstruments.TestStand.PropertyLoader.Tests
{
    /// <summary>The Sequence Analyzer rule on a Property Loader step, called as the analyzer calls it.</summary>
    public class AnalyzerTests
    {
        /// <summary>
        /// Points the source at a sequence file other than the current one, at a path the test
        /// never writes.
        /// </summary>
        private const string kOtherFile = "<Prop Name=\"SequenceFile\"><Prop Name=\"UseCurrentFile\" Value=\"False\"/><Prop Name=\"SequenceFilePath\" Value=\"&quot;Missing.seq.xml&quot;\"/></Prop>";
        /// <summary>
        /// Names a sequence that the opened file is expected not to contain.
        /// </summary>
        private const string kOtherSequence = "<Prop Name=\"SequenceFile\"><Prop Name=\"Sequence\" Value=\"&quot;NoSuchSequence&quot;\"/></Prop>";

        /// <summary>
        /// Each case breaks one thing: a source file path that is not there, an empty plug-in ID, a
        /// sequence that is not there, or a CSV file that was never written.
        /// </summary>
        [Theory]
        [InlineData(TestHost.CsvId, "limits.csv", kOtherFile, "NI_FileNotFound")]
        [InlineData("", "limits.csv", "", "NI_InvalidPropertyValue")]
        [InlineData(TestHost.CsvId, "limits.csv", kOtherSequence, "NI_InvalidPropertyValue")]
        [InlineData(TestHost.CsvId, "missing.csv", "", "NI_InvalidPropertyLoaderSource")]
        public void FaultySourceIsReportedUnderItsRule(string pluginId, string location, string sequenceFileXml, string ruleId)
        {
            // Assert.Single fails on zero messages or on more than one, so each faulty source must
            // raise exactly one message.
            Assert.Equal(ruleId, Assert.Single(Analyze(pluginId, location, sequenceFileXml, null)).RuleId);
        }

        /// <summary>
        /// The second case uses the faulty source that reports NI_FileNotFound above; the empty
        /// result shows that a disabled rule reports nothing.
        /// </summary>
        [Theory]
        [InlineData("limits.csv", "", null)]
        [InlineData("limits.csv", kOtherFile, "NI_FileNotFound")]
        public void ValidStepOrDisabledRuleReportsNothing(string location, string sequenceFileXml, string disabledRuleId)
        {
            Assert.Empty(Analyze(TestHost.CsvId, location, sequenceFileXml, disabledRuleId));
        }

        private static List<AnalysisMessage> Analyze(string pluginId, string location, string sequenceFileXml, string disabledRuleId)
        {
            using (var host = new TestHost())
            {
                // The CSV file is written fresh in every host, so only the "missing.csv" case
                // lacks its file.
                host.WriteFile("limits.csv", TestHost.CsvHeader + "G,MainSequence,,Locals,Limit,Number,,10\n");
                SequenceFile file = host.OpenSequenceFile(TestHost.Sources(TestHost.Source(true, pluginId, "CSV", location, 0, 0, sequenceFileXml)));
                Step step = TestHost.LoadStep(file);
                var context = new AnalysisContext(host.EditContext(file), step);
                // Null leaves every rule as configured.
                if (disabledRuleId != null)
                {
                    context.GetRuleConfiguration(disabledRuleId).Enabled = false;
                }
                PropertyLoaderAnalyzer.ValidatePropertyLoaderStep(context);
                return context.Messages;
            }
        }
    }
}
