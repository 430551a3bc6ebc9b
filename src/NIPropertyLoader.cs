/*
 * Runs property-loader steps that import property values into sequence files and station globals
 * from external sources, or export them out to such sources. The public entry points read each
 * configured entry of the step's PropertyLoaderSources array, resolve a plug-in by its id, load
 * the target sequence file and build an intermediate structure of groups and properties. The
 * plug-in then fills that structure on import, or writes it out on export. On import a
 * SequenceFileUpdater applies the structure, and its undo items are gathered so the whole step can
 * be offered as undo items or rolled back. The two internal overloads repeat the import and export
 * flow for a caller that supplies options directly, with no step object.
 */
using System;
using System.IO;
using System.Windows;
using NationalInstruments.TestStand.Interop.API;
using System.Reflection;
using NationalInstruments.TestStand.Interop.SequenceAnalyzer;
using NationalInstruments.TestStand.PropertyLoaderUI;
using NationalInstruments.TestStand.Interop.UI;
using System.Collections.Generic;
using NationalInstruments.TestStand.TSUtils;
using System.Linq;
using NationalInstruments.TestStand.Interop.SequenceAnalyzer.Implementation;
using System.IO.Compression;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Static entry points for the property loader. Every method wraps its work in a
    /// DisposableStaticProperties scope, so that scope is disposed when the method ends, also when
    /// it throws.
    /// </summary>
    public static class EntryPoints
    {
        #region Entry Points

        /// <summary>
        /// Imports each enabled source of the current step, in array order, stopping at the first
        /// failure. Errors are reported through Result.Error on the step, not thrown. Undo items
        /// from all successful sources are combined at the end: on success they are posted to the
        /// UI, and on failure they are undone.
        /// </summary>
        public static void Import(SequenceContext sequenceContext)
        {
            // Checked before the using block, so no static-properties scope is created for a null
            // context.
            if (sequenceContext == null)
            {
                throw new ArgumentNullException("sequenceContext");
            }

            using (var disposableStaticProperties = new DisposableStaticProperties(sequenceContext))
            {
                Step stepObject = sequenceContext.Step;
                // An array with one element per configured source; each element holds Enabled,
                // PluginId, PluginName and Options.
                PropertyObject usePropertyLoaderAdapterObject = stepObject.AsPropertyObject().GetPropertyObject("PropertyLoaderSources", (int)PropOptions.kPropOptions_NoOptions);

                // parentUndoStack gathers one combined station-globals undo item per source.
                // seqFileUndoStacks keeps one stack per distinct sequence file path, so that edits
                // to different files stay separate undo items.
                UndoStack parentUndoStack = sequenceContext.Engine.NewUndoStack();
                List<Tuple<string, UndoStack> > seqFileUndoStacks = new List<Tuple<string, UndoStack> >();
                int numUsePropertyLoaderAdapters = usePropertyLoaderAdapterObject.GetNumElements();
                // The stored number is cast straight to LogDataInResult and passed to the logger,
                // which decides what is written to the step result.
                LogDataInResult logDataInResult = (LogDataInResult)stepObject.AsPropertyObject().GetValNumber("LogDataInResult", (int)PropOptions.kPropOptions_NoOptions);
                ResultLogger resultLogger = new ResultLogger(stepObject, logDataInResult);
                // stepFailed selects, after the loop, between posting the gathered undo items and
                // undoing them. anyLoaderEnabled stays false when the array is empty or every
                // entry is disabled.
                bool stepFailed = false;
                bool anyLoaderEnabled = false;

                // Each iteration has its own try block. An exception from any stage of one source
                // (loading, plug-in lookup, import, update) ends the whole loop through the catch
                // below.
                for (int i = 0; i < numUsePropertyLoaderAdapters; i++)
                {
                    PropertyObject usePropertyLoaderAdapter = usePropertyLoaderAdapterObject.GetPropertyObjectByOffset(i, (int)PropOptions.kPropOptions_NoOptions);
                    try
                    {
                        // Disabled entries are skipped completely and do not set anyLoaderEnabled.
                        bool isImportEnabled = usePropertyLoaderAdapter.GetValBoolean("Enabled", (int)PropOptions.kPropOptions_NoOptions);
                        if (isImportEnabled)
                        {
                            anyLoaderEnabled = true;
                            //Option
                            PropertyObject commonOptions = usePropertyLoaderAdapter.GetPropertyObject("Options.CommonOptions", (int)PropOptions.kPropOptions_NoOptions);
                            PropertyObject pluginSpecificOptions = usePropertyLoaderAdapter.GetPropertyObject("Options.PluginSpecific", (int)PropOptions.kPropOptions_NoOptions);
                            string stepFilePath = usePropertyLoaderAdapter.GetValString("Options.CommonOptions.SequenceFile.Sequence", (int)PropOptions.kPropOptions_NoOptions);
                            // The stored value is an expression evaluated in the sequence context.
                            // An empty value stays empty and is not evaluated. A NULL result comes
                            // back as a string rather than throwing.
                            if (!string.IsNullOrEmpty(stepFilePath))
                            {
                                stepFilePath = sequenceContext.AsPropertyObject().EvaluateEx(stepFilePath, (int)EvalOptions.kEvalOptions_ConvertResultToString).GetValString("", (int)StringValOptions.kStringOptions_DontThrowOnNULL);
                            }
                            // stepFilePath is passed to the options here and later to
                            // IntermediateStructureCreator as the sequence name.
                            ImportOptions optionObject = new CImportOptions(commonOptions, pluginSpecificOptions, stepFilePath);
                            CPropertyLoaderContext pluginContext = new CPropertyLoaderContext(sequenceContext, false, commonOptions, Operation.Import);
                            pluginContext.Options = optionObject;

                            // With UseCurrentFile the literal marker "<Current Sequence File>" is
                            // handed to SequenceFileLoadHelper in place of a path. Otherwise the
                            // path expression is evaluated, and an empty expression leaves
                            // sourceFilePath as "".
                            bool useCurrentFile = usePropertyLoaderAdapter.GetValBoolean("Options.CommonOptions.SequenceFile.UseCurrentFile", (int)PropOptions.kPropOptions_NoOptions);
                            string sourceFilePath = "";
                            if (!useCurrentFile)
                            {
                                string srcFilePathExpression = usePropertyLoaderAdapter.GetValString("Options.CommonOptions.SequenceFile.SequenceFilePath", (int)PropOptions.kPropOptions_NoOptions);
                                if (!string.IsNullOrEmpty(srcFilePathExpression))
                                {
                                    sourceFilePath = sequenceContext.AsPropertyObject().EvaluateEx(srcFilePathExpression, (int)EvalOptions.kEvalOptions_ConvertResultToString).GetValString("", (int)(StringValOptions.kStringOptions_DontThrowOnNULL | StringValOptions.kStringOptions_DoThrowOnCStringExceptions));
                                }
                            }
                            else
                            {
                                sourceFilePath = "<Current Sequence File>";
                            }
                            // The helper is disposed at the end of each source, after the result
                            // has been logged and the undo items moved out of the updater.
                            using (SequenceFileLoadHelper seqHelper = new SequenceFileLoadHelper(sourceFilePath, sequenceContext, pluginContext.ExecutionHierarchyHelper, false, Operation.Import))
                            {
                                var sourceSequenceFile = seqHelper.SequenceFile;
                                pluginContext.TargetSequenceFile = sourceSequenceFile;

                                string pluginID = usePropertyLoaderAdapter.GetValString("PluginId", (int)PropOptions.kPropOptions_NoOptions);
                                // The plug-in id is checked only after the file has been loaded,
                                // so a load failure is reported first.
                                if (string.IsNullOrEmpty(pluginID))
                                {
                                    throw new InvalidOperationException(pluginContext.GetErrorDescription("PLUGIN_NOT_SELECTED_IMPORT"));
                                }

                                string pluginName = usePropertyLoaderAdapter.GetValString("PluginName", (int)PropOptions.kPropOptions_NoOptions);

                                //Get plug-in
                                IPropertyLoaderPlugin pluginModule = PluginModules.Instance.GetPropertyLoaderPluginForPluginId(pluginID, pluginName);

                                if (pluginModule == null)
                                {
                                    throw new InvalidOperationException(PropertyLoaderHelper.GetErrorStringForPluginAbsent(sequenceContext.Engine, usePropertyLoaderAdapter));
                                }

                                // InsidePlugin is set to true for the calls into the plug-in and
                                // reset to false after them.
                                pluginContext.InsidePlugin = true;
                                CImportPropertyItems importItems = new CImportPropertyItems(pluginContext);
                                CPropertySourceGroups propertySourceGroups = new CPropertySourceGroups(pluginContext);
                                COverrideOptions overrideOption = new COverrideOptions();
                                pluginModule.GetOverrideOption(pluginContext, overrideOption);
                                // When the plug-in does not support importing all data,
                                // importItems and propertySourceGroups stay as freshly created,
                                // and the creator gets false for that flag.
                                if (overrideOption.SupportsImportAllData)   //Whether plug-in supports importing all the sequence file data(from Source view) rather than only properties.
                                {
                                    pluginModule.GetImportPropertyItems(pluginContext, importItems, propertySourceGroups, optionObject, pluginSpecificOptions);
                                    importItems.RemoveSequenceForGlobals();
                                }
                                pluginContext.InsidePlugin = false;

                                PropertyObject propertyLoaderGroups = usePropertyLoaderAdapter.GetPropertyObject("Options.CommonOptions.SequenceFile.PropertyLoaderGroups", (int)PropOptions.kPropOptions_NoOptions);
                                // Builds the intermediate structure from the configured
                                // PropertyLoaderGroups. The plug-in fills this structure during
                                // Import, and the updater applies it.
                                IntermediateStructureCreator structureCreator = new IntermediateStructureCreator(propertyLoaderGroups, pluginContext, pluginModule, importItems, propertySourceGroups, stepFilePath, sourceSequenceFile, overrideOption.SupportsImportAllData);
                                CSequenceFileLoader intermediateStructure = structureCreator.IntermediateStructure;

                                // With the Skip action, loader objects that have no destination
                                // object are removed before the plug-in runs, so the plug-in never
                                // sees them.
                                if (optionObject.PropertyNotPresentInDestinationAction == PropertyNotPresentInDestination.Skip)
                                {
                                    IntermediateStructureHelper.RemoveLoaderObjectWithNoDestinationObject(intermediateStructure);
                                }

                                pluginContext.InsidePlugin = true;
                                string importSummary = "";
                                // The plug-in's importSummary is not used by this method.
                                pluginModule.Import(pluginContext, intermediateStructure, optionObject, pluginSpecificOptions, out importSummary);
                                pluginContext.InsidePlugin = false;

                                SequenceFileUpdater updater = new SequenceFileUpdater(pluginContext, intermediateStructure);
                                // If the update fails partway, every undo item on each of the
                                // updater's stacks is folded into one item and undone. Station
                                // globals are restored before the sequence file. The exception is
                                // then rethrown to the per-source catch, which fails the step.
                                try
                                {
                                    updater.Update();
                                }
                                catch
                                {
                                    int globalUndoItemCount = updater.StationGlobalsUndoStack.UndoItems.Count;
                                    if (globalUndoItemCount > 0)
                                    {
                                        updater.StationGlobalsUndoStack.AggregateTopUndoItems(globalUndoItemCount, "");
                                        updater.StationGlobalsUndoStack.Undo();
                                    }
                                    int seqItemCount = updater.SequenceFileUndoStack.UndoItems.Count;
                                    if (seqItemCount > 0)
                                    {
                                        updater.SequenceFileUndoStack.AggregateTopUndoItems(seqItemCount, "");
                                        updater.SequenceFileUndoStack.Undo();
                                    }
                                    throw;
                                }
                                // Reached only after a successful update, so the logger records
                                // only applied sources.
                                resultLogger.AddResult(intermediateStructure, pluginContext.SourceLocation);

                                // The stack's items are folded into one, which is then the only
                                // item at index 0. That item is removed from the updater's stack
                                // and pushed onto the shared parent stack. Example: three
                                // station-global edits become one item on parentUndoStack.
                                int globalUndoItems = updater.StationGlobalsUndoStack.UndoItems.Count;
                                if (globalUndoItems > 0)
                                {
                                    updater.StationGlobalsUndoStack.AggregateTopUndoItems(globalUndoItems, "");
                                    IUndoItem globalUndoItem = updater.StationGlobalsUndoStack.UndoItems.Remove(0);
                                    parentUndoStack.Push(globalUndoItem);
                                }
                                // Sequence-file undo items are grouped by file path, ignoring
                                // case. Example: sources 0 and 2 both update the same file path
                                // written in different case. They share one stack holding two
                                // items, which is folded into a single item further down.
                                int seqFileItems = updater.SequenceFileUndoStack.UndoItems.Count;
                                if (seqFileItems > 0)
                                {
                                    updater.SequenceFileUndoStack.AggregateTopUndoItems(seqFileItems, "");
                                    IUndoItem seqFileUndoItem = updater.SequenceFileUndoStack.UndoItems.Remove(0);
                                    string seqFilePath = intermediateStructure.SequenceFile.Path;
                                    Tuple<string, UndoStack> existingItem = seqFileUndoStacks.Find(x => MiscUtil.StringEqualsIgnoreCase(seqFilePath, x.Item1));
                                    if (existingItem == null)   //new item
                                    {
                                        existingItem = new Tuple<string, UndoStack>(seqFilePath, pluginContext.Engine.NewUndoStack());
                                        seqFileUndoStacks.Add(existingItem);
                                    }
                                    existingItem.Item2.Push(seqFileUndoItem);
                                }

                            } //using(SequenceFileLoadHelper seqHelper = new SequenceFileLoadHelper())
                        }

                    }
                    catch (Exception ex)
                    {
                        // Error code -17500 is written together with a message built from the
                        // exception and the index of the failing source.
                        stepObject.AsPropertyObject().SetValNumber("Result.Error.Code", (int)PropOptions.kPropOptions_NoOptions, -17500);
                        String message = PropertyLoaderUtil.GetErrorMessageForImportAndExport(ex, i, usePropertyLoaderAdapterObject);
                        stepObject.AsPropertyObject().SetValString("Result.Error.Msg", (int)PropOptions.kPropOptions_NoOptions, message);
                        stepObject.AsPropertyObject().SetValBoolean("Result.Error.Occurred", (int)PropOptions.kPropOptions_NoOptions, true);
                        stepFailed = true;
                        // Stops after the first failing source. Undo items from earlier successful
                        // sources are still on the stacks and are undone below, because stepFailed
                        // is now true.
                        break;
                    }
                } //for (int i = 0; i < numUsePropertyLoaderAdapters; i++)

                // Also true for an empty source array. In that case the loop did no work and the
                // undo stacks are empty.
                if (!anyLoaderEnabled)
                {
                    object arg;
                    String error = sequenceContext.Engine.GetResourceString("PROPERTY_LOADER", "NO_SOURCE_CONFIGURED", Type.Missing, out arg);
                    stepObject.AsPropertyObject().SetValNumber("Result.Error.Code", (int)PropOptions.kPropOptions_NoOptions, -17500);
                    stepObject.AsPropertyObject().SetValString("Result.Error.Msg", (int)PropOptions.kPropOptions_NoOptions, error);
                    stepObject.AsPropertyObject().SetValBoolean("Result.Error.Occurred", (int)PropOptions.kPropOptions_NoOptions, true);
                    stepFailed = true;
                }

                //Log importFile information
                if (!stepFailed)
                {
                    // Result logging happens only when no source failed and at least one was
                    // enabled.
                    resultLogger.LogResultToStep();
                }

                //ParentUndo
                object descriptionArg;
                // The localized UNDO_DESCRIPTION names the combined undo items for both the parent
                // stack and the per-file stacks.
                string parentItemName = sequenceContext.Engine.GetResourceString("PROPERTY_LOADER", "UNDO_DESCRIPTION", Type.Missing, out descriptionArg);
                int parentUndoItems = parentUndoStack.UndoItems.Count;
                // On success the single combined item is handed to the UI as a new undo-stack
                // entry. On failure it is undone at once, which reverts station-global changes
                // made by sources processed before the failure.
                if (parentUndoItems > 0)
                {
                    parentUndoStack.AggregateTopUndoItems(parentUndoItems, parentItemName);
                    IUndoItem parentUndoItem = parentUndoStack.UndoItems.Remove(0);
                    if (!stepFailed)
                    {
                        sequenceContext.Thread.PostUIMessageEx(UIMessageCodes.UIMsg_NewUndoStackItem, 0, "", parentUndoItem);
                    }
                    else
                    {
                        parentUndoItem.Undo();
                    }
                }

                // The same post-or-undo choice is made once for each distinct sequence file.
                int fileUndoStackCount = seqFileUndoStacks.Count;
                for (int i = 0; i < fileUndoStackCount; i++)
                {
                    UndoStack fileUndoStack = seqFileUndoStacks[i].Item2;
                    int seqFileUndoItems = fileUndoStack.UndoItems.Count;
                    if (seqFileUndoItems > 0)
                    {
                        fileUndoStack.AggregateTopUndoItems(seqFileUndoItems, parentItemName);
                        IUndoItem seqFileUndoItem = fileUndoStack.UndoItems.Remove(0);
                        if (!stepFailed)
                        {
                            sequenceContext.Thread.PostUIMessageEx(UIMessageCodes.UIMsg_NewUndoStackItem, 0, "", seqFileUndoItem);
                        }
                        else
                        {
                            seqFileUndoItem.Undo();
                        }
                    }
                }

                // Sequence-file change propagation is posted only when the context allows tracing;
                // it does not depend on stepFailed.
                if (sequenceContext.CanTrace())
                {
                    sequenceContext.Engine.PostUIMessage(sequenceContext.Execution, sequenceContext.Thread, UIMessageCodes.UIMsg_PropagateSequenceFileChanges);
                }
            }
        }

        /// <summary>
        /// Exports each enabled source of the current step. Unlike Import there is no try/catch, so
        /// an exception leaves this method at once and skips the remaining sources. No undo items
        /// are gathered, and a step with no enabled source is not treated as an error.
        /// </summary>
        public static void Export(SequenceContext sequenceContext, bool isEditTime, AliasNames aliasNamesObject)
        {
            if (sequenceContext == null)
            {
                throw new ArgumentNullException("sequenceContext");
            }
            using (var disposableStaticProperties = new DisposableStaticProperties(sequenceContext))
            {
                Step stepObject = sequenceContext.Step;
                PropertyObject usePropertyLoaderAdapterObject = stepObject.AsPropertyObject().GetPropertyObject("PropertyLoaderSources", (int)PropOptions.kPropOptions_NoOptions);

                int numUsePropertyLoaderAdapters = usePropertyLoaderAdapterObject.GetNumElements();

                for (int i = 0; i < numUsePropertyLoaderAdapters; i++)
                {
                    PropertyObject usePropertyLoaderAdapter = usePropertyLoaderAdapterObject.GetPropertyObjectByOffset(i, (int)PropOptions.kPropOptions_NoOptions);

                    bool isExportEnabled = usePropertyLoaderAdapter.GetValBoolean("Enabled", (int)PropOptions.kPropOptions_NoOptions);
                    if (isExportEnabled)
                    {
                        //Option
                        PropertyObject commonOptions = usePropertyLoaderAdapter.GetPropertyObject("Options.CommonOptions", (int)PropOptions.kPropOptions_NoOptions);
                        PropertyObject pluginSpecificOptions = usePropertyLoaderAdapter.GetPropertyObject("Options.PluginSpecific", (int)PropOptions.kPropOptions_NoOptions);
                        ExportOptions optionObject = new CExportOptions(commonOptions, pluginSpecificOptions);
                        // isEditTime comes from the caller here, whereas Import always passes
                        // false.
                        CPropertyLoaderContext pluginContext = new CPropertyLoaderContext(sequenceContext, isEditTime, commonOptions, Operation.Export);
                        pluginContext.Options = optionObject;

                        string pluginID = usePropertyLoaderAdapter.GetValString("PluginId", (int)PropOptions.kPropOptions_NoOptions);

                        //Get plug-in
                        IPropertyLoaderPlugin pluginModule = PluginModules.Instance.GetPropertyLoaderPluginForPluginId(pluginID);

                        if (pluginModule == null)
                        {
                            throw new InvalidOperationException(PropertyLoaderHelper.GetErrorStringForPluginAbsent(sequenceContext.Engine, usePropertyLoaderAdapter));
                        }
                        //Alias
                        if ((aliasNamesObject != null) && (aliasNamesObject.Count != 0))
                        {
                            AliasHelper aliasHelper = new AliasHelper(pluginContext, pluginModule);
                            aliasHelper.StoreAlias(aliasNamesObject);
                        }

                        // The target path is resolved the same way as the source path in Import:
                        // either the current-file marker, an evaluated expression, or "" when the
                        // expression is empty.
                        bool useCurrentFile = usePropertyLoaderAdapter.GetValBoolean("Options.CommonOptions.SequenceFile.UseCurrentFile", (int)PropOptions.kPropOptions_NoOptions);
                        string targetFilePath = "";
                        if (!useCurrentFile)
                        {
                            string targetFilePathExpression = usePropertyLoaderAdapter.GetValString("Options.CommonOptions.SequenceFile.SequenceFilePath", (int)PropOptions.kPropOptions_NoOptions);
                            if (!string.IsNullOrEmpty(targetFilePathExpression))
                            {
                                targetFilePath = sequenceContext.AsPropertyObject().EvaluateEx(targetFilePathExpression, (int)EvalOptions.kEvalOptions_ConvertResultToString).GetValString("", (int)StringValOptions.kStringOptions_DontThrowOnNULL | (int)StringValOptions.kStringOptions_DoThrowOnCStringExceptions);
                            }
                        }
                        else
                        {
                            targetFilePath = "<Current Sequence File>";
                        }
                        using (SequenceFileLoadHelper seqHelper = new SequenceFileLoadHelper(targetFilePath, sequenceContext, pluginContext.ExecutionHierarchyHelper, false, Operation.Import))
                        {
                            var targetSequenceFile = seqHelper.SequenceFile;
                            pluginContext.TargetSequenceFile = targetSequenceFile;

                            PropertyObject itemsToExport = usePropertyLoaderAdapter.GetPropertyObject("Options.CommonOptions.SequenceFile.PropertyLoaderGroups", (int)PropOptions.kPropOptions_NoOptions);
                            // The creator gets empty import items and source groups, the "<All
                            // Sequences>" sequence name and false for import-all-data, so the
                            // structure comes only from the configured groups.
                            IntermediateStructureCreator structureCreator = new IntermediateStructureCreator(itemsToExport, pluginContext, pluginModule, new CImportPropertyItems(pluginContext), new CPropertySourceGroups(pluginContext), "<All Sequences>", targetSequenceFile, false);
                            CSequenceFileLoader intermediateStructure = structureCreator.IntermediateStructure;

                            pluginContext.InsidePlugin = true;

                            string exportSummary = "";
                            // The plug-in writes the structure out. Nothing is applied back to the
                            // sequence file, and exportSummary is not used.
                            pluginModule.Export(pluginContext, intermediateStructure, optionObject, pluginSpecificOptions, out exportSummary);
                            pluginContext.InsidePlugin = false;

                        }
                    }//isExportEnabled
                }//for (int i = 0; i < numUsePropertyLoaderAdapters; i++)

            }
        }

        //Expose common method for Info plug-in
        internal static CSequenceFileLoader Import(SequenceContext sequenceContext, string sourceLocation, string aliasLocation, string pluginId, string pluginName, string pluginFormat, CImportOptions importOptions, PropertyObject pluginSpecificOptions, SequenceFile targetSequenceFile, string targetSequenceName, PropertyObject groupsPropertyObject, bool useAlias, out UndoStack sequenceFileUndoStack, out UndoStack stationGlobalUndoStack, out string importSummary)
        {
            // Import overload that takes options, locations and target file directly. Errors are
            // thrown rather than written to a step. On success the updater's undo stacks are
            // handed back to the caller without being folded or posted.
            using (var disposableStaticProperties = new DisposableStaticProperties(sequenceContext))
            {
                // The context is built for edit time, with explicit source and alias locations and
                // the useAlias flag, instead of reading CommonOptions from a step.
                CPropertyLoaderContext pluginContext = new CPropertyLoaderContext(sequenceContext, true, sourceLocation, aliasLocation, Operation.Import, useAlias);

                //Option
                pluginContext.TargetSequenceFile = targetSequenceFile;
                pluginContext.Options = importOptions;

                // Unlike the step-based Import, the plug-in id is checked before any file work,
                // since the target file is already supplied.
                if(string.IsNullOrEmpty(pluginId))
                {
                    throw new InvalidOperationException(pluginContext.GetErrorDescription("PLUGIN_NOT_SELECTED_IMPORT"));
                }
                //Get plug-in
                IPropertyLoaderPlugin pluginModule = PluginModules.Instance.GetPropertyLoaderPluginForPluginId(pluginId);

                if (pluginModule == null)
                {
                    // The message includes the plug-in name, id and format so the caller can tell
                    // which plug-in was missing.
                    throw new InvalidOperationException(MiscUtil.RStringFormat(pluginContext.SequenceContext.Engine, "PROPERTY_LOADER", "UNABLE_DETERMINE_PLUGIN", pluginName, pluginId, pluginFormat));
                }

                CImportPropertyItems importItems = new CImportPropertyItems(pluginContext);
                CPropertySourceGroups propertySourceGroups = new CPropertySourceGroups(pluginContext);
                COverrideOptions overrideOption = new COverrideOptions();
                pluginModule.GetOverrideOption(pluginContext, overrideOption);
                // As in the step-based flow, import items are requested only from plug-ins that
                // support importing all data. The sequence entries for globals are then removed
                // from them.
                if (overrideOption.SupportsImportAllData)   //Whether plug-in supports importing all the sequence file data(from Source view) rather than only properties.
                {
                    pluginModule.GetImportPropertyItems(pluginContext, importItems, propertySourceGroups, importOptions, pluginSpecificOptions);
                    importItems.RemoveSequenceForGlobals();
                }

                // targetSequenceName takes the place of the evaluated step expression used by the
                // step-based Import.
                IntermediateStructureCreator structureCreator = new IntermediateStructureCreator(groupsPropertyObject, pluginContext, pluginModule, importItems, propertySourceGroups, targetSequenceName, targetSequenceFile, overrideOption.SupportsImportAllData);
                CSequenceFileLoader intermediateStructure = structureCreator.IntermediateStructure;
                

                // Skip removes loader objects that have no destination before the plug-in import,
                // matching the step-based flow.
                if (importOptions.PropertyNotPresentInDestinationAction == PropertyNotPresentInDestination.Skip)
                {
                    IntermediateStructureHelper.RemoveLoaderObjectWithNoDestinationObject(intermediateStructure);
                }


                // importSummary is filled by the plug-in and returned to the caller through the
                // out parameter.
                pluginModule.Import(pluginContext, intermediateStructure, importOptions, pluginSpecificOptions, out importSummary);

                SequenceFileUpdater updater = new SequenceFileUpdater(pluginContext, intermediateStructure);
                // On failure, the changes already applied are rolled back: station globals first,
                // then the sequence file. The exception is then rethrown, so the out stacks are
                // never assigned to the caller.
                try
                {
                    updater.Update();
                }
                catch
                {
                    int globalUndoItemCount = updater.StationGlobalsUndoStack.UndoItems.Count;
                    if (globalUndoItemCount > 0)
                    {
                        updater.StationGlobalsUndoStack.AggregateTopUndoItems(globalUndoItemCount, "");
                        updater.StationGlobalsUndoStack.Undo();
                    }
                    int seqItemCount = updater.SequenceFileUndoStack.UndoItems.Count;
                    if (seqItemCount > 0)
                    {
                        updater.SequenceFileUndoStack.AggregateTopUndoItems(seqItemCount, "");
                        updater.SequenceFileUndoStack.Undo();
                    }
                    throw;
                }
                // The caller now owns these stacks and decides whether to post, combine or undo
                // their items.
                sequenceFileUndoStack = updater.SequenceFileUndoStack;
                stationGlobalUndoStack = updater.StationGlobalsUndoStack;
                return intermediateStructure;
            }
        }

        //Expose common method for Info plug-in
        internal static CSequenceFileLoader Export(SequenceContext sequenceContext, string sourceLocation, string aliasLocation, string pluginId, string pluginName, string pluginFormat, CExportOptions exportOptions, PropertyObject pluginSpecificOptions, SequenceFile targetSequenceFile, string targetSequenceName, PropertyObject groupsPropertyObject, CAliasNames aliasNames, bool useAlias, out string exportSummary)
        {
            // Export overload for a caller that supplies everything directly. Unlike the internal
            // Import, it does not check for an empty plug-in id before the lookup. It returns the
            // structure after the plug-in has written it out.
            using (var disposableStaticProperties = new DisposableStaticProperties(sequenceContext))
            {
                CPropertyLoaderContext pluginContext = new CPropertyLoaderContext(sequenceContext, true, sourceLocation, aliasLocation, Operation.Export, useAlias);

                //Option
                pluginContext.TargetSequenceFile = targetSequenceFile;
                pluginContext.Options = exportOptions;

                //Get plug-in
                IPropertyLoaderPlugin pluginModule = PluginModules.Instance.GetPropertyLoaderPluginForPluginId(pluginId);

                if (pluginModule == null)
                {
                    // The missing plug-in is reported with its name, id and format, as in the
                    // internal Import.
                    throw new InvalidOperationException(MiscUtil.RStringFormat(sequenceContext.Engine, "PROPERTY_LOADER", "UNABLE_DETERMINE_PLUGIN", pluginName, pluginId, pluginFormat));
                }
                //Alias
                if (aliasNames != null)
                {
                    AliasHelper aliasHelper = new AliasHelper(pluginContext, pluginModule);
                    aliasHelper.StoreAlias(aliasNames);
                }
                CImportPropertyItems importItems = new CImportPropertyItems(pluginContext);
                CPropertySourceGroups propertySourceGroups = new CPropertySourceGroups(pluginContext);

                // The newly created, empty item and group collections together with false for
                // import-all-data mean that the structure comes only from groupsPropertyObject.
                IntermediateStructureCreator structureCreator = new IntermediateStructureCreator(groupsPropertyObject, pluginContext, pluginModule, importItems, propertySourceGroups, targetSequenceName, targetSequenceFile, false);
                CSequenceFileLoader intermediateStructure = structureCreator.IntermediateStructure;

                // No SequenceFileUpdater runs on export, so the target file is not modified and no
                // undo stacks are produced.
                pluginModule.Export(pluginContext, intermediateStructure, exportOptions, pluginSpecificOptions, out exportSummary);

                return intermediateStructure;
            }
        }

    }
        #endregion




}
