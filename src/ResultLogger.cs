using System;
using System.Collections.Generic;
using NationalInstruments.TestStand.TSUtils;

using NationalInstruments.TestStand.Interop.API;

using System.Collections.ObjectModel;
using System.IO;
namespace NationalInstruments.TestStand.PropertyLoader
{
	/// <summary>
	/// This is used to get all the results from all the loader objects and add it into the results object and then to the PropertyLoader step result.
	/// </summary>
	internal class ResultLogger
	{
		//Hold the Property loader step.
		Step mPropertyLoaderStep;
		/// <summary>
		/// None collects nothing and removes the result property. SourceInformationOnly logs only
		/// files and sources and removes the list of updated properties.
		/// </summary>
		LogDataInResult mLogDataInResult;
		private class Results
		{
			internal class Result
			{
				internal Result()
				{
					Lookup = "";
					OldValue = "";
					NewValue = "";
					OldPropertyObject = null;
					NewPropertyObject = null;
					
				}
				internal String Lookup { get; set; }
				internal String OldValue { get; set; }
				internal String NewValue { get; set; }
				internal PropertyObject OldPropertyObject { get; set; }
				internal PropertyObject NewPropertyObject { get; set; }
			}
			/// <summary>
			/// Each Results is keyed by Lookup, so a lookup appears at most once.
			/// KeyedCollection.Add throws on a duplicate key, which is why every Add is preceded by
			/// a Contains check.
			/// </summary>
			private class ResultKeyedCollection : KeyedCollection<String, Result>
			{
				protected override String GetKeyForItem(Result item)
				{
					return item.Lookup;
				}
			}
			internal Results(String sequenceFilePath)
			{
				SequenceFilePath = sequenceFilePath;
				Sources = new List<string>();
				ResultCollection = new ResultKeyedCollection();
			
			}
			internal String SequenceFilePath { get; set; }
			internal List<String> Sources { get; private set; }

			//Collection of Results. It holds all the lookup string and the values.
			internal KeyedCollection<String, Result> ResultCollection { get; private set; }
		}

		/// <summary>
		/// There is one entry per sequence file path, matched ignoring case by GetResults. Station
		/// globals from all files share a single "StationGlobals" entry.
		/// </summary>
		List<Results> mResultsList = new List<Results>();
		internal ResultLogger(Step plStep, LogDataInResult logDataInResult)
		{
			mPropertyLoaderStep = plStep;
			mLogDataInResult = logDataInResult;
			
		}
		/// <summary>
		/// This add the result from all loaders in CSequence file loader.
		/// </summary>
		internal void AddResult(CSequenceFileLoader sequenceFileLoader, String source)
		{
			if(mLogDataInResult == LogDataInResult.None)
			{
				return;
			}
      
		// A file with no path falls back to its display name. That name becomes both the merge key
		// and the logged element name.
		String sequenceFilePath = sequenceFileLoader.SequenceFile.Path;
		if (String.IsNullOrEmpty(sequenceFilePath))
		{
		    PropertyObjectFile pObjectFile = sequenceFileLoader.SequenceFile.AsPropertyObjectFile();
		    sequenceFilePath = pObjectFile.DisplayName;
		}

		Results results = new Results(sequenceFilePath);
			// Station globals get their own Results. This lets every file's loads merge into one
			// "StationGlobals" entry instead of being split per file.
			Results stationResults = new Results("StationGlobals");
			results.Sources.Add(source);

			//Station globals should be added in station globals result section, so adding into separate results collection
			stationResults.Sources.Add(source);
			
			for(int i = 0; i < sequenceFileLoader.PropertyLoaderGroups.Count; i++)
			{
				PropertyLoaderGroup propertyLoaderGroup = sequenceFileLoader.PropertyLoaderGroups[i];

				String lookupPrefix = "StationGlobals";
				//Add Station globals.
				AddLoaderObjectToResult(stationResults, lookupPrefix, propertyLoaderGroup.StationGlobalLoaders);
				//Add FileGlobals to result.
				lookupPrefix = "FileGlobals";
				AddLoaderObjectToResult(results, lookupPrefix, propertyLoaderGroup.FileGlobalLoaders);
				//Add sequence file attributes
				lookupPrefix = "SequenceFile.Attributes";
				AddLoaderObjectToResult(results, lookupPrefix, propertyLoaderGroup.SequenceFileAttributeLoaders);
				for(int j = 0; j < propertyLoaderGroup.SequenceLoaders.Count; j++)
				{
					//Add sequence result.
					SequenceLoader sequenceLoader = propertyLoaderGroup.SequenceLoaders[j];
					String sequenceName = sequenceLoader.Sequence.Name;
					String sequenceLookup = "Sequence['" + sequenceName + "']";
					lookupPrefix = sequenceLookup  + ".Locals";
					//adding sequence locals
					AddLoaderObjectToResult(results, lookupPrefix, sequenceLoader.LocalLoaders);
					lookupPrefix = sequenceLookup  + ".Parameters";
					//adding sequence parameters
					AddLoaderObjectToResult(results, lookupPrefix, sequenceLoader.ParameterLoaders);
					//adding the property loader for the steps in the sequence.
					for(int k = 0; k < sequenceLoader.StepLoaders.Count; k++)
					{
						StepLoader stepLoader = sequenceLoader.StepLoaders[k];
						Step step = stepLoader.Step;
						String stepName = step.Name;
						String group = "";
						// A step in the Main group named Step1 of sequence MainSequence gets the
						// prefix "Sequence['MainSequence'].Main['Step1']".
						if(step.StepGroup == StepGroups.StepGroup_Setup)
		{
			group = "Setup";
		}
		else if(step.StepGroup == StepGroups.StepGroup_Main)
		{
			group = "Main";
		}
		else if(step.StepGroup == StepGroups.StepGroup_Cleanup)
		{
			group = "Cleanup";
		}
						
						lookupPrefix = sequenceLookup  + "." + group + "['" + stepName + "']";
						AddLoaderObjectToResult(results, lookupPrefix, stepLoader.LoaderObjects);
					}
				}
			   
			}
			// A Results with no collected entries is dropped, so a source that updated nothing of
			// this file leaves no element or source name.
			AddResultsToResultsCollection(results);
			AddResultsToResultsCollection(stationResults);
		}
		internal void LogResultToStep()
		{
			 // The property is fetched before the None check because removing it needs it.
			 PropertyObject property = mPropertyLoaderStep.AsPropertyObject().GetPropertyObject("Result.PropertyLoaderResults", 0);  
			if (mLogDataInResult == LogDataInResult.None)
			{
				//Removing the property if the user doesn't want to log the Result.
				property.SetFlags("", 0, 2048);
				return;
			}
				
			property.SetNumElements(mResultsList.Count, 0);
			for(int i = 0; i < mResultsList.Count; i++)
			{
				
				Results results = mResultsList[i];
				PropertyObject element = property.GetPropertyObjectByOffset(i, 0);
				element.Name = results.SequenceFilePath;
				
				int totalLoadedValues = results.ResultCollection.Count;
				PropertyObject updatedPropertiesArray = element.GetPropertyObject("ListOfUpdatedProperties", 0);
				if (mLogDataInResult == LogDataInResult.SourceInformationOnly)
				{
					//Removing the property if the user doesn't want to log other details about the Results.
					updatedPropertiesArray.SetFlags("", 0, 2048);

				}
				else
				{
    				updatedPropertiesArray.SetNumElements(totalLoadedValues, 0);
					for (int j = 0; j < totalLoadedValues; j++)
					{
					   PropertyObject propertyValue = updatedPropertiesArray.GetPropertyObjectByOffset(j, 0);
                       // The int indexer returns items by position, in the order their lookups
                       // were first added.
                       Results.Result result = results.ResultCollection[j];
					   propertyValue.SetValString("PropertyLookup", (int)PropertyOptions.PropOption_InsertIfMissing, result.Lookup);					   
					   // Scalar values are logged as strings. Array values are logged as property
					   // objects, inserted as subproperties named OldValue and NewValue that
					   // replace any existing ones.
					   if (result.NewPropertyObject == null)
					   {
						   propertyValue.SetValString("OldValue", (int)PropertyOptions.PropOption_InsertIfMissing, result.OldValue);
						   propertyValue.SetValString("NewValue", (int)PropertyOptions.PropOption_InsertIfMissing, result.NewValue);
					   }
					   else
					   {
						   // When there is no original array object, any OldValue already in the
						   // element is left as it is.
						   if (result.OldPropertyObject != null)
						   {
							   if (propertyValue.Exists("OldValue", 0))
							   {
								   propertyValue.DeleteSubProperty("OldValue", 0);
							   }
							   PropertyObject oldPropertyObject = result.OldPropertyObject;
							   oldPropertyObject.Name = "OldValue";
							   // Inserting at the current subproperty count appends the value as
							   // the last subproperty.
							   propertyValue.InsertSubProperty("", 0, propertyValue.GetNumSubProperties(""), oldPropertyObject);
						   }
						   if (propertyValue.Exists("NewValue", 0))
						   {
							   propertyValue.DeleteSubProperty("NewValue", 0);
						   }
						   PropertyObject newPropertyObject = result.NewPropertyObject;
						   newPropertyObject.Name = "NewValue";
						   propertyValue.InsertSubProperty("", 0, propertyValue.GetNumSubProperties(""), newPropertyObject);
					   }
					}
				}
				element.SetValString("SequenceFile", 0, results.SequenceFilePath);
				element.SetValNumber("NumberOfUpdatedProperties", 0, totalLoadedValues);
				PropertyObject  sources = element.GetPropertyObject("Sources", 0);
				int totalSources = results.Sources.Count; 
				sources.SetNumElements(totalSources, 0);
				for (int j = 0; j < totalSources; j++)
				{
					sources.SetValStringByOffset(j, 0, results.Sources[j]);
				}
			}
		}
		/// <summary>
		/// This method adds the results object into the result collecion. If results already exists for the lookup string, that result will be updated with new values.
		/// </summary>
		private void AddResultsToResultsCollection(Results results)
		{
			//Only add Results if the ResultCollection.Count is greater than 0. 
			if(results.ResultCollection.Count != 0)
			{
				//Get the results collection if it exists.
				Results existingResults = GetResults(results.SequenceFilePath);
				if(existingResults != null)
				{
					existingResults.Sources.AddRange(results.Sources);
					for(int i = 0; i < results.ResultCollection.Count; i++)
					{
                        Results.Result result = results.ResultCollection[i];
						Results.Result existingResult = null;
						// A lookup loaded again by a later source keeps the first OldValue and
						// takes the latest NewValue. The log then shows the change from before the
						// first source to after the last.
						if(existingResults.ResultCollection.Contains(result.Lookup))
						{
							//Override the result if the the lookup string already exists. This is because the user might be loading the different values for the same lookup becuase 
							//the increasing priority will make sure the recent values are showing up in the result.
							existingResult = existingResults.ResultCollection[result.Lookup];
						}
						else
						{
							//If new lookup setting, create a new object and fill the details.
							existingResult = new Results.Result();
							existingResult.Lookup = result.Lookup;
							existingResult.OldValue = result.OldValue;
							existingResult.OldPropertyObject = result.OldPropertyObject;
							existingResults.ResultCollection.Add(existingResult);
						}
						existingResult.NewValue = result.NewValue;
						existingResult.NewPropertyObject = result.NewPropertyObject;
					}
				}
				else
				{
					mResultsList.Add(results);
				}
			}
		}
		private void AddLoaderObjectToResult(Results results, String prefix, LoaderObjects loaderObjects)
		{
			for(int i = 0; i < loaderObjects.Count; i++)
			{
				CLoaderObject loaderObject = loaderObjects[i] as CLoaderObject;
				string lookup = prefix;
				// An indexed child lookup is appended directly and a named one joins with a dot.
				// For example, "Locals.Arr" with "[0]" gives "Locals.Arr[0]", and "FileGlobals"
				// with "Count" gives "FileGlobals.Count".
				if(!loaderObject.LookupString.StartsWith("[", StringComparison.OrdinalIgnoreCase))
				{
					lookup = lookup + "." + loaderObject.LookupString;
				}
				else
				{
					lookup = lookup + loaderObject.LookupString;
				}

				PropertyObject propertyObject = loaderObject.PropertyObject;

				// A loader with no property object adds no entry of its own, but its children are
				// still visited below.
				if(propertyObject != null)
				{
					switch(propertyObject.Type.ValueType)
					{
						case PropertyValueTypes.PropValType_Number:
						case PropertyValueTypes.PropValType_String:
						case PropertyValueTypes.PropValType_Boolean:
							{
								Results.Result result = null;
								// Groups that load the same lookup again keep the first OldValue
								// and overwrite NewValue.
								if(results.ResultCollection.Contains(lookup))
								{
									result = results.ResultCollection[lookup];
								}
								else
								{
									result = new Results.Result();
									result.Lookup = lookup;
									result.OldValue = loaderObject.OldValue;
									results.ResultCollection.Add(result);
								}

								result.NewValue = loaderObject.NewValue;
							}
							break;
						// Arrays of containers or other non-basic elements add no entry here.
						case PropertyValueTypes.PropValType_Array:
							if(propertyObject.Type.ElementType.ValueType == PropertyValueTypes.PropValType_Number ||
								propertyObject.Type.ElementType.ValueType == PropertyValueTypes.PropValType_String || 
								propertyObject.Type.ElementType.ValueType == PropertyValueTypes.PropValType_Boolean)
							{
								//Add array result only if the array[] is not selected. If array[] is selected, for each fields in the array will come separately
								if(IsEntireBasicArraySelected(loaderObject))
								{
									Results.Result result = null;
									if(results.ResultCollection.Contains(lookup))
									{
										result = results.ResultCollection[lookup];
									}
									else
									{
										result = new Results.Result();
										result.Lookup = lookup;
										result.OldPropertyObject = loaderObject.OriginalPropertyObject;
										results.ResultCollection.Add(result);
									}
									// A clone is stored so the logged value is a separate object
									// from the live property.
									result.NewPropertyObject = loaderObject.PropertyObject.Clone("", 0);

								}
							}
							break;
						default:
							break;
					}
				}
				// Children use this loader's full lookup as their prefix, so nested lookups build
				// up level by level.
				AddLoaderObjectToResult(results, lookup, loaderObject.LoaderObjects);
			}
		}
		/// <summary>
		/// Returns true when no child lookup is an index, including when there are no children at
		/// all.
		/// </summary>
		private static bool IsEntireBasicArraySelected(LoaderObject loaderObject)
		{
			bool result = true;
			for (int i = 0; i < loaderObject.LoaderObjects.Count; i++)
			{
				LoaderObject childLoaderObject = loaderObject.LoaderObjects[i];
				//If any lookup is for Array index and not for the array itself, that means user really doesn't want to load the entire array from the file
				//In that case, return false.
				if (childLoaderObject.LookupString.StartsWith("[", StringComparison.OrdinalIgnoreCase))
				{
					result = false;
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// Returns the first entry whose path matches ignoring case, or null.
		/// </summary>
		private Results GetResults(String sequenceFilePath)
		{
			Results result = null;
			for(int i = 0; i < mResultsList.Count; i++)
			{
				if(MiscUtil.StringEqualsIgnoreCase(sequenceFilePath,mResultsList[i].SequenceFilePath))
				{
					result = mResultsList[i];
					break;
				}
			}
			return result;
		}
	}
}
