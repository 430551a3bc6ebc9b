/*
 * Keeps an ordered list of CImportPropertyItem objects that callers make with Create, fill in and
 * then add with Insert; the list is exposed over COM through Count, the indexer and enumeration.
 * The internal helpers compare a stored item with a given item on group id, internal category,
 * internal sequence name, internal step id and internal property lookup, all ignoring case. A
 * stored item with an empty internal sequence name matches every sequence, and
 * RemoveSequenceForGlobals produces this state for global and sequence-file-attribute items. Find,
 * ShouldAddInSequenceFileLoader and FindSubProperties differ only in how the lookups are compared:
 * exact equality, a prefix in either direction, or strict descendants.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.Runtime.InteropServices;
using NationalInstruments.TestStand.TSUtils;
namespace NationalInstruments.TestStand.PropertyLoader
{
    //CLASS: CImportPropertyItems
    /// <summary>
    /// Implements the ImportPropertyItems interface
    /// This class holds the collection of PropertyLoaderItems which has been exposed to Sequence developer to give the details of the properties to load
    /// This class provides Enumerator and indexer methods to iterate through the collection
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("C231B2AA-34A1-4C24-9EEA-121EC3AE695B")]
    public class CImportPropertyItems : ImportPropertyItems
    {
        /// <summary>
        /// The indexer and Remove read the context only to build localized error messages.
        /// </summary>
        CPropertyLoaderContext mPropertyLoaderContext;
        //Holds the collection of PropertyItems
        List<CImportPropertyItem> mListOfImportPropertyItem = new List<CImportPropertyItem>();
        /// <summary>
        /// Count of loaded items.
        /// </summary>
        public int Count
        {
            get
            {
                return mListOfImportPropertyItem.Count;
            }
        }
        internal CImportPropertyItems(CPropertyLoaderContext propertyLoaderContext)
        {
            mPropertyLoaderContext = propertyLoaderContext;
        }
        /// <summary>
        /// Returns the PropertyLoaderItem at the given index
        /// </summary>
        /// <param name="item">index</param>
        public ImportPropertyItem this[int item]
        {
            
            get
            {
                // The empty check comes first, so an empty collection reports EMPTY_COLLECTION
                // rather than an invalid index. The index error message carries Count - 1, which
                // is the largest valid index; for three items it shows "2".
                if (mListOfImportPropertyItem.Count == 0)
                {
                    throw new System.InvalidOperationException(mPropertyLoaderContext.GetErrorDescription("EMPTY_COLLECTION", "ImportPropertyItems"));
                }
                if (item < 0 || item >= mListOfImportPropertyItem.Count)
                {
                    throw new System.ArgumentException(mPropertyLoaderContext.GetErrorDescription("INVALID_INDEX", (Convert.ToString(Count - 1, System.Globalization.CultureInfo.CurrentCulture))));
                }
                return mListOfImportPropertyItem[item];
               
            }
        }
        /// <summary>
        /// Enumerator method. Returns the enumerator object.
        /// </summary>
        /// <returns>enumerator object</returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return mListOfImportPropertyItem.GetEnumerator();
        }
        /// <summary>
        /// Creates the new PropertyLoaderItem.
        /// Sequence developer will fill in the items and insert it the collection via the Insert method
        /// </summary>
        /// <returns>ImportPropertyItem</returns>
        public ImportPropertyItem Create()
        {
            // The returned item is not part of the collection until it is passed to Insert.
            return new CImportPropertyItem();
        }
        /// <summary>
        /// Inserts the ImportPropertyItem in the collection
        /// </summary>
        /// <param name="importPropertyItem">ImportPropertyItem</param>
        public void Insert(ImportPropertyItem importPropertyItem)
        {
            // Only null is rejected here. No duplicate check is made, so the same item can be
            // inserted more than once and then appears twice in the list.
            if (importPropertyItem == null)
            {
                throw new ArgumentNullException("importPropertyItem");
            }
            mListOfImportPropertyItem.Add(importPropertyItem as CImportPropertyItem);
        }
        /// <summary>
        /// Clears the ImportPropertyItems in the collection
        /// </summary>
        public void Clear()
        {
            mListOfImportPropertyItem.Clear();
        }
        /// <summary>
        /// Removes the ImportPropertyItem from the collection at the given index.
        /// </summary>
        public void Remove(int index)
        {
            // Unlike the indexer, Remove has no separate empty check. On an empty list every index
            // fails here, and the message reports -1 as the upper bound.
            if (index < 0 || index >= mListOfImportPropertyItem.Count)
            {
                throw new System.ArgumentException(mPropertyLoaderContext.GetErrorDescription("INVALID_INDEX", (Convert.ToString(Count - 1, System.Globalization.CultureInfo.CurrentCulture))));
            }
            mListOfImportPropertyItem.RemoveAt(index);
        }
        /// <summary>
        /// Removes the Sequence attribute for all the properties which is Global category.
        /// This will be called when loading sequence file in the PropertyLoader step. The properties which are global should be loaded irrespective of Sequence the properties has.
        /// </summary>
        internal void RemoveSequenceForGlobals()
        {
            foreach (CImportPropertyItem importPropertyItem in mListOfImportPropertyItem)
            {
                // An item counts as global if either its public category or its internal category
                // is FileGlobals, StationGlobals or SequenceFileAttributes.
                if (importPropertyItem.Category == Category.FileGlobals || importPropertyItem.InternalCategory == Category.FileGlobals ||              
                   importPropertyItem.Category == Category.StationGlobals || importPropertyItem.InternalCategory == Category.StationGlobals || 
                   importPropertyItem.Category == Category.SequenceFileAttributes || importPropertyItem.InternalCategory == Category.SequenceFileAttributes)
                {
                    // Both sequence names are cleared. The matching helpers then treat the empty
                    // InternalSequenceName as "any sequence", so the item matches under whichever
                    // sequence is being loaded.
                    importPropertyItem.InternalSequenceName = "";
                    importPropertyItem.SequenceName = "";
                }
            }
        }
        /// <summary>
        /// Returns true when any stored item agrees with the given item on group, category, step
        /// and sequence, and its lookup is equal to, an ancestor of or a descendant of the given
        /// lookup. It returns false for an empty collection.
        /// </summary>
        internal bool ShouldAddInSequenceFileLoader(CImportPropertyItem importPropertyItem)
        {
            return mListOfImportPropertyItem.Exists(delegate(CImportPropertyItem x) 
                                  {
                                     if (MiscUtil.StringEqualsIgnoreCase(x.GroupId, importPropertyItem.GroupId) && x.InternalCategory == importPropertyItem.InternalCategory)
                                     {
                                        // The empty test is made only on the stored item: a stored
                                        // item with no sequence name matches a given item from any
                                        // sequence.
                                        if (String.IsNullOrEmpty(x.InternalSequenceName) || MiscUtil.StringEqualsIgnoreCase(x.InternalSequenceName, importPropertyItem.InternalSequenceName))
                                        {
                                            if (MiscUtil.StringEqualsIgnoreCase(x.InternalStepId, importPropertyItem.InternalStepId))
                                            {
                                               return DoesLookupStartsWithAnotherLookup(x.InternalPropertyLookup, importPropertyItem.InternalPropertyLookup);
                                            }
                                        }
                                    }
                                    return false;
                                 }
                                );
        }
        /// <summary>
        /// Returns true when the lookups are equal or one extends the other by "." or "[", with
        /// case ignored. For example, "A.B" paired with "A.B.C" or "A.b[0]" gives true in either
        /// order, but "A.B" with "A.BC" gives false because a separator must follow the shorter
        /// lookup.
        /// </summary>
        private static bool DoesLookupStartsWithAnotherLookup(string lookup1, string lookup2)
        {
            bool result = false;
            if (MiscUtil.StringEqualsIgnoreCase(lookup1, lookup2) || 
                lookup1.StartsWith(lookup2 + ".", StringComparison.OrdinalIgnoreCase) || lookup1.StartsWith(lookup2 + "[", StringComparison.OrdinalIgnoreCase) 
                || lookup2.StartsWith(lookup1 + ".", StringComparison.OrdinalIgnoreCase) || lookup2.StartsWith(lookup1 + "[", StringComparison.OrdinalIgnoreCase))
                {
                    result = true;
                }
            return result;
        }
        /// <summary>
        /// Returns the first stored item whose lookup matches exactly under the same group,
        /// category, sequence and step rules, or null if none matches.
        /// </summary>
        internal CImportPropertyItem Find(CImportPropertyItem importPropertyItem)
        {
            return mListOfImportPropertyItem.Find(delegate(CImportPropertyItem x) 
                {
                    if (MiscUtil.StringEqualsIgnoreCase(x.GroupId, importPropertyItem.GroupId) && x.InternalCategory == importPropertyItem.InternalCategory)
                    {
                        if (String.IsNullOrEmpty(x.InternalSequenceName) || MiscUtil.StringEqualsIgnoreCase(x.InternalSequenceName, importPropertyItem.InternalSequenceName))
                        {
                            if (MiscUtil.StringEqualsIgnoreCase(x.InternalStepId, importPropertyItem.InternalStepId))
                            {
                                return MiscUtil.StringEqualsIgnoreCase(x.InternalPropertyLookup, importPropertyItem.InternalPropertyLookup);
                            }
                        }
                    }
                    return false;

                }
            );
        }
        /// <summary>
        /// Collects every stored item, in list order, whose lookup is a strict descendant of the
        /// given lookup. For example, given "Arr", both "Arr[0]" and "Arr.X" qualify, while "Arr"
        /// itself and "Array" do not. An empty list is returned when nothing matches.
        /// </summary>
        internal List<CImportPropertyItem> FindSubProperties(CImportPropertyItem importPropertyItem)
        {
            List<CImportPropertyItem> listOfItems = new List<CImportPropertyItem>();
            for (int i = 0; i < mListOfImportPropertyItem.Count; i++)
            {
                CImportPropertyItem item = mListOfImportPropertyItem[i];
                    if (MiscUtil.StringEqualsIgnoreCase(item.GroupId, importPropertyItem.GroupId) && item.InternalCategory == importPropertyItem.InternalCategory)
                    {
                        if (String.IsNullOrEmpty(item.InternalSequenceName) || MiscUtil.StringEqualsIgnoreCase(item.InternalSequenceName, importPropertyItem.InternalSequenceName))
                        {
                            if (MiscUtil.StringEqualsIgnoreCase(item.InternalStepId, importPropertyItem.InternalStepId))
                            {
                                if (item.InternalPropertyLookup.StartsWith(importPropertyItem.InternalPropertyLookup + ".", StringComparison.OrdinalIgnoreCase)
                                    || item.InternalPropertyLookup.StartsWith(importPropertyItem.InternalPropertyLookup + "[", StringComparison.OrdinalIgnoreCase))
                                {
                                    listOfItems.Add(item);
                                }
                            }
                        }
                    }
            }
            return listOfItems;
        }
    }
}
