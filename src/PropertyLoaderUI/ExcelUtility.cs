using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// Helpers of the Excel plug-in's option editors.
    /// </summary>
    public static class ExcelUtility
    {
        #region Public Methods

        /// <summary>
        /// The names of the worksheets of a workbook, in the workbook's order.
        /// </summary>
        /// <param name="engine">TestStand engine.</param>
        /// <param name="fileName">Full path of the workbook (.xlsx).</param>
        /// <returns>The worksheet names; none when the file is not a workbook that can be read (the plug-in reports that error).</returns>
        public static List<string> GetExcelWorkSheetNames(Engine engine, string fileName)
        {
            try
            {
                using (XLWorkbook workbook = new XLWorkbook(fileName))
                {
                    return workbook.Worksheets.Select(worksheet => worksheet.Name).ToList();
                }
            }
            catch (System.Exception)
            {
                return new List<string>();
            }
        }

        #endregion
    }
}
