using System.Collections.Generic;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// Helpers of the CSV and TXT plug-ins' option editors.
    /// </summary>
    public static class CSVandTXTUtility
    {
        #region Public Methods

        /// <summary>
        /// The choices of the decimal point option: period, comma and the decimal point of the station options.
        /// </summary>
        /// <param name="engine">TestStand engine, for the localized texts.</param>
        /// <returns>The items in the order of the combo box.</returns>
        public static IReadOnlyList<ComboBoxItem> GetCSVandTXTComboBoxItems(Engine engine)
        {
            return new List<ComboBoxItem>
            {
                new ComboBoxItem(0, MiscUtil.RString(engine, "IMPORT_EXPORT_TOOL", "USE_PERIOD"), ".", -1),
                new ComboBoxItem(1, MiscUtil.RString(engine, "IMPORT_EXPORT_TOOL", "USE_COMMA"), ",", -1),
                new ComboBoxItem(2, MiscUtil.RString(engine, "IMPORT_EXPORT_TOOL", "TESTSTAND_DEFAULT"), "<StationOptionsDecimalPoint>", -1)
            };
        }

        #endregion
    }
}
