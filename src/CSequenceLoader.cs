/*
 * Loader for one TestStand sequence. It owns a step loader collection and three property
 * collections for the sequence's attributes, locals and parameters, each created with this loader
 * as owner so that all of them share its context and import items. BasicTypeLoaderObjectCount
 * totals the basic-type counts reported by every top-level item across the four collections.
 */
#nullable disable
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;
using InteropAPI = NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoader
{
    internal class CSequenceLoader : CLoaderBaseObject, SequenceLoader
    {
        #region Class Constructors
        /// <summary>
        /// The sequence's property object becomes this loader's property object. The group passed
        /// in becomes the parent and is read for its context and import items.
        /// </summary>
        internal CSequenceLoader(Sequence testStandSequence, CPropertyLoaderGroup propertyLoaderObjectsGroup)
            : base(propertyLoaderObjectsGroup, testStandSequence.AsPropertyObject(), propertyLoaderObjectsGroup.mPropertyLoaderContext, propertyLoaderObjectsGroup.mImportPropertyItems)
        {
            mSequence = testStandSequence;
            // The step collection must be created after mSequence is set, because its constructor
            // reads Sequence from this loader.
            mStepsPropertyLoaderObjects = new CStepLoaders(this);
            // Attribute children bind to subproperties of the sequence's Attributes object; locals
            // and parameters bind to the Locals and Parameters containers.
            mSequenceAttributesPropertyLoaderObjects = new CLoaderObjects(testStandSequence.AsPropertyObject().Attributes, 
                                                                            Category.SequenceAttributes, this);
            mLocalsPropertyLoaderObjects = new CLoaderObjects(testStandSequence.Locals, Category.Locals, this);
            mParametersPropertyLoaderObjects = new CLoaderObjects(testStandSequence.Parameters, Category.Parameters, this);
        }
        #endregion

        #region Member Variables
        private Sequence mSequence;
        private CStepLoaders mStepsPropertyLoaderObjects;
        private CLoaderObjects mSequenceAttributesPropertyLoaderObjects;
        private CLoaderObjects mLocalsPropertyLoaderObjects;
        private CLoaderObjects mParametersPropertyLoaderObjects;
        #endregion

        #region Implementation of SequenceLoader Interface

        #region Public Properties

        public InteropAPI.Sequence Sequence
        {
            get
            {
                return mSequence;
            }
        }
        public LoaderObjects AttributeLoaders
        {
            get
            {
                return mSequenceAttributesPropertyLoaderObjects;
            }
        }

        public LoaderObjects LocalLoaders
        {
            get
            {
                return mLocalsPropertyLoaderObjects;
            }
        }

        public LoaderObjects ParameterLoaders
        {
            get
            {
                return mParametersPropertyLoaderObjects;
            }
        }

        public StepLoaders StepLoaders
        {
            get
            {
                return mStepsPropertyLoaderObjects;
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
                // Each collection is indexed with a boxed int, which takes its indexer's
                // positional path. Counts of deeper children are left to each item's own
                // BasicTypeLoaderObjectCount.
                int count = mStepsPropertyLoaderObjects.Count;
                for (int i = 0; i < count; i++)
                {
                    totalCount += (mStepsPropertyLoaderObjects[i] as CStepLoader).BasicTypeLoaderObjectCount;
                }

                count = mSequenceAttributesPropertyLoaderObjects.Count;
                for (int i = 0; i < count; i++)
                {
                    totalCount += (mSequenceAttributesPropertyLoaderObjects[i] as CLoaderObject).BasicTypeLoaderObjectCount;
                }

                count = mLocalsPropertyLoaderObjects.Count;
                for (int i = 0; i < count; i++)
                {
                    totalCount += (mLocalsPropertyLoaderObjects[i] as CLoaderObject).BasicTypeLoaderObjectCount;
                }

                count = mParametersPropertyLoaderObjects.Count;
                for (int i = 0; i < count; i++)
                {
                    totalCount += (mParametersPropertyLoaderObjects[i] as CLoaderObject).BasicTypeLoaderObjectCount;
                }
                return totalCount;
            }
        }
        #endregion
    }
}
