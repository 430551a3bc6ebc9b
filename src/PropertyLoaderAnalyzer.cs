/*
 * Checks a Property Loader step for the sequence analyzer and reports any problems as analysis
 * messages. ValidatePropertyLoaderStep is the entry point: it builds an analyzer around the
 * analysis context and runs Validate inside a DisposableStaticProperties scope tied to the edit
 * context. Validate runs its passes in a fixed order, and each pass walks the step's
 * PropertyLoaderSources array, reading each source's settings by lookup string. Messages go out
 * under NI_FileNotFound, NI_InvalidPropertyValue and NI_InvalidPropertyLoaderSource, and the
 * passes for these rules return early when their rule is disabled. The message text comes from
 * GetErrorDescription.
 */
namespace NationalInstruments.TestStand.PropertyLoader
{
	using System;
	using TSUtils = NationalInstruments.TestStand.TSUtils;
	using API = NationalInstruments.TestStand.Interop.API;
	using SeqAnalyzer = NationalInstruments.TestStand.Interop.SequenceAnalyzer;
	using NationalInstruments.TestStand.TSUtils;
    using System.IO;

    public class PropertyLoaderAnalyzer
    {
		/// <summary>
		/// Both fields are set once in the constructor and shared by every pass.
		/// mPropertyLoaderStep is the analysis object cast to a Step, which gives null for any
		/// other object, and every pass dereferences it, so the context's object must be a Step.
		/// </summary>
		SeqAnalyzer.AnalysisContext mAnalysisContext = null;
		API.Step mPropertyLoaderStep = null;

        /// <summary>
        /// This method is called by SequenceFileAnalyzerWrapper to analyze the property loader step.
        /// </summary>
        /// <param name="analysisContext"></param>
        public static void ValidatePropertyLoaderStep(SeqAnalyzer.AnalysisContext analysisContext)
        {
            // Rejected before the DisposableStaticProperties scope opens, so nothing needs
            // disposing on this path.
            if (analysisContext == null)
            {
                throw new ArgumentNullException("analysisContext");
            }

            // The using block disposes the scope object when validation ends, including when a
            // pass throws.
            using(new DisposableStaticProperties(analysisContext.EditContext))
            {
                PropertyLoaderAnalyzer  analyzer = new PropertyLoaderAnalyzer(analysisContext);

                analyzer.Validate();
            }
        }

		private PropertyLoaderAnalyzer(SeqAnalyzer.AnalysisContext analysisContext)
        {
            mAnalysisContext = analysisContext;
            mPropertyLoaderStep = analysisContext.Object as API.Step;
        }

		private void Validate()
		{
			// Turned off before any pass runs, so it is already off when ValidateExpressions calls
			// the utilities' ValidateExpression.
			mAnalysisContext.Utilities.AutomaticPropertyCheckingEnabled = false;
			// ValidateExpressions runs regardless of rule configuration, while the three later
			// passes each check their own rule first.
			ValidateExpressions();
			ValidateTargetSequenceFileExists();
			ValidateInvalidPropertyValue();
			ValidatePropertyLoaderSource();
		}

		/// <summary>
		/// This Method checks whether the target seanuence file name and other properties are valid expressions
		/// </summary>
		private void ValidateExpressions()
		{
			API.PropertyObject propertyLoaderSources = mPropertyLoaderStep.AsPropertyObject().GetPropertyObject("PropertyLoaderSources", 0);
			int numSources = propertyLoaderSources.GetNumElements();
			for (int sourceIndex = 0; sourceIndex < numSources; sourceIndex++)
			{
				API.PropertyObject propertyLoaderSourceObject = propertyLoaderSources.GetPropertyObjectByOffset(sourceIndex, 0);		
				// One EvaluationTypes object is created per source and reused for every expression
				// checked for that source.
				API.EvaluationTypes validValueTypes = mAnalysisContext.Engine.NewEvaluationTypes(4);
				// When UseCurrentFile is true, the path is not read at all. When it is false, the
				// path is skipped only if it is exactly one of the two quoted current-file
				// literals, compared ignoring case. The stored value is an expression, so a string
				// literal keeps its quotes at this point.
				if(!propertyLoaderSourceObject.GetValBoolean("Options.CommonOptions.SequenceFile.UseCurrentFile", 0))
				{
					API.PropertyObject sequenceFilePathObject = propertyLoaderSourceObject.GetPropertyObject("Options.CommonOptions.SequenceFile.SequenceFilePath", 0);
					// if the sequence file is not current file, then validate it.
					string sequenceFilePath = sequenceFilePathObject.GetValString(null,0);
					//If the sequence file is current, don't read it since there is no way the sequence file path is not valid.
					if (!MiscUtil.StringEqualsIgnoreCase(sequenceFilePath, "\"<CurrentSequenceFile>\"")
						&& !MiscUtil.StringEqualsIgnoreCase(sequenceFilePath, "\"<Current Sequence File>\""))
					{
						ValidateExpression(sequenceFilePathObject, validValueTypes, 1, 0);
					}
				}
				API.PropertyObject sequenceObject = propertyLoaderSourceObject.GetPropertyObject("Options.CommonOptions.SequenceFile.Sequence", 0);
				ValidateExpression(sequenceObject, validValueTypes, 0, 0);
				API.PropertyObject locationObject = propertyLoaderSourceObject.GetPropertyObject("Options.CommonOptions.Source.Location", 0);
				ValidateExpression(locationObject, validValueTypes, 0, 0);
				API.PropertyObject aliasLocationObject = propertyLoaderSourceObject.GetPropertyObject("Options.CommonOptions.Source.AliasLocation", 0);
				string aliasLocation = aliasLocationObject.GetValString(null, 0);
				// AliasLocation is optional, so an empty one is skipped. A set one is checked with
				// DoNotAlterValues as its evaluation option, while the other expressions pass 0.
				if (!string.IsNullOrEmpty(aliasLocation))
				{
					ValidateExpression(aliasLocationObject, validValueTypes, 0, (int)API.EvaluationOptions.DoNotAlterValues);
				}
			}
		}

        /// <summary>
        /// This Method validates expressions
        /// </summary>
		private void ValidateExpression(API.PropertyObject expressionObject, API.EvaluationTypes validType, int evaluationFlags, int evaluationOptions)
		{
			// Reads the expression text from the property and hands it to the analysis utilities,
			// with the property itself as the location object. No message is created here; any
			// report comes from that call.
			string expression = expressionObject.GetValString(null, 0);
            mAnalysisContext.Utilities.ValidateExpression(expression, expressionObject, default(API.APILocations), validType, evaluationOptions, null, evaluationFlags);
		}

        /// <summary>
        /// This Method checks whether the target sequence file exists
        /// </summary>
        private void ValidateTargetSequenceFileExists()
        {
            // The whole pass is skipped when the NI_FileNotFound rule is disabled in the analysis
            // configuration.
            SeqAnalyzer.RuleConfiguration ruleConfiguration = mAnalysisContext.GetRuleConfiguration("NI_FileNotFound");
            
            if (!ruleConfiguration.Enabled)
            {
                return;
            }

            API.PropertyObject propertyLoaderSources = mPropertyLoaderStep.AsPropertyObject().GetPropertyObject("PropertyLoaderSources", 0);
            int numSources = propertyLoaderSources.GetNumElements();
            for (int sourceIndex = 0; sourceIndex < numSources; sourceIndex++)
            {
                API.PropertyObject propertyLoaderSourceObject = propertyLoaderSources.GetPropertyObjectByOffset(sourceIndex, 0);

				if(!propertyLoaderSourceObject.GetValBoolean("Options.CommonOptions.SequenceFile.UseCurrentFile", 0))
				{
					API.PropertyObject sequenceFilePathObject = propertyLoaderSourceObject.GetPropertyObject("Options.CommonOptions.SequenceFile.SequenceFilePath", 0);
					string sequenceFilePath = sequenceFilePathObject.GetValString(null, 0);
					// An empty path is skipped without being evaluated.
					if(!string.IsNullOrEmpty(sequenceFilePath))
					{
						//Evaluate the file path to a file on disk or a globally defined sequence file
						try
                        {
							// Unlike ValidateExpressions, this compares the value after evaluating
							// it against the edit context, so the markers appear without quotes. A
							// stored "<Current Sequence File>" evaluates to <Current Sequence
							// File> and is skipped. Any other result must name an existing file,
							// or a message with the path and the source name is reported on the
							// step.
							sequenceFilePath = mAnalysisContext.EditContext.AsPropertyObject().EvaluateEx(sequenceFilePath, 0).GetValString(null, 197112);
							if (!MiscUtil.StringEqualsIgnoreCase(sequenceFilePath, "<CurrentSequenceFile>")
								&& !MiscUtil.StringEqualsIgnoreCase(sequenceFilePath, "<Current Sequence File>")
								&& !File.Exists(sequenceFilePath))
							{
								string errorDescription = GetErrorDescription("SEQUENCE_FILE_DOES_NOT_EXISTS",
									sequenceFilePath, propertyLoaderSourceObject.Name);
								SeqAnalyzer.AnalysisMessage message = mAnalysisContext.NewMessage("NI_FileNotFound", errorDescription, mAnalysisContext.Object);
								mAnalysisContext.ReportMessage(message);
							}
                        }
                        catch
                        {
                            // Any exception from evaluation or the file check is swallowed. A path
                            // that cannot be evaluated therefore yields no NI_FileNotFound
                            // message, and the loop moves on to the next source.
                            ;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This Method checks whether properties are assigned to valid values.
        /// </summary>
        private void ValidateInvalidPropertyValue()
        {
            // Gates all four sub-checks on NI_InvalidPropertyValue, and each sub-check reports
            // under that same ID.
            SeqAnalyzer.RuleConfiguration ruleConfiguration = mAnalysisContext.GetRuleConfiguration("NI_InvalidPropertyValue");

            if (!ruleConfiguration.Enabled)
            {
                return;
            }

            // Each sub-check walks the sources on its own and reports independently, so one source
            // can draw several messages.
            ValidatePlugins();
            ValidateImportAllDataFromSource();
            ValidateTargetSequenceExists();
            ValidateSourcesAreEnabled();
        }

		private void ValidateSourcesAreEnabled()
		{
			// Stops at the first source whose Enabled is true, since one enabled source is enough
			// to pass.
			bool sourceEnabled = false;
			API.PropertyObject propertyLoaderSources = mPropertyLoaderStep.AsPropertyObject().GetPropertyObject("PropertyLoaderSources", 0);
			int numSources = propertyLoaderSources.GetNumElements();
			for (int sourceIndex = 0; sourceIndex < numSources; sourceIndex++)
				{
					API.PropertyObject propertyLoaderSourceObject = propertyLoaderSources.GetPropertyObjectByOffset(sourceIndex, 0);
					bool enabled = propertyLoaderSourceObject.GetValBoolean("Enabled",0);
					if (enabled)
					{	
						sourceEnabled = true;
						break;
					}
				}
			if(!sourceEnabled)
			{	
				string errorDescription = "";
				// With zero sources the loop never runs and sourceEnabled stays false. The message
				// then tells no sources (NO_SOURCE_CONFIGURED) apart from sources that are all
				// disabled (NO_SOURCE_ENABLED), and both attach to the step itself.
				if(numSources == 0)
					errorDescription = GetErrorDescription("NO_SOURCE_CONFIGURED");
				else
					errorDescription = GetErrorDescription("NO_SOURCE_ENABLED");
                
                SeqAnalyzer.AnalysisMessage message = mAnalysisContext.NewMessage("NI_InvalidPropertyValue", errorDescription, mAnalysisContext.Object);
                mAnalysisContext.ReportMessage(message);
   			}
		}

        /// <summary>
        /// This Method checks whether a plugin is specified and whether the specified plugin exists.
        /// </summary>
        private void ValidatePlugins()
        {
            API.PropertyObject propertyLoaderSources = mPropertyLoaderStep.AsPropertyObject().GetPropertyObject("PropertyLoaderSources", 0);
            int numSources = propertyLoaderSources.GetNumElements();
            for (int sourceIndex = 0; sourceIndex < numSources; sourceIndex++)
            {
                API.PropertyObject propertyLoaderSourceObject = propertyLoaderSources.GetPropertyObjectByOffset(sourceIndex, 0);
                string pluginId = propertyLoaderSourceObject.GetValString("PluginId", 0);
                string pluginName = propertyLoaderSourceObject.GetValString("PluginName", 0);
                bool isInvalidPluginId = false;
                string errorDescription = "";
                // An empty PluginId is reported as EMPTY_PLUGIN without a lookup. Otherwise the id
                // and name go to PluginModules, and a null result is reported as MISSING_PLUGIN
                // with the id and the source name.
                if (string.IsNullOrEmpty(pluginId))
                {
                    isInvalidPluginId = true;
                    errorDescription = GetErrorDescription("EMPTY_PLUGIN", propertyLoaderSourceObject.Name);

                }
                else
                {
                    IPropertyLoaderPlugin plugin = PluginModules.Instance.GetPropertyLoaderPluginForPluginId(pluginId, pluginName);
                    if (plugin == null)
                    {
                        isInvalidPluginId = true;
                        errorDescription = GetErrorDescription("MISSING_PLUGIN", pluginId, propertyLoaderSourceObject.Name);
                    }
                }
                if (isInvalidPluginId)
                {
                    // The message is attached to the source's PluginId property rather than to the
                    // step, so it points at the setting to change.
                    API.PropertyObject pluginIdObject = propertyLoaderSourceObject.GetPropertyObject("PluginId", 0);
                    SeqAnalyzer.AnalysisMessage message = mAnalysisContext.NewMessage("NI_InvalidPropertyValue", errorDescription, pluginIdObject);
                    mAnalysisContext.ReportMessage(message);
                }
            }
        }

		/// <summary>
		/// This Method checks ImportAllDataFromSource to true when SelectedPropertyLoaderGroups contains no groups.
		/// </summary>
		private void ValidateImportAllDataFromSource()
		{
			API.PropertyObject propertyLoaderSources = mPropertyLoaderStep.AsPropertyObject().GetPropertyObject("PropertyLoaderSources", 0);
			int numSources = propertyLoaderSources.GetNumElements();
			for (int sourceIndex = 0; sourceIndex < numSources; sourceIndex++)
			{
				API.PropertyObject propertyLoaderSourceObject = propertyLoaderSources.GetPropertyObjectByOffset(sourceIndex, 0);
				// Only sources with ImportAllDataInSource false need a selection. At least one
				// group in PropertyLoaderGroups must then have a nonempty SelectedProperties or
				// SelectedExpressions collection.
				bool importAllData = propertyLoaderSourceObject.GetValBoolean("Options.CommonOptions.ImportAllDataInSource", 0);
				if(!importAllData)
				{
					bool propertiesToImport = false;
					API.PropertyObject groupCollection = propertyLoaderSourceObject.GetPropertyObject("Options.CommonOptions.SequenceFile.PropertyLoaderGroups", 0);
					int numPropertyGroups = groupCollection.GetNumElements();
					// The scan stops at the first group that has a selection, and with no groups
					// at all propertiesToImport stays false. For example, take a first group with
					// 0 properties and 0 expressions and a second group with 1 expression: the
					// source passes at the second group.
					for(int groupIndex = 0; groupIndex < numPropertyGroups; groupIndex++)
					{
						API.PropertyObject groupPropertyObject = groupCollection.GetPropertyObjectByOffset(groupIndex, 0);
						API.PropertyObject selectedPropsCollectionObject = groupPropertyObject.GetPropertyObject("SelectedProperties", 0);
						API.PropertyObject selectedExprCollectionObject = groupPropertyObject.GetPropertyObject("SelectedExpressions", 0);
						if (selectedPropsCollectionObject.GetNumElements() > 0 || selectedExprCollectionObject.GetNumElements() > 0)
						{
							propertiesToImport = true;
							break;
						}
					}
					if(!propertiesToImport)
					{
						// The warning is attached to the ImportAllDataInSource property itself.
						API.PropertyObject warningPropertyObject = propertyLoaderSourceObject.GetPropertyObject("Options.CommonOptions.ImportAllDataInSource", 0);
						string errorDescription = GetErrorDescription("NO_PROPERTIES_SELECTED_TO_IMPORT", propertyLoaderSourceObject.Name);
						SeqAnalyzer.AnalysisMessage message = mAnalysisContext.NewMessage("NI_InvalidPropertyValue", errorDescription, warningPropertyObject);
						mAnalysisContext.ReportMessage(message);
					}
				}
			}

		}

        /// <summary>
        /// This Method checks whether the target sequence exists
        /// </summary>
        private void ValidateTargetSequenceExists()
        {
            API.PropertyObject propertyLoaderSources = mPropertyLoaderStep.AsPropertyObject().GetPropertyObject("PropertyLoaderSources", 0);
            int numSources = propertyLoaderSources.GetNumElements();
            for (int sourceIndex = 0; sourceIndex < numSources; sourceIndex++)
            {
                API.PropertyObject propertyLoaderSourceObject = propertyLoaderSources.GetPropertyObjectByOffset(sourceIndex, 0);
                // The try covers the whole source. A failure in evaluating or in loading the file
                // skips only this source, and the catch at the end swallows it without a message.
                try
                {
                    string sequenceName = propertyLoaderSourceObject.GetValString("Options.CommonOptions.SequenceFile.Sequence", 0);
                    if (!string.IsNullOrEmpty(sequenceName))
                    {
                    // The name is evaluated with DoNotAlterValues. The four current and all
                    // sequence markers, compared ignoring case, name no single sequence and are
                    // not looked up.
                    sequenceName = mAnalysisContext.EditContext.AsPropertyObject().EvaluateEx(sequenceName, (int)API.EvaluationOptions.DoNotAlterValues).GetValString(null, 197112);
                    if (!MiscUtil.StringEqualsIgnoreCase(sequenceName, "<CurrentSequence>")
                        && !MiscUtil.StringEqualsIgnoreCase(sequenceName, "<Current Sequence>")
                        && !MiscUtil.StringEqualsIgnoreCase(sequenceName, "<AllSequences>")
                        && !MiscUtil.StringEqualsIgnoreCase(sequenceName, "<All Sequences>"))
					{
						bool useCurrentFile = propertyLoaderSourceObject.GetValBoolean("Options.CommonOptions.SequenceFile.UseCurrentFile", 0);
						// When UseCurrentFile is true, the path expression is the quoted
						// current-file literal. It is evaluated below like a user-entered path and
						// passed to SequenceFileLoadHelper.
						string sequenceFilePathName = "\"<Current Sequence File>\"";
						if(!useCurrentFile)
						{		
						   sequenceFilePathName = propertyLoaderSourceObject.GetValString("Options.CommonOptions.SequenceFile.SequenceFilePath", 0);
						}
						if(!string.IsNullOrEmpty(sequenceFilePathName))
						{
							sequenceFilePathName = mAnalysisContext.EditContext.AsPropertyObject().EvaluateEx(sequenceFilePathName, (int)API.EvaluationOptions.DoNotAlterValues).GetValString(null, 197112);
							// The helper is disposed as soon as the name check ends. A missing
							// name is reported on the Sequence property with the evaluated name
							// and the source name.
							using (SequenceFileLoadHelper sourceSequenceFileLoadHelper = new SequenceFileLoadHelper(sequenceFilePathName, mAnalysisContext.EditContext, null,false, Operation.ValidateImport))
							{
								API.SequenceFile sourceSequenceFile = sourceSequenceFileLoadHelper.SequenceFile;
								if (!sourceSequenceFile.SequenceNameExists(sequenceName))
								{
									API.PropertyObject sequenceNameObject = propertyLoaderSourceObject.GetPropertyObject("Options.CommonOptions.SequenceFile.Sequence", 0);
									string errorDescription = GetErrorDescription("SEQ_DOES_NOT_EXIST", sequenceName, propertyLoaderSourceObject.Name);
									SeqAnalyzer.AnalysisMessage message = mAnalysisContext.NewMessage("NI_InvalidPropertyValue", errorDescription, sequenceNameObject);
									mAnalysisContext.ReportMessage(message);
								}
							}
						}
					}
                    }
                }
                catch
                {
                    ;
                }
            }
        }

        /// <summary>
        /// This Method validates whether the Property Loader Source uses right attributes.
        /// </summary>
        private void ValidatePropertyLoaderSource()
        {
            // The whole pass is skipped when the NI_InvalidPropertyLoaderSource rule is disabled.
            SeqAnalyzer.RuleConfiguration ruleConfiguration = mAnalysisContext.GetRuleConfiguration("NI_InvalidPropertyLoaderSource");

            if (!ruleConfiguration.Enabled)
            {
                return;
            }
            API.PropertyObject propertyLoaderSources = mPropertyLoaderStep.AsPropertyObject().GetPropertyObject("PropertyLoaderSources", 0);
            int numSources = propertyLoaderSources.GetNumElements();
            for (int sourceIndex = 0; sourceIndex < numSources; sourceIndex++)
            {
                API.PropertyObject propertyLoaderSourceObject = propertyLoaderSources.GetPropertyObjectByOffset(sourceIndex, 0);

                string pluginId = propertyLoaderSourceObject.GetValString("PluginId", 0);
                string pluginName = propertyLoaderSourceObject.GetValString("PluginName", 0);

                // Sources with an empty PluginId are skipped here. ValidatePlugins reports them
                // under NI_InvalidPropertyValue when that rule is enabled.
                if (!string.IsNullOrEmpty(pluginId))
                {
                    try
                    {
                        // A null plugin is skipped without a message.
                        IPropertyLoaderPlugin plugin = PluginModules.Instance.GetPropertyLoaderPluginForPluginId(pluginId, pluginName);
                        if (plugin != null)
                        {
                            bool useCurrentFile = propertyLoaderSourceObject.GetValBoolean("Options.CommonOptions.SequenceFile.UseCurrentFile", 0);
                            string sequenceFilePathName = "\"<Current Sequence File>\"";
                            if (!useCurrentFile)
                            {
                                sequenceFilePathName = propertyLoaderSourceObject.GetValString("Options.CommonOptions.SequenceFile.SequenceFilePath", 0);
                            }
                            if (!string.IsNullOrEmpty(sequenceFilePathName))
                            {
                                sequenceFilePathName = mAnalysisContext.EditContext.AsPropertyObject().EvaluateEx(sequenceFilePathName, (int)API.EvaluationOptions.DoNotAlterValues).GetValString(null, 197112);

                                using (SequenceFileLoadHelper sourceSequenceFileLoadHelper = new SequenceFileLoadHelper(sequenceFilePathName, mAnalysisContext.EditContext, null, false, Operation.ValidateImport))
                                {
                                    API.SequenceFile sourceSequenceFile = sourceSequenceFileLoadHelper.SequenceFile;
                                    // The order matters. Import options are built first so the
                                    // context can carry them, and the context gets
                                    // TargetSequenceFile before GetSequenceFileLoader reads it
                                    // back from the context.
                                    CImportOptions importOptions = GetImportOptions(propertyLoaderSourceObject);
                                    CPropertyLoaderContext context = GetPropertyLoaderContext(propertyLoaderSourceObject, sourceSequenceFile, importOptions);
                                    CSequenceFileLoader sequenceFileLoader = GetSequenceFileLoader(propertyLoaderSourceObject, context, plugin);
                                    try
                                    {
                                        // Only exceptions from the plugin's ValidateImport become
                                        // messages. The text is the source name, a colon and the
                                        // exception message, for example Source1:Column missing,
                                        // with no location object.
                                        plugin.ValidateImport(context, sequenceFileLoader, importOptions, importOptions.PluginSpecificOptions);
                                    }
                                    catch (Exception e)
                                    {
                                        string propertyLoaderSourceMessage = propertyLoaderSourceObject.Name + ":" + e.Message;
                                        SeqAnalyzer.AnalysisMessage message = mAnalysisContext.NewMessage("NI_InvalidPropertyLoaderSource", propertyLoaderSourceMessage, null);
                                        mAnalysisContext.ReportMessage(message);
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                        // PluginID will eventually be unique.  However, it may currently
                        // be the same as the Name text for some existing source objects.
                        // In this case GetPropertyLoaderPluginForPluginId yields more than
                        // one thowing an exception "An item with the same key has already been added."
                        // For now, catch here.
                    }
                }
			}
        }

        /// <summary>
        /// This Method creates a PropertyLoaderContext for a given property loader source.
        /// </summary>
        private CPropertyLoaderContext GetPropertyLoaderContext(API.PropertyObject propertyLoaderSourceObject, NationalInstruments.TestStand.Interop.API.SequenceFile targetSequenceFile, CImportOptions importOptions)
        {
            // The context is built over the source's Options.CommonOptions for the ValidateImport
            // operation. It is then given the loaded file as its target and the same import
            // options that are passed to the plugin.
            API.PropertyObject commonOptionsObject = propertyLoaderSourceObject.GetPropertyObject("Options.CommonOptions", 0);

            CPropertyLoaderContext context = new CPropertyLoaderContext(mAnalysisContext.EditContext, true, commonOptionsObject, Operation.ValidateImport);
            context.TargetSequenceFile = targetSequenceFile;
            context.Options = importOptions;
            return context;
        }

        /// <summary>
        /// This Method create a SequenceFileLoader for a given property loader source.
        /// </summary>
        private CSequenceFileLoader GetSequenceFileLoader(API.PropertyObject propertyLoaderSourceObject, CPropertyLoaderContext propertyLoaderContext, IPropertyLoaderPlugin plugin)
        {
            // Evaluates the target sequence name, then builds the intermediate structure from the
            // source's PropertyLoaderGroups. The plugin fills its override options first, and only
            // SupportsImportAllData from them is passed on.
            string targetSequenceName = GetTargetSequenceName(propertyLoaderSourceObject);
            CImportPropertyItems allPropertyItems = new CImportPropertyItems(propertyLoaderContext);
            CPropertySourceGroups propSourceGroups = new CPropertySourceGroups(propertyLoaderContext);
            API.PropertyObject targetSequenceSettings = propertyLoaderSourceObject.GetPropertyObject("Options.CommonOptions.SequenceFile.PropertyLoaderGroups", 0);
            COverrideOptions overrideOptions = new COverrideOptions();
            plugin.GetOverrideOption(propertyLoaderContext, overrideOptions);
            IntermediateStructureCreator intermediateStructureCreator = new IntermediateStructureCreator(targetSequenceSettings, propertyLoaderContext, plugin, allPropertyItems, propSourceGroups, targetSequenceName, propertyLoaderContext.TargetSequenceFile, overrideOptions.SupportsImportAllData);
            return intermediateStructureCreator.IntermediateStructure;
        }

        /// <summary>
        /// This Method generates the ToolOptions for a given property loader source  
        /// </summary>
        private CImportOptions GetImportOptions(API.PropertyObject propertyLoaderSourceObject)
        {
            // The common and plugin-specific option sets go in as property objects, together with
            // the evaluated target sequence name.
            API.PropertyObject toolOptions = propertyLoaderSourceObject.GetPropertyObject("Options.CommonOptions", 0);
            API.PropertyObject pluginSpecificOptions = propertyLoaderSourceObject.GetPropertyObject("Options.PluginSpecific", 0);
            string sequenceName = GetTargetSequenceName(propertyLoaderSourceObject);
            return new CImportOptions(toolOptions, pluginSpecificOptions, sequenceName);
        }

        /// <summary>
        /// This Method gets the valid Name of the target sequence in a given property loader source.
        /// </summary>
        private string GetTargetSequenceName(API.PropertyObject propertyLoaderSourceObject)
        {
            // An empty Sequence expression returns an empty string without evaluation. Otherwise
            // the expression is evaluated against the edit context with DoNotAlterValues, so the
            // result can be a marker such as <Current Sequence> rather than a real sequence name.
            string sequenceName = "";
            string sequenceNameExpression = propertyLoaderSourceObject.GetValString("Options.CommonOptions.SequenceFile.Sequence", 0);
            if(!string.IsNullOrEmpty(sequenceNameExpression))
            {
                sequenceName = mAnalysisContext.EditContext.AsPropertyObject().EvaluateEx(sequenceNameExpression, (int)API.EvaluationOptions.DoNotAlterValues).GetValString(null, 197112);
            }
            return sequenceName;
        }

        /// <summary>
        /// This Method returns the error description for a given key.
        /// </summary>
        private string GetErrorDescription(string key, params object[] args)
        {
            // Every message from this analyzer takes its text from the PL_ANALYZER_RULES category.
            // The args are passed on in the order given; for example, MISSING_PLUGIN gets the
            // plugin id and then the source name.
            return MiscUtil.RStringFormat(mAnalysisContext.Engine, "PL_ANALYZER_RULES", key, args);
        }
	}
}
