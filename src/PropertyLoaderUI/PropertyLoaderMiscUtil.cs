using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// Helpers of the Import/Export tool's options and property sources.
    /// </summary>
    internal static class PropertyLoaderMiscUtil
    {
        #region Private Fields

        private static readonly Regex mSequenceLookup = new Regex("^Sequence\\[\"(?<sequence>(?:[^\"\\\\]|\\\\.)*)\"\\]\\.(?<scope>Locals|Parameters|Attributes|Step\\[\"(?:[^\"\\\\]|\\\\.)*\"\\])\\.(?<name>.+)$");

        #endregion

        #region Internal Methods

        /// <summary>
        /// Returns the source location to keep when the format of a source changes: a file path (a string literal
        /// expression) gets the extension of the new format; a location of the other kind of source (a file path for
        /// a database or a connection string for a file) is dropped; any other location is kept.
        /// </summary>
        /// <param name="engine">The TestStand engine.</param>
        /// <param name="sourcePath">The current location (an expression).</param>
        /// <param name="extension">The file extension of the new format ("" when it has none).</param>
        /// <param name="newSourceType">The kind of source of the new format.</param>
        /// <param name="originalSourceType">The kind of source of the current format.</param>
        /// <returns>The location for the new format.</returns>
        internal static string GetDestinationPath(Engine engine, string sourcePath, string extension, PropertySelectorSourceType newSourceType, PropertySelectorSourceType originalSourceType)
        {
            if (newSourceType != originalSourceType)
            {
                return string.Empty;
            }
            string path = StringUtility.StripEscapedString(sourcePath);
            if (newSourceType != PropertySelectorSourceType.File || string.IsNullOrEmpty(extension) || path == sourcePath || path.Length == 0)
            {
                return sourcePath;
            }
            return StringUtility.EscapeString(Path.ChangeExtension(path, extension.TrimStart('.')));
        }

        /// <summary>
        /// Splits a property lookup of the property selector (StationGlobals.X, FileGlobals.X, Attributes.X,
        /// Sequence["S"].Locals.X, Sequence["S"].Parameters.X, Sequence["S"].Step["Id"].X) into its parts.
        /// </summary>
        /// <param name="lookup">The lookup.</param>
        /// <param name="category">The category of the property.</param>
        /// <param name="sequenceName">The sequence of a sequence's variable, else "".</param>
        /// <param name="variableScope">Locals, Parameters, Attributes, Step["Id"], or the global's category.</param>
        /// <param name="variableName">The lookup within the scope.</param>
        internal static void GetDetailsForLookup(string lookup, out PropertySelectorCategory category, out string sequenceName, out string variableScope, out string variableName)
        {
            sequenceName = string.Empty;
            Match match = mSequenceLookup.Match(lookup);
            if (match.Success)
            {
                category = PropertySelectorCategory.PropertySelectorCategory_Locals;
                sequenceName = match.Groups["sequence"].Value;
                variableScope = match.Groups["scope"].Value;
                variableName = match.Groups["name"].Value;
                return;
            }
            int dot = lookup.IndexOf('.');
            variableScope = dot < 0 ? lookup : lookup.Substring(0, dot);
            variableName = dot < 0 ? string.Empty : lookup.Substring(dot + 1);
            category = MiscUtil.StringEqualsIgnoreCase(variableScope, "StationGlobals") ? PropertySelectorCategory.PropertySelectorCategory_GlobalsInStationGlobals
                : MiscUtil.StringEqualsIgnoreCase(variableScope, "FileGlobals") ? PropertySelectorCategory.PropertySelectorCategory_GlobalsInSequenceFile
                : MiscUtil.StringEqualsIgnoreCase(variableScope, "Attributes") ? PropertySelectorCategory.PropertySelectorCategory_SequenceFileAttributes
                : PropertySelectorCategory.PropertySelectorCategory_Locals;
        }

        /// <summary>
        /// Returns the errors of the plug-in modules that failed to load, one per line, or "" when there are none.
        /// </summary>
        /// <param name="engine">The TestStand engine.</param>
        /// <param name="pluginsList">The plug-in modules.</param>
        /// <returns>The errors.</returns>
        internal static string GetErrorDescriptionForPluginErrors(Engine engine, IList<PluginModuleInformation> pluginsList)
        {
            List<string> errors = new List<string>();
            foreach (PluginModuleInformation module in pluginsList ?? new List<PluginModuleInformation>())
            {
                if (module.PluginContainError && !string.IsNullOrEmpty(module.ErrorDescription))
                {
                    errors.Add(module.ErrorDescription);
                }
            }
            return string.Join(Environment.NewLine, errors);
        }

        /// <summary>
        /// True when the step unique id lookup of a source can find steps: the plug-in gives the step id itself, or the
        /// lookup is not empty.
        /// </summary>
        /// <param name="uniqueId">The step unique id lookup (evaluated).</param>
        /// <param name="engine">The TestStand engine.</param>
        /// <param name="overrideOptions">The override options of the plug-in of the source, or null.</param>
        /// <returns>True when valid.</returns>
        internal static bool IsUniqueStepIdValid(string uniqueId, Engine engine, PropertyLoaderOverrideOption overrideOptions)
        {
            return (overrideOptions != null && !string.IsNullOrEmpty(overrideOptions.SupportedStepUniqueId)) || !string.IsNullOrWhiteSpace(uniqueId);
        }

        #endregion
    }
}
