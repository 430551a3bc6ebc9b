using System;
using System.Runtime.InteropServices;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;
using API = NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoader
{
#pragma warning disable CS1591 // For missing XML comments
    /// <summary>
    /// The context that is available to the import or export methods of the plug-in. It contains a SequenceContext
    /// </summary>
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("F07ED151-DC48-48D0-97DF-1CC6E715C3CD")]
    public class CPropertyLoaderContext : PropertyLoaderContext
    {
        /// <summary>
        /// Creates a new instance of CPropertyLoaderContext
        /// </summary>
        internal CPropertyLoaderContext()
        {
            // This is a bare context with no SequenceContext, so Engine and Execution return null.
            // GetErrorDescription then passes a null engine. UseAlias defaults to true here, while
            // the property-object constructor reads it from the options.
            SequenceContext = null;
            ExecutionHierarchyHelper = null;
            IsUsingTool = false;
            SourceLocation = string.Empty;
            Operation = Operation.Import;
            Options = null;
            InsidePlugin = false;
            UseAlias = true;
        }

        /// <summary>
        /// Creates a new instance of CPropertyLoaderContext from context, edit time flag, source options and operation
        /// </summary>
        /// <param name="sequenceContext"> An instance of TestStand SequenceContext.</param>
        /// <param name="isEditTime">Specifies the current mode of operation, if true the Loader is running through the TestStand Import/Export Properties tool.</param>
        /// <param name="commonOptions">Specifies the options used to interact with the source, object instance holding source(location and alias) options in the form of TestStand properties.</param>
        /// <param name="propertyLoaderOperation">Specifies if it has an import or export operation.</param>
        internal CPropertyLoaderContext(API.SequenceContext sequenceContext, bool isEditTime, API.PropertyObject commonOptions, Operation propertyLoaderOperation)
        {
            SequenceContext = sequenceContext;
            this.Operation = propertyLoaderOperation;
            // The helper is built from the same sequence context, so both refer to the same
            // execution.
            ExecutionHierarchyHelper = new ExecutionHierarchyHelper(sequenceContext);
            IsUsingTool = isEditTime;
            // Source.Location holds an expression, not a literal path. It is evaluated against the
            // sequence context with DoNotAlterValues so the evaluation does not change variable
            // values. Its string result becomes SourceLocation.
            string sourceLocation = commonOptions.GetValString("Source.Location", 0);
            // When the expression is empty, SourceLocation is never assigned in this constructor
            // and stays null, not empty as in the parameterless one. AliasLocation follows the
            // same rule below.
            if (!String.IsNullOrEmpty(sourceLocation))
            {
                SourceLocation = sequenceContext.AsPropertyObject().EvaluateEx(sourceLocation,
                    (int)API.EvaluationOptions.DoNotAlterValues).GetValString(String.Empty,
                    128);
            }

            string aliasLocation = commonOptions.GetValString("Source.AliasLocation", 0);
            if (!String.IsNullOrEmpty(aliasLocation))
            {
                // The alias location is also an expression. Its evaluated string, not the
                // expression text, is stored.
                API.PropertyObject aliasProp = sequenceContext.AsPropertyObject().EvaluateEx(aliasLocation,
                    (int)API.EvaluationOptions.DoNotAlterValues);
                AliasLocation = aliasProp.GetValString(String.Empty,
                    128);
            }
            // UseAlias is read whether or not an alias location was given.
            UseAlias = commonOptions.GetValBoolean("Source.UseAlias", 0);
        }

        /// <summary>
        /// Creates a new instance of CPropertyLoaderContext from a context, sources locations and operation.
        /// </summary>
        /// <param name="sequenceContext"> An instance of TestStand SequenceContext.</param>
        /// <param name="isEditTime">Specifies the current mode of operation, if true the Loader is running through the TestStand Import/Export Properties tool.</param>
        /// <param name="sourceLocation">Specifies the source location.</param>
        /// <param name="aliasLocation">This location holds custom properties and their value pertaining to the source location.</param>
        /// <param name="propertyLoaderOperation">Specifies if it has an import or export operation.</param>
        /// <param name="useAlias">Specifies whether the current operation uses the Alias in the overrides option dialog.</param>
        internal CPropertyLoaderContext(API.SequenceContext sequenceContext, bool isEditTime, string sourceLocation, string aliasLocation, Operation propertyLoaderOperation, bool useAlias)
        {
            // The locations are taken as already resolved and stored without evaluation. No
            // constructor sets TargetSequenceFile, Options or InsidePlugin. Those keep their type
            // defaults until assigned through their setters.
            SequenceContext = sequenceContext;
            this.Operation = propertyLoaderOperation;
            ExecutionHierarchyHelper = new ExecutionHierarchyHelper(sequenceContext);
            IsUsingTool = isEditTime;
            SourceLocation = sourceLocation;
            AliasLocation = aliasLocation;
            UseAlias = useAlias;
        }

        /// <summary>
        /// A TestStand object containing the data to process.
        /// </summary>
        public API.SequenceContext SequenceContext { get; internal set; }
        /// <summary>
        /// Specifies the file path or location of the source.
        /// </summary>
        public string SourceLocation { get; internal set; }
        /// <summary>
        /// This location holds custom properties and their value pertaining to the source location.
        /// </summary>
        public string AliasLocation { get; internal set; }
        /// <summary>
        /// Specifies whether the current operation is Import or Export.
        /// </summary>
        public Operation Operation { get; internal set; }
        /// <summary>
        /// Specifies whether or not the loader is using TestStand Import/Export Properties tool.
        /// </summary>
        public bool IsUsingTool { get; internal set; }
        /// <summary>
        /// Specifies the destination of the import operation.
        /// This is the same as SequenceContext.Sequence, but this returns a SequenceFile instead of a Sequence
        /// </summary>
        public API.SequenceFile TargetSequenceFile { get; internal set; }
        
        /// <summary>
        /// Gets the Engine from the context, given from the SequenceContext.
        /// </summary>
        public API.Engine Engine
        {
            get
            {
                API.Engine engine = null;
                // Returns null instead of throwing when there is no sequence context.
                if (SequenceContext !=
                    null) { engine = SequenceContext.Engine; }
                return engine;
            }
        }

        #region Internal Members

        /// <summary>
        /// Specifies whether or not the loader is using the "Use Alias from Properties file" option in the TestStand Import/Export Properties tool.
        /// True if it is using the "Use Alias from Properties file" option.
        /// False if it is using the "Show the source options dialog" option. 
        /// </summary>
        internal bool UseAlias { get; set; }

        /// <summary>
        /// Holds the helper functions related to the execution hierarchy.
        /// </summary>
        internal ExecutionHierarchyHelper ExecutionHierarchyHelper { get; set; }

        /// <summary>
        /// Holds the Options instance with plugin specific options from the OverrideOptions method in PropertyLoaderPlugin class.
        /// </summary>
        internal Options Options { get; set; }

        /// <summary>
        /// Specifies whether or not the loader is using the PropertyLoader interface through the native plugin.
        /// </summary>
        internal bool InsidePlugin { get; set; }

        /// <summary>
        /// Gets the Execution from the context, given from the SequenceContext.
        /// The Execution is internal as of now, it might be an issue to have it 
        /// public as it will expose other plug-ins' data.
        /// </summary>
        internal API.Execution Execution
        {
            get
            {
                API.Execution execution = null;
                // Follows the same null rule as Engine.
                if (SequenceContext !=
                    null) { execution = SequenceContext.Execution; }
                return execution;
            }
        }

        #region Strings and Errors

        /// <summary>
        /// Fetches the error description from the plug-in locale
        /// The format  args must be in {0} format. Say for example if the key's message is "numbers are {0} and {1}",
        /// the caller of this method must pass 2 objects.
        /// The object can be number, null, string etc.
        /// </summary>
        /// <param name="key">The string key from .strings file</param>
        /// <param name="args">Any format args that must be formatted before returning the error</param>
        /// <returns>The error description</returns>
        internal string GetErrorDescription(string key, params Object[] args)
        {
            // Strings are looked up under the PROPERTY_LOADER category. The args fill the {n}
            // placeholders in order, so their count must match the message stored for key.
            return MiscUtil.RStringFormat(Engine, "PROPERTY_LOADER", key, args);
        }

        #endregion

        #endregion
    }
#pragma warning restore CS1591 // For missing XML comments
}
