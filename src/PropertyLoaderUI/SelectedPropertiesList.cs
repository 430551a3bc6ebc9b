using System.Collections.Generic;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// Handler of the property selector's WritePropertiesToSource event.
    /// </summary>
    public delegate void WritePropertiesToSourceEventHandler(object source, SelectedPropertiesList e);

    /// <summary>
    /// The groups and properties chosen in the property selector for one source, as the selector hands them to be
    /// written into the source's PropertyLoaderGroups.
    /// </summary>
    public class SelectedPropertiesList
    {
        private readonly string mSourceId;
        private readonly List<PropertyLoaderGroupDetails> mGroups;

        /// <summary>
        /// Creates the list.
        /// </summary>
        /// <param name="sourceId">SourceID of the source the selection belongs to.</param>
        /// <param name="groups">The groups, in order.</param>
        public SelectedPropertiesList(string sourceId, IEnumerable<PropertyLoaderGroupDetails> groups)
        {
            mSourceId = sourceId ?? "";
            mGroups = new List<PropertyLoaderGroupDetails>(groups);
        }

        /// <summary>SourceID of the source the selection belongs to.</summary>
        public object GetSourceId()
        {
            return mSourceId;
        }

        /// <summary>Number of groups.</summary>
        public int GetNumberOfGroups()
        {
            return mGroups.Count;
        }

        /// <summary>Id of a group.</summary>
        public string GetGroupIdByIndex(int index)
        {
            return mGroups[index].Id;
        }

        /// <summary>Name of a group.</summary>
        public string GetGroupNameByIndex(int index)
        {
            return mGroups[index].Name;
        }

        /// <summary>Description of a group.</summary>
        public string GetGroupDescriptionByIndex(int index)
        {
            return mGroups[index].Description;
        }

        /// <summary>Precondition of a group.</summary>
        public string GetGroupPreconditionByIndex(int index)
        {
            return mGroups[index].Precondition;
        }

        /// <summary>Lookups of the properties selected in a group.</summary>
        public StringKeyedCollection GetGroupSelectedPropertiesByIndex(int index)
        {
            return mGroups[index].SelectedLookUpStrings;
        }

        /// <summary>Lookups of every property of a group: those of the source and those selected.</summary>
        public StringKeyedCollection GetGroupAllPropertiesByIndex(int index)
        {
            StringKeyedCollection all = new StringKeyedCollection(mGroups[index].AllLookUpStrings);
            foreach (string lookup in mGroups[index].SelectedLookUpStrings)
            {
                if (!all.Contains(lookup))
                {
                    all.Add(lookup);
                }
            }
            return all;
        }
    }
}
