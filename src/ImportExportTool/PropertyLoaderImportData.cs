/*
 * Backs the import rows of a DragonNet property panel for one property loader entry, with each row
 * bound to a TestStand property object. A root instance of type PropertyLoaderObject yields nine
 * child instances. Eight of them wrap one sub-property each of the loader object: format, source
 * location, sequence, import-all flag, the two missing-property actions, step unique id and alias
 * location. The ninth is a preview row that wraps the loader object itself. The panel calls the
 * DragonNet overrides for labels, values, editors, icons and enabled state, and writes edits back
 * through the Set methods. Choosing a format applies that plugin's override options to the common
 * options and raises the static events that listeners use to revalidate. Every instance shares one
 * static plugin list, which is loaded on first use when it is null.
 */
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.PropertyLoaderUI;
using NationalInstruments.TestStand.TSDotNetControls;
using NationalInstruments.TestStand.TSUtils;
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using NationalInstruments.TestStand.PropertyLoader.ImportExportTool;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    /// <summary>
    /// One node of the panel's tree. Only the root, of type PropertyLoaderObject, has children;
    /// every other instance is a leaf row whose behaviour is chosen by mDataType in each override.
    /// </summary>
    class PropertyLoaderImportData : DragonNet.Data
    {
        /// <summary>
        /// Property this row reads and writes. For the root and the preview row it is the loader
        /// object itself; for the other rows it is one sub-property fetched by path in
        /// CreateChildData.
        /// </summary>
        private PropertyObject mPropertyObject;
        private PropertyObject mPropertyLoaderSourcesObject;
        /// <summary>
        /// For child rows, this is the root's loader object. It is read for PluginId and
        /// Options.CommonOptions, independent of where this row's own property sits.
        /// </summary>
        private PropertyObject mParentObject;

        /// <summary>
        /// Panel refreshed after edits. It is also passed to the alias table lookup, and its cursor
        /// is reset after that lookup.
        /// </summary>
        private DragonNet.WndPropertyPanel mParentWindow;
        /// <summary>
        /// Selects which row this instance represents; every switch and if-chain in the overrides
        /// branches on it.
        /// </summary>
        private PropertyLoaderImportDataType mDataType;
        private SequenceContext mSequenceContext;
        /// <summary>
        /// Sequence file whose sequences populate the Sequence drop list in GetAllSequences.
        /// </summary>
        private SequenceFile mSelectedSequenceFile;
        /// <summary>
        /// Static, so it is shared by every instance. Each constructor overwrites it with its
        /// argument. SetStringValue, CreateInputWindow and GetImages reload it from
        /// GetPluginsInformation when it is null.
        /// </summary>
        private static IList<PluginModuleInformation> mPluginsList;

        /// <summary>
        /// Its ErrorProviderMessage supplies the preview row's text and decides whether the preview
        /// button is enabled.
        /// </summary>
        private ImportOptionsPanel mImportOptionsPanel;

        /// <summary>
        /// These events are static, so one handler receives raises from every row of every
        /// instance, with the raising row as sender.
        /// </summary>
        public static event PluginChangedImport ImportPluginChanged;
        public static event SetImportErrorProvider UpdateErrorProvider;
        public static event SetImportStepId StepIdChanged;

        /// <summary>
        /// Children receive the same window, context, sequence file, plugin list and panel as their
        /// root; only the property object, parent object and row type differ.
        /// </summary>
        internal PropertyLoaderImportData(DragonNet.WndPropertyPanel wnd, PropertyObject propertyObject, PropertyObject parentObject, PropertyObject propertyLoaderSourcesObject, SequenceContext sequenceContext,
            PropertyLoaderImportDataType type, SequenceFile selectedSequenceFile, IList<PluginModuleInformation> pluginsList, ImportOptionsPanel importOptionsPanel)
        {
            mParentWindow = wnd;
            mPropertyObject = propertyObject;
            mParentObject = parentObject;
            mPropertyLoaderSourcesObject = propertyLoaderSourcesObject;
            mDataType = type;
            mSequenceContext = sequenceContext;
            mSelectedSequenceFile = selectedSequenceFile;
            // Assigning the static field here replaces the plugin list seen by all existing
            // instances, not just this one.
            mPluginsList = pluginsList;
            mImportOptionsPanel = importOptionsPanel;
        }

        /// <summary>
        /// The count of 9 must match the num values 0 through 8 that CreateChildData handles. Leaf
        /// rows report no children.
        /// </summary>
        public override int GetNumChildren()
        {
            if (mDataType == PropertyLoaderImportDataType.PropertyLoaderObject)
            {
                return 9;
            }

            return 0;
        }

        /// <summary>
        /// Each child receives this root's property object as its parent object. A num outside 0..8
        /// yields null.
        /// </summary>
        public override DragonNet.Data CreateChildData(int num)
        {
            if (num == 0)
            {
                // Format sits directly under the loader object, so for this child
                // mPropertyObject.Parent is the loader object; the PluginFormat code reads
                // PluginId and Options through that Parent.
                return new PropertyLoaderImportData(mParentWindow, mPropertyObject.GetPropertyObject("Format", 0), mPropertyObject, mPropertyLoaderSourcesObject,
                    mSequenceContext, PropertyLoaderImportDataType.PluginFormat, mSelectedSequenceFile, mPluginsList, mImportOptionsPanel);
            }
            else if (num == 1)
            {
                // Location sits four levels below the loader object (Options, CommonOptions,
                // Source). That is why SourcePath code walks Parent four times to reach PluginId
                // and Options.PluginSpecific.
                return new PropertyLoaderImportData(mParentWindow, mPropertyObject.GetPropertyObject("Options.CommonOptions.Source.Location", 0), mPropertyObject,
                    mPropertyLoaderSourcesObject, mSequenceContext, PropertyLoaderImportDataType.SourcePath, mSelectedSequenceFile, mPluginsList, mImportOptionsPanel);
            }
            else if (num == 2)
            {
                return new PropertyLoaderImportData(mParentWindow, mPropertyObject.GetPropertyObject("Options.CommonOptions.SequenceFile.Sequence", 0), mPropertyObject,
                    mPropertyLoaderSourcesObject, mSequenceContext, PropertyLoaderImportDataType.Sequence, mSelectedSequenceFile, mPluginsList, mImportOptionsPanel);
            }
            else if (num == 3)
            {
                return new PropertyLoaderImportData(mParentWindow, mPropertyObject.GetPropertyObject("Options.CommonOptions.ImportAllDataInSource", 0), mPropertyObject,
                    mPropertyLoaderSourcesObject, mSequenceContext, PropertyLoaderImportDataType.ImportAllData, mSelectedSequenceFile, mPluginsList, mImportOptionsPanel);
            }
            else if (num == 4)
            {
                return new PropertyLoaderImportData(mParentWindow, mPropertyObject.GetPropertyObject("Options.CommonOptions.PropertiesMissingInSourceAction", 0), mPropertyObject,
                    mPropertyLoaderSourcesObject, mSequenceContext, PropertyLoaderImportDataType.PropertiesNotPresentInSource, mSelectedSequenceFile, mPluginsList, mImportOptionsPanel);
            }
            else if (num == 5)
            {
                return new PropertyLoaderImportData(mParentWindow, mPropertyObject.GetPropertyObject("Options.CommonOptions.PropertiesMissingInDestinationAction", 0), mPropertyObject,
                    mPropertyLoaderSourcesObject, mSequenceContext, PropertyLoaderImportDataType.PropertiesNotPresentInDestination, mSelectedSequenceFile, mPluginsList, mImportOptionsPanel);
            }
            else if (num == 6)
            {
                return new PropertyLoaderImportData(mParentWindow, mPropertyObject.GetPropertyObject("Options.CommonOptions.StepUniqueIdLookup", 0), mPropertyObject,
                    mPropertyLoaderSourcesObject, mSequenceContext, PropertyLoaderImportDataType.StepUniqueId, mSelectedSequenceFile, mPluginsList, mImportOptionsPanel);
            }
            else if (num == 7)
            {
                // AliasLocation is at the same depth as Location, so InputWindowEvent also walks
                // Parent four times for this row.
                return new PropertyLoaderImportData(mParentWindow, mPropertyObject.GetPropertyObject("Options.CommonOptions.Source.AliasLocation", 0), mPropertyObject,
                    mPropertyLoaderSourcesObject, mSequenceContext, PropertyLoaderImportDataType.AliasPath, mSelectedSequenceFile, mPluginsList, mImportOptionsPanel);
            }
            else if (num == 8)
            {
                // The preview row wraps the loader object itself, as both its property and its
                // parent, so ImportPreviewSourceInfo gets the whole entry.
                return new PropertyLoaderImportData(mParentWindow, mPropertyObject, mPropertyObject, mPropertyLoaderSourcesObject,
                    mSequenceContext, PropertyLoaderImportDataType.ImportPreview, mSelectedSequenceFile, mPluginsList, mImportOptionsPanel);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Column 0 returns the row's label. A type-prompt or value-prompt control returns a
        /// tooltip. Anything else falls through to the value text built from the row's property.
        /// </summary>
        public override string GetStringValue(DragonNet.TIWValueArgs args)
        {
            // Labels are resource strings from the IMPORT_EXPORT_TOOL section; rows without a
            // label, including the root, get an empty string.
            if (args.columnId == 0)
            {
                switch (mDataType)
                {
                    case PropertyLoaderImportDataType.ImportPreview:
                        return MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "IMPORT_PREVIEW");
                    case PropertyLoaderImportDataType.ImportAllData:
                        return MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "IMPORT_ALL_DATA");
                    case PropertyLoaderImportDataType.PluginFormat:
                        return MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "SOURCE_FORMAT");
                    case PropertyLoaderImportDataType.PropertiesNotPresentInSource:
                        return MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "NOT_PRESENT_IN_SOURCE");
                    case PropertyLoaderImportDataType.PropertiesNotPresentInDestination:
                        return MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "NOT_PRESENT_IN_DESTINATION");
                    case PropertyLoaderImportDataType.Sequence:
                        return MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "SEQUENCE_TO_IMPORT");
                    case PropertyLoaderImportDataType.SourcePath:
                        return MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "SOURCE_PATH");
                    case PropertyLoaderImportDataType.AliasPath:
                        return MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "ALIAS_PATH");
                    case PropertyLoaderImportDataType.StepUniqueId:
                        return MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "UNIQUE_ID");
                    default:
                        return string.Empty;
                }
            }
            else if (args.ControlID == DragonNet.ElementId.xxTypePromptStart)
            {
                if (mDataType == PropertyLoaderImportDataType.SourcePath || mDataType == PropertyLoaderImportDataType.AliasPath)
                {
                    return MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "BROWSE_SOURCE_TOOL_TIP");
                }
                else if (mDataType == PropertyLoaderImportDataType.ImportPreview)
                {
                    return MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "IMPORT_PREVIEW_SOURCE_TOOL_TIP");
                }

                return string.Empty;
            }
            else if (args.ControlID == DragonNet.ElementId.xxValuePromptStart)
            {
                // Only SourcePath has a value-prompt tooltip. For other rows this branch returns
                // nothing, and control continues to the value text below.
                if (mDataType == PropertyLoaderImportDataType.SourcePath)
                {
                    return MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "VIEW_SOURCE_TOOL_TIP");
                }
            }

            // The stored number maps 0 to Error, 1 to Skip and any other value to Create. This
            // matches the values 0, 1 and 2 in the drop lists built by CreateInputWindow.
            if (mDataType == PropertyLoaderImportDataType.PropertiesNotPresentInSource || mDataType == PropertyLoaderImportDataType.PropertiesNotPresentInDestination)
            {
                // Convert.ToInt32 rounds the stored double, so 1.0 reads as 1 and selects Skip.
                int value = Convert.ToInt32(mPropertyObject.GetValNumber("", 0));
                if (value == 0)
                {
                    return MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "ERROR");
                }
                else if (value == 1)
                {
                    return MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "SKIP");
                }
                else
                {
                    return MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "CREATE");
                }
            }
            else if (mDataType == PropertyLoaderImportDataType.Sequence)
            {
                string value = mPropertyObject.GetValString("", 0);
                // Reading the value also rewrites an all-sequences value to the quoted form, the
                // same one GetAllSequences puts in the drop list. A display call can therefore
                // change the stored property.
                if (NI_PropertyLoaderAdvanceOptionsControl.IsAllSequences(value))
                {
                    mPropertyObject.SetValString("", 0, "\"<All Sequences>\"");
                }

                if (NI_PropertyLoaderAdvanceOptionsControl.IsCurrentSequence(value))
                {
                    return "<Current Sequence>";
                }
                if (NI_PropertyLoaderAdvanceOptionsControl.IsAllSequences(value))
                {
                    return "<All Sequences>";
                }
                // Names other than the two special entries are evaluated against the sequence
                // context for display, not shown raw.
                return StringUtility.EvaluateString(value, mSequenceContext);
            }
            else if (mDataType == PropertyLoaderImportDataType.PluginFormat)
            {
                // PluginId lives on the loader object, the Format property's parent. When it is
                // set but no plugin is loaded for it, the raw id is shown, so an unknown plugin
                // stays visible instead of showing a stale description.
                string pluginId = mPropertyObject.Parent.GetValString("PluginId", 0);
                if (!MiscUtil.IsEmpty(pluginId) && PluginModules.Instance.GetPropertyLoaderPluginForPluginId(pluginId) == null)
                {
                    return pluginId;
                }
                else
                {
                    return mPropertyObject.GetValString("", 0);
                }
            }

            else if (mDataType == PropertyLoaderImportDataType.StepUniqueId || mDataType == PropertyLoaderImportDataType.Sequence)
            {
                // The step unique id is shown exactly as stored, without evaluation.
                return mPropertyObject.GetValString("", 0);
            }
            else if (mDataType == PropertyLoaderImportDataType.SourcePath || mDataType == PropertyLoaderImportDataType.AliasPath)
            {
                // Paths are stored escaped by SetStringValue and InputWindowEvent; evaluating here
                // turns the stored string back into the shown path.
                return StringUtility.EvaluateString(mPropertyObject.GetValString("", 0), mSequenceContext);
            }
            else if (mDataType == PropertyLoaderImportDataType.ImportPreview)
            {
                // The first line break is removed with no separator, and the remaining ones become
                // ", ". For example, "Errors:" + NewLine + "a" + NewLine + "b" becomes "Errors:a,
                // b".
                string result = mImportOptionsPanel.ErrorProviderMessage;
                int firstNewLine = result.IndexOf(Environment.NewLine, System.StringComparison.OrdinalIgnoreCase);
                if (firstNewLine != -1)
                {
                    result = result.Substring(0, firstNewLine) + result.Substring(firstNewLine + Environment.NewLine.Length);
                }
                result = result.Replace(Environment.NewLine, ", ");
                return result;

            }

            return "";
        }


        /// <summary>
        /// Serves the checkbox row. The stored boolean is returned as 0 or 1.
        /// </summary>
        public override long GetNumericValue(DragonNet.TIWValueArgs args)
        {
            return Convert.ToInt64(mPropertyObject.GetValBoolean("", 0));
        }

        public override bool SetNumericValue(DragonNet.TIWValueArgs args, long dwValue)
        {
            // Any nonzero value from the checkbox counts as true.
            bool boolVal = (dwValue == 0) ? false : true;
            mPropertyObject.SetValBoolean("", 0, boolVal);
            // The refresh matters because other rows depend on this flag. GetEnabled(int) disables
            // the missing-in-source row while import-all is set.
            mParentWindow.Refresh();
            return true;
        }

        /// <summary>
        /// Writes an edited value back to the row's property. Depending on the row, it also
        /// switches plugins, rewrites the source location and raises the static events, then
        /// refreshes the panel.
        /// </summary>
        public override bool SetStringValue(DragonNet.TIWValueArgs args, string str)
        {
            if (mDataType == PropertyLoaderImportDataType.PropertiesNotPresentInSource || mDataType == PropertyLoaderImportDataType.PropertiesNotPresentInDestination)
            {
                // The string is the drop-list value 0, 1 or 2, parsed with the invariant culture.
                // This path returns early, so it raises no events and does not refresh the panel.
                int value = Convert.ToInt32(str, CultureInfo.InvariantCulture);
                mPropertyObject.SetValNumber("", 0, value);
                return true;
            }
            else if (mDataType == PropertyLoaderImportDataType.PluginFormat)
            {
                string pluginId = string.Empty;
                string extension = string.Empty;
                // These defaults, File type and an empty extension, go to GetDestinationPath when
                // no plugin matches the old id or the chosen description.
                PropertySelectorSourceType sourceType = PropertySelectorSourceType.File;
                PropertySelectorSourceType originalPluginType = PropertySelectorSourceType.File;
                bool matchFound = false;
                bool pluginFormatFound = false;
                if (mPluginsList == null)
                {
                    mPluginsList = EntryPointsForStepSettingsPane.GetPluginsInformation(mSequenceContext, false);
                }
                // The current id is read before it is replaced, so the loop can find the old
                // plugin's source type for the path conversion below.
                string currentPluginId = mPropertyObject.Parent.GetValString("PluginId", 0);

                // The inner break fires only once both the old plugin and the chosen description
                // have been found. It leaves just the inner loop, so later modules are still
                // scanned.
                foreach (PluginModuleInformation moduleinfo in mPluginsList)
                {
                    foreach (PropertyLoaderPluginInformation info in moduleinfo.PluginInformations)
                    {
                        if (info.Id.Equals(currentPluginId))
                        {
                            matchFound = true;
                            originalPluginType = info.Type;
                        }
                        // The drop list built in CreateInputWindow uses FormatDescription as both
                        // text and value, so str is matched against descriptions, not ids.
                        if (info.FormatDescription.Equals(str))
                        {
                            pluginId = info.Id;
                            extension = info.Extension;
                            if (extension == null)
                            {
                                // A plugin with no extension gets an empty string, so
                                // GetDestinationPath always receives a non-null extension.
                                extension = "";
                            }
                            sourceType = info.Type;
                            IPropertyLoaderPlugin plugin = PluginModules.Instance.GetPropertyLoaderPluginForPluginId(pluginId);
                            // The plugin-specific options are rebuilt for the new plugin before
                            // the override options are applied to the common options.
                            ImportExportUtil.UpdatePluginSpecificObject(mPropertyObject.Parent, mSequenceContext, plugin, Operation.Import);
                            mPropertyObject.Parent.SetValString("PluginName", 0, Path.GetFileName(moduleinfo.PluginPath));
                            pluginFormatFound = true;
                            // The overrides are applied using the new id passed in, even though
                            // PluginId on the loader object is only updated after the loop.
                            SetPropertyObjectBasedOnPluginOption(pluginId);
                        }
                        if (matchFound && pluginFormatFound)
                        {
                            break;
                        }
                    }
                }

                // This event is raised even when no description matched; in that case pluginId is
                // empty and the handlers receive that empty id.
                if (ImportPluginChanged != null)
                {
                    ImportPluginChanged.Invoke(this, new PluginChangedEventArgs(pluginId, mPropertyObject.Parent.GetPropertyObject("Options.PluginSpecific", 0), true));
                }

                // The source location is converted for the new extension and source type, relative
                // to the old plugin's type, then written back in place.
                string pplSourcePath = mPropertyObject.Parent.GetPropertyObject("Options.CommonOptions.Source.Location", 0).GetValString("", 0);
                string pplNewSourcePath = PropertyLoaderMiscUtil.GetDestinationPath(mSequenceContext.Engine, pplSourcePath, extension, sourceType, originalPluginType);
                mPropertyObject.Parent.GetPropertyObject("Options.CommonOptions.Source.Location", 0).SetValString("", 0, pplNewSourcePath);

                // PluginId changes only on a match. If nothing matched, the old id stays while the
                // Format property below is still overwritten with str.
                if (!MiscUtil.IsEmpty(pluginId))
                {
                    mPropertyObject.Parent.SetValString("PluginId", 0, pluginId);
                }
            }

            if (mDataType == PropertyLoaderImportDataType.AliasPath || mDataType == PropertyLoaderImportDataType.SourcePath)
            {
                // Path rows store the escaped string; GetStringValue evaluates it back when
                // displaying.
                mPropertyObject.SetValString("", 0, StringUtility.EscapeString(str));
            }
            else
            {
                mPropertyObject.SetValString("", 0, str);
            }

            // These edits can change validation of the source, format or step id, so listeners are
            // asked to refresh their error display.
            if (mDataType == PropertyLoaderImportDataType.AliasPath || mDataType == PropertyLoaderImportDataType.PluginFormat || mDataType == PropertyLoaderImportDataType.SourcePath || mDataType == PropertyLoaderImportDataType.StepUniqueId)
            {
                if (UpdateErrorProvider != null)
                {
                    UpdateErrorProvider.Invoke(this, new EventArgs());
                }
            }
            if (mDataType == PropertyLoaderImportDataType.SourcePath)
            {
                // The fourth parent of Location is the loader object. Its current plugin id and
                // plugin-specific options are sent with the event so listeners can react to the
                // new source.
                string pluginId = mPropertyObject.Parent.Parent.Parent.Parent.GetValString("PluginId", 0);
                PropertyObject pluginSpecificObj = mPropertyObject.Parent.Parent.Parent.Parent.GetPropertyObject("Options.PluginSpecific", 0);
                if (ImportPluginChanged != null)
                {
                    ImportPluginChanged.Invoke(this, new PluginChangedEventArgs(pluginId, pluginSpecificObj, false));
                }
            }
            if (mDataType == PropertyLoaderImportDataType.StepUniqueId)
            {
                if (StepIdChanged != null)
                {
                    // Listeners receive the raw string as typed, the same value just stored.
                    StepIdChanged.Invoke(this, new SelectedStepId(str));
                }
            }
            // This refresh applies to every row except the missing-property actions, which
            // returned earlier.
            mParentWindow.Refresh();

            return true;
        }

        /// <summary>
        /// Applies the override options of the selected plugin to the common options.
        /// </summary>
        /// <param name="pluginId"> new plugin id </param>
        private void SetPropertyObjectBasedOnPluginOption(string pluginId)
        {
            // A null, empty or whitespace id leaves every common option unchanged.
            if (!string.IsNullOrWhiteSpace(pluginId))
            {
                // The context is built on the root's common options, which are the same options
                // this method then writes through sourceObject.
                PropertyLoaderContext context = new CPropertyLoaderContext(mSequenceContext, true,
                    mParentObject.GetPropertyObject("Options.CommonOptions", 0), Operation.Import);
                COverrideOptions options = null;
                options = OverrideOptionsManager.GetOverrideOptionsForPluginId(pluginId, context);
                // A plugin without override options leaves the common options as they were.
                if (options != null)
                {
                    // mPropertyObject is the Format property here, so its parent is the loader
                    // object that holds Options.CommonOptions.
                    PropertyObject sourceObject = mPropertyObject.Parent;
                    // The order of these steps matters. A plugin that lacks import-all support and
                    // also needs no property selector first gets the flag cleared here, then set
                    // back to true further down; the later write wins.
                    if (!options.SupportsImportAllData)
                    {
                        sourceObject.SetValBoolean("Options.CommonOptions.ImportAllDataInSource", 0, false);
                        // Skip is forced because GetEnabled(int) disables the missing-in-source
                        // choice for such plugins, so the user could not change it away from a
                        // value that needs import-all.
                        sourceObject.SetValNumber("Options.CommonOptions.PropertiesMissingInSourceAction", 0, (double)PropertyNotPresentInSource.Skip);

                    }
                    if (!string.IsNullOrEmpty(options.StepUniqueId))
                    {
                        sourceObject.SetValString("Options.CommonOptions.StepUniqueIdLookup", 0, options.StepUniqueId);
                        if (StepIdChanged != null)
                        {
                            StepIdChanged.Invoke(this, new SelectedStepId(options.StepUniqueId));
                        }
                    }
                    if (!string.IsNullOrEmpty(options.TargetSequenceName))
                    {
                        sourceObject.SetValString("Options.CommonOptions.SequenceFile.Sequence", 0, options.TargetSequenceName);
                    }
                    if (!options.RequiresPropertySelector)
                    {
                        sourceObject.SetValBoolean("Options.CommonOptions.ImportAllDataInSource", 0, true);
                    }
                    // A plugin-defined action replaces the Skip written above when the plugin
                    // overrides it.
                    if (options.OverridePropertyNotPresentInSource)
                    {
                        sourceObject.SetValNumber("Options.CommonOptions.PropertiesMissingInSourceAction", 0,
                            (double)options.PropertyNotPresentInSourceAction);
                    }
                    if (options.OverridePropertyNotPresentInDestination)
                    {
                        sourceObject.SetValNumber("Options.CommonOptions.PropertiesMissingInDestinationAction", 0,
                            (double)options.PropertyNotPresentInDestinationAction);
                    }
                    if (!string.IsNullOrEmpty(options.SourceLocation))
                    {
                        // The plugin's location is escaped as an entire string before being stored
                        // in Source.Location, which holds escaped text.
                        string sourceLocation = mSequenceContext.Engine.Utility.Escape(options.SourceLocation, TSEngineEscapeOptions.TSEscapeOptionEntireString);
                        sourceObject.SetValString("Options.CommonOptions.Source.Location", 0, sourceLocation);
                    }
                    if (!options.SupportsGroups)
                    {
                        PropertyObject groupsContainer = sourceObject.GetPropertyObject("Options.CommonOptions.SequenceFile.PropertyLoaderGroups", 0);
                        // Without group support, all groups after the first are dropped. For
                        // example, three groups become one, and a single group is left untouched.
                        if (groupsContainer.GetNumElements() > 1)
                        {
                            groupsContainer.SetNumElements(1, 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Values from object-based editors are converted with ToString and take the same path as
        /// typed strings.
        /// </summary>
        public override bool SetObjectValue(DragonNet.TIWValueArgs args, Object itemData)
        {
            return SetStringValue(args, itemData.ToString());
        }


        /// <summary>
        /// Builds the editor for a cell. Each row type's editor and element args must match what
        /// MessageItem passes to the sinks for that type, or messages reach the wrong handler.
        /// </summary>
        public override DragonNet.InputWindow CreateInputWindow(DragonNet.TIWCreate createStruct)
        {
            // Column 0 holds the label and gets a plain text editor for every row.
            if (createStruct.ColumnID == 0)
            {
                return new DragonNet.TextInputWindow(createStruct, new DragonNet.TIWEditorArgs(true, false));
            }

            switch (mDataType)
            {
                case PropertyLoaderImportDataType.ImportPreview:
                    return new VariableTextInputWindowEx(createStruct, new DragonNet.TIWElementArgs(0, 1, 1));
                case PropertyLoaderImportDataType.ImportAllData:
                    return new DragonNet.CheckBoxInputWindow(createStruct);
                case PropertyLoaderImportDataType.PluginFormat:
                    // The list may still be null if this instance was built with no list, so it is
                    // loaded before the drop list is built.
                    if (mPluginsList == null)
                    {
                        mPluginsList = EntryPointsForStepSettingsPane.GetPluginsInformation(mSequenceContext, false);
                    }

                    List<DragonNet.ValuePair> dropListValues = new List<DragonNet.ValuePair>();
                    List<DragonNet.ValuePair> legacyDropList = new List<DragonNet.ValuePair>();

                    foreach (PluginModuleInformation module in mPluginsList)
                    {
                        // Only modules flagged as plugins and free of load errors contribute
                        // entries.
                        if ((module.IsPlugin == true) && (module.PluginContainError == false))
                        {
                            foreach (PropertyLoaderPluginInformation info in module.PluginInformations)
                            {
                                // Descriptions containing "Legacy", in any case, are collected
                                // separately and appended after the rest. For example, a legacy
                                // text format is listed after every non-legacy format, regardless
                                // of load order.
                                if (info.FormatDescription.IndexOf("Legacy",StringComparison.OrdinalIgnoreCase) >= 0)
                                {
                                    legacyDropList.Add(new DragonNet.ValuePair(info.FormatDescription, info.FormatDescription));
                                }
                                else
                                {
                                    dropListValues.Add(new DragonNet.ValuePair(info.FormatDescription, info.FormatDescription));
                                }

                            }
                        }
                    }
                    dropListValues.AddRange(legacyDropList);

                    return new VariableComboBoxInputWindowEx(createStruct, new DragonNet.TIWDropListArgs(dropListValues.ToArray()), new DragonNet.TIWElementArgs(1, 1, 0));
                case PropertyLoaderImportDataType.PropertiesNotPresentInSource:
                    // The values 0 and 1 come back to SetStringValue as strings and are parsed to
                    // the stored number. Create is not offered here, only for the destination
                    // action.
                    DragonNet.ValuePair[] notPresentInSourceDropList = {new DragonNet.ValuePair(MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "ERROR"), 0),
                    new DragonNet.ValuePair(MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "SKIP"), 1) };
                    return new DragonNet.DropDownComboBoxInputWindow(createStruct, new DragonNet.TIWDropListArgs(notPresentInSourceDropList));
                case PropertyLoaderImportDataType.PropertiesNotPresentInDestination:
                    DragonNet.ValuePair[] notPresentInDestDropList = {new DragonNet.ValuePair(MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "ERROR"), 0),
                    new DragonNet.ValuePair(MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "SKIP"), 1),
                    new DragonNet.ValuePair(MiscUtil.RString(mSequenceContext.Engine, "IMPORT_EXPORT_TOOL", "CREATE"), 2) };
                    return new DragonNet.DropDownComboBoxInputWindow(createStruct, new DragonNet.TIWDropListArgs(notPresentInDestDropList));
                case PropertyLoaderImportDataType.Sequence:
                    // The choices are the two special entries followed by every sequence of the
                    // selected sequence file.
                    return new DragonNet.DropDownComboBoxInputWindow(createStruct, new DragonNet.TIWDropListArgs(GetAllSequences()));
                case PropertyLoaderImportDataType.SourcePath:
                    // The element args (0, 1, 2) are repeated in MessageItem for SourcePath.
                    return new VariableTextInputWindowEx(createStruct, new DragonNet.TIWEditorArgs(false, false), new DragonNet.TIWElementArgs(0, 1, 2));
                case PropertyLoaderImportDataType.StepUniqueId:
                    {
                        VariableExpressionTextInputWindowEx exprWindow =
                         new VariableExpressionTextInputWindowEx(createStruct, new TIWExpressionEditArgs(mSequenceContext.AsPropertyObject(), ExpressionEditStyles.ExpressionEditStyle_EditCombo, false, false),
                          new DragonNet.TIWElementArgs(0, 1, 0));
                        // The expression window's active control is configured for plain text and
                        // filled with step unique id choices before it is shown.
                        ExprTextBoxEx exprTextBox = ((exprWindow.ActiveControl as ExprTextBoxEx));
                        exprTextBox.TextType = TextTypes.TextTypePlain;
                        ImportExportUtil.AddComboboxItemsForStepUniqueId(exprTextBox, mSequenceContext);
                        return exprWindow;
                    }
                case PropertyLoaderImportDataType.AliasPath:
                    // The editor depends on the current plugin's source type: a text box for file
                    // sources, a combo of alias table names for database sources, and plain text
                    // when the plugin is unknown.
                    string pluginId = mParentObject.GetValString("PluginId", 0);
                    PropertyLoaderPluginInformation pluginInfo = ImportExportUtil.GetPluginInformation(pluginId, mPluginsList);
                    if (pluginInfo != null && pluginInfo.Type == PropertySelectorSourceType.File)
                    {
                        return new VariableTextInputWindowEx(createStruct, new DragonNet.TIWEditorArgs(false, false), new DragonNet.TIWElementArgs(0, 1, 1));
                    }
                    else if (pluginInfo != null && pluginInfo.Type == PropertySelectorSourceType.Database)
                    {
                        // The alias names are loaded when the editor opens.
                        DragonNet.ValuePair[] aliasNames = ImportExportUtil.GetAliasTableNames(mSequenceContext, mParentWindow, mParentObject);
                        DragonNet.VariableComboBoxInputWindow retVal = new DragonNet.VariableComboBoxInputWindow(createStruct,
                        new DragonNet.TIWDropListArgs(aliasNames), new DragonNet.TIWElementArgs(0, 1, 0));
                        mParentWindow.Cursor = System.Windows.Forms.Cursors.Default;//Loading the data takes time and the cursor lingers. Reset it to default.
                        return retVal;
                    }
                    else
                    {
                        return new DragonNet.TextInputWindow(createStruct, new DragonNet.TIWEditorArgs(false, false));
                    }

                default:
                    return new DragonNet.TextInputWindow(createStruct, new DragonNet.TIWEditorArgs(false, false));
            }
        }

        /// <summary>
        /// Builds the Sequence drop list. Entry 0 is all sequences, entry 1 is current sequence,
        /// and entry i is sequence i - 2. Each value is the name wrapped in double quotes, so a
        /// file with three sequences yields five entries.
        /// </summary>
        private DragonNet.ValuePair[] GetAllSequences()
        {
            int numSequences = mSelectedSequenceFile.NumSequences + 2;//2 is for "All Sequence" and "Current Sequence" option
            DragonNet.ValuePair[] dropList = new DragonNet.ValuePair[numSequences];
            dropList[0] = new DragonNet.ValuePair("<All Sequences>", "\"<All Sequences>\"");
            dropList[1] = new DragonNet.ValuePair("<Current Sequence>", "\"<Current Sequence>\"");
            for (int currentElement = 2; currentElement < numSequences; currentElement++)
            {
                // GetSequence is called twice per entry, once for the shown name and once for the
                // quoted value.
                dropList[currentElement] = new DragonNet.ValuePair(mSelectedSequenceFile.GetSequence(currentElement - 2).Name, "\"" + mSelectedSequenceFile.GetSequence(currentElement - 2).Name + "\"");
            }
            return dropList;
        }

        /// <summary>
        /// Only xxViewStart is handled. The value prompt views the source for SourcePath. The type
        /// prompt browses for SourcePath or AliasPath, or opens the preview on the preview row.
        /// </summary>
        public override void InputWindowEvent(DragonNet.TIWEvent iwEvent)
        {
            if (iwEvent.Event == DragonNet.EventType.xxViewStart)
            {
                if (iwEvent.ControlID == DragonNet.ElementId.xxValuePromptStart && mDataType == PropertyLoaderImportDataType.SourcePath)
                {
                    // PluginId is read through the fourth parent of Location, which is the loader
                    // object.
                    string pluginId = mPropertyObject.Parent.Parent.Parent.Parent.GetValString("PluginId", 0);
                    PropertyLoaderPluginInformation pluginInfo = ImportExportUtil.GetPluginInformation(pluginId, mPluginsList);
                    ImportExportUtil.ViewSource(mSequenceContext, pluginInfo, mParentObject, mPropertyObject, pluginId, Operation.Import);
                }
                if (iwEvent.ControlID == DragonNet.ElementId.xxTypePromptStart)
                {
                    if (mDataType == PropertyLoaderImportDataType.SourcePath)
                    {
                        string pluginId = mPropertyObject.Parent.Parent.Parent.Parent.GetValString("PluginId", 0);
                        PropertyLoaderPluginInformation pluginInfo = ImportExportUtil.GetPluginInformation(pluginId, mPluginsList);
                        // After browsing, listeners are sent the plugin id and plugin-specific
                        // options, and then asked to revalidate errors.
                        ImportExportUtil.BrowseSource(mSequenceContext, pluginInfo, mParentObject, mPropertyObject, pluginId, Operation.Import);
                        PropertyObject pluginSpecificObj = mPropertyObject.Parent.Parent.Parent.Parent.GetPropertyObject("Options.PluginSpecific", 0);
                        if(ImportPluginChanged != null)
                        {
                            ImportPluginChanged.Invoke(this, new PluginChangedEventArgs(pluginId, pluginSpecificObj, false));
                        }

                        if (UpdateErrorProvider != null)
                        {
                            UpdateErrorProvider.Invoke(this, new EventArgs());

                        }
                    }
                    if (mDataType == PropertyLoaderImportDataType.AliasPath)
                    {
                        // Only file-type plugins open a dialog; for database or unknown plugins,
                        // the alias browse does nothing.
                        string pluginId = mPropertyObject.Parent.Parent.Parent.Parent.GetValString("PluginId", 0);
                        PropertyLoaderPluginInformation pluginInfo = ImportExportUtil.GetPluginInformation(pluginId, mPluginsList);
                        if (pluginInfo != null && pluginInfo.Type == PropertySelectorSourceType.File)
                        {
                            string[] filePathsSelected;
                            string[] absolutePathsSelected;
                            object filterIndex = Type.Missing;
                            object filterDescription = Type.Missing;
                            object sequenceFile = Type.Missing;
                            int dialogOptions = 2;
                            int win32Flags = 4;
                            string folderPathToUse = "";
                            string fileFilter = string.Empty;
                            // The filter offers alias files with the .pla extension first, then
                            // all files.
                            fileFilter += "Alias Files (*.pla) |*.pla|All files (*.*)|*.*||";
                            bool ok = mSequenceContext.Engine.DisplayFileDialog("", "", folderPathToUse, out filePathsSelected,
                                                                              out absolutePathsSelected, dialogOptions, "",
                                                                              win32Flags, fileFilter, sequenceFile,
                                                                              ref filterIndex, ref filterDescription);
                            if (ok)
                            {
                                // Only the first selected path is used, escaped the same way as
                                // SetStringValue escapes typed paths.
                                string pathSelected = filePathsSelected[0];
                                mPropertyObject.SetValString("", 0, StringUtility.EscapeString(pathSelected));
                                // This path does not call Refresh itself; it only notifies the
                                // error provider listeners.
                                if (UpdateErrorProvider != null)
                                {
                                    UpdateErrorProvider.Invoke(this, new EventArgs());
                                }
                            }
                        }
                    }
                    if (mDataType == PropertyLoaderImportDataType.ImportPreview)
                    {
                        try
                        {
                            // The using block disposes the preview info after the preview ends,
                            // even when the preview throws.
                            using (ImportPreviewSourceInfo previewInfo = new ImportPreviewSourceInfo(mPropertyObject, mSequenceContext))
                            {
                                List<ImportPreviewSourceInfo> allInfo = new List<ImportPreviewSourceInfo>();
                                allInfo.Add(previewInfo);

                                EntryPointsForStepSettingsPane.ImportPreview(allInfo, mSequenceContext);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure is shown to the user in a message box with a resource
                            // caption instead of propagating into the panel.
                            object cap;
                            string strCaption = mSequenceContext.Engine.GetResourceString("IMPORT_PREVIEW_UI", "ERROR_CAPTION", Type.Missing, out cap);
                            TSMessageBox.Show(mSequenceContext.Engine, ex.Message, strCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Routes window messages to the sink type, with the element args, used by
        /// CreateInputWindow for the same row type.
        /// </summary>
        public override void MessageItem(ref DragonNet.TIWMsg msg)
        {
            // Column 0 matches the text editor that CreateInputWindow builds for labels.
            if (msg.ColumnID == 0)
            {
                DragonNet.TextInputWindow.GetSink().Message(ref msg);
                return;
            }

            switch (mDataType)
            {
                case PropertyLoaderImportDataType.ImportPreview:
                    DragonNet.VariableTextInputWindow.GetSink().Message(ref msg, new DragonNet.TIWElementArgs(0, 1, 1));
                    break;
                case PropertyLoaderImportDataType.ImportAllData:
                    DragonNet.CheckBoxInputWindow.GetSink().Message(ref msg);
                    break;
                case PropertyLoaderImportDataType.PluginFormat:
                    DragonNet.VariableComboBoxInputWindow.GetSink().Message(ref msg, new DragonNet.TIWElementArgs(1, 1, 0));
                    break;
                case PropertyLoaderImportDataType.PropertiesNotPresentInSource:
                    DragonNet.DropDownComboBoxInputWindow.GetSink().Message(ref msg);
                    break;
                case PropertyLoaderImportDataType.PropertiesNotPresentInDestination:
                    DragonNet.DropDownComboBoxInputWindow.GetSink().Message(ref msg);
                    break;
                case PropertyLoaderImportDataType.Sequence:
                    DragonNet.DropDownComboBoxInputWindow.GetSink().Message(ref msg);
                    break;
                case PropertyLoaderImportDataType.SourcePath:
                    DragonNet.VariableTextInputWindow.GetSink().Message(ref msg, new DragonNet.TIWElementArgs(0, 1, 2));
                    break;
                case PropertyLoaderImportDataType.StepUniqueId:
                    DragonNet.VariableTextInputWindow.GetSink().Message(ref msg, new DragonNet.TIWElementArgs(0, 1, 0));
                    break;
                case PropertyLoaderImportDataType.AliasPath:
                    // The same plugin-type test as CreateInputWindow picks the sink, so the alias
                    // editor and its messages agree.
                    string pluginId = mParentObject.GetValString("PluginId", 0);
                    PropertyLoaderPluginInformation pluginInfo = ImportExportUtil.GetPluginInformation(pluginId, mPluginsList);
                    if (pluginInfo != null && pluginInfo.Type == PropertySelectorSourceType.File)
                    {
                        DragonNet.VariableTextInputWindow.GetSink().Message(ref msg, new DragonNet.TIWElementArgs(0, 1, 1));
                    }
                    else if (pluginInfo != null && pluginInfo.Type == PropertySelectorSourceType.Database)
                    {
                        DragonNet.VariableComboBoxInputWindow.GetSink().Message(ref msg, new DragonNet.TIWElementArgs(0, 1, 0));
                    }
                    else
                    {
                        DragonNet.TextInputWindow.GetSink().Message(ref msg);
                    }

                    break;

                default:
                    DragonNet.TextInputWindow.GetSink().Message(ref msg);
                    break;
            }

        }

        /// <summary>
        /// Supplies icons for the prompt buttons and the format cell, chosen by the current
        /// plugin's source type. The preview row always gets its icon as well.
        /// </summary>
        public override void GetImages(DragonNet.TIWImageArgs args)
        {
            if (args.ControlID == DragonNet.ElementId.xxValuePromptStart && mDataType == PropertyLoaderImportDataType.SourcePath)
            {
                if (mPluginsList == null)
                {
                    mPluginsList = EntryPointsForStepSettingsPane.GetPluginsInformation(mSequenceContext, false);
                }
                string pluginId = mPropertyObject.Parent.Parent.Parent.Parent.GetValString("PluginId", 0);

                // The literal "Select Plugin" is treated like an empty id and shows the no-plugin
                // icon.
                if (MiscUtil.IsEmpty(pluginId) || pluginId.Equals("Select Plugin"))
                {
                    args.ImageList = TSImages.ImageList;
                    args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("PropertyLoader\\NoPluginSelected.ico"));
                }
                else
                {
                    PropertyLoaderPluginInformation pluginInfo = ImportExportUtil.GetPluginInformation(pluginId, mPluginsList);

                    if (pluginInfo != null)
                    {
                        args.ImageList = TSImages.ImageList;
                        // A known plugin whose type is neither File nor Database gets the shared
                        // image list but no index.
                        if (pluginInfo.Type == PropertySelectorSourceType.File)
                        {
                            args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("ni_file.ico"));
                        }
                        else if (pluginInfo.Type == PropertySelectorSourceType.Database)
                        {
                            args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("PropertyLoader\\ViewDatabase.ico"));
                        }
                    }
                    else
                    {
                        args.ImageList = TSImages.ImageList;
                        args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("PropertyLoader\\NoPluginSelected.ico"));
                    }
                }
            }

            else if (mDataType == PropertyLoaderImportDataType.PluginFormat)
            {
                if (mPluginsList == null)
                {
                    mPluginsList = EntryPointsForStepSettingsPane.GetPluginsInformation(mSequenceContext, false);
                }
                string pluginId = mPropertyObject.Parent.GetValString("PluginId", 0);

                if (MiscUtil.IsEmpty(pluginId) || pluginId.Equals("Select Plugin"))
                {
                    args.ImageList = TSImages.ImageList;
                    args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("PropertyLoader\\NoPluginSelected.ico"));
                }
                else
                {
                    PropertyLoaderPluginInformation pluginInfo = ImportExportUtil.GetPluginInformation(pluginId, mPluginsList);

                    if (pluginInfo != null)
                    {
                        args.ImageList = new ImageList();
                        // The icon path is the TestStand icons folder, then "\Icons\", then the
                        // plugin's IconName.
                        string path = mSequenceContext.Engine.GetTestStandPath(TestStandPaths.Icons) + "\\Icons\\";
                        path += pluginInfo.IconName;

                        // If the icon file is missing, the new image list stays empty and no index
                        // is added, so no icon is shown.
                        if (File.Exists(path))
                        {
                            args.ImageList = new ImageList();
                            args.ImageList.Images.Add(Image.FromFile(path));
                            args.ImageIndices.Add(0);
                        }
                    }
                    else
                    {
                        args.ImageList = TSImages.ImageList;
                        args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("PropertyLoader\\NoPluginSelected.ico"));
                    }

                }
            }
            else if (args.ControlID == DragonNet.ElementId.xxTypePromptStart)
            {
                if (mDataType == PropertyLoaderImportDataType.SourcePath || mDataType == PropertyLoaderImportDataType.AliasPath)
                {
                    if (mPluginsList == null)
                    {
                        mPluginsList = EntryPointsForStepSettingsPane.GetPluginsInformation(mSequenceContext, false);
                    }
                    string pluginId = mPropertyObject.Parent.Parent.Parent.Parent.GetValString("PluginId", 0);

                    if (MiscUtil.IsEmpty(pluginId) || pluginId.Equals("Select Plugin"))
                    {
                        args.ImageList = TSImages.ImageList;
                        args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("PropertyLoader\\NoPluginSelected.ico"));
                    }
                    else
                    {
                        PropertyLoaderPluginInformation pluginInfo = ImportExportUtil.GetPluginInformation(pluginId, mPluginsList);

                        if (pluginInfo != null)
                        {
                            args.ImageList = TSImages.ImageList;
                            // File plugins get a browse icon. A database plugin gets the no-plugin
                            // icon on the alias row and the database icon on the source row.
                            if (pluginInfo.Type == PropertySelectorSourceType.File)
                            {
                                args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("NI_SequenceEditor\\StepSettings\\ni_Browse.ico"));
                            }
                            else if (mDataType == PropertyLoaderImportDataType.AliasPath)
                            {
                                args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("PropertyLoader\\NoPluginSelected.ico"));
                            }
                            else
                            {
                                args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("PropertyLoader\\ViewDatabase.ico"));
                            }
                        }
                        else
                        {
                            args.ImageList = TSImages.ImageList;
                            args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("PropertyLoader\\NoPluginSelected.ico"));
                        }
                    }
                }
            }

            // This is a separate if, so the preview icon is added whatever ControlID is.
            if (mDataType == PropertyLoaderImportDataType.ImportPreview)
            {
                args.ImageList = TSImages.ImageList;

                args.ImageIndices.Add(TSImages.ImageList.Images.IndexOfKey("NI_Differ.ico"));
            }
        }

        /// <summary>
        /// Enables the source row's view and browse buttons only for a known plugin. The view
        /// button also needs a non-empty location, and for file plugins that file must be found.
        /// The preview button is enabled only while there is no error message.
        /// </summary>
        public override bool GetEnabled(DragonNet.TIWEnabledAttributes args)
        {
            if (mDataType == PropertyLoaderImportDataType.SourcePath)
            {
                if (args.ControlID == DragonNet.ElementId.xxTypePromptStart || args.ControlID == DragonNet.ElementId.xxValuePromptStart)
                {
                    // A blank PluginId, or one not in the plugin list, disables both buttons.
                    string pluginId = mParentObject.GetValString("PluginId", 0);

                    if (string.IsNullOrWhiteSpace(pluginId))
                    {
                        return false;
                    }

                    PropertyLoaderPluginInformation pluginInfo = ImportExportUtil.GetPluginInformation(pluginId, mPluginsList);

                    if (pluginInfo == null)
                    {
                        return false;
                    }

                    if (args.ControlID == DragonNet.ElementId.xxValuePromptStart)
                    {
                        string valueToEvaluate = mParentObject.GetValString("Options.CommonOptions.Source.Location", 0);

                        //The source location may contain an expression so it is evaluated before calling FindFile().
                        PropertyObject evaluatedPropertyObject;
                        try
                        {
                            evaluatedPropertyObject = mSequenceContext.AsPropertyObject().EvaluateEx(valueToEvaluate, 0);
                            valueToEvaluate = evaluatedPropertyObject.GetValString("", 0);
                        }
                        catch { /*Exception may occur if user includes something in source path that requires run time. */ }

                        if (string.IsNullOrWhiteSpace(valueToEvaluate))
                        {
                            // An empty location, raw or evaluated, leaves nothing to view.
                            return false;
                        }

                        // Only enable View button for files
                        if (pluginInfo.Type != PropertySelectorSourceType.File)
                        {
                            return true;
                        }

                        string resolvedFilePath = null;
                        bool userCancelled;
                        // For file plugins, the view button is enabled only when FindFile resolves
                        // the evaluated location.
                        bool success = mSequenceContext.Engine.FindFile(valueToEvaluate, out resolvedFilePath, out userCancelled, (FindFilePromptOptions.TSFindFilePromptTryDatabaseFilesFolder | FindFilePromptOptions.TSFindFilePromptTryWorkingDirectory),
                                                              FindFileSearchListOptions.TSFindFileSearchListTryDatabaseFilesFolder, false, mSequenceContext.SequenceFile);

                        if (success)
                        {
                            return true;
                        }
                        return false;
                    }
                }
            }
            // The preview is enabled only while the options panel reports no error.
            if (mDataType == PropertyLoaderImportDataType.ImportPreview)
            {
                if (string.IsNullOrEmpty(mImportOptionsPanel.ErrorProviderMessage))
                {
                    return true;
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Disables option rows that the current plugin's override options fix or do not support.
        /// Rows not listed here are always enabled.
        /// </summary>
        public override bool GetEnabled(int columnId)
        {
            bool enabled = true;
            if (mDataType == PropertyLoaderImportDataType.ImportAllData || mDataType == PropertyLoaderImportDataType.PropertiesNotPresentInSource
               || mDataType == PropertyLoaderImportDataType.PropertiesNotPresentInDestination || mDataType == PropertyLoaderImportDataType.StepUniqueId
               || mDataType == PropertyLoaderImportDataType.Sequence || mDataType == PropertyLoaderImportDataType.AliasPath || mDataType == PropertyLoaderImportDataType.SourcePath)
            {
                string pluginId = mParentObject.GetValString("PluginId", 0);
                bool importAllData = mParentObject.GetValBoolean("Options.CommonOptions.ImportAllDataInSource", 0);

                // While import-all is set, the missing-in-source action is disabled regardless of
                // plugin, before any plugin lookup.
                if (mDataType == PropertyLoaderImportDataType.PropertiesNotPresentInSource && importAllData)
                {
                    return false;
                }

                // With no plugin chosen, the rows stay editable.
                if (string.IsNullOrWhiteSpace(pluginId))
                {
                    enabled = true;
                }
                else if (PluginModules.Instance.GetPropertyLoaderPluginForPluginId(pluginId) != null)
                {
                    // The checks below only ever clear the flag, so any one of them disables the
                    // row.
                    PropertyLoaderContext context = new CPropertyLoaderContext(mSequenceContext, true, mParentObject.GetPropertyObject("Options.CommonOptions", 0), Operation.Import);
                    COverrideOptions option = null;
                    option = OverrideOptionsManager.GetOverrideOptionsForPluginId(pluginId, context);

                    if (mDataType == PropertyLoaderImportDataType.ImportAllData && !option.SupportsImportAllData)
                    {
                        enabled = false;
                    }
                    if (mDataType == PropertyLoaderImportDataType.StepUniqueId && !string.IsNullOrEmpty(option.StepUniqueId))
                    {
                        enabled = false;
                    }
                    if (mDataType == PropertyLoaderImportDataType.Sequence && !string.IsNullOrEmpty(option.TargetSequenceName))
                    {
                        enabled = false;
                    }
                    if (mDataType == PropertyLoaderImportDataType.AliasPath && !option.SupportsAliases)
                    {
                        enabled = false;
                    }
                    // Import-all is also disabled when the plugin needs no property selector;
                    // SetPropertyObjectBasedOnPluginOption has already set the flag to true for
                    // such plugins.
                    if (mDataType == PropertyLoaderImportDataType.ImportAllData && !option.RequiresPropertySelector)
                    {
                        enabled = false;
                    }

                    if (mDataType == PropertyLoaderImportDataType.PropertiesNotPresentInSource)
                    {
                        // Both cases match values fixed in SetPropertyObjectBasedOnPluginOption:
                        // Skip without import-all support, or the plugin's own action when it
                        // overrides it.
                        if (!option.SupportsImportAllData || option.OverridePropertyNotPresentInSource)
                        {
                            enabled = false;
                        }
                    }

                    if (mDataType == PropertyLoaderImportDataType.PropertiesNotPresentInDestination)
                    {
                        if (option.OverridePropertyNotPresentInDestination)
                        {
                            enabled = false;
                        }
                    }
                    // A plugin-defined source location is written by
                    // SetPropertyObjectBasedOnPluginOption, so the path row is locked.
                    if (mDataType == PropertyLoaderImportDataType.SourcePath && !string.IsNullOrEmpty(option.SourceLocation))
                    {
                        enabled = false;
                    }
                }
            }

            // A plugin id with no loaded plugin skips every check, so the row stays enabled.
            return enabled;
        }

        /// <summary>
        /// The panel may expand every node of this tree.
        /// </summary>
        public override bool ExpandAll()
        {
            return true;
        }

    }
}
