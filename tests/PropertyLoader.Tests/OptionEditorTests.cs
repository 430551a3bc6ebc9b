using System;
using System.Reflection;
using System.Windows.Forms;
using ClosedXML.Excel;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoader.ImportExportTool;
using NationalInstruments.TestStand.SeqEdit.Support;
using Xunit;

namespace NationalInstruments.TestStand.PropertyLoader.Tests
{
    /// <summary>The plug-in option editors, shown in a window and driven through their controls, write the source's options.</summary>
    public class OptionEditorTests
    {
        private const int kInsert = (int)PropertyOptions.PropOption_InsertIfMissing;

        /// <summary>The plug-in specific options of the step's one source, with the source's location.</summary>
        private static PropertyObject Options(TestHost host, string pluginId, string location, out SequenceContext editContext)
        {
            SequenceFile file = host.OpenSequenceFile(TestHost.Sources(TestHost.Source(true, pluginId, "", location)));
            object editArgs;
            editContext = host.Engine.NewEditContext(TestHost.LoadStep(file).AsPropertyObject(), null, out editArgs);
            PropertyObject options = TestHost.LoadStep(file).AsPropertyObject().GetPropertyObject("PropertyLoaderSources[0].Options.PluginSpecific", 0);
            options.SetValString("DecimalPoint", kInsert, ".");
            options.SetValNumber("FileFormatType", kInsert, 0);
            options.SetValNumber("OptionalColumnsToExport", kInsert, 7);
            return options;
        }

        /// <summary>Shows the editor in a window, as the tool does, and returns its control of the name.</summary>
        private static T Find<T>(Control editor, string name) where T : Control
        {
            if (editor.Parent == null)
            {
                var form = new Form();
                form.Controls.Add(editor);
                form.Show();
            }
            return (T)editor.Controls.Find(name, true)[0];
        }

        /// <summary>Picks an item of a TSComboBox as the user does.</summary>
        private static void Pick(TSComboBox comboBox, int index)
        {
            var list = (ComboBox)comboBox.Controls[0];
            list.SelectedIndex = index;
            typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void CsvEditorsWriteDecimalPointFormatAndOptionalColumns()
        {
            using (var host = new TestHost())
            {
                SequenceContext context;
                PropertyObject options = Options(host, "41DC9DED-3DD3-4F46-89E2-BA08B660973B", "Limits.csv", out context);

                var import = new CSVandTXTImportControl(options, host.Engine);
                Pick(Find<TSComboBox>(import, "mDecimalPointCombobox"), 1);
                Assert.Equal(",", options.GetValString("DecimalPoint", 0));

                var export = new CSVandTXTExportControl(options, host.Engine);
                Assert.Equal(1, Find<TSComboBox>(export, "mDecimalPointCombobox").SelectedIndex);
                Pick(Find<TSComboBox>(export, "mDecimalPointCombobox"), 2);
                Find<RadioButton>(export, "mUseFlattenedType").Checked = true;
                Find<ListView>(export, "mOptionalColumnsListView").Items[1].Checked = false;

                Assert.Equal("<StationOptionsDecimalPoint>", options.GetValString("DecimalPoint", 0));
                Assert.Equal(1, options.GetValNumber("FileFormatType", 0));
                Assert.Equal(5, options.GetValNumber("OptionalColumnsToExport", 0));
            }
        }

        [Fact]
        public void ExcelEditorsOfferTheWorkbooksSheetsAndWriteTheChosenOne()
        {
            using (var host = new TestHost())
            {
                string path = System.IO.Path.Combine(host.Folder, "limits.xlsx");
                using (var workbook = new XLWorkbook())
                {
                    workbook.Worksheets.Add("Limits");
                    workbook.Worksheets.Add("Extra");
                    workbook.SaveAs(path);
                }
                SequenceContext context;
                PropertyObject options = Options(host, "B4334892-570C-43CA-8170-D403522BB71F", path, out context);
                options.SetValString("Worksheet", kInsert, "");

                ComboBox importSheets = Find<ComboBox>(new ExcelImportControl(options, host.Engine, context), "mWorkSheet");
                Assert.Equal(new object[] { "Limits", "Extra" }, new System.Collections.ArrayList(importSheets.Items).ToArray());
                importSheets.SelectedIndex = 1;
                Assert.Equal("Extra", options.GetValString("Worksheet", 0));

                var export = new ExcelExportControl(options, host.Engine, context);
                ComboBox exportSheets = Find<ComboBox>(export, "mWorkSheet");
                Assert.Equal(new object[] { "Extra", "Limits" }, new System.Collections.ArrayList(exportSheets.Items).ToArray());
                exportSheets.SelectedIndex = 1;
                Find<RadioButton>(export, "mUseFlattenedType").Checked = true;
                Find<ListView>(export, "mOptionalColumnsListView").Items[0].Checked = false;

                Assert.Equal("Limits", options.GetValString("Worksheet", 0));
                Assert.Equal(1, options.GetValNumber("FileFormatType", 0));
                Assert.Equal(6, options.GetValNumber("OptionalColumnsToExport", 0));
            }
        }
    }
}
