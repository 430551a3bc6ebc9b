/*
 * Loader for one step. It keeps the loader's step ID as given, the resolved TestStand step, and a
 * collection of property loaders that binds to the step's property object with this loader as
 * owner. BasicTypeLoaderObjectCount sums the counts of that collection's top-level items.
 */
#nullable disable
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoader
{
	internal class CStepLoader : CLoaderBaseObject, StepLoader
	{
        internal CStepLoader(string uniqueStepId, Step step, CSequenceLoader sequencePropertyLoaderObjects)
		    : base(sequencePropertyLoaderObjects, step.AsPropertyObject(), sequencePropertyLoaderObjects.mPropertyLoaderContext, sequencePropertyLoaderObjects.mImportPropertyItems)
        {
        	// The ID is stored exactly as the caller supplied it; CStepLoaders matches later
        	// lookups against this value, not against Step.UniqueStepId.
        	mUniqueStepId = uniqueStepId;
        	mStep = step;
			mPropertyLoaderObjects = new CLoaderObjects(step.AsPropertyObject(), Category.Step, this);
		}

	    private CLoaderObjects mPropertyLoaderObjects;

		private string mUniqueStepId;
        private Step mStep;

        #region Implementation of StepLoader Interface

        #region Public Properties

        public string UniqueStepId
        {
            get
            {
                return mUniqueStepId;
            }
        }

        public Step Step
        {
            get
            {
                return mStep;
            }
        }

		public LoaderObjects LoaderObjects
		{
			get
			{
				return mPropertyLoaderObjects;
			}
		}

        #endregion

        #endregion

        #region Internal Properties
        internal int BasicTypeLoaderObjectCount
        {
            get
            {
                int totalCount = 0;
                int count = mPropertyLoaderObjects.Count;
                for (int i = 0; i < count; i++)
                {
                    totalCount += (mPropertyLoaderObjects[i] as CLoaderObject).BasicTypeLoaderObjectCount;
                }
                return totalCount;
            }
        }
        #endregion
	}
}
