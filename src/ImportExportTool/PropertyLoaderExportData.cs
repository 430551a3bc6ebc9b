/*
 * Backs the rows of a property-panel tree that edits a property loader's export settings. A root
 * row wraps the settings object and has four child rows: output format, destination location,
 * alias location and step unique id lookup. Each row pairs one TestStand property with a row kind,
 * and every override branches on that kind to supply labels, values, editors, icons and enabled
 * state. Edits come in through SetStringValue or SetObjectValue. They write the property and then
 * raise static events so other panes can react to a plugin change, a changed step id or a needed
 * validation refresh. Child rows reach the settings root through Parent chains: one level up from
 * Format, and four levels up from the location properties under Options.CommonOptions.Source.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using DragonNet;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.PropertyLoaderUI;
using NationalInstruments.TestStand.TSDotNetControls;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    /// <summary>
    /// One instance per tree row; the row kind fixed at construction decides how each Data override
    /// behaves.
    /// </summary>
    internal class PropertyLoaderExportData : Data
    {
        /// <summary>
        /// The TestStand property this row shows and edits. For the root it is the settings object;
        /// for a child it is the sub-property picked in CreateChildData.
        /// </summary>
        private PropertyObject mPropertyObject;
        /// <summary>
        /// Settings root that holds PluginId and Options; children get the root row's
        /// mPropertyObject here, so PluginId lookups through this field read the root.
        /// </summary>
        private PropertyObject mParentObject;
        /// <summary>
        /// Panel that is invalidated and refreshed after every edit and button event so icons,
        /// tooltips and enabled states are redrawn.
        /// </summary>
        private WndPropertyPanel mParentWindow;

        /// <summary>
        /// Row kind; tested in every override to choose labels, editors, images and enable rules.
        /// </summary>
        private PropertyLoaderExportDataType mDataType;
        private SequenceContext mSequenceContext;
        private SequenceFile mSelectedSequenceFile;
        /// <summary>
        /// Static, so every row shares one list: each constructor overwrites it, and several
        /// methods load it from EntryPointsForStepSettingsPane when it is still null.
        /// </summary>
        private static IList<PluginModuleInformation> mPluginsList;

        /// <summary>
        /// Static event, so subscribers hear from every row; the bool argument is true when the
        /// format changes and false when a location changes.
        /// </summary>
        public static event PluginChangedExport ExportPluginChanged;
        /// <summary>
        /// Raised after value edits and browse actions so listeners can re-check the settings and
        /// refresh error markers.
        /// </summary>
        public static event SetExportErrorProvider UpdateErrorProvider;
        /// <summary>
        /// Carries the new step id text, either typed by the user or supplied by a plugin's
        /// override options.
        /// </summary>
        public static event SetExportStepId StepIdChanged;

        /// <summary>
        /// Stores the arguments as given; pluginsList also replaces the shared static list, even
        /// when it is null.
        /// </summary>
        internal PropertyLoaderExportData(WndPropertyPanel wnd, PropertyObject propertyObject, PropertyObject parentObject,
            SequenceContext sequenceContext, PropertyLoaderExportDataType type, SequenceFile selectedSequenceFile, IList<PluginModuleInformation> pluginsList)
        {
            mParentWindow = wnd;
            mPropertyObject = propertyObject;
            mParentObject = parentObject;
            mDataType = type;
            mSequenceContext = sequenceContext;
            mSelectedSequenceFile = selectedSequenceFile;
            mPluginsList = pluginsList;
        }

        /// <summary>
        /// Only the root row has children, always exactly four; every other row kind is a leaf.
        /// </summary>
        public override int GetNumChildren()
        {
            if (mDataType == PropertyLoaderExportDataType.PropertyLoaderObject)
                return (4);
            return (0);
        }

        /// <summary>
        /// Maps child index to row kind: 0 is Format, 1 is Source.Location, 2 is
        /// Source.AliasLocation, and any other index is StepUniqueIdLookup. Each child gets this
        /// row's property as its parent object, so the call only makes sense on the root row.
        /// </summary>
        public override Data CreateChildData(int num)
        {
            if (num == 0)
                return new PropertyLoaderExportData(mParentWindow, mPropertyObject.GetPropertyObject("Format", 0), mPropertyObject, mSequenceContext, PropertyLoaderExportDataType.PluginFormat, mSelectedSequenceFile, mPluginsList);
            else if (num == 1)
                return new PropertyLoaderExportData(mParentWindow, mPropertyObject.GetPropertyObject("Options.CommonOptions.Source.Location", 0), mPropertyObject, mSequenceContext, PropertyLoaderExportDataType.SourcePath, mSelectedSequenceFile, mPluginsList);
            else if (num == 2)
                return new PropertyLoaderExportData(mParentWindow, mPropertyObject.GetPropertyObject("Options.CommonOptions.Source.AliasLocation", 0), mPropertyObject, mSequenceContext, PropertyLoaderExportDataType.AliasPath, mSelectedSequenceFile, mPluginsList);
            else
                return new PropertyLoaderExportData(mParentWindow, mPropertyObject.GetPropertyObject("Options.CommonOptions.StepUniqueIdLookup", 0), mPropertyObject, mSequenceContext, PropertyLoaderExportDataType.StepUniqueId, mSelectedSequenceFile, mPluginsList);
        }

        /// <summary>
        /// Column 0 shows a localized label for the row kind; other columns return a button tooltip
        /// when a button is asked about, otherwise the row's displayed value.
        /// </summary>
        public override string GetStringValue(TIWValueArgs args)
        {
            if (args.columnId == 0)
            {
                switch (mDataType)
                {
                    case PropertyLoaderExportDataType.PluginFormat:
                        return MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "SOURCE_FORMAT_EXPORT");
                    case PropertyLoaderExportDataType.SourcePath:
                        return MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "SOURCE_PATH_EXPORT");
                    case PropertyLoaderExportDataType.AliasPath:
                        return MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "ALIAS_PATH");
                    case PropertyLoaderExportDataType.StepUniqueId:
                        return MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "UNIQUE_ID");
                    default:
                        return (string.Empty);
                }
            }
            else
            {
                // Tooltips exist for the browse and view buttons of the destination row and the
                // browse button of the alias row; other controls fall through to the value.
                if (args.ControlID == ElementId.SourcePathBrowse && mDataType == PropertyLoaderExportDataType.SourcePath)
                    return MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "BROWSE_DESTINATION_TOOL_TIP");

                if (args.ControlID == ElementId.SourcePathView && mDataType == PropertyLoaderExportDataType.SourcePath)
                    return MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "VIEW_DESTINATION_TOOL_TIP");

                if (args.ControlID == ElementId.SourcePathBrowse && mDataType == PropertyLoaderExportDataType.AliasPath)
                    return MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "BROWSE_DESTINATION_TOOL_TIP");

                // Format row: mPropertyObject.Parent is the settings root, where PluginId lives.
                if (mDataType == PropertyLoaderExportDataType.PluginFormat)
                {
                    var pluginId = mPropertyObject.Parent.GetValString("PluginId", 0);
                    var pluginManager = PluginModules.Instance;
                    // Shows the raw plugin id only when it is non-empty and no registered plugin
                    // has it, e.g. a stored id that no installed module provides; otherwise shows
                    // the stored format description.
                    if (!(MiscUtil.IsEmpty(pluginId) || pluginManager.GetPropertyLoaderPluginForPluginId(pluginId) != null))
                        return pluginId;
                    return mPropertyObject.GetValString("", 0);
                }

                if (mDataType == PropertyLoaderExportDataType.StepUniqueId)
                    return mPropertyObject.GetValString("", 0);

                // Location values are stored escaped, so they are evaluated against the sequence
                // context before display; StringUtility.EscapeString in SetStringValue is the
                // reverse step.
                if (mDataType == PropertyLoaderExportDataType.AliasPath || mDataType == PropertyLoaderExportDataType.SourcePath)
                    return StringUtility.EvaluateString(mPropertyObject.GetValString("", 0), mSequenceContext);
                return (string.Empty);
            }
        }

        /// <summary>
        /// Numeric access treats the property as a boolean, so the result is 0 or 1.
        /// </summary>
        public override long GetNumericValue(TIWValueArgs args)
        {
            return Convert.ToInt64(mPropertyObject.GetValBoolean("", 0));
        }

        /// <summary>
        /// Any nonzero value, such as 2 or -1, is stored as true; the method reports success in
        /// every case.
        /// </summary>
        public override bool SetNumericValue(TIWValueArgs args, long dwValue)
        {
            var bVal = (dwValue != 0);
            mPropertyObject.SetValBoolean("", 0, bVal);
            return true;
        }

        /// <summary>
        /// Format row path: find the plugin whose description matches str, apply its settings,
        /// notify listeners, rebuild the destination path from the plugin's extension and source
        /// type, and store the PluginId. Then the text itself is stored for every row kind and the
        /// matching events fire.
        /// </summary>
        public override bool SetStringValue(TIWValueArgs args, string str)
        {
            if (mDataType == PropertyLoaderExportDataType.PluginFormat)
            {
                String pluginId = String.Empty;
                String pluginExtension = String.Empty;
                // The new plugin's source type and the old one both start as File, so an unmatched
                // description or an unknown current id reaches GetDestinationPath as File.
                PropertySelectorSourceType propertySelectorSourceType = PropertySelectorSourceType.File;
                PropertySelectorSourceType currentPropertySelectorSourceType = PropertySelectorSourceType.File;
                bool pluginFound = false;
                bool pluginSettingsApplied = false;

                // Lazy load for the shared list, needed because construction may have passed null.
                if (null == mPluginsList)
                    mPluginsList = EntryPointsForStepSettingsPane.GetPluginsInformation(mSequenceContext, false);

                // Read before anything is changed so the old plugin's source type can be found in
                // the loop below.
                var currentPluginId = mPropertyObject.Parent.GetValString("PluginId", 0);
                // One pass over every plugin entry finds both the current plugin (to learn its old
                // source type) and the newly chosen one (by description).
                foreach (var pluginModule in mPluginsList)
                {
                    //Iterate through all the plugins in the module
                    foreach (var pluginInformation in pluginModule.PluginInformations)
                    {
                        if (pluginInformation.Id.Equals(currentPluginId))
                        {
                            pluginFound = true;
                            currentPropertySelectorSourceType = pluginInformation.Type;
                        }
                        // If several entries share a description, each one applies its settings in
                        // turn and the last match wins.
                        if (pluginInformation.FormatDescription.Equals(str))
                        {
                            pluginId = pluginInformation.Id;
                            pluginExtension = pluginInformation.Extension;
                            // A null extension becomes empty so GetDestinationPath always receives
                            // a string.
                            if (pluginExtension == null)
                                pluginExtension = "";
                            propertySelectorSourceType = pluginInformation.Type;
                            var plugin = PluginModules.Instance.GetPropertyLoaderPluginForPluginId(pluginId);
                            // Order matters: the plugin-specific options are rebuilt and
                            // PluginName is set to the module file name before the override
                            // options may replace the step id and source location.
                            ImportExportUtil.UpdatePluginSpecificObject(mPropertyObject.Parent, mSequenceContext, plugin, Operation.Export);
                            mPropertyObject.Parent.SetValString("PluginName", 0, System.IO.Path.GetFileName(pluginModule.PluginPath));
                            pluginSettingsApplied = true;
                            SetPropertyObjectBasedOnPluginOption(pluginId);
                        }
                        // This break only leaves the inner loop; the outer loop still visits the
                        // remaining modules.
                        if (pluginFound & pluginSettingsApplied)
                            break;
                    }
                }

                // pluginId is empty here when no description matched, and listeners receive the
                // PluginSpecific options as they are after the update above.
                if (ExportPluginChanged != null)
                    ExportPluginChanged(this, new PluginChangedEventArgs(pluginId, mPropertyObject.Parent.GetPropertyObject("Options.PluginSpecific", 0), true));

                // Read after SetPropertyObjectBasedOnPluginOption, so a location supplied by the
                // plugin's override options is the one that gets adjusted.
                String source = mPropertyObject.Parent.GetPropertyObject("Options.CommonOptions.Source.Location", 0).GetValString("", 0);
                // The destination is rebuilt from the current location, the new extension and both
                // source types, so listing the old type lets it handle a change such as file to
                // database.
                var destinationPath = PropertyLoaderMiscUtil.GetDestinationPath(mSequenceContext.Engine, source, pluginExtension, propertySelectorSourceType, currentPropertySelectorSourceType);
                mPropertyObject.Parent.GetPropertyObject("Options.CommonOptions.Source.Location", 0).SetValString("", 0, destinationPath);

                // PluginId changes only on a match; for an unmatched description the old id stays,
                // though the text is still written to Format below.
                if (!MiscUtil.IsEmpty(pluginId))
                {
                    mPropertyObject.Parent.SetValString("PluginId", 0, pluginId);
                }
            }

            // Location text is escaped before storage to pair with the evaluation in
            // GetStringValue; format and step id text are stored verbatim.
            if (mDataType == PropertyLoaderExportDataType.AliasPath || mDataType == PropertyLoaderExportDataType.SourcePath)
            {
                mPropertyObject.SetValString("", 0, StringUtility.EscapeString(str));
            }
            else
                mPropertyObject.SetValString("", 0, str);

            // Every child row kind asks for a validation refresh; the root row does not.
            if (mDataType == PropertyLoaderExportDataType.PluginFormat || mDataType == PropertyLoaderExportDataType.SourcePath ||
                mDataType == PropertyLoaderExportDataType.AliasPath || mDataType == PropertyLoaderExportDataType.StepUniqueId)
            {
                if (UpdateErrorProvider != null)
                    UpdateErrorProvider(this, new EventArgs());
            }
            // A new destination can affect plugin-specific options, so listeners are told again,
            // with false marking a location change. Four Parent steps lead from Source.Location to
            // the settings root.
            if (mDataType == PropertyLoaderExportDataType.SourcePath)
            {
                var pluginId = mPropertyObject.Parent.Parent.Parent.Parent.GetValString("PluginId", 0);
                var pluginOptions = mPropertyObject.Parent.Parent.Parent.Parent.GetPropertyObject("Options.PluginSpecific", 0);
                if (ExportPluginChanged != null)
                    ExportPluginChanged(this, new PluginChangedEventArgs(pluginId, pluginOptions, false));
            }
            // Forwards the raw text, not the evaluated value, as the selected step id.
            if (mDataType == PropertyLoaderExportDataType.StepUniqueId)
            {
                if (StepIdChanged != null)
                    StepIdChanged(this, new SelectedStepId(str));
            }
            mParentWindow.Invalidate();
            mParentWindow.Refresh();
            return true;
        }

        /// <summary>
        /// Combo items are built with the format description as their value, so ToString hands
        /// SetStringValue the description it matches on.
        /// </summary>
        public override bool SetObjectValue(TIWValueArgs args, object itemData)
        {
            return SetStringValue(args, itemData.ToString());
        }

        /// <summary>
        /// Column 0 gets a plain text window with its own editor arguments; value columns get an
        /// editor chosen by row kind.
        /// </summary>
        public override InputWindow CreateInputWindow(TIWCreate createStruct)
        {
            if (createStruct.ColumnID == 0)
                return new TextInputWindow(createStruct, new TIWEditorArgs(true, false));

            switch (mDataType)
            {
                // The drop list lists only modules marked as plugins without load errors, and
                // within them only entries whose override options report SupportsExport.
                case PropertyLoaderExportDataType.PluginFormat:
                    if (null == mPluginsList)
                        mPluginsList = EntryPointsForStepSettingsPane.GetPluginsInformation(mSequenceContext, false);
                    List<ValuePair> dropListValues = new List<ValuePair>();
                    foreach (var pluginModule in mPluginsList)
                    {
                        if (pluginModule.IsPlugin && !pluginModule.PluginContainError)
                        {
                            foreach (var pluginInformation in pluginModule.PluginInformations)
                            {
                                // A fresh context is built per entry because override options are
                                // looked up per plugin id against the current common options.
                                var context = new CPropertyLoaderContext(mSequenceContext, true, mPropertyObject.Parent.
                                    GetPropertyObject("Options.CommonOptions", 0), Operation.Export);
                                COverrideOptions overrideOptions = OverrideOptionsManager.GetOverrideOptionsForPluginId(pluginInformation.Id, context);
                                if (overrideOptions != null && overrideOptions.SupportsExport)
                                {
                                    dropListValues.Add(new ValuePair(pluginInformation.FormatDescription, pluginInformation.FormatDescription));
                                }
                            }
                        }
                    }
                    // MessageItem uses the same element arguments for this row kind, so the
                    // created window and the shared sink stay paired.
                    return new VariableComboBoxInputWindowEx(createStruct, new TIWDropListArgs(dropListValues.ToArray()), new TIWElementArgs(1, 1, 0));
                case PropertyLoaderExportDataType.SourcePath:
                    return new VariableTextInputWindowEx(createStruct, new TIWEditorArgs(false, false), new TIWElementArgs(0, 1, 2));
                case PropertyLoaderExportDataType.StepUniqueId:
                    // Step id is edited as a plain-text expression combo whose items come from
                    // ImportExportUtil.AddComboboxItemsForStepUniqueId.
                    var uniqueIdExpEditor = new VariableExpressionTextInputWindowEx(createStruct, new TIWExpressionEditArgs(mSequenceContext.AsPropertyObject(), ExpressionEditStyles.ExpressionEditStyle_EditCombo, false, false), new TIWElementArgs(0, 1, 0));
                    var uniqueIdExprTextBox = uniqueIdExpEditor.ActiveControl as ExprTextBoxEx;
                    uniqueIdExprTextBox.TextType = TextTypes.TextTypePlain;
                    ImportExportUtil.AddComboboxItemsForStepUniqueId(uniqueIdExprTextBox, mSequenceContext);
                    return uniqueIdExpEditor;
                case PropertyLoaderExportDataType.AliasPath:
                    // The editor depends on the selected plugin: file plugins get a text window
                    // with a button element, database plugins an expression combo of alias table
                    // names, and an unknown plugin a plain text window.
                    var pluginId = mParentObject.GetValString("PluginId", 0);
                    var pluginInfo = ImportExportUtil.GetPluginInformation(pluginId, mPluginsList);
                    if (null != pluginInfo && pluginInfo.Type == PropertySelectorSourceType.File)
                        return new VariableTextInputWindowEx(createStruct, new TIWEditorArgs(false, false), new TIWElementArgs(0, 1, 1));
                    else if (null != pluginInfo && pluginInfo.Type == PropertySelectorSourceType.Database)
                    {
                        var aliasLocationExpEditor = new VariableExpressionTextInputWindowEx(createStruct, new TIWExpressionEditArgs(mSequenceContext.AsPropertyObject(), ExpressionEditStyles.ExpressionEditStyle_EditCombo, false, false), new TIWElementArgs(0, 1, 0));
                        var aliasLocationExprTextBox = aliasLocationExpEditor.ActiveControl as ExprTextBoxEx;
                        aliasLocationExprTextBox.TextType = TextTypes.TextTypePlain;
                        var aliasTableNames = ImportExportUtil.GetAliasTableNames(mSequenceContext, mParentWindow, mParentObject);
                        // Each alias table entry adds an item in order, built from its Value text
                        // and its Name.
                        for (var ii = 0; ii < aliasTableNames.Length; ii++)
                            aliasLocationExprTextBox.ComboBoxItems.Insert(ii, ((aliasTableNames[ii].Value).ToString()), aliasTableNames[ii].Name, null);
                        return aliasLocationExpEditor;
                    }
                    return new TextInputWindow(createStruct, new TIWEditorArgs(false, false));
            }
            // Reached by the root row and any row kind not handled above.
            return (new TextInputWindow(createStruct, new TIWEditorArgs(false, false)));
        }

        /// <summary>
        /// Applies a plugin's fixed defaults after it is chosen: a non-empty override step id is
        /// written and announced through StepIdChanged, and a non-empty override source location is
        /// escaped and written. A blank id or missing override options leaves everything unchanged.
        /// </summary>
        private void SetPropertyObjectBasedOnPluginOption(string pluginId)
        {
            if (!string.IsNullOrWhiteSpace(pluginId))
            {
                var context = new CPropertyLoaderContext(mSequenceContext, true,
                                    mParentObject.GetPropertyObject("Options.CommonOptions", 0), Operation.Export);
                COverrideOptions overrideOptions = null;
                overrideOptions = OverrideOptionsManager.GetOverrideOptionsForPluginId(pluginId, context);

                if (null != overrideOptions)
                {
                    // For the format row this Parent is the settings root, the same object
                    // mParentObject points to.
                    PropertyObject sourceObject = mPropertyObject.Parent;

                    if (!String.IsNullOrEmpty(overrideOptions.StepUniqueId))
                    {
                        sourceObject.SetValString("Options.CommonOptions.StepUniqueIdLookup", 0, overrideOptions.StepUniqueId);
                        if (StepIdChanged != null)
                            StepIdChanged(this, new SelectedStepId(overrideOptions.StepUniqueId));
                    }
                    if (!String.IsNullOrEmpty(overrideOptions.SourceLocation))
                    {
                        // The location is escaped with the engine's utility so that the later
                        // evaluation in GetStringValue shows the plugin's text as is.
                        var escapedStr = mSequenceContext.Engine.Utility.Escape(overrideOptions.SourceLocation, 1);
                        sourceObject.SetValString("Options.CommonOptions.Source.Location", 0, escapedStr);
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on button presses, but the panel is repainted for every event received.
        /// </summary>
        public override void InputWindowEvent(TIWEvent iwEvent)
        {
            if (iwEvent.Event == EventType.ButtonPressed)
            {
                // View button on the destination row opens the source via
                // ImportExportUtil.ViewSource, with plugin info looked up from the root's
                // PluginId.
                if (iwEvent.ControlID == ElementId.SourcePathView && mDataType == PropertyLoaderExportDataType.SourcePath)
                {
                    var pluginId = mPropertyObject.Parent.Parent.Parent.Parent.GetValString("PluginId", 0);
                    var pluginInfo = ImportExportUtil.GetPluginInformation(pluginId, mPluginsList);
                    ImportExportUtil.ViewSource(mSequenceContext, pluginInfo, mParentObject, mPropertyObject, pluginId, Operation.Export);
                }
                if (iwEvent.ControlID == ElementId.SourcePathBrowse)
                {
                    if (mDataType == PropertyLoaderExportDataType.SourcePath)
                    {
                        var pluginId = mPropertyObject.Parent.Parent.Parent.Parent.GetValString("PluginId", 0);
                        var pluginInfo = ImportExportUtil.GetPluginInformation(pluginId, mPluginsList);
                        // Browse may change the location, so listeners are told about plugin
                        // options and validation afterwards.
                        ImportExportUtil.BrowseSource(mSequenceContext, pluginInfo, mParentObject, mPropertyObject, pluginId, Operation.Export);

                        var pluginOptions = mPropertyObject.Parent.Parent.Parent.Parent.GetPropertyObject("Options.PluginSpecific", 0);
                        if (ExportPluginChanged != null)
                            ExportPluginChanged(this, new PluginChangedEventArgs(pluginId, pluginOptions, false));
                        if (UpdateErrorProvider != null)
                            UpdateErrorProvider(this, new EventArgs());
                    }

                    // Alias browse opens a file dialog only for file-type plugins; for database
                    // plugins nothing is written but validation is still refreshed, and for an
                    // unknown plugin nothing happens.
                    if (mDataType == PropertyLoaderExportDataType.AliasPath)
                    {
                        var pluginId = mPropertyObject.Parent.Parent.Parent.Parent.GetValString("PluginId", 0);
                        var pluginInfo = ImportExportUtil.GetPluginInformation(pluginId, mPluginsList);
                        if (null != pluginInfo)
                        {
                            if (pluginInfo.Type == PropertySelectorSourceType.File)
                            {
                                string[] selectedPaths, absolutePaths;
                                Object filterIndex = Type.Missing;
                                Object sequenceFile = Type.Missing;
                                Object filterDescription = Type.Missing;
                                Int32 dialogOptions = 131;
                                int win32Flags = 4;
                                var initialDirectory = "";

                                var supportedFormats = String.Empty;
                                // Filter pairs are description|pattern: alias files with the .pla
                                // extension first, then all files.
                                supportedFormats += "Alias Files (*.pla) |*.pla|" + "All files (*.*)|*.*" + "||";

                                // The numeric dialog and flag values are passed through unchanged
                                // to the engine's dialog.
                                bool ret = mSequenceContext.Engine.DisplayFileDialog("", "", initialDirectory,
                                                                                     out selectedPaths,
                                                                                     out absolutePaths,
                                                                                     dialogOptions, "", win32Flags,
                                                                                     supportedFormats,
                                                                                     sequenceFile, ref filterIndex,
                                                                                     ref filterDescription);
                                if (ret)
                                {
                                    // Only the first selected path is used, and it is escaped like
                                    // a typed location.
                                    string path = selectedPaths[0];
                                    mPropertyObject.SetValString("", 0, StringUtility.EscapeString(path));
                                }
                            }

                            if (UpdateErrorProvider != null)
                                UpdateErrorProvider(this, new EventArgs());
                        }
                    }
                }
            }
            mParentWindow.Invalidate();
            mParentWindow.Refresh();
        }

        /// <summary>
        /// Routes messages to the shared sink of the same window type CreateInputWindow builds for
        /// this row kind and column, so the two methods must choose alike.
        /// </summary>
        public override void MessageItem(ref TIWMsg msg)
        {
            if (msg.ColumnID == 0)
            {
                var prototypeWindow = TextInputWindow.GetSink();
                prototypeWindow.Message(ref msg);
            }
            else
            {
                switch (mDataType)
                {
                    case PropertyLoaderExportDataType.PluginFormat:
                        var window = VariableComboBoxInputWindow.GetSink();
                        window.Message(ref msg, new TIWElementArgs(1, 1, 0));
                        break;
                    case PropertyLoaderExportDataType.SourcePath:
                        VariableTextInputWindow.GetSink().Message(ref msg, new TIWElementArgs(0, 1, 2));
                        break;
                    case PropertyLoaderExportDataType.StepUniqueId:
                        VariableExpressionTextInputWindow.GetSink().Message(ref msg, new TIWElementArgs(0, 1, 0));
                        break;
                    case PropertyLoaderExportDataType.AliasPath:
                        // Same plugin-type choice as in CreateInputWindow: file, database, or
                        // plain text when the plugin is unknown.
                        var pluginId = mParentObject.GetValString("PluginId", 0);
                        var pluginInfo = ImportExportUtil.GetPluginInformation(pluginId, mPluginsList);
                        if (null != pluginInfo && pluginInfo.Type == PropertySelectorSourceType.File)
                            VariableTextInputWindow.GetSink().Message(ref msg, new TIWElementArgs(0, 1, 1));
                        else if (null != pluginInfo && pluginInfo.Type == PropertySelectorSourceType.Database)
                            VariableExpressionTextInputWindow.GetSink().Message(ref msg, new TIWElementArgs(0, 1, 0));
                        else
                            TextInputWindow.GetSink().Message(ref msg);
                        break;
                    default:
                        TextInputWindow.GetSink().Message(ref msg);
                        break;
                }
            }
        }

        /// <summary>
        /// Supplies button icons for location rows and the plugin icon for the format row; the
        /// format branch returns early, while the other branches can both run for one call.
        /// </summary>
        public override void GetImages(TIWImageArgs args)
        {
            if (args.ControlID == ElementId.SourcePathView && mDataType == PropertyLoaderExportDataType.SourcePath)
            {
                if (null == mPluginsList)
                    mPluginsList = EntryPointsForStepSettingsPane.GetPluginsInformation(mSequenceContext, false);

                var pluginId = mPropertyObject.Parent.Parent.Parent.Parent.GetValString("PluginId", 0);
                // The text "Select Plugin" is treated the same as an empty id and shows the
                // no-plugin icon.
                if (MiscUtil.IsEmpty(pluginId) || pluginId.Equals("Select Plugin"))
                {
                    args.ImageList = TSImages.ImageList;
                    args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("PropertyLoader\\NoPluginSelected.ico"));
                }
                else
                {
                    var pluginInfo = ImportExportUtil.GetPluginInformation(pluginId, mPluginsList);
                    if (null != pluginInfo)
                    {
                        args.ImageList = TSImages.ImageList;
                        // A known plugin that is neither file nor database gets the shared image
                        // list but no index.
                        if (pluginInfo.Type == PropertySelectorSourceType.File)
                            args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("ni_file.ico"));
                        else if (pluginInfo.Type == PropertySelectorSourceType.Database)
                            args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("PropertyLoader\\ViewDatabase.ico"));
                    }
                    else
                    {
                        args.ImageList = TSImages.ImageList;
                        args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("PropertyLoader\\NoPluginSelected.ico"));
                    }
                }
            }
            // Format row: draws the selected plugin's own icon file when it exists, otherwise the
            // no-plugin icon when the id is empty or unknown.
            if (mDataType == PropertyLoaderExportDataType.PluginFormat)
            {
                if (null == mPluginsList)
                    mPluginsList = EntryPointsForStepSettingsPane.GetPluginsInformation(mSequenceContext, false);
                var selectedPluginId = mPropertyObject.Parent.GetValString("PluginId", 0);
                if (MiscUtil.IsEmpty(selectedPluginId) || selectedPluginId.Equals("Select Plugin"))
                {
                    args.ImageList = TSImages.ImageList;
                    args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("PropertyLoader\\NoPluginSelected.ico"));
                    return;
                }
                var selectedPluginInformation = ImportExportUtil.GetPluginInformation(selectedPluginId, mPluginsList);
                if (null != selectedPluginInformation)
                {
                    args.ImageList = new ImageList();
                    // Icons are looked up in an Icons folder under the directory GetTestStandPath
                    // returns for this path kind, plus the plugin's IconName.
                    var iconPath = mSequenceContext.Engine.GetTestStandPath((TestStandPaths)8) + "\\Icons\\";
                    iconPath = iconPath + selectedPluginInformation.IconName;
                    // If the icon file is missing, args keeps a new empty list with no index and
                    // control falls through to the browse check below.
                    if (File.Exists(iconPath))
                    {
                        args.ImageList = new ImageList();
                        args.ImageList.Images.Add(Image.FromFile(iconPath));
                        args.ImageIndices.Add(0);
                        return;
                    }
                }
                else
                {
                    args.ImageList = TSImages.ImageList;
                    args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("PropertyLoader\\NoPluginSelected.ico"));
                    return;
                }
            }

            // Browse button icon: file plugins get the browse icon; for non-file plugins the alias
            // row shows the no-plugin icon and the destination row the database icon.
            if (args.ControlID == ElementId.SourcePathBrowse)
            {
                if (mDataType == PropertyLoaderExportDataType.SourcePath || mDataType == PropertyLoaderExportDataType.AliasPath)
                {
                    if (null == mPluginsList)
                        mPluginsList = EntryPointsForStepSettingsPane.GetPluginsInformation(mSequenceContext, false);

                    var pluginId = mPropertyObject.Parent.Parent.Parent.Parent.GetValString("PluginId", 0);
                    if (MiscUtil.IsEmpty(pluginId) || pluginId.Equals("Select Plugin"))
                    {
                        args.ImageList = TSImages.ImageList;
                        args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("PropertyLoader\\NoPluginSelected.ico"));
                        return;
                    }

                    var pluginInfo = ImportExportUtil.GetPluginInformation(pluginId, mPluginsList);
                    if (null != pluginInfo)
                    {
                        args.ImageList = TSImages.ImageList;
                        if (pluginInfo.Type == PropertySelectorSourceType.File)
                            args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("NI_SequenceEditor\\StepSettings\\ni_Browse.ico"));
                        else if (mDataType == PropertyLoaderExportDataType.AliasPath)
                            args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("PropertyLoader\\NoPluginSelected.ico"));
                        else
                            args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("PropertyLoader\\ViewDatabase.ico"));
                    }
                    else
                    {
                        args.ImageList = TSImages.ImageList;
                        args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("PropertyLoader\\NoPluginSelected.ico"));
                    }
                }
            }
        }

        /// <summary>
        /// Only the destination row's browse and view buttons can be disabled; every other control
        /// and row is enabled.
        /// </summary>
        public override bool GetEnabled(TIWEnabledAttributes args)
        {
            if (mDataType == PropertyLoaderExportDataType.SourcePath)
            {
                if (args.ControlID == ElementId.SourcePathBrowse || args.ControlID == ElementId.SourcePathView)
                {
                    // Both buttons need a non-blank plugin id that maps to known plugin info.
                    var pluginId = mParentObject.GetValString("PluginId", 0);
                    if (string.IsNullOrWhiteSpace(pluginId))
                        return false;

                    var pluginInfo = ImportExportUtil.GetPluginInformation(pluginId, mPluginsList);
                    if (null == pluginInfo)
                        return false;

                    if (args.ControlID == ElementId.SourcePathView)
                    {
                        var sourcePath = mParentObject.GetValString("Options.CommonOptions.Source.Location", 0);
                        try
                        {
                            // source path can be an expression, guard in a try/catch
                            // evaluate that expression here so a non empty source path is available for plugin model based sources
                            var source = mSequenceContext.AsPropertyObject().EvaluateEx(sourcePath, 0);
                            sourcePath = source.GetValString("", 0);
                        }
                        catch { }
                        // View also needs a non-blank location after evaluation; a failed
                        // evaluation keeps the raw text.
                        if (string.IsNullOrWhiteSpace(sourcePath))
                            return false;
                        // For database plugins a non-blank location is enough; file plugins also
                        // need the file to be found.
                        if (pluginInfo.Type == PropertySelectorSourceType.File)
                        {
                            string sourceLocation = null;
                            bool userCancelled;
                            // The numeric prompt and search options are passed to FindFile as
                            // given; userCancelled is not checked and the found flag alone
                            // decides.
                            var sourceFileFound = mSequenceContext.Engine.FindFile(sourcePath,
                                                                                 out sourceLocation,
                                                                                 out userCancelled,
                                                                                 (FindFilePromptOptions)3,
                                                                                 (FindFileSearchListOptions)3,
                                                                                 false,
                                                                                 mSequenceContext.SequenceFile);
                            if (sourceFileFound)
                            {
                                return true;
                            }
                            return false;
                        }
                    }
                }
            }
            return (true);
        }

        /// <summary>
        /// Column enable rule for step id, alias and destination rows; the root and format rows are
        /// always enabled.
        /// </summary>
        public override bool GetEnabled(int columnId)
        {
            if (mDataType == PropertyLoaderExportDataType.StepUniqueId || mDataType == PropertyLoaderExportDataType.AliasPath || mDataType == PropertyLoaderExportDataType.SourcePath)
            {
                var pluginId = mParentObject.GetValString("PluginId", 0);
                var pluginManager = PluginModules.Instance;
                // No plugin chosen, or an id PluginModules does not know, leaves these rows
                // editable.
                if (string.IsNullOrWhiteSpace(pluginId))
                    return true;
                if (pluginManager.GetPropertyLoaderPluginForPluginId(pluginId) != null)
                {
                    var context = new CPropertyLoaderContext(mSequenceContext, true,
                        mParentObject.GetPropertyObject("Options.CommonOptions", 0), Operation.Export);
                    COverrideOptions overrideOptions = OverrideOptionsManager.GetOverrideOptionsForPluginId(pluginId, context);
                    // Override options that do not report SupportsImportAllData disable all three
                    // rows.
                    if (overrideOptions != null && !overrideOptions.SupportsImportAllData)
                        return false;
                    // A plugin that fixes its own step id or source location locks that row,
                    // matching the values SetPropertyObjectBasedOnPluginOption writes; the alias
                    // row locks when aliases are not supported.
                    if (mDataType == PropertyLoaderExportDataType.StepUniqueId && !string.IsNullOrEmpty(overrideOptions.StepUniqueId))
                        return false;
                    if (mDataType == PropertyLoaderExportDataType.AliasPath && !overrideOptions.SupportsAliases)
                        return false;
                    if (mDataType == PropertyLoaderExportDataType.SourcePath && !string.IsNullOrEmpty(overrideOptions.SourceLocation))
                        return false;
                }
            }
            return (true);
        }


        /// <summary>
        /// Lets the panel expand every row, so the four children show without the user opening the
        /// root.
        /// </summary>
        public override bool ExpandAll()
        {
            return true;
        }
    }
}
