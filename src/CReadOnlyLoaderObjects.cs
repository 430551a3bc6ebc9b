/*
 * A read-only LoaderObjects over a plain list that is filled only through the internal Add. Each
 * public mutating method throws InvalidDataException with MODIFY_READONLY_LOADEROBJECTS. Lookups
 * scan the list and compare the whole lookup string or alias, ignoring case, so a dotted path is
 * not followed into children the way CLoaderObjects follows it. Error texts come from the engine
 * in StaticProperties, not from a loader context.
 */
#nullable disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoader
{
    // Generic collection class to contain a list of LoaderObjects. This is a readonly collection, no addition/deletion.
    internal class CReadOnlyLoaderObjects : LoaderObjects, IEnumerable<LoaderObject>
    {
        /// <summary>
        /// Kept in insertion order. Duplicates are not rejected, and lookups return the first
        /// match.
        /// </summary>
        private List<LoaderObject> mLoaderObjectList = new List<LoaderObject>();

        #region Implementation of LoaderObjects Interface

        #region Public Properties
        // Retrieve LoaderObject either using index value or a string. (based on the item type). Using a 
        // string will by default refer to the lookupstring of the Loader object.
        public LoaderObject this[object item]
        {
            get
            {
                LoaderObject retVal = null;

                // Only a boxed int is an index. A string is matched as a lookup string, never as
                // an alias, and any other type throws ArgumentException.
                if (item is int)
                {
                    retVal = GetItem(((int)item));
                }
                else if (item is string)
                {
                    retVal = GetItemByLookup(((string)item));
                }
                else
                {
                    throw new ArgumentException(MiscHelper.GetErrorDescription(StaticProperties.TestStandEngine, "UNEXPECTED_TYPE_FOR_ARRAY_INDEX",
                                                "LoaderObject"));
                }
                return retVal;
            }
        }

        // Retrieves the number of LoaderObjects in this collection.
        public int Count
        {
            get
            {
                return mLoaderObjectList.Count;
            }
        }
        #endregion

        #region Public Methods

        // Clearing is not supported for this readonly collection.
        public void Clear()
        {
            throw new InvalidDataException(MiscHelper.GetErrorDescription(StaticProperties.TestStandEngine, "MODIFY_READONLY_LOADEROBJECTS"));
        }

        public bool ExistsAlias(string alias)
        {
            // Unlike GetItemByAlias, the Exists methods do not reject a null or empty name; they
            // only scan for a match.
            bool retVal = false;
            if (GetItemInternal(alias, false) != null)
            {
                retVal = true;
            }
            return retVal;
        }

        public bool ExistsLookup(string lookup)
        {
            bool retVal = false;
            if (GetItemInternal(lookup, true) != null)
            {
                retVal = true;
            }
            return retVal;
        }

        // Returns an enumerator which can be used to iterate through this collection.
        public IEnumerator GetEnumerator()
        {
            return mLoaderObjectList.GetEnumerator();
        }

        IEnumerator<LoaderObject> IEnumerable<LoaderObject>.GetEnumerator()
        {
            return mLoaderObjectList.GetEnumerator();
        }

        public LoaderObject GetItemByAlias(string alias)
        {
            // Null or empty input throws ArgumentNullException. A valid name with no match throws
            // InvalidDataException.
            if (string.IsNullOrEmpty(alias))
            {
                throw new ArgumentNullException("alias", MiscHelper.GetErrorDescription(StaticProperties.TestStandEngine, "EMPTY_PARAMETER", "alias"));
            }
            LoaderObject retVal = GetItemInternal(alias, false);
            if (retVal == null)
            {
                throw new InvalidDataException(MiscHelper.GetErrorDescription(StaticProperties.TestStandEngine, "COLLECTION_ITEM_DOES_NOT_EXIST",
                                                "LoaderObject", alias));
            }
            return retVal;
        }

        public LoaderObject GetItemByLookup(string lookup)
        {
            if (string.IsNullOrEmpty(lookup))
            {
                throw new ArgumentNullException("lookup", MiscHelper.GetErrorDescription(StaticProperties.TestStandEngine, "EMPTY_PARAMETER", "lookup"));
            }
            LoaderObject retVal = GetItemInternal(lookup, true);
            if (retVal == null)
            {
                throw new InvalidDataException(MiscHelper.GetErrorDescription(StaticProperties.TestStandEngine, "COLLECTION_ITEM_DOES_NOT_EXIST",
                                                "LoaderObject", lookup));
            }
            return retVal;
        }

        // Inserting is not supported for this readonly collection.
        public LoaderObject Insert(string lookupString)
        {
            throw new InvalidDataException(MiscHelper.GetErrorDescription(StaticProperties.TestStandEngine, "MODIFY_READONLY_LOADEROBJECTS"));
        }

        // Removing is not supported for this readonly collection.
        public void Remove(int index)
        {
            throw new InvalidDataException(MiscHelper.GetErrorDescription(StaticProperties.TestStandEngine, "MODIFY_READONLY_LOADEROBJECTS"));
        }
        #endregion

        #endregion

        #region Internal APIs

        /// <summary>
        /// The only way items enter the collection; it checks neither for duplicates nor for null.
        /// </summary>
        internal void Add(LoaderObject loaderObject)
        {
            mLoaderObjectList.Add(loaderObject);
        }
        #endregion

        #region Private APIs

        private LoaderObject GetItemInternal(string lookupOrAliasName, bool isLookupString)
        {
            LoaderObject retVal = null;
            int count = mLoaderObjectList.Count;
            // Since this is readonly dataset, we can safely iterate through the collection instead of doing a dictionary lookup.
            for (int i = 0; i < count; i++)
            {
                LoaderObject loaderObject = mLoaderObjectList[i];
                // One loop serves both kinds of name; isLookupString picks which property of each
                // item is compared.
                string mapLookup = isLookupString ? loaderObject.LookupString : loaderObject.AliasName;
                if (MiscUtil.StringEqualsIgnoreCase(mapLookup, lookupOrAliasName))
                {
                    retVal = loaderObject;
                    break;
                }
            }
            return retVal;
        }

        private LoaderObject GetItem(int index)
        {
            // An empty collection and an out-of-range index raise different exceptions. The index
            // message names Count - 1 as the highest valid index.
            if (mLoaderObjectList.Count == 0)
            {
                throw new InvalidOperationException(MiscHelper.GetErrorDescription(StaticProperties.TestStandEngine, "EMPTY_COLLECTION",
                                                    "LoaderObjects"));
            }

            if ((index < 0) || (index >= mLoaderObjectList.Count))
            {
                throw new ArgumentException(MiscHelper.GetErrorDescription(StaticProperties.TestStandEngine, "INVALID_INDEX",
                                                Convert.ToString(mLoaderObjectList.Count - 1, CultureInfo.CurrentCulture)));
            }
            return mLoaderObjectList[index];
        }
        #endregion
    }
}
