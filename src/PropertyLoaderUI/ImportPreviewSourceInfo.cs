using System;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoader;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// A Property Loader source to preview: an element of a step's PropertyLoaderSources with its options evaluated in a
    /// sequence context, and the sequence file it imports into. Dispose releases that file if it had to be loaded.
    /// </summary>
    [Serializable]
    public class ImportPreviewSourceInfo : IDisposable
    {
        private PropertyObject mSource;
        private PropertyObject mPluginSpecificOptions;
        private CImportOptions mImportOptions;
        private CPropertyLoaderContext mPropertyLoaderContext;
        private string mTargetSequenceName;
        private SequenceFileLoadHelper mSequenceFileLoadHelper;

        /// <summary>
        /// Reads and evaluates the options of a source as the Import step does.
        /// </summary>
        /// <param name="propertyLoaderSource">The source (an element of the step's PropertyLoaderSources).</param>
        /// <param name="sequenceContext">The context of the step.</param>
        public ImportPreviewSourceInfo(PropertyObject propertyLoaderSource, SequenceContext sequenceContext)
        {
            mSource = propertyLoaderSource;
            PropertyObject commonOptions = propertyLoaderSource.GetPropertyObject("Options.CommonOptions", 0);
            mPluginSpecificOptions = propertyLoaderSource.GetPropertyObject("Options.PluginSpecific", 0);
            mTargetSequenceName = Evaluate(sequenceContext, commonOptions.GetValString("SequenceFile.Sequence", 0));
            mImportOptions = new CImportOptions(commonOptions, mPluginSpecificOptions, mTargetSequenceName);
            mPropertyLoaderContext = new CPropertyLoaderContext(sequenceContext, false, commonOptions, Operation.Import);
            mPropertyLoaderContext.Options = mImportOptions;

            string sequenceFilePath = PropertyLoaderConstants.CurrentSequenceFileFormat2;
            if (!commonOptions.GetValBoolean("SequenceFile.UseCurrentFile", 0))
            {
                sequenceFilePath = Evaluate(sequenceContext, commonOptions.GetValString("SequenceFile.SequenceFilePath", 0));
            }
            mSequenceFileLoadHelper = new SequenceFileLoadHelper(sequenceFilePath, sequenceContext, mPropertyLoaderContext.ExecutionHierarchyHelper, false, Operation.Import);
            mPropertyLoaderContext.TargetSequenceFile = mSequenceFileLoadHelper.SequenceFile;
        }

        /// <summary>
        /// Location of the source.
        /// </summary>
        internal string SourceLocation
        {
            get { return mPropertyLoaderContext.SourceLocation; }
        }

        /// <summary>
        /// Imports the source through the Property Loader's own import path, then undoes what it changed, so that only the
        /// returned intermediate structure keeps the current (OldValue) and the imported values.
        /// </summary>
        /// <returns>The intermediate structure with the current and the imported values.</returns>
        internal CSequenceFileLoader ImportIntoIntermediateStructure()
        {
            UndoStack sequenceFileUndoStack;
            UndoStack stationGlobalsUndoStack;
            string importSummary;
            CSequenceFileLoader intermediateStructure = EntryPoints.Import(mPropertyLoaderContext.SequenceContext, mPropertyLoaderContext.SourceLocation,
                mPropertyLoaderContext.AliasLocation, mSource.GetValString("PluginId", 0), mSource.GetValString("PluginName", 0), mSource.GetValString("Format", 0),
                mImportOptions, mPluginSpecificOptions, mSequenceFileLoadHelper.SequenceFile, mTargetSequenceName,
                mSource.GetPropertyObject("Options.CommonOptions.SequenceFile.PropertyLoaderGroups", 0), mPropertyLoaderContext.UseAlias,
                out sequenceFileUndoStack, out stationGlobalsUndoStack, out importSummary);
            foreach (UndoStack undoStack in new[] { sequenceFileUndoStack, stationGlobalsUndoStack })
            {
                if (undoStack.UndoItems.Count > 0)
                {
                    undoStack.AggregateTopUndoItems(undoStack.UndoItems.Count, "");
                    undoStack.Undo();
                }
            }
            return intermediateStructure;
        }

        /// <summary>
        /// Releases the target sequence file if it was loaded for this source.
        /// </summary>
        public void Dispose()
        {
            mSequenceFileLoadHelper.Dispose();
        }

        private static string Evaluate(SequenceContext sequenceContext, string expression)
        {
            if (string.IsNullOrEmpty(expression))
            {
                return "";
            }
            return sequenceContext.AsPropertyObject().EvaluateEx(expression, (int)EvalOptions.kEvalOptions_ConvertResultToString)
                .GetValString("", (int)StringValOptions.kStringOptions_DontThrowOnNULL);
        }
    }
}
