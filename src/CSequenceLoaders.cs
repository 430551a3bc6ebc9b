/*
 * Holds the sequence loaders of one property loader group and finds them by position or by
 * sequence name, compared without regard to case. The sequence file comes from the parent group's
 * own parent, which the constructor casts to CSequenceFileLoader. Insert creates loaders only for
 * sequences that exist in that file. It prefers the sequence returned by the execution hierarchy
 * and falls back to the file's own copy. When the sequence is missing, Insert returns null under
 * the import Skip option and throws otherwise. Index and name errors raise exceptions whose
 * messages come from the loader context.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoader
{
	/// <summary>
	/// This contains a list of SequenceLoaders. Designed for Iterating through 
	/// the list of SequenceLoaders inside each node(PropertyLoaderGroup) by its index or name
	/// </summary>
	
	[ComVisible(true), ComDefaultInterface(typeof(SequenceLoaders))]
	internal class CSequenceLoaders : CLoaderBaseObject, SequenceLoaders, System.Collections.Generic.IEnumerable<SequenceLoader>
	{
		#region Fields
		/// <summary>
		/// Kept in insertion order. Name lookups compare against each loader's Sequence.Name, not
		/// against a separately stored key.
		/// </summary>
		private List<CSequenceLoader> mListOfSequencePropertyLoaderObjects = new List<CSequenceLoader>();
		/// <summary>
		/// Insert uses this file to check sequence names and to fetch sequences by name.
		/// </summary>
		private SequenceFile mSequenceFile;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="propertyLoaderObjectsGroup"></param>
		internal CSequenceLoaders(CPropertyLoaderGroup propertyLoaderObjectsGroup)
			: base(propertyLoaderObjectsGroup, propertyLoaderObjectsGroup.mParentPropertyLoaderBaseObject.mPropertyObject, propertyLoaderObjectsGroup.mPropertyLoaderContext, propertyLoaderObjectsGroup.mImportPropertyItems)
		{
			// Requires the group's parent to be a CSequenceFileLoader; if it is another type, the
			// cast throws InvalidCastException.
			mSequenceFile = ((CSequenceFileLoader)propertyLoaderObjectsGroup.mParentPropertyLoaderBaseObject).SequenceFile;
		}
		#endregion

		#region SequenceLoaders Interface
		public int Count
		{
			get
			{
				return mListOfSequencePropertyLoaderObjects.Count;
			}
		}

		/// <summary>
		/// A boxed int selects by position and a string selects by sequence name. Any other key
		/// type, including null, throws ArgumentException.
		/// </summary>
		public SequenceLoader this[object item]
		{
			get
			{
				SequenceLoader propertyLoaderObject = null;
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
					throw new ArgumentException( mPropertyLoaderContext.GetErrorDescription("UNEXPECTED_TYPE_FOR_ARRAY_INDEX" , new object[] { "SequencePropertyLoaderObject" } ));
				}
				return propertyLoaderObject;
			}
		}

		private SequenceLoader GetItem(int index)
		{
			// The empty check comes before the range check, so the reported upper bound of Count -
			// 1 is never -1.
			if (mListOfSequencePropertyLoaderObjects.Count == 0)
			{
				throw new InvalidOperationException( mPropertyLoaderContext.GetErrorDescription("EMPTY_COLLECTION" , new object[] { "SequencePropertyLoaderObjects" } ));
			}
			if (index < 0 || index >= mListOfSequencePropertyLoaderObjects.Count)
			{
				throw new ArgumentException( mPropertyLoaderContext.GetErrorDescription( "INVALID_INDEX" , new object[] {  Convert.ToString(mListOfSequencePropertyLoaderObjects.Count - 1, CultureInfo.CurrentCulture) }));
			}
			return mListOfSequencePropertyLoaderObjects[index];
		}

		/// <summary>
		/// Public, and throws InvalidDataException when no loader's sequence has this name.
		/// </summary>
		public SequenceLoader GetItem(string sequenceName)
		{
			CSequenceLoader loader = GetItemInternal(sequenceName);
			if (loader == null)
			{
				throw new InvalidDataException( mPropertyLoaderContext.GetErrorDescription("COLLECTION_ITEM_DOES_NOT_EXIST" , new object[] { "SequencePropertyLoaderObject", sequenceName }));
			}
			return loader;
		}
		/// <summary>
		/// Scans the list in order and compares names without regard to case. It returns the first
		/// match, or null.
		/// </summary>
		private CSequenceLoader GetItemInternal(string sequenceName)
		{
			CSequenceLoader loader = null;
			int count = mListOfSequencePropertyLoaderObjects.Count;
			for (int index = 0; index < count; index++)
			{
				if (MiscUtil.StringEqualsIgnoreCase(mListOfSequencePropertyLoaderObjects[index].Sequence.Name, sequenceName))
				{
					loader = mListOfSequencePropertyLoaderObjects[index];
					break;
				}
			}
			return loader;
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return mListOfSequencePropertyLoaderObjects.GetEnumerator();
		}

		System.Collections.Generic.IEnumerator<SequenceLoader> System.Collections.Generic.IEnumerable<SequenceLoader>.GetEnumerator()
		{
			return mListOfSequencePropertyLoaderObjects.GetEnumerator();
		}

		public SequenceLoader Insert(string sequenceName)
		{
			return Insert(sequenceName, true);
		}

		internal SequenceLoader Insert(string sequenceName, bool errorIfExists)
		{
			// A null or empty name is rejected with ArgumentNullException; group Insert instead
			// turns null into an empty ID.
			if (string.IsNullOrEmpty( sequenceName ))
			{
				throw new ArgumentNullException("sequenceName" , mPropertyLoaderContext.GetErrorDescription("EMPTY_PARAMETER" , new object[] { "sequenceName" }));
			}
			// The duplicate check runs before the file is consulted, so an existing loader is
			// returned or rejected without checking the file again.
			SequenceLoader existingItem = GetItemInternal(sequenceName);
			if (existingItem != null)
			{
				if (errorIfExists)
				{
					throw new InvalidDataException(mPropertyLoaderContext.GetErrorDescription("COLLECTION_ITEM_ALREADY_EXIST",new object[]{ "SequencePropertyLoaderObject" , sequenceName}));
				}
				else
				{
					return existingItem;
				}
			}
			CSequenceLoader newItem = null;
			Sequence sequence;
			// The file is checked for a sequence with this name before any loader is built.
			if (mSequenceFile.SequenceNameExists(sequenceName) == false)
			{
				// Sequence specified to export does not exist in the file.
				// Check if the destination Property Loader had action to skip properties missing in the destination and take
				// appropriate action.
				ImportOptions importOptions = mPropertyLoaderContext.Options as ImportOptions;
				// Only an import context whose option is Skip returns null. Other import options,
				// and non-import contexts (where the cast gives null), throw. Callers of Insert
				// must therefore handle a null result.
				if (importOptions != null && importOptions.PropertyNotPresentInDestinationAction == PropertyNotPresentInDestination.Skip)
				{
					return null;
				}
				throw new ArgumentException(mPropertyLoaderContext.GetErrorDescription("SEQUENCE_DOES_NOT_EXISTS_IN_FILE", new object[] { sequenceName }));
			}
			else
			{	
				// Asks the execution hierarchy first for the sequence at this file's path; the
				// file's own sequence is used only when that call returns null.
				sequence = mPropertyLoaderContext.ExecutionHierarchyHelper.GetSequence(mSequenceFile.Path, sequenceName);
				if (sequence == null)
				{
					// This can be legitimately null in a NewSequenceFile
					sequence = mSequenceFile.GetSequenceByName(sequenceName);
				}
				// The new loader is attached to the owning group, which is this collection's
				// parent cast to CPropertyLoaderGroup.
				newItem = new CSequenceLoader(sequence, (CPropertyLoaderGroup)mParentPropertyLoaderBaseObject);
				mListOfSequencePropertyLoaderObjects.Add(newItem);
			}
			return newItem;
		}

		public void Clear()
		{
			mListOfSequencePropertyLoaderObjects.Clear();
		}

		public void Remove(int index)
		{
			if (mListOfSequencePropertyLoaderObjects.Count == 0)
			{
				throw new InvalidOperationException( mPropertyLoaderContext.GetErrorDescription("EMPTY_COLLECTION" , new object[] { "SequencePropertyLoaderObjects" }));
			}
			if (index < 0 || index >= mListOfSequencePropertyLoaderObjects.Count)
			{
				throw new ArgumentException( mPropertyLoaderContext.GetErrorDescription("INVALID_INDEX" ,new object[] {   Convert.ToString(mListOfSequencePropertyLoaderObjects.Count - 1, CultureInfo.CurrentCulture) }));
			}
			mListOfSequencePropertyLoaderObjects.RemoveAt(index);
		}

		public void Remove(string sequenceName)
		{
			// Throws through GetItem for an unknown name, so nothing is removed silently.
			mListOfSequencePropertyLoaderObjects.Remove((CSequenceLoader)GetItem(sequenceName));
		}

		/// <summary>
		/// Returns false for an unknown name instead of throwing, which makes it the check to use
		/// before the string indexer or Remove(string).
		/// </summary>
		public bool Exists(string sequenceName)
		{
			bool exists = false;
			if (GetItemInternal(sequenceName) != null)
			{
				exists = true;
			}
			return exists;
		}
		#endregion
	}
}
