using System;
using System.IO;
using System.Linq;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoader
{
	/// <summary>
	/// An object of this class allows only a single sequence file - the file on which it was created. It is not possible
	/// to change this sequence file.
	/// This class contains property loader objects to represent properties in the file that was attached to it.
	/// It also contains property loaders for one or more sequences both loaded from the file or newly inserted.
	/// Note that this class contains the property loaders for both the file and its sequences. The members GetPropertyLoader*
	/// and related methods can be used to get pointers to these loaders looking from a lookup string or an alias. The users
	/// can iterate through the loaders in each scope (file and sequence)
	/// </summary>
	[ComVisible(true), ComDefaultInterface(typeof(PropertyLoaderGroup))]
	internal class CPropertyLoaderGroup : CLoaderBaseObject, PropertyLoaderGroup
	{

		#region Fields.
		private CLoaderObjects mSequenceFileAttributeLoaders;
		private CLoaderObjects mFileGlobalLoaders;
		private CLoaderObjects mStationGlobalLoaders;
		private CSequenceLoaders mSequenceLoaders;
		private CSequenceFileLoader mSequenceFileLoader;
		#endregion
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sequenceFilePropertyLoaderObjects"></param>
		/// <param name="groupId"></param>
		internal CPropertyLoaderGroup(CSequenceFileLoader sequenceFilePropertyLoaderObjects, string groupId )
			: base( sequenceFilePropertyLoaderObjects, sequenceFilePropertyLoaderObjects.SequenceFile.AsPropertyObject(), sequenceFilePropertyLoaderObjects.mPropertyLoaderContext, sequenceFilePropertyLoaderObjects.mImportPropertyItems)
		{
			this.ID = groupId;
			mSequenceFileLoader = sequenceFilePropertyLoaderObjects;

			// When the execution hierarchy holds no file globals for this file's path, the file's
			// default values are used instead, so the loaders always have a source object.
			PropertyObject fileGlobals = mPropertyLoaderContext.ExecutionHierarchyHelper.GetFileGlobals(sequenceFilePropertyLoaderObjects.SequenceFile.Path);
			if (fileGlobals == null)
			{
				fileGlobals = sequenceFilePropertyLoaderObjects.SequenceFile.FileGlobalsDefaultValues;
			}
			// Sequence file attributes are read from the attributes of the file's "Data" property,
			// not from the attributes of the file object itself.
			mSequenceFileAttributeLoaders = new CLoaderObjects(sequenceFilePropertyLoaderObjects.SequenceFile.AsPropertyObject().GetPropertyObject("Data", 0).Attributes, Category.SequenceFileAttributes, this);
			mFileGlobalLoaders = new CLoaderObjects(fileGlobals, Category.FileGlobals, this);
			// Station globals come from the context's sequence context rather than from the
			// sequence file.
			mStationGlobalLoaders = new CLoaderObjects( mPropertyLoaderContext.SequenceContext.StationGlobals , Category.StationGlobals, this);
			// The sequence collection starts empty; sequences are added only through
			// SequenceLoaders.Insert.
			mSequenceLoaders = new CSequenceLoaders(this);
		}
		#endregion

		#region PropetyLoaderGroup Interface
		public string Name
		{
			get;
			set;
		}

		public string ID
		{
			get;
			set;
		}

		public string Description
		{
			get;
			set;
		}

		public LoaderObjects SequenceFileAttributeLoaders
		{
			get
			{
				return mSequenceFileAttributeLoaders;
			}
		}

		public LoaderObjects FileGlobalLoaders
		{
			get
			{
				return mFileGlobalLoaders;
			}
		}

		public LoaderObjects StationGlobalLoaders
		{
			get
			{
				return mStationGlobalLoaders;
			}
		}

		public SequenceLoaders SequenceLoaders
		{
			get
			{
				return mSequenceLoaders;
			}
		}

		/// <summary>
		/// Returns a LoaderObjects collection which contains all Property Loader Object in this collection which match
		/// requirements
		/// </summary>
		/// <param name="category">Category of Property Object</param>
		/// <param name="lookupOrAlias">Alias or Lookup string of the properties</param>
		/// <param name="sequenceName">Optional name of the sequence, set to null to get results from all sequence</param>
		/// <param name="stepId">Optional Id of the step - , set to null to get results from all steps</param>
		/// <returns>LoaderObjects</returns>
		public LoaderObjects GetLoaderObjects(Category category, string lookupOrAlias, string sequenceName, string stepId)
		{
			// An empty lookup is rejected. A null sequence name or step id means "no filter" and
			// is turned into an empty string, so the alias can fill it in below.
			if (string.IsNullOrEmpty(lookupOrAlias))
			{
				throw new ArgumentNullException("lookupOrAlias", mPropertyLoaderContext.GetErrorDescription("EMPTY_PARAMETER", new object[] { "lookupOrAlias" }));
			}
			if (sequenceName == null)
			{
				sequenceName = "";
			}
			if (stepId == null)
			{
				stepId = "";
			}
			CReadOnlyLoaderObjects destinationPropertyLoaderObjects = new CReadOnlyLoaderObjects();

			string lookupString = lookupOrAlias;
			bool lookupStringWithoutAlias = true;
			bool isValid = true;
			// A string counts as an alias only when it contains both '<' and '>'. Anything else is
			// used as a plain lookup within the given category.
			if (lookupOrAlias.Contains("<") && lookupOrAlias.Contains(">"))
			{
				lookupStringWithoutAlias = false;
			}

			if (!lookupStringWithoutAlias)
			{
				CAliasNames localAliasNames = (CAliasNames)mSequenceFileLoader.AliasNames;
				string expandedLookupString = localAliasNames.GetExpandedPropertyLookup(lookupOrAlias);
				Category categoryFromAlias = localAliasNames.GetCategoryFromAliasLookup(expandedLookupString);
				// Category.Unknown lets the alias decide the category. An explicit category that
				// disagrees with the alias gives an empty result, not an exception.
				if (categoryFromAlias == category || category == Category.Unknown)
				{
					category = categoryFromAlias;
				}
				else
				{
					isValid = false;
				}
				// For sequence-scoped categories, the alias's sequence fills an empty
				// sequenceName. A different name makes the result empty. The names are compared
				// ignoring case, so "MainSequence" and "mainsequence" still match.
				if (isValid == true && (categoryFromAlias == Category.SequenceAttributes || categoryFromAlias == Category.Locals || categoryFromAlias == Category.Parameters || categoryFromAlias == Category.Step))
				{
					string sequenceFromAlias = NationalInstruments.TestStand.PropertyLoader.CAliasNames.GetSequenceFromAliasLookup(expandedLookupString);
					if (string.IsNullOrEmpty(sequenceName))
					{
						sequenceName = sequenceFromAlias;
					}
					else if (!string.IsNullOrEmpty(sequenceFromAlias) && !NationalInstruments.TestStand.TSUtils.MiscUtil.StringEqualsIgnoreCase(sequenceName, sequenceFromAlias))
					{
						isValid = false;
					}
				}
				// Step ids follow the same rule: the alias fills an empty stepId, and a
				// conflicting id makes the result empty.
				if (isValid == true && categoryFromAlias == Category.Step)
				{
					string stepIDFromAlias = NationalInstruments.TestStand.PropertyLoader.CAliasNames.GetStepIdFromAliasLookup(expandedLookupString);
					if (string.IsNullOrEmpty(stepId))
					{
						stepId = stepIDFromAlias;
					}
					else if (!string.IsNullOrEmpty(stepIDFromAlias) && !NationalInstruments.TestStand.TSUtils.MiscUtil.StringEqualsIgnoreCase(stepId, stepIDFromAlias))
					{
						isValid = false;
					}
				}
				if (isValid == true)
				{
					// The lookup is stripped of the location parts the alias carried, and the
					// remainder is what ExistsLookup searches the per-scope collections with.
					lookupString = NationalInstruments.TestStand.PropertyLoader.CAliasNames.RemoveLocationInformationFromPropertyLookup(expandedLookupString, category);
				}
			}

			// An invalid alias, or a plain lookup with Category.Unknown (the default branch),
			// returns an empty collection.
			if (isValid == true)
			{
				// Start loading PropertyLoaderObjects
				switch (category)
				{
					case Category.FileGlobals:
						{
							AddPropertyLoaderObject(FileGlobalLoaders, lookupString, destinationPropertyLoaderObjects);
							break;
						}
					case Category.StationGlobals:
						{
							AddPropertyLoaderObject(StationGlobalLoaders, lookupString, destinationPropertyLoaderObjects);
							break;
						}
					case Category.SequenceFileAttributes:
						{
							AddPropertyLoaderObject(SequenceFileAttributeLoaders, lookupString, destinationPropertyLoaderObjects);
							break;
						}
					case Category.Locals:
					case Category.Parameters:
					case Category.Step:
					case Category.SequenceAttributes:
						{
							IterateSequence(category, lookupString, sequenceName, stepId, destinationPropertyLoaderObjects);
							break;
						}
					default:
						{
							break;
						}
				}
			}
			return destinationPropertyLoaderObjects;
		}

		/// <summary>
		/// Iterate through each sequence and collect property loader objects
		/// </summary>
		/// <param name="category">Category of Property Loader Object</param>
		/// <param name="lookup">Lookup String of the properties</param>
		/// <param name="sequenceName">Name of the sequence</param>
		private void IterateSequence(Category category, string lookup, string sequenceName, string stepId, CReadOnlyLoaderObjects destinationPropertyLoaderObjects)
		{
			// An empty name collects from every sequence in this group. A named sequence that is
			// not in the group contributes nothing.
			if (string.IsNullOrEmpty(sequenceName))
			{
				// In this case get property loader objects for all the sequences
				int count = this.SequenceLoaders.Count;
				for (int index = 0; index < count; index++)
				{
					AddSequencesPropertyLoaderObject(category, lookup, this.SequenceLoaders[index], stepId, destinationPropertyLoaderObjects);
				}
			}
			else
			{
				// Only get property loader objects from the given sequence
				if (this.SequenceLoaders.Exists(sequenceName))
				{
					AddSequencesPropertyLoaderObject(category, lookup, this.SequenceLoaders[sequenceName], stepId, destinationPropertyLoaderObjects);
				}
			}
		}

		/// <summary>
		/// Add Sequence Property Loader objects to destination Property Loader Objects using lookup string and category
		/// </summary>
		/// <param name="category">Category of Property Loader Object</param>
		/// <param name="lookup">Lookup String of the properties</param>
		/// <param name="sequencePropertyLoaderObjects">Property Loader objects representing the sequences in the file</param>
		private static void AddSequencesPropertyLoaderObject(Category category, string lookup, SequenceLoader sequencePropertyLoaderObjects, string stepId, CReadOnlyLoaderObjects destinationPropertyLoaderObjects)
		{

			// A null sequence loader is skipped. Categories outside the four sequence-scoped ones
			// add nothing.
			if (sequencePropertyLoaderObjects != null)
			{
				switch (category)
				{
					case Category.SequenceAttributes:
						{
							AddPropertyLoaderObject(sequencePropertyLoaderObjects.AttributeLoaders, lookup, destinationPropertyLoaderObjects);
							break;
						}
					case Category.Locals:
						{
							AddPropertyLoaderObject(sequencePropertyLoaderObjects.LocalLoaders, lookup, destinationPropertyLoaderObjects);
							break;
						}
					case Category.Parameters:
						{
							AddPropertyLoaderObject(sequencePropertyLoaderObjects.ParameterLoaders, lookup, destinationPropertyLoaderObjects);
							break;
						}
					case Category.Step:
						{
							// When a step id is given, only that step is searched, and an unknown
							// id adds nothing. An empty id searches every step of the sequence.
							if (!string.IsNullOrEmpty(stepId))
							{
								StepLoader stepLoader = null;

								if ( sequencePropertyLoaderObjects.StepLoaders.Exists(stepId))
								{
									stepLoader = sequencePropertyLoaderObjects.StepLoaders[stepId];
								}
								if (stepLoader != null)
								{
									AddPropertyLoaderObject(stepLoader.LoaderObjects, lookup, destinationPropertyLoaderObjects);
								}
							}
							else
							{
								int count = sequencePropertyLoaderObjects.StepLoaders.Count;
								for (int index = 0; index < count; index++)
								{
									AddPropertyLoaderObject(sequencePropertyLoaderObjects.StepLoaders[index].LoaderObjects, lookup, destinationPropertyLoaderObjects);
								}
							}
							break;
						}
				} // End of switch
			}
		}

		/// <summary>
		/// Add property loader objects to a destination collection
		/// </summary>
		/// <param name="sourcePropertyLoaderObjects">Property Loader object representing top level properties</param>
		/// <param name="lookupString">Lookup String of the properties</param>
		private static void AddPropertyLoaderObject(LoaderObjects sourcePropertyLoaderObjects, string lookupString, CReadOnlyLoaderObjects destinationPropertyLoaderObjects)
		{
			// Each source collection adds at most one object, the one matching the lookup. A
			// missing lookup is skipped silently.
			if (sourcePropertyLoaderObjects.ExistsLookup(lookupString))
			{
				destinationPropertyLoaderObjects.Add(sourcePropertyLoaderObjects.GetItemByLookup(lookupString));
			}
		}
		#endregion
		/// <summary>
		/// Total number of BasicType Loader Objects represented by this Property Loader Group,
		/// summed over the sequence loaders, the sequence file attribute loaders, the file global loaders
		/// and the station global loaders.
		/// </summary>
		internal int BasicTypeLoaderObjectCount
		{
			get
			{
				// Every item in these collections must be the concrete loader class; the casts
				// throw InvalidCastException otherwise.
				int count = 0;
				int iCount = mSequenceLoaders.Count;
				for (int index = 0; index < iCount; index++)
				{
					count += ((CSequenceLoader)mSequenceLoaders[index]).BasicTypeLoaderObjectCount;
				}
				int jCount = mSequenceFileAttributeLoaders.Count;
				for (int index = 0; index < jCount; index++)
				{
					count += ((CLoaderObject)mSequenceFileAttributeLoaders[index]).BasicTypeLoaderObjectCount;
				}
				int kCount = mFileGlobalLoaders.Count;
				for (int index = 0; index < kCount; index++)
				{
					count += ((CLoaderObject)mFileGlobalLoaders[index]).BasicTypeLoaderObjectCount;
				}
				int lCount = mStationGlobalLoaders.Count;
				for (int index = 0; index < lCount; index++)
				{
					count += ((CLoaderObject)mStationGlobalLoaders[index]).BasicTypeLoaderObjectCount;
				}
				return count;
			}
		}
	}
}
