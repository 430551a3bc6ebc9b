/*
 * A step loader collection for one sequence, held as a list searched linearly by loader step ID,
 * ignoring case. Insert resolves that ID to a real step: it evaluates the configured
 * StepUniqueIdLookup expression on every step of the Setup, Main and Cleanup groups and looks for
 * the one whose result equals the ID. The matched step is fetched by its TestStand unique ID and
 * wrapped in a CStepLoader. When no step matches, Insert returns null under the import option that
 * skips missing properties, and throws otherwise.
 */
#nullable disable
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using System.IO;
using InteropAPI = NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoader
{
    internal class CStepLoaders : CLoaderBaseObject, StepLoaders, IEnumerable<StepLoader>
    {
        #region Class Constructors
        /// <summary>
        /// The owner must be a CSequenceLoader, because Insert casts the parent back to one to
        /// build each CStepLoader.
        /// </summary>
        internal CStepLoaders(CSequenceLoader sequencePropertyLoaderObjects)
            : base(sequencePropertyLoaderObjects, sequencePropertyLoaderObjects.Sequence.AsPropertyObject(), sequencePropertyLoaderObjects.mPropertyLoaderContext, sequencePropertyLoaderObjects.mImportPropertyItems)
        {
            mSequence = sequencePropertyLoaderObjects.Sequence;
        }
        #endregion

        #region Member Variables
        private Sequence mSequence;
        private List<CStepLoader> mListOfStepPropertyLoaderObjects = new List<CStepLoader>();
        #endregion

        #region Implementation of StepLoaders Interface

        #region Public Properties
        public int Count
        {
            get
            {
                return mListOfStepPropertyLoaderObjects.Count;
            }
        }

        // Retrieve StepLoader either using index value or a Unique Step Id.
        public StepLoader this[object item]
        {
            get
            {
                StepLoader retVal = null;

                // A boxed int indexes by position, and a string is matched against the loader step
                // IDs; other types throw.
                if (item is int)
                {
                    retVal = GetItem(((int)item));
                }
                else if (item is string)
                {
                    retVal = GetItem(((string)item));
                }
                else
                {
                    throw new ArgumentException(mPropertyLoaderContext.GetErrorDescription("UNEXPECTED_TYPE_FOR_ARRAY_INDEX",
                                                "StepPropertyLoaderObject"));
                }
                return retVal;
            }
        }
        #endregion

        #region Public Methods
        // Clears all the StepLoader in this collection.
        public void Clear()
        {
            mListOfStepPropertyLoaderObjects.Clear();
        }

        // Returns an enumerator which can be used to iterate through this collection.
        public IEnumerator GetEnumerator()
        {
            return mListOfStepPropertyLoaderObjects.GetEnumerator();
        }

        IEnumerator<StepLoader> IEnumerable<StepLoader>.GetEnumerator()
        {
            return mListOfStepPropertyLoaderObjects.GetEnumerator();
        }

        // Inserts a StepLoader for the step with the given UniqueStepId.
        public StepLoader Insert(string uniqueStepId)
        {
            // The public insert rejects an ID that already has a loader.
            return Insert(uniqueStepId, true);
        }

        // Remove a particular StepLoader at the specified index.
        public void Remove(int index)
        {
            if (mListOfStepPropertyLoaderObjects.Count == 0)
            {
                throw new InvalidOperationException(mPropertyLoaderContext.GetErrorDescription("EMPTY_COLLECTION",
                                                    "StepPropertyLoaderObjects"));
            }

            // The index message names Count - 1 as the highest valid index; an empty list reports
            // EMPTY_COLLECTION instead.
            if ((index < 0) || (index >= mListOfStepPropertyLoaderObjects.Count))
            {
                throw new ArgumentException(mPropertyLoaderContext.GetErrorDescription("INVALID_INDEX",
                                                Convert.ToString(mListOfStepPropertyLoaderObjects.Count - 1, CultureInfo.CurrentCulture)));
            }
            mListOfStepPropertyLoaderObjects.RemoveAt(index);
        }

        // Remove a particular StepLoader with the specified UniqueStepId.
        public void Remove(string uniqueStepId)
        {
            // GetItem throws InvalidDataException for an unknown ID, so nothing is removed
            // silently.
            mListOfStepPropertyLoaderObjects.Remove(GetItem(uniqueStepId) as CStepLoader);
        }

        // Determines if StepLoader with the given UniqueStepId exists.
        public bool Exists(string uniqueStepId)
        {
            bool retVal = false;
            if (GetItemInternal(uniqueStepId) != null)
            {
                retVal = true;
            }
            return retVal;
        }
        #endregion

        #endregion

        #region Internal APIs
        internal StepLoader Insert(string uniqueStepId, bool errorIfExists)
        {
            if (string.IsNullOrEmpty(uniqueStepId))
            {
                throw new ArgumentNullException("uniqueStepId", mPropertyLoaderContext.GetErrorDescription("EMPTY_PARAMETER", "uniqueStepId"));
            }
            // The duplicate check uses the loader ID and runs before the scan that evaluates the
            // expression on every step.
            StepLoader retVal = GetItemInternal(uniqueStepId);
            if (retVal != null)
            {
                if (errorIfExists)
                {
                    throw new ArgumentException(mPropertyLoaderContext.GetErrorDescription("COLLECTION_ITEM_ALREADY_EXIST", "StepPropertyLoaderObject", uniqueStepId));
                }
                return retVal;
            }
            CStepLoader propertyLoaderObject = null;
            // An empty result means no step matched; more than one match has already thrown inside
            // the conversion.
            string tsUniqueStepId = ConvertUniqueStepIdToTestStandStepId(uniqueStepId);
            if (!string.IsNullOrEmpty(tsUniqueStepId))
            {
                propertyLoaderObject = new CStepLoader(uniqueStepId, mSequence.GetStepByUniqueId(tsUniqueStepId), (mParentPropertyLoaderBaseObject as CSequenceLoader));
                mListOfStepPropertyLoaderObjects.Add(propertyLoaderObject);
            }
            else
            {
                ImportOptions importOptions = mPropertyLoaderContext.Options as ImportOptions;
                // Skip applies only when Options is an ImportOptions; with any other options type,
                // a missing step always throws.
                if (importOptions != null && importOptions.PropertyNotPresentInDestinationAction == PropertyNotPresentInDestination.Skip)
                {
                    return null;
                }
                string errDescription = mPropertyLoaderContext.GetErrorDescription("TESTSTAND_STEP_DOES_NOT_EXIST_FOR_ID", uniqueStepId, mSequence.Name);
                // When the ID equals a non-step category name, a second line is appended to the
                // message.
                if (PropertyLoaderUtil.IsNonStepCategoryName(uniqueStepId))
                {
                    errDescription += System.Environment.NewLine + mPropertyLoaderContext.GetErrorDescription("STEP_ID_SAME_AS_OTHER_CATEGORY");
                }
                throw new InvalidDataException(errDescription);
            }
            return propertyLoaderObject;
        }
        #endregion

        #region Private APIs

        private StepLoader GetItem(int index)
        {
            if (mListOfStepPropertyLoaderObjects.Count == 0)
            {
                throw new InvalidOperationException(mPropertyLoaderContext.GetErrorDescription("EMPTY_COLLECTION",
                                                    "StepPropertyLoaderObjects"));
            }

            if ((index < 0) || (index >= mListOfStepPropertyLoaderObjects.Count))
            {
                throw new ArgumentException(mPropertyLoaderContext.GetErrorDescription("INVALID_INDEX",
                                                Convert.ToString(mListOfStepPropertyLoaderObjects.Count - 1, CultureInfo.CurrentCulture)));
            }
            return mListOfStepPropertyLoaderObjects[index];
        }

        private StepLoader GetItem(string uniqueStepId)
        {
            CStepLoader retVal = GetItemInternal(uniqueStepId);
            if (retVal == null)
            {
                throw new InvalidDataException(mPropertyLoaderContext.GetErrorDescription("COLLECTION_ITEM_DOES_NOT_EXIST",
                                                "StepPropertyLoaderObject", uniqueStepId));
            }
            return retVal;
        }

        private CStepLoader GetItemInternal(string uniqueStepId)
        {
            CStepLoader retVal = null;
            int count = mListOfStepPropertyLoaderObjects.Count;
            for (int i = 0; i < count; i++)
            {
                // The first loader whose ID matches, ignoring case, is returned.
                if (MiscUtil.StringEqualsIgnoreCase(mListOfStepPropertyLoaderObjects[i].UniqueStepId, uniqueStepId))
                {
                    retVal = mListOfStepPropertyLoaderObjects[i];
                    break;
                }
            }
            return retVal;
        }

        // The loader does not store the TestStand Step.UniqueStepId but an ID evaluated per step.
        // This function maps the loader's UniqueStepId to the TestStand Step.UniqueStepId.
        // The ID of each step gets evaluated from the ID Lookup string (StepUniqueIdLookup). The
        // correct step in turn has this ID.
        private string ConvertUniqueStepIdToTestStandStepId(string uniqueId)
        {
            string tsStepUniqueId = "";
            string stepIdLookup = mPropertyLoaderContext.Options.StepUniqueIdLookup;
            // The groups are searched in this order, but every step is still checked, so a second
            // match anywhere is detected.
            StepGroups[] stepGroups = { StepGroups.StepGroup_Setup,
                                                       StepGroups.StepGroup_Main,
                                                       StepGroups.StepGroup_Cleanup};
            int stepGroupCount = stepGroups.Length;
            for (int i = 0; i < stepGroupCount; i++)
            {
                int totalSteps = mSequence.GetNumSteps(stepGroups[i]);

                // Interate through the steps of the selected step group #
                for (int j = 0; j < totalSteps; j++)
                {
                    Step step = mSequence.GetStep(j, stepGroups[i]);

                    string evaluatedUniqueId = null;

                    // Any failure while evaluating a step's expression leaves evaluatedUniqueId
                    // null, so that step simply does not match.
                    try
                    {
                        object ignoreNull = "";
                        // The lookup is evaluated in an edit context created for the step, and the
                        // result is read as a string with JIT evaluation and type coercion. For
                        // example, if the expression yields "s1" on one step, the ID S1 matches it
                        // because the comparison ignores case.
                        evaluatedUniqueId = mPropertyLoaderContext.Engine.NewEditContext(step.AsPropertyObject(), Type.Missing, out ignoreNull).AsPropertyObject().
                                                        EvaluateEx(stepIdLookup, (int)PropertyOptions.PropOption_NoOptions).GetValString("", (int)(PropertyOptions.PropOption_EvaluateJIT | PropertyOptions.PropOption_CoerceToType));
                    }
                    catch
                    {

                    }
                    if (evaluatedUniqueId != null && MiscUtil.StringEqualsIgnoreCase(evaluatedUniqueId, uniqueId))
                    {
                        // A second match throws MULTIPLE_STEP_EXIST_FOR_ID instead of picking one
                        // of the steps.
                        if (!string.IsNullOrEmpty(tsStepUniqueId))
                        {
                            throw new InvalidDataException(mPropertyLoaderContext.GetErrorDescription("MULTIPLE_STEP_EXIST_FOR_ID", uniqueId, mSequence.Name));
                        }
                        // The TestStand ID of the match is returned, while the new CStepLoader
                        // keeps the caller's ID.
                        tsStepUniqueId = step.UniqueStepId;
                    }
                }
            }
            return tsStepUniqueId;
        }

        #endregion
    }
}
