/*
 * Supports the import-export tool's options panel. It opens and views the source that a property
 * loader plugin reads or writes, fills the alias and step-id choices, resets plugin-specific
 * options, and checks the configured options for errors. Each source action first asks the
 * plugin's override options whether the plugin handles that action itself. If not, it falls back
 * to a file or database dialog chosen by the plugin's source type. The location is held escaped in
 * the options object, so it is unescaped before being passed on and escaped again before being
 * written back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using System.Text;

using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoaderUI;
using NationalInstruments.TestStand.TSDotNetControls;
using TSUtils = NationalInstruments.TestStand.TSUtils;
using DragonNet;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    /// <summary>
    /// Utility functions used by the Import-Export tool
    /// </summary>
    static class ImportExportUtil
    {
        /// <summary>
        /// This function opens the Source browser dialog
        /// STEP 1: Call into the BrowseSource function for the plugin
        /// STEP 2: If the plugin does not implement BrowseSource, show the default browsers in the following sequence :
        ///		    If the source type is File, show File Browser
        ///		    If the source type is Database, show Database Browser
        /// </summary>
        /// <param name="sequenceContext">Sequence Context</param>
        /// <param name="info">Object containing plugin information</param>
        /// <param name="sourceObject">Object containing options default</param>
        /// <param name="locationObject">Plugin options object</param>
        internal static void BrowseSource(SequenceContext sequenceContext, PropertyLoaderPluginInformation info, PropertyObject sourceObject, PropertyObject locationObject, string pluginId, Operation operation)
        {
            // With no plugin information nothing happens here; ViewSource, in contrast, shows an
            // error message for the same case.
            if (info != null)
            {
                // The plugin object is used only when the plugin supplies its own browser. The
                // context is built from the common options because the override-option lookup also
                // needs it.
                IPropertyLoaderPlugin plugin = EntryPointsForStepSettingsPane.GetPlugins(sequenceContext).GetPropertyLoaderPluginForPluginId(pluginId);
                PropertyLoaderContext context = new CPropertyLoaderContext(sequenceContext, true, sourceObject.GetPropertyObject("Options.CommonOptions", 0), operation);
                COverrideOptions overrideOptions = null;
                // The override options decide whether the plugin's own browser is used; a null
                // result falls through to the default dialogs chosen by source type.
                overrideOptions = OverrideOptionsManager.GetOverrideOptionsForPluginId(pluginId, context);
                if ((null != overrideOptions) && (overrideOptions.SupportsBrowseSource))
                {
                    // The stored location is escaped, so it is stripped first and the plugin
                    // receives the plain text it would show to a user.
                    string expandedLocationForBrowseSource = StringUtility.StripEscapedString(locationObject.GetValString("", 0));
                    string selectedLocation = plugin.BrowsePropertyLoaderSource(context, expandedLocationForBrowseSource,
                        sourceObject.GetPropertyObject("Options.PluginSpecific", 0));
                    // A null result from the plugin leaves the stored location unchanged, so a
                    // cancelled browse keeps the old value.
                    if (null != selectedLocation)
                    {
                        locationObject.SetValString(
                            "",
                            0,
                            StringUtility.EscapeString(selectedLocation)
                            );
                    }
                }
                else if (info.Type == PropertySelectorSourceType.File)
                {
                    // These two values are passed by reference to the dialog and may be updated by
                    // it, but nothing here reads them afterwards.
                    object filterIndex = -1;
                    object filterDescription = Type.Missing;
                    int dialogOptions = 2179;
                    // The filter is built from the plugin's description and extension, so the
                    // description "Text Files" with the extension "txt" gives "Text Files
                    // |*.txt|". The dialog returns both relative and absolute paths.
                    bool fileSelected = sequenceContext.Engine.DisplayFileDialog(
                        "",
                        "",
                        "",
                        out string[] filePaths,
                        out string[] absoluteFilePaths,
                        dialogOptions,
                        "",
                        4,
                        info.FormatDescription + " |*." + info.Extension + "|",
                        Type.Missing,
                        ref filterIndex,
                        ref filterDescription
                        );

                    if (fileSelected)
                    {
                        // Only the first relative path is stored, even if more than one was
                        // returned, and it is escaped before being written.
                        string filename = filePaths[0];
                        locationObject.SetValString(
                            "",
                            0,
                            StringUtility.EscapeString(filename)
                            );
                    }
                }
                else if (info.Type == PropertySelectorSourceType.Database)
                {
                    // The configuration dialog is disposed when this block ends, whether or not
                    // the user accepted it.
                    using (PropertyLoaderDatabaseConfiguration aldeLorConfiguration =
                        new PropertyLoaderDatabaseConfiguration(sequenceContext.Engine, sequenceContext, false))
                    {
                        string connectionString = locationObject.GetValString("", 0);
                        // The stored connection string is unescaped so the dialog opens on the
                        // current value.
                        aldeLorConfiguration.LaunchDialog(StringUtility.StripEscapedString(connectionString));
                        // Only an OK result writes the edited connection string back; any other
                        // result keeps the old one.
                        if (aldeLorConfiguration.DialogResult == DialogResult.OK)
                        {
                            locationObject.SetValString("", 0, StringUtility.EscapeString(aldeLorConfiguration.ConnectionString));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This functions handles the view button of source path
        /// </summary>
        /// <param name="sequenceContext">Sequence Context</param>
        /// <param name="info">Object containing plugin information</param>
        /// <param name="sourceObject">Object containing options default</param>
        /// <param name="locationObject">Plugin options object</param>
        internal static void ViewSource(SequenceContext sequenceContext, PropertyLoaderPluginInformation info, PropertyObject sourceObject, PropertyObject locationObject, string pluginId, Operation operation)
        {
            if (info != null)
            {
                // As in BrowseSource, the plugin and its context matter only if the override
                // options say the plugin provides its own viewer.
                IPropertyLoaderPlugin plugin = EntryPointsForStepSettingsPane.GetPlugins(sequenceContext).GetPropertyLoaderPluginForPluginId(pluginId);
                PropertyLoaderContext context = new CPropertyLoaderContext(
                    sequenceContext, 
                    true, 
                    sourceObject.GetPropertyObject("Options.CommonOptions", 
                    0), operation
                    );
                COverrideOptions overrideOptions = null;
                overrideOptions = OverrideOptionsManager.GetOverrideOptionsForPluginId(pluginId, context);
                // When the plugin supports viewing, it shows the source itself from its
                // plugin-specific options, and the stored location is not read here.
                if (null != overrideOptions && overrideOptions.SupportsViewSource)
                {
                    plugin.ViewPropertyLoaderSource(context, sourceObject.GetPropertyObject("Options.PluginSpecific", 0));
                }
                else
                {
                    if (info.Type == PropertySelectorSourceType.File)
                    {
                        // Unlike BrowseSource, the location is evaluated in the sequence context
                        // rather than only unescaped, so expressions resolve to their text before
                        // the file is searched.
                        string path = StringUtility.EvaluateString(locationObject.GetValString("", 0), sequenceContext);
                        if (TSUtils.MiscUtil.IsEmpty(path))
                        {
                            TSUtils.TSMessageBox.Show(
                                sequenceContext.Engine,
                                TSUtils.MiscUtil.RString(sequenceContext.Engine, "IMPORT_EXPORT_TOOL", "SOURCE_PATH_EMPTY"),
                                TSUtils.MiscUtil.RString(sequenceContext.Engine, "IMPORT_EXPORT_TOOL", "ERROR"),
                                MessageBoxButtons.OK, MessageBoxIcon.Error
                                );
                            // An empty path stops here after the message, so FindFile never runs
                            // on empty input.
                            return;
                        }

                        string absolutePath = null;
                        bool userCancelled = false;
                        // FindFile never prompts the user to browse for a missing file; the
                        // userCancelled result is not read.
                        bool found = sequenceContext.Engine.FindFile(path, out absolutePath, out userCancelled, FindFilePromptOptions.FFPO_DoNotPromptUserToBrowseIfFileIsMissing,
                                                            FindFileSearchListOptions.FFSLO_DoNotIncludeFileContainingSequence, false, sequenceContext.SequenceFile);
                        if (found)
                        {
                            // Process.Start on a file path opens the file with the program Windows
                            // associates with its extension.
                            Process.Start(absolutePath);
                        }
                        else if (operation == Operation.Export || operation == Operation.ValidateImport)
                        {
                            TSUtils.TSMessageBox.Show(
                                sequenceContext.Engine,
                                TSUtils.MiscUtil.RString(sequenceContext.Engine, "IMPORT_EXPORT_TOOL", "SOURCE_FILE_NOT_EXIST"),
                                TSUtils.MiscUtil.RString(sequenceContext.Engine, "IMPORT_EXPORT_TOOL", "ERROR"), 
                                MessageBoxButtons.OK, MessageBoxIcon.Error
                                );
                        }
                        else
                        {
                            TSUtils.TSMessageBox.Show(
                                sequenceContext.Engine,
                                TSUtils.MiscUtil.RString(sequenceContext.Engine, "IMPORT_EXPORT_TOOL", "DESTINATION_FILE_NOT_EXIST"),
                                TSUtils.MiscUtil.RString(sequenceContext.Engine, "IMPORT_EXPORT_TOOL", "ERROR"), 
                                MessageBoxButtons.OK, MessageBoxIcon.Error
                                );
                        }
                    }
                    else if (info.Type == PropertySelectorSourceType.Database)
                    {
                        // For databases the raw stored string, neither evaluated nor unescaped, is
                        // what gets handed to the viewer.
                        string path = locationObject.GetValString("", 0);

                        if (TSUtils.MiscUtil.IsEmpty(path))
                        {
                            TSUtils.TSMessageBox.Show(
                                sequenceContext.Engine,
                                TSUtils.MiscUtil.RString(sequenceContext.Engine, "IMPORT_EXPORT_TOOL", "SOURCE_PATH_EMPTY"),
                                TSUtils.MiscUtil.RString(sequenceContext.Engine, "IMPORT_EXPORT_TOOL", "ERROR"), 
                                MessageBoxButtons.OK, MessageBoxIcon.Error
                                );
                            return;
                        }

                        if (!TSUtils.MiscUtil.IsEmpty(path))
                        {
                            NI_PropertyLoaderConfigurationControl.LaunchDatabaseViewer(path, sequenceContext.Engine);
                        }
                    }
                }
            }
            else
            {
                // Without plugin information the user gets an error message instead of a silent
                // return.
                TSUtils.TSMessageBox.Show(
                    sequenceContext.Engine,
                    TSUtils.MiscUtil.RString(sequenceContext.Engine, "IMPORT_EXPORT_TOOL", "VIEW_NO_PLUGIN"),
                    TSUtils.MiscUtil.RString(sequenceContext.Engine, "IMPORT_EXPORT_TOOL", "ERROR"),
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Return a PropertyLoaderPluginInformation object for a type of plugin.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="pluginsList"></param>
        /// <returns></returns>
        internal static PropertyLoaderPluginInformation GetPluginInformation(String id, IList<PluginModuleInformation> pluginsList)
        {
            // The search is linear over every module and each module's plugin list. The first Id
            // equal to id wins, so with duplicate ids the earliest module's entry is returned.
            foreach (PluginModuleInformation pluginModuleInformation in pluginsList)
            {
                foreach (PropertyLoaderPluginInformation propertyLoaderPluginInformation in pluginModuleInformation.PluginInformations)
                {
                    // String Equals is ordinal and case-sensitive, so "Excel" and "excel" are
                    // different ids.
                    if (propertyLoaderPluginInformation.Id.Equals(id))
                    {
                        return propertyLoaderPluginInformation;
                    }
                }
            }
            // Null means no plugin matched, which includes the case of an empty list.
            return null;
        }

        /// <summary>
        /// Gets the alias names defined in the alias file specified in our
        /// plugin-specific options.
        /// </summary>
        /// <returns></returns>
        internal static ValuePair[] GetAliasTableNames(SequenceContext sequenceContext, WndPropertyPanel window, PropertyObject sourceObject)
        {
            // always use the 'dll' to get the alias list.
            string nidbDll = sequenceContext.Engine.GetTestStandPath(TestStandPaths.TS_UserModulesDir) +
                "\\PropertyLoader\\AldeLor.dll";
            // Alias names are always read through AldeLor.dll in the user modules directory,
            // whichever plugin is selected. The alias file is taken from the evaluated source
            // location.
            string aliasFile = StringUtility.EvaluateString(sourceObject.GetValString("Options.CommonOptions.Source.Location", 0),
                sequenceContext);
            PluginSpecificHelper helper = new PluginSpecificHelper(nidbDll, aliasFile, sequenceContext.Engine);

            // A wait cursor is shown while the helper reads the names and is reset to the default
            // just before returning.
            window.Cursor = Cursors.WaitCursor;
            List<string> nameList = helper.GetNameList();
            int count = nameList.Count;
            // Slot 0 is reserved for the "do not use alias" choice with an empty value. A file
            // with the names A and B gives three entries: that choice, then (A, A) and (B, B).
            var aliasNames = new ValuePair[count + 1];
            aliasNames[0] = new ValuePair(
                TSUtils.MiscUtil.RString(sequenceContext.Engine, "IMPORT_EXPORT_TOOL", "DO_NOT_USE_ALIAS"),
                "");
            // i runs from 1 to count and reads nameList[i - 1], shifting each name one place past
            // the reserved slot.
            for (int i = 1; i <= count; i++)
            {
                aliasNames[i] = new ValuePair(nameList[i - 1], nameList[i - 1]);
            }
            window.Cursor = Cursors.Default;
            return aliasNames;
        }

        /// <summary>
        /// Adds combobox items to the unique step id expession test box.
        /// </summary>
        internal static void AddComboboxItemsForStepUniqueId(ExprTextBoxEx exprTextBox, SequenceContext sequenceContext)
        {
            // Inserting at positions 0, 1 and 2 puts these three expressions ahead of any existing
            // items, in this order.
            exprTextBox.ComboBoxItems.Insert(0, "Step.Name", TSUtils.MiscUtil.RString(sequenceContext.Engine, "IMPORT_EXPORT_TOOL", "STEP_NAME_COMBO_ITEM"), null);
            exprTextBox.ComboBoxItems.Insert(1, "Step.TS.Id", TSUtils.MiscUtil.RString(sequenceContext.Engine, "IMPORT_EXPORT_TOOL", "STEP_ID_COMBO_ITEM"), null);
            // The third item combines both values, so a step named Init shows as Init followed by
            // its id in parentheses.
            exprTextBox.ComboBoxItems.Insert(2, "Step.Name + \" (\" + Step.TS.Id + \")\"", TSUtils.MiscUtil.RString(sequenceContext.Engine, "IMPORT_EXPORT_TOOL", "STEP_NAME_ID_COMBO_ITEM"), null);
        }

        /// <summary>
        /// Update plugin specific object with default values.
        /// Should be called everytime a plugin is selected or unselected.
        /// </summary>
        internal static void UpdatePluginSpecificObject(PropertyObject sourceObject, SequenceContext sequenceContext, IPropertyLoaderPlugin plugin, Operation operation)
        {
            // The old plugin-specific options are removed first so values from a previously
            // selected plugin do not remain.
            sourceObject.DeleteSubProperty("Options.PluginSpecific", 0);
            PropertyLoaderContext context = new CPropertyLoaderContext(
                sequenceContext,
                true,
                sourceObject.GetPropertyObject("Options.CommonOptions", 0),
                operation);
            // The plugin supplies its default options for a context built from the current common
            // options.
            PropertyObject pluginSpecificPropertyObject = plugin.GetPluginSpecificOptions(context);
            // Renaming is needed because BrowseSource and ViewSource look the object up as
            // "Options.PluginSpecific".
            pluginSpecificPropertyObject.Name = "PluginSpecific";
            // PluginSpecific properties should be inserted before "CommonOptions" properties.
            sourceObject.InsertSubProperty("Options", 0, 1, pluginSpecificPropertyObject);
        }

        /// <summary>
        /// Runs four checks in a fixed order: plugin, source path, alias path and unique step id.
        /// Every check runs even after an earlier one fails, so all problems are reported together.
        /// </summary>
        internal static bool GetErrorStringForErrorProvider(SequenceContext sequenceContext, PropertyObject sourceObject, Operation operation, SequenceFile targetSequenceFile,
            out string completeErrorString)
        {
            bool containsErrors = false;
            String errorString = "";
            completeErrorString = string.Empty;

            if (PluginContainsError(sequenceContext.Engine, sourceObject, out errorString))
            {
                containsErrors = true;
                // Each message ends with a newline; for example, a missing plugin together with an
                // empty path gives two lines, with a trailing newline.
                completeErrorString += errorString + System.Environment.NewLine;
            }

            if (SourcePathContainsError(sequenceContext, sourceObject, operation, out errorString))
            {
                containsErrors = true;
                completeErrorString += errorString + System.Environment.NewLine;
            }

            if (AliasPathContainsError(sequenceContext, sourceObject, operation, out errorString))
            {
                containsErrors = true;
                completeErrorString += errorString + System.Environment.NewLine;
            }

            if (UniqueStepIdContainsError(sequenceContext, sourceObject, operation, targetSequenceFile, out errorString))
            {
                containsErrors = true;
                completeErrorString += errorString + System.Environment.NewLine;
            }
            // Returns true if any check failed; when it returns false, completeErrorString is
            // empty.
            return containsErrors;
        }

        private static bool PluginContainsError(Engine engine, PropertyObject sourceObject, out string errorString)
        {
            string pluginID = sourceObject.GetValString("PluginId", 0);
            // The plugin is looked up before the id is checked, so the lookup also runs for an
            // empty or placeholder id.
            IPropertyLoaderPlugin pluginObject = PluginModules.Instance.GetPropertyLoaderPluginForPluginId(pluginID);
            errorString = string.Empty;

            // The literal "Select Plugin" is treated like an empty id: both mean no plugin has
            // been chosen.
            if (pluginID.Equals("Select Plugin") || TSUtils.MiscUtil.IsEmpty(pluginID))
            {
                errorString = TSUtils.MiscUtil.RString(engine, "IMPORT_EXPORT_TOOL", "PLUGIN_NOT_SELECTED");
                return true;
            }
            else if (null == pluginObject)
            {
                // Here the id is set but no loaded module provides it, and the message is built
                // from the source object.
                errorString = PropertyLoaderHelper.GetErrorStringForPluginAbsent(engine, sourceObject);
                return true;
            }
            return false;
        }

        private static bool SourcePathContainsError(SequenceContext sequenceContext, PropertyObject sourceObject, Operation operation, out string errorString)
        {
            errorString = string.Empty;
            string sourcePath = sourceObject.GetValString("Options.CommonOptions.Source.Location", 0);
            sourcePath = StringUtility.EvaluateString(sourcePath, sequenceContext);

            // After evaluation, the path counts as empty if it is blank, whitespace only, or
            // exactly two double-quote characters.
            if (string.IsNullOrWhiteSpace(sourcePath) || sourcePath.Equals("\"\""))
            {
                // Only the wording differs by operation: export reports an empty destination, and
                // all other operations an empty source.
                if (operation != Operation.Export)
                {
                    errorString = TSUtils.MiscUtil.RString(sequenceContext.Engine, "IMPORT_EXPORT_TOOL", "SOURCE_PATH_EMPTY");
                }
                else
                {
                    errorString = TSUtils.MiscUtil.RString(sequenceContext.Engine, "IMPORT_EXPORT_TOOL", "DESTINATION_PATH_EMPTY");
                }
                return true;
            }
            else if (operation == Operation.Export)
            {
                var pluginID = sourceObject.GetValString("PluginId", 0);
                IPropertyLoaderPlugin pluginObject = PluginModules.Instance.GetPropertyLoaderPluginForPluginId(pluginID);
                if (null != pluginObject)
                {
                    var info = new CPropertyLoaderPluginInfo();
                    pluginObject.GetPluginInformation(info);
                    if (info.Type == SourceType.File)
                    {
                        // File.Exists tests the path as given; only when it fails is the engine's
                        // search used, and an error is reported only if both miss.
                        if (!File.Exists(sourcePath))
                        {
                            string absolutePath = null;
                            bool userCancelled = false;
                            bool found = sequenceContext.Engine.FindFile(sourcePath, out absolutePath, out userCancelled, FindFilePromptOptions.FFPO_DoNotPromptUserToBrowseIfFileIsMissing,
                                FindFileSearchListOptions.FFSLO_DoNotIncludeFileContainingSequence, false, sequenceContext.SequenceFile);
                            if (!found)
                            {
                                errorString = TSUtils.MiscUtil.RString(sequenceContext.Engine, "IMPORT_EXPORT_TOOL", "SOURCE_FILE_NOT_EXIST");
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        private static bool AliasPathContainsError(SequenceContext sequenceContext, PropertyObject sourceObject, Operation operation, out string errorString)
        {
            errorString = string.Empty;
            string aliasPath = sourceObject.GetValString("Options.CommonOptions.Source.AliasLocation", 0);
            aliasPath = StringUtility.EvaluateString(aliasPath, sequenceContext);

            // An empty alias path is accepted, since using an alias is optional.
            if (TSUtils.MiscUtil.IsEmpty(aliasPath))
            {
                return false; // default value
            }
            else if (operation == Operation.Export)
            {
                var pluginID = sourceObject.GetValString("PluginId", 0);
                IPropertyLoaderPlugin pluginObject = PluginModules.Instance.GetPropertyLoaderPluginForPluginId(pluginID);
                if (null != pluginObject)
                {
                    var info = new CPropertyLoaderPluginInfo();
                    pluginObject.GetPluginInformation(info);
                    if (info.Type == SourceType.File)
                    {
                        if (!File.Exists(aliasPath))
                        {
                            string absolutePath = null;
                            bool userCancelled = false;
                            bool found = sequenceContext.Engine.FindFile(aliasPath, out absolutePath, out userCancelled, FindFilePromptOptions.FFPO_DoNotPromptUserToBrowseIfFileIsMissing,
                                FindFileSearchListOptions.FFSLO_DoNotIncludeFileContainingSequence, false, sequenceContext.SequenceFile);
                            if (!found)
                            {
                                errorString = TSUtils.MiscUtil.RString(sequenceContext.Engine, "IMPORT_EXPORT_TOOL", "ALIAS_FILE_NOT_EXIST");
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        private static bool UniqueStepIdContainsError(SequenceContext sequenceContext, PropertyObject sourceObject, Operation operation, SequenceFile targetSequenceFile,
            out string errorString)
        {
            errorString = string.Empty;
            var uniqueId = sourceObject.GetValString("Options.CommonOptions.StepUniqueIdLookup", 0);
            // The lookup expression is evaluated first, so the validator receives the resulting
            // text.
            uniqueId = StringUtility.EvaluateString(uniqueId, sequenceContext);
            // The context is built field by field: both locations are the raw unevaluated strings,
            // no options object is set, and it is marked as used from the tool.
            CPropertyLoaderContext context = new CPropertyLoaderContext();
            context.SequenceContext = sequenceContext;
            context.SourceLocation = sourceObject.GetValString("Options.CommonOptions.Source.Location", 0);
            context.AliasLocation = sourceObject.GetValString("Options.CommonOptions.Source.AliasLocation", 0);
            context.Operation = operation;
            context.TargetSequenceFile = targetSequenceFile;
            context.Options = null;
            context.IsUsingTool = true;
            var pluginId = sourceObject.GetValString("PluginId", 0);
            // The plugin's override options may change what counts as a valid unique id, so they
            // are passed to the validator.
            PropertyLoaderOverrideOption overrideOptions = PropertyLoaderOverrideOptionsManager.GetOverrideOptionsForPluginId(pluginId, context, sequenceContext);
            if (!PropertyLoaderMiscUtil.IsUniqueStepIdValid(uniqueId, sequenceContext.Engine, overrideOptions))
            {
                // The message is formatted with "Step.Name" as its argument.
                errorString = TSUtils.MiscUtil.RStringFormat(sequenceContext.Engine, "PROPERTY_LOADER_STEP_TYPE", "INVALID_UNIQUE_ID", "Step.Name");
                return true;
            }
            return false;
        }

        internal static string GetErrorStringToDisplayInErrorProvider(string errorDescription, Engine engine)
        {
            var message = new StringBuilder();
            // Only '\n' is counted, so each "\r\n" line ending counts once.
            int newLineCount = errorDescription.Count(x => x == '\n');
            // Text with ten or fewer newlines, which is up to eleven lines, is kept whole. Fifteen
            // lines have fourteen newlines, so they are cut to the first ten non-empty pieces
            // followed by "...".
            if (newLineCount > 10)
            {
                char[] delim = new char[] { '\n' };
                // Splitting into at most 11 pieces leaves the whole remainder in the eleventh
                // piece, which the loop never reads. Empty pieces are removed, so blank lines do
                // not use up the ten kept lines.
                var errorDescriptionSplit = errorDescription.Split(delim, 11, StringSplitOptions.RemoveEmptyEntries);
                for (var i = 0; i < 10 && i < errorDescriptionSplit.Length; i++)
                {
                    // Each kept piece is ended with "\n"; any '\r' before a split point stays in
                    // its piece.
                    message.Append(errorDescriptionSplit[i] + "\n");
                }
                message.Append("..." + System.Environment.NewLine);
            }
            else
            {
                message.Append(errorDescription);
                message.Append(System.Environment.NewLine);
            }
            var copyString = TSUtils.MiscUtil.RString(engine, "PROPERTY_LOADER_STEP_TYPE", "ERROR_PROVIDER_COPY_MESSAGE");
            // Two line breaks separate the message from the localized copy hint, which always
            // comes last, even for short messages.
            message.Append(System.Environment.NewLine + System.Environment.NewLine + copyString);
            return message.ToString();
        }
    }
}
