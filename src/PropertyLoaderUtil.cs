using System;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Utilities of the import and export entry points.
    /// </summary>
    internal static class PropertyLoaderUtil
    {
        /// <summary>
        /// Returns the error message of a failed import or export of a source: the source name, the plug-in function that
        /// failed if a plug-in reported the error, and the message of the exception.
        /// </summary>
        /// <param name="exception">The exception of the failure.</param>
        /// <param name="sourceIndex">The index of the source that failed.</param>
        /// <param name="propertyLoaderSources">The array of the sources.</param>
        /// <returns>The error message.</returns>
        internal static string GetErrorMessageForImportAndExport(Exception exception, int sourceIndex, PropertyObject propertyLoaderSources)
        {
            Engine engine = StaticProperties.TestStandEngine;
            // The name of the source's element at sourceIndex is used. An unnamed element falls
            // back to its index in brackets, so source 2 shows as "[2]".
            string sourceName = propertyLoaderSources.GetPropertyObjectByOffset(sourceIndex, 0).Name;
            if (string.IsNullOrEmpty(sourceName))
            {
                sourceName = "[" + sourceIndex + "]";
            }

            // Only DLL and LabVIEW plug-in exceptions carry a function or VI name. Any other
            // exception gets the shorter message without one.
            string functionName = exception is DllPluginException ? ((DllPluginException)exception).FunctionName
                : exception is LVPluginException ? ((LVPluginException)exception).ViName : null;
            if (functionName != null)
            {
                return MiscHelper.GetErrorDescription(engine, "ERROR_IN_SOURCE_PLUGIN_FUNCTION", sourceName, functionName, exception.Message);
            }
            return MiscHelper.GetErrorDescription(engine, "ERROR_IN_SOURCE", sourceName, exception.Message);
        }

        /// <summary>
        /// Returns whether the name is the name of a category of properties that are not step properties
        /// (StationGlobals, FileGlobals, Locals, Parameters, Attributes, ...).
        /// </summary>
        /// <param name="name">The name to check.</param>
        /// <returns>True if the name is a non-step category name.</returns>
        internal static bool IsNonStepCategoryName(string name)
        {
            // This list mixes the loader's category constants with the names of two Category
            // values. A name matches if it equals any entry, ignoring case.
            string[] categoryNames = { PropertyLoaderConstants.StationGlobalCategoryName, PropertyLoaderConstants.FileGlobalCategoryName,
                                       PropertyLoaderConstants.SequenceLocalCategoryName, PropertyLoaderConstants.SequenceParameterCategoryName,
                                       PropertyLoaderConstants.SequenceFileAttributeCategoryName,
                                       Category.SequenceFileAttributes.ToString(), Category.SequenceAttributes.ToString() };
            return Array.Exists(categoryNames, categoryName => MiscUtil.StringEqualsIgnoreCase(categoryName, name));
        }
    }
}
