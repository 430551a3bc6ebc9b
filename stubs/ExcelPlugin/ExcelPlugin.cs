// Stand-in for NI's Excel Property Loader plug-in (B4334892-570C-43CA-8170-D403522BB71F, NI_Excel.dll): a managed MEF
// assembly that reads and writes property values in an .xlsx workbook through ClosedXML.
//
// The source is one worksheet of the workbook, the one the plug-in specific option Worksheet names (empty: the first
// worksheet on import, "Sheet1" on export). The worksheet holds the table of the CSV stand-in (described at the top of
// stubs/CsvTxtPlugins/DelimitedTextPlugin.cs), one cell per column: a header row naming the columns, then one property
// per row. Export replaces that worksheet and keeps the others of the workbook; it writes every cell as text.
// Options: Worksheet, and those of the CSV plug-in (DecimalPoint, FileFormatType, OptionalColumnsToExport).
// Aliases: when the source has an alias location, a workbook there whose first worksheet has the columns Lookup and Alias.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoader.CsvTxtPlugins;

namespace NationalInstruments.TestStand.PropertyLoader.ExcelPlugin
{
    /// <summary>
    /// The plug-in of this assembly, found by the Property Loader through MEF: Excel workbook.
    /// </summary>
    [Export(typeof(IPropertyLoaderPlugins))]
    public class ExcelPlugins : PluginList
    {
        /// <summary>
        /// Creates the list.
        /// </summary>
        public ExcelPlugins()
            : base(new ExcelPlugin())
        {
        }
    }

    /// <summary>
    /// The CSV stand-in's table plug-in with the table in a worksheet of a workbook.
    /// </summary>
    internal class ExcelPlugin : DelimitedTextPlugin, IPropertyLoaderPlugin
    {
        private const string WorksheetOption = "Worksheet";
        private const string DefaultWorksheet = "Sheet1";

        /// <summary>
        /// Creates the plug-in.
        /// </summary>
        internal ExcelPlugin()
            : base("B4334892-570C-43CA-8170-D403522BB71F", ',', "xlsx", "NI Excel Workbook (*.xlsx)",
                   "Imports and exports property values in a worksheet of an Excel workbook.")
        {
        }

        #region Options

        /// <summary>
        /// Returns the options of the CSV plug-in with the Worksheet option ("").
        /// </summary>
        public new PropertyObject GetPluginSpecificOptions(PropertyLoaderContext propertyLoaderContext)
        {
            PropertyObject options = base.GetPluginSpecificOptions(propertyLoaderContext);
            options.SetValString(WorksheetOption, (int)PropertyOptions.PropOption_InsertIfMissing, "");
            return options;
        }

        /// <summary>
        /// Returns a one-line summary of the options: the worksheet, then those of the CSV plug-in.
        /// </summary>
        public new string GetPluginSpecificOptionsSummary(PropertyLoaderContext propertyLoaderContext, PropertyObject pluginSpecificOptions)
        {
            return "Worksheet: '" + GetWorksheet(pluginSpecificOptions) + "', " + base.GetPluginSpecificOptionsSummary(propertyLoaderContext, pluginSpecificOptions);
        }

        #endregion

        #region Worksheet

        /// <summary>
        /// Returns the used cells of the worksheet of the options, as text, rows left out that are empty.
        /// </summary>
        internal override List<List<string>> ReadTable(PropertyLoaderContext propertyLoaderContext, string path, PropertyObject pluginSpecificOptions)
        {
            using (XLWorkbook workbook = new XLWorkbook(path))
            {
                string name = GetWorksheet(pluginSpecificOptions);
                IXLWorksheet worksheet = workbook.Worksheets.FirstOrDefault();
                if (name.Length > 0 ? !workbook.TryGetWorksheet(name, out worksheet) : worksheet == null)
                {
                    throw new InvalidDataException(string.Format("The workbook '{0}' has no worksheet '{1}'.", path, name));
                }
                IXLRange used = worksheet.RangeUsed();
                if (used == null)
                {
                    return new List<List<string>>();
                }
                return used.Rows().Where(row => !row.IsEmpty())
                    .Select(row => row.Cells().Select(cell => cell.Value.ToString(CultureInfo.InvariantCulture)).ToList()).ToList();
            }
        }

        /// <summary>
        /// Writes the cells as text into the worksheet of the options, which replaces a worksheet of that name; the other
        /// worksheets of an existing workbook are kept.
        /// </summary>
        internal override void WriteTable(PropertyLoaderContext propertyLoaderContext, string path, PropertyObject pluginSpecificOptions, List<List<string>> cells)
        {
            bool exists = File.Exists(path);
            using (XLWorkbook workbook = exists ? new XLWorkbook(path) : new XLWorkbook())
            {
                string name = GetWorksheet(pluginSpecificOptions);
                name = name.Length == 0 ? DefaultWorksheet : name;
                IXLWorksheet worksheet;
                if (workbook.TryGetWorksheet(name, out worksheet))
                {
                    worksheet.Clear();
                }
                else
                {
                    worksheet = workbook.Worksheets.Add(name);
                }
                for (int row = 0; row < cells.Count; row++)
                {
                    for (int column = 0; column < cells[row].Count; column++)
                    {
                        worksheet.Cell(row + 1, column + 1).SetValue(cells[row][column]);
                    }
                }
                if (exists)
                {
                    workbook.Save();
                }
                else
                {
                    workbook.SaveAs(path);
                }
            }
        }

        private static string GetWorksheet(PropertyObject pluginSpecificOptions)
        {
            return pluginSpecificOptions != null && pluginSpecificOptions.Exists(WorksheetOption, 0) ? pluginSpecificOptions.GetValString(WorksheetOption, 0) : "";
        }

        #endregion
    }
}
