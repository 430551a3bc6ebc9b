/*
 * Builds a two-worksheet workbook with ClosedXML, points the Import step's Excel source at it,
 * runs the step and checks one worksheet name that loads and one that is not found.
 * OpenWithWorkbook writes the workbook into the host folder before the sequence file is opened. It
 * then sets the Worksheet option on the loaded step, so each test only chooses the sheet name and
 * runs the step.
 */
using ClosedXML.Excel;
using NationalInstruments.TestStand.Interop.API;
using Xunit;

namespace NationalInstruments.TestStand.PropertyLoader.Tests
{
    /// <summary>The Import step through the Excel stand-in plug-in found by discovery.</summary>
    public class ExcelPluginTests
    {
        private const string kExcelId = "B4334892-570C-43CA-8170-D403522BB71F";
        /// <summary>
        /// Locals the sequence starts with: a Number Limit of 0 and a Number array Points whose
        /// upper bound [1] gives two elements. Loading the three values [1; 2; 3] therefore has to
        /// change its size.
        /// </summary>
        private const string kLocals = "<Prop Name=\"Limit\" Type=\"Number\" Value=\"0\"/><Prop Name=\"Points\" Type=\"Number\" Upper=\"[1]\"><Prop Value=\"0\"/><Prop Value=\"0\"/></Prop>";

        /// <summary>A sequence file whose step imports the worksheet given of limits.xlsx: its second worksheet "Limits" holds the values.</summary>
        private static SequenceFile OpenWithWorkbook(TestHost host, string worksheet)
        {
            using (XLWorkbook workbook = new XLWorkbook())
            {
                // A first sheet with no table in it, so loading Limits only works if the sheet is
                // chosen by the name in the options.
                workbook.Worksheets.Add("Notes").Cell(1, 1).SetValue("not a table");
                IXLWorksheet sheet = workbook.Worksheets.Add("Limits");
                // A header row, then three data rows: a Locals number, a Locals array with
                // dimensions [0..2], and a Step property of the step whose id is Measure. The last
                // row has only seven cells; its Value is written as a number below.
                string[][] rows =
                {
                    new[] { "Group", "Sequence", "StepId", "Category", "Lookup", "Type", "Dimensions", "Value" },
                    new[] { "G", "MainSequence", "", "Locals", "Limit", "Number", "", "10" },
                    new[] { "G", "MainSequence", "", "Locals", "Points", "Number[]", "[0..2]", "[1; 2; 3]" },
                    new[] { "G", "MainSequence", "Measure", "Step", "Limit", "Number", "" },
                };
                for (int r = 0; r < rows.Length; r++)
                {
                    for (int c = 0; c < rows[r].Length; c++)
                    {
                        // Cells are 1-based, hence r + 1 and c + 1; every value set in this loop
                        // is text.
                        sheet.Cell(r + 1, c + 1).SetValue(rows[r][c]);
                    }
                }
                // Row 4, column 8 is the Value cell of the Measure row (array indexes 3 and 7,
                // plus one each).
                sheet.Cell(4, 8).SetValue(7.5);  // a number cell, as Excel keeps typed numbers
                workbook.SaveAs(System.IO.Path.Combine(host.Folder, "limits.xlsx"));
            }
            // The source names limits.xlsx, the file saved just above in host.Folder, and the file
            // is opened with kLocals as its locals.
            SequenceFile file = host.OpenSequenceFile(TestHost.Sources(TestHost.Source(true, kExcelId, "Excel", "limits.xlsx", 0, 2)), kLocals);
            // InsertIfMissing creates the Worksheet option if the source's plug-in specific
            // options lack it, so any sheet name the test passes is written.
            TestHost.LoadStep(file).AsPropertyObject().SetValString("PropertyLoaderSources[0].Options.PluginSpecific.Worksheet", (int)PropertyOptions.PropOption_InsertIfMissing, worksheet);
            return file;
        }

        [Fact]
        public void ImportLoadsTheWorksheetOfTheOptions()
        {
            using (var host = new TestHost())
            {
                SequenceContext context = host.RunStep(OpenWithWorkbook(host, "Limits"));

                PropertyObject step = context.Step.AsPropertyObject();
                // The step's error message is the assert's user message, so a failed import shows
                // its reason.
                Assert.False(step.GetValBoolean("Result.Error.Occurred", 0), step.GetValString("Result.Error.Msg", 0));
                Assert.Equal(10, context.Locals.GetValNumber("Limit", 0));
                Assert.Equal(new double[] { 1, 2, 3 }, (double[])context.Locals.GetValVariant("Points", 0));
                // 7.5 can only come from the typed number cell, so this checks that numeric cells
                // are read as well as text ones.
                Assert.Equal(7.5, context.Sequence.GetStepByUniqueId("ID#:Measure").AsPropertyObject().GetValNumber("Limit", 0));
            }
        }

        [Fact]
        public void MissingWorksheetFailsTheStepNamingIt()
        {
            using (var host = new TestHost())
            {
                SequenceContext context = host.RunStep(OpenWithWorkbook(host, "Limitz"));

                PropertyObject step = context.Step.AsPropertyObject();
                // Code and message come from the step's Result.Error, set when the named sheet is
                // absent.
                Assert.Equal(-17500, step.GetValNumber("Result.Error.Code", 0));
                Assert.Contains("no worksheet 'Limitz'", step.GetValString("Result.Error.Msg", 0));
                // Limit keeps its starting 0: nothing is loaded when the sheet name matches no
                // worksheet.
                Assert.Equal(0, context.Locals.GetValNumber("Limit", 0));
            }
        }
    }
}
