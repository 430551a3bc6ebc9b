/*
 * Keeps an ordered list of property loader groups for one sequence file loader and finds them by
 * position or by group ID, compared without regard to case. Insert builds each new group from the
 * stored sequence file loader, so every group shares that loader's sequence file, context and
 * import items. Lookups by ID scan the list in order and take the first match. Insert refuses a
 * duplicate ID unless it is called internally with errorIfExists false, in which case it returns
 * the group already present. Bad indexes and unknown IDs raise exceptions whose messages come from
 * the loader context.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using NationalInstruments.TestStand.Interop.API;
namespace NationalInstruments.TestStand.PropertyLoader
{
	/// <summary>
	/// This class object contains a list of PropertyLoaderGroups points to each single root node. 
	/// Users can iterate through CPropertyLoaderObjects collection object in this class using Count property and array 
	/// operator. 
	/// </summary>
	[ComVisible(true), ComDefaultInterface(typeof(PropertyLoaderGroups))]
	internal class CPropertyLoaderGroups : CLoaderBaseObject, PropertyLoaderGroups, System.Collections.Generic.IEnumerable<PropertyLoaderGroup>
	{
		#region Fields
		/// <summary>
		/// Handed to every CPropertyLoaderGroup that Insert creates.
		/// </summary>
		private CSequenceFileLoader mSequenceFilePropertyLoaderObjects;
		/// <summary>
		/// Insertion order is the order seen by the indexer, Remove(int) and enumeration.
		/// </summary>
		private List<CPropertyLoaderGroup> mPropertyLoaderGroups = new List<CPropertyLoaderGroup>();
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sequenceFilePropertyLoaderObjects"></param>
		internal CPropertyLoaderGroups(CSequenceFileLoader sequenceFilePropertyLoaderObjects)
			: base(sequenceFilePropertyLoaderObjects, sequenceFilePropertyLoaderObjects.SequenceFile.AsPropertyObject(), sequenceFilePropertyLoaderObjects.mPropertyLoaderContext, sequenceFilePropertyLoaderObjects.mImportPropertyItems)
		{
			mSequenceFilePropertyLoaderObjects = sequenceFilePropertyLoaderObjects;
		}
		#endregion

		#region PropertyLoaderGroups Iinterface
		public int Count
		{
			get
			{
				return mPropertyLoaderGroups.Count;
			}
		}
		/// <summary>
		/// Chooses by the runtime type of the key: a boxed int selects by position and a string
		/// selects by group ID. Any other type, including null, throws ArgumentException.
		/// </summary>
		public PropertyLoaderGroup this[object item]
		{
			get
			{
				PropertyLoaderGroup propertyLoaderObject = null;
				if (item is int)
				{
					propertyLoaderObject = GetItem((int)item);
				}
				else if (item is string)
				{
					propertyLoaderObject = GetItem((string)item);
				}
				else
				{
					throw new ArgumentException(mPropertyLoaderContext.GetErrorDescription("UNEXPECTED_TYPE_FOR_ARRAY_INDEX", new object[] { "PropertyLoaderGroup" }));
				}
				return propertyLoaderObject;
			}
		}

		/// <summary>
		/// Gets the Group Item based on index
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		private PropertyLoaderGroup GetItem(int index)
		{
			// The empty case gets its own error before the range check, so the INVALID_INDEX
			// message, which reports Count - 1 as the highest valid index, never shows -1.
			if (mPropertyLoaderGroups.Count == 0)
			{
				throw new InvalidOperationException(mPropertyLoaderContext.GetErrorDescription("EMPTY_COLLECTION" , new object[] { "PropertyLoaderGroups" }));
			}
			if (index < 0 || index >= mPropertyLoaderGroups.Count)
			{
				throw new ArgumentException(mPropertyLoaderContext.GetErrorDescription("INVALID_INDEX" , new object[] {  Convert.ToString(mPropertyLoaderGroups.Count - 1, CultureInfo.CurrentCulture) }));
			}
			return mPropertyLoaderGroups[index];
		}

		/// <summary>
		/// Gets the item based on Group Id
		/// </summary>
		/// <param name="groupId"></param>
		/// <returns></returns>
		private PropertyLoaderGroup GetItem(string groupId)
		{
			// Unlike GetItemInternal, a missing ID here throws InvalidDataException instead of
			// returning null.
			CPropertyLoaderGroup group =  GetItemInternal(groupId);
			if ( group == null)
			{
				throw new InvalidDataException( mPropertyLoaderContext.GetErrorDescription("COLLECTION_ITEM_DOES_NOT_EXIST" ,new object[] {"PropertyLoaderGroup", groupId }));
			}
			return group;
		}

		/// <summary>
		/// Scans the list in order and compares IDs without regard to case. It returns the first
		/// match, or null when none matches.
		/// </summary>
		private CPropertyLoaderGroup GetItemInternal(string groupId)
		{
			CPropertyLoaderGroup group = null;
			int count = mPropertyLoaderGroups.Count;
			for (int index = 0; index < count; index++)
			{
				if (NationalInstruments.TestStand.TSUtils.MiscUtil.StringEqualsIgnoreCase(mPropertyLoaderGroups[index].ID, groupId))
				{
					group = mPropertyLoaderGroups[index];
					break;
				}
			}
			return group;
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return mPropertyLoaderGroups.GetEnumerator();
		}

		System.Collections.Generic.IEnumerator<PropertyLoaderGroup> System.Collections.Generic.IEnumerable<PropertyLoaderGroup>.GetEnumerator()
		{
			return mPropertyLoaderGroups.GetEnumerator();
		}

		public PropertyLoaderGroup Insert(string groupId)
		{
			return Insert(groupId, true);
		}

		internal PropertyLoaderGroup Insert(string groupId, bool errorIfExists)
		{
			// A null ID is stored as an empty string, so Insert(null) and Insert("") refer to the
			// same group, and the second call counts as a duplicate.
			if (groupId == null)
			{
				groupId = "";
			}
			// The match ignores case, so with "GroupA" present, Insert("groupa") finds it and
			// either throws or returns it, depending on errorIfExists.
			PropertyLoaderGroup existingItem = GetItemInternal(groupId);
			if (existingItem != null)
			{
				if (errorIfExists)
				{
					throw new ArgumentException(mPropertyLoaderContext.GetErrorDescription("COLLECTION_ITEM_ALREADY_EXIST" , new object[] {"PropertyLoaderGroup" , groupId }));
				}
				else
				{
					return existingItem;
				}
			}
			// The group constructor builds its attribute, file global and station global loaders,
			// plus an empty sequence loader collection, before the group is added.
			CPropertyLoaderGroup group = new CPropertyLoaderGroup(mSequenceFilePropertyLoaderObjects, groupId);
			mPropertyLoaderGroups.Add(group);
			return group;		
		}
		public void Clear()
		{
			mPropertyLoaderGroups.Clear();
		}

		public void Remove(int index)
		{
			if (mPropertyLoaderGroups.Count == 0)
			{
				throw new InvalidOperationException( mPropertyLoaderContext.GetErrorDescription( "EMPTY_COLLECTION" , new object[] { "PropertyLoaderGroups" })); 
			}
			if (index < 0 || index >= mPropertyLoaderGroups.Count)
			{
				throw new ArgumentException(mPropertyLoaderContext.GetErrorDescription("INVALID_INDEX" , new object[] { Convert.ToString(mPropertyLoaderGroups.Count - 1, CultureInfo.CurrentCulture) })); 
			}
			mPropertyLoaderGroups.RemoveAt(index);
		}

		/// <summary>
		/// Throws through GetItem when no group has this ID, so nothing is removed silently.
		/// </summary>
		public void Remove(string groupId)
		{
			mPropertyLoaderGroups.Remove((CPropertyLoaderGroup)GetItem(groupId));
		}

		/// <summary>
		/// Returns false for an unknown ID instead of throwing, which makes it the check to use
		/// before the string indexer or Remove(string).
		/// </summary>
		public bool Exists(string groupId)
		{
			bool exists = false;
			if (GetItemInternal(groupId) != null)
			{
				exists = true;
			}
			return exists;
		}
		#endregion
	}
}
