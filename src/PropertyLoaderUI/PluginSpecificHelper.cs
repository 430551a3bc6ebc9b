using System;
using System.Collections.Generic;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// Lists the names a plug-in's source holds, chosen by the plug-in's file: the worksheets of a workbook for the Excel
    /// plug-in (NI_Excel.dll), the tables of a database for the Database plug-in (AldeLor.dll).
    /// </summary>
    public class PluginSpecificHelper
    {
        #region Private Members

        private const string ExcelPluginFileName = "NI_Excel.dll";
        private const string DatabasePluginFileName = "AldeLor.dll";

        private string mPluginPath;
        private string mSourceName;
        private Engine mEngine;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a helper for a plug-in and a source.
        /// </summary>
        /// <param name="pluginPath">Path of the plug-in's file.</param>
        /// <param name="sourceName">Workbook path or database connection string.</param>
        public PluginSpecificHelper(string pluginPath, string sourceName)
            : this(pluginPath, sourceName, null)
        {
        }

        /// <summary>
        /// Creates a helper for a plug-in and a source.
        /// </summary>
        /// <param name="pluginPath">Path of the plug-in's file.</param>
        /// <param name="sourceName">Workbook path or database connection string.</param>
        /// <param name="engine">TestStand engine, for error texts.</param>
        public PluginSpecificHelper(string pluginPath, string sourceName, Engine engine)
        {
            mPluginPath = pluginPath;
            mSourceName = sourceName;
            mEngine = engine;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The names of the source's worksheets or tables.
        /// </summary>
        /// <returns>The names; none when the source can't be read or the plug-in has no such names.</returns>
        public List<string> GetNameList()
        {
            if (mPluginPath.EndsWith(ExcelPluginFileName, StringComparison.OrdinalIgnoreCase))
            {
                return ExcelUtility.GetExcelWorkSheetNames(mEngine, mSourceName);
            }
            if (mPluginPath.EndsWith(DatabasePluginFileName, StringComparison.OrdinalIgnoreCase))
            {
                List<ComboBoxItem> comboBoxItems;
                return new List<string>(DatabaseUtility.GetTableNamesAndPopulateComboBox(mEngine, out comboBoxItems, mSourceName));
            }
            return new List<string>();
        }

        #endregion
    }
}
