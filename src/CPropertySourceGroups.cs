using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// An instance of this class type is returned by call to CreatePropertySourceGroup method on the PropertySourceGroups interface.
    /// This class is used to hold properties of source group.
    /// </summary>
    [Serializable]
    internal class CPropertySourceGroup : PropertySourceGroup
    {
        /// <summary>
        /// This is a property of a source group. Holds the name of the source group.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// This is a property of a source group. Holds the ID of the source group.
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// This is a property of a source group. Holds the description for the source group.
        /// </summary>
        public string Description { get; set; }
    }

    /// <summary>
    /// Instance of type CPropertySourceGroups is exposed to the PropertyLoader plugin in the PopulateOverrides method by passing an instance of this class.
    /// </summary>
//Precautionary measures so as to not break back/forward compatibility or forward reference.
#pragma warning disable 0672
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("E45E66B4-8A75-42E1-8756-FEBFCE197EDC")]
    public class CPropertySourceGroups : PropertySourceGroups
    {
        /// <summary>
        /// Groups are kept in insertion order. Indexes given to the indexer and to Remove refer to
        /// this order.
        /// </summary>
        private readonly List<CPropertySourceGroup> mListOfPropertySourceGroup = new List<CPropertySourceGroup>();
        /// <summary>
        /// The context is used only to build localized error messages.
        /// </summary>
        private readonly CPropertyLoaderContext mPropertyLoaderContext = null;

        internal CPropertySourceGroups(CPropertyLoaderContext propertyLoaderContext)
        {
            mPropertyLoaderContext = propertyLoaderContext;
        }

        /// <summary>
        /// Gets the number of source groups.
        /// </summary>
        public int Count
        {
            get { return mListOfPropertySourceGroup.Count; }
        }

        /// <summary>
        /// Gets a source group for the specified index.
        /// </summary>
        /// <param name="item">The specified index.</param>
        /// <returns>Instance of <see cref="NationalInstruments.TestStand.PropertyLoader.PropertySourceGroup"/>.</returns>
        public PropertySourceGroup this[int item]
        {
            get
            {
                // An empty collection reports EMPTY_COLLECTION before any range check. Index 0 on
                // an empty collection therefore raises InvalidOperationException, not
                // ArgumentException.
                if (mListOfPropertySourceGroup.Count == 0)
                {
                    throw new InvalidOperationException(mPropertyLoaderContext.GetErrorDescription("EMPTY_COLLECTION", "PropertySourceGroups"));
                }
                if (item < 0 || item >= mListOfPropertySourceGroup.Count )
                {
                    // The message carries the highest valid index. With 3 groups it reports 2.
                    throw new ArgumentException(mPropertyLoaderContext.GetErrorDescription("INVALID_INDEX", Convert.ToString(mListOfPropertySourceGroup.Count - 1, CultureInfo.CurrentCulture)));
                }

                return mListOfPropertySourceGroup[item];
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.</returns>
        public IEnumerator GetEnumerator()
        {
            // This is a List enumerator. Calling Insert, Remove or Clear while enumerating makes
            // it throw InvalidOperationException.
            return mListOfPropertySourceGroup.GetEnumerator();
        }

        /// <summary>
        /// Creates and returns a source group.
        /// </summary>
        /// <returns>An instance of<see cref="PropertySourceGroup"/></returns>
        public PropertySourceGroup Create()
        {
            // The new group is not added to the collection. Callers fill in Name, ID and
            // Description, then pass the group to Insert.
            return new CPropertySourceGroup();
        }

        /// <summary>
        /// This method inserts the source group into the collection.
        /// </summary>
        /// <param name="propertySourceGroup">Instance of <see cref="PropertySourceGroup"/></param>
        public void Insert(PropertySourceGroup propertySourceGroup)
        {
            if (propertySourceGroup == null)
            {
                throw new ArgumentNullException("propertySourceGroup");
            }
            // IDs must be unique ignoring case, so inserting "Sheet1" after "SHEET1" fails. Only
            // the ID held at insert time is checked; changing it later is not checked again.
            if (Exists(propertySourceGroup.ID))
            {
                string errorDescription = mPropertyLoaderContext.GetErrorDescription("COLLECTION_ITEM_ALREADY_EXIST", "PropertySourceGroup", propertySourceGroup.ID);
                throw new InvalidOperationException(errorDescription);
            }
            mListOfPropertySourceGroup.Add(propertySourceGroup as CPropertySourceGroup);
        }

        /// <summary>
        /// This method clears the property source groups collection.
        /// </summary>
        public void Clear()
        {
            mListOfPropertySourceGroup.Clear();
        }

        /// <summary>
        /// Source group item at the specified index is removed from the collection.
        /// </summary>
        /// <param name="index">The index of the source group.</param>
        public void Remove(int index)
        {
            if (mListOfPropertySourceGroup.Count == 0)
            {
                throw new InvalidOperationException(mPropertyLoaderContext.GetErrorDescription("EMPTY_COLLECTION", "PropertySourceGroups"));
            }
            if (index < 0 || index >= mListOfPropertySourceGroup.Count)
            {
                throw new ArgumentException(mPropertyLoaderContext.GetErrorDescription("INVALID_INDEX", Convert.ToString(mListOfPropertySourceGroup.Count - 1, CultureInfo.CurrentCulture)));
            }

            // Every later group shifts down by one, so its index changes.
            mListOfPropertySourceGroup.RemoveAt(index);
        }

        /// <summary>
        /// Determines whether the collection source group items contains a group item with the specified id.
        /// </summary>
        /// <param name="groupId">The specified Id</param>
        /// <returns>True if collection contains a group item with specified id, false otherwise.</returns>
        internal bool Exists(string groupId)
        {
            // This is a linear scan over all groups, and the comparison ignores case.
            bool itemExists = false;
            int count = Count;
            for (int i = 0; i < count; i++)
            {
                if (MiscUtil.StringEqualsIgnoreCase(groupId, mListOfPropertySourceGroup[i].ID))
                {
                    itemExists = true;
                    break;
                }
            }
            return itemExists;
        }
    }
#pragma warning restore 0672
}
