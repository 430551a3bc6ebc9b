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
            mTargetSequenceName = commonOptions.GetValString("SequenceFile.Sequence", 0).EvaluateString(sequenceContext);
            mImportOptions = new CImportOptions(commonOptions, mPluginSpecificOptions, mTargetSequenceName);
            mPropertyLoaderContext = new CPropertyLoaderContext(sequenceContext, false, commonOptions, Operation.Import);
            mPropertyLoaderContext.Options = mImportOptions;

            string sequenceFilePath = PropertyLoaderConstants.CurrentSequenceFileFormat2;
            if (!commonOptions.GetValBoolean("SequenceFile.UseCurrentFile", 0))
            {
                sequenceFilePath = commonOptions.GetValString("SequenceFile.SequenceFilePath", 0).EvaluateString(sequenceContext);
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
        /// Does what the Import step does for the source up to the plug-in's import, which sets the source's values into the
        /// returned intermediate structure only: its loader objects hold copies of the properties, so nothing is written.
        /// </summary>
        /// <returns>The intermediate structure with the current (OldValue) and the imported values.</returns>
        internal CSequenceFileLoader ImportIntoIntermediateStructure()
        {
            IPropertyLoaderPlugin plugin = PluginModules.Instance.GetPropertyLoaderPluginForPluginId(mSource.GetValString("PluginId", 0), mSource.GetValString("PluginName", 0));
            if (plugin == null)
            {
                throw new InvalidOperationException(PropertyLoaderHelper.GetErrorStringForPluginAbsent(mPropertyLoaderContext.Engine, mSource));
            }

            mPropertyLoaderContext.InsidePlugin = true;
            CImportPropertyItems importItems = new CImportPropertyItems(mPropertyLoaderContext);
            CPropertySourceGroups propertySourceGroups = new CPropertySourceGroups(mPropertyLoaderContext);
            COverrideOptions overrideOption = new COverrideOptions();
            plugin.GetOverrideOption(mPropertyLoaderContext, overrideOption);
            if (overrideOption.SupportsImportAllData)
            {
                plugin.GetImportPropertyItems(mPropertyLoaderContext, importItems, propertySourceGroups, mImportOptions, mPluginSpecificOptions);
                importItems.RemoveSequenceForGlobals();
            }
            mPropertyLoaderContext.InsidePlugin = false;

            PropertyObject groups = mSource.GetPropertyObject("Options.CommonOptions.SequenceFile.PropertyLoaderGroups", 0);
            CSequenceFileLoader intermediateStructure = new IntermediateStructureCreator(groups, mPropertyLoaderContext, plugin, importItems,
                propertySourceGroups, mTargetSequenceName, mSequenceFileLoadHelper.SequenceFile, overrideOption.SupportsImportAllData).IntermediateStructure;
            if (mImportOptions.PropertyNotPresentInDestinationAction == PropertyNotPresentInDestination.Skip)
            {
                IntermediateStructureHelper.RemoveLoaderObjectWithNoDestinationObject(intermediateStructure);
            }

            mPropertyLoaderContext.InsidePlugin = true;
            string importSummary;
            plugin.Import(mPropertyLoaderContext, intermediateStructure, mImportOptions, mPluginSpecificOptions, out importSummary);
            mPropertyLoaderContext.InsidePlugin = false;
            return intermediateStructure;
        }

        /// <summary>
        /// Releases the target sequence file if it was loaded for this source.
        /// </summary>
        public void Dispose()
        {
            mSequenceFileLoadHelper.Dispose();
        }
    }
}
