/*
 * Manages an array of import sources held in a TestStand PropertyObject, together with a List of
 * error strings kept index-aligned with it. The constructor fills one error entry per existing
 * source, and add, remove and swap change both lists together. A selected index, starting at -1,
 * drives the properties that read options of a single source. GroupDetails and WriteSelectedGroups
 * read and write that source's property loader groups, and ImportOptionsUserControl reads the
 * selected index and the whole array from here.
 */
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.PropertyLoaderUI;

using System.Collections.Generic;
using System.Linq;
using System;
namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    /// <summary>
    /// Name and Enabled flag of one source, as returned by GetListOfPropertySources.
    /// </summary>
    internal class ImportSourceDetails
    {
        internal string Name;
        internal bool Enabled;

        internal ImportSourceDetails(string name, bool enabled)
        {
            Name = name;
            Enabled = enabled;
        }
    }

    internal class PropertySourceImport
    {
        /// <summary>
        /// Array of sources; element i corresponds to ErrorDescriptions[i].
        /// </summary>
        private PropertyObject mImportPropertySources;
        private Engine mEngine;
        /// <summary>
        /// Source that the option properties read; -1 means none is selected.
        /// </summary>
        private int mSelectedSourceIndex;

        /// <summary>
        /// Error text per source, in array order; an empty string means no error.
        /// </summary>
        internal List<string> ErrorDescriptions { get; private set; }
        /// <summary>
        /// Joins the errors of enabled sources only. Each entry is the source name, a colon and a
        /// line break, then the text, with a line break between entries. For example, enabled A
        /// with error x and disabled B with error y give just A:, newline, x; if no source matches,
        /// the result is an empty string.
        /// </summary>
        internal string ErrorDescriptionSummary
        {
            get
            {
                string error = "";
                for (int i = 0; i < mImportPropertySources.GetNumElements(); i++)
                {
                    bool enabled = mImportPropertySources.GetPropertyObjectByOffset(i, PropOption.NoOptions).GetValBoolean("Enabled", PropOption.NoOptions);
                    if (enabled && !string.IsNullOrEmpty(ErrorDescriptions[i]))
                    {
                        string sourceName = mImportPropertySources.GetPropertyObjectByOffset(i, PropOption.NoOptions).Name;
                        string tempErrorDescription = sourceName + ":" + Environment.NewLine + ErrorDescriptions[i];
                        if (!string.IsNullOrEmpty(error))
                        {
                            error = error + Environment.NewLine;
                        }
                        error = error + tempErrorDescription;
                    }
                }
                return error;
            }
        }
        internal int Count { get { return mImportPropertySources.GetNumElements(); } }
        public int SelectedSourceIndex
        {
            get { return mSelectedSourceIndex; }
            set { mSelectedSourceIndex = value; }
        }


        /// <summary>
        /// A null importObject starts an empty array of the source type. Otherwise the given object
        /// is used as the array, and each existing source is checked now so that ErrorDescriptions
        /// gets one entry per element, empty when no error is found.
        /// </summary>
        public PropertySourceImport(SequenceContext sequenceContext, PropertyObject importObject)
        {
            mEngine = sequenceContext.Engine;
            ErrorDescriptions = new List<string>();
            if (importObject == null)
            {
                mImportPropertySources = mEngine.NewPropertyObject(PropertyValueTypes.PropValType_NamedType, true, "NI_PropertyLoaderSource");
                mImportPropertySources.SetNumElements(0);
            }
            else
            {
                mImportPropertySources = importObject;
                for (int i = 0; i < mImportPropertySources.GetNumElements(); i++)
                {
                    PropertyObject source = mImportPropertySources.GetPropertyObjectByOffset(i);
                    string errorDescription;
                    bool hasError = ImportExportUtil.GetErrorStringForErrorProvider(sequenceContext, source, Operation.Import, sequenceContext.SequenceFile, out errorDescription);
                    ErrorDescriptions.Add(hasError ? errorDescription : string.Empty);
                }
            }
            mSelectedSourceIndex = -1;
        }

        /// <summary>
        /// Grows the array by one, names the new source, fills defaults and returns its index.
        /// Numbering starts at the new count and climbs past names already taken: with Source 1 and
        /// Source 3 present, the count becomes 3, Source 3 exists, so the new source is Source 4.
        /// </summary>
        public int AddPropertySource()
        {
            int length = mImportPropertySources.GetNumElements() + 1;
            mImportPropertySources.SetNumElements(length);
            PropertyObject source = mImportPropertySources.GetPropertyObjectByOffset(length - 1);
            int next = length;
            //Setting the the name of the source to be Source<no>
            while (mImportPropertySources.Exists("[Source " + MiscUtil.IntToString(next) + "]", 0))
                next++;
            source.Name = "Source " + MiscUtil.IntToString(next);
            // The default plugin id is one of the two that ImportOptionsUserControl gives a
            // CSVandTXTImportControl, matching the csv format and the CSV options type inserted
            // below.
            source.SetValString("PluginId", PropOption.NoOptions, "41DC9DED-3DD3-4F46-89E2-BA08B660973B");
            source.SetValString("Format", PropOption.NoOptions, "NI Comma Delimited Text (*.csv)");
            source.SetValString("SourceID", PropOption.NoOptions, Guid.NewGuid().ToString());

            //Setting plugin specific options property and setting it to insert 
            PropertyObject pluginSpecific = mEngine.NewPropertyObject(PropertyValueTypes.PropValType_NamedType, false, "NI_CSVFileImportOptions");
            pluginSpecific.Name = "PluginSpecific";
            // The existing PluginSpecific subproperty is deleted first, so the newly created
            // options object can be inserted under Options in its place.
            source.DeleteSubProperty("Options.PluginSpecific", 0);
            source.InsertSubProperty("Options", PropOption.NoOptions, 1, pluginSpecific);
            // The sequence is stored as an expression string, with the quotes included.
            source.SetValString("Options.CommonOptions.SequenceFile.Sequence", 0, "\"<All Sequences>\"");
            // Keeps ErrorDescriptions aligned with the new element; a new source starts with no
            // error.
            ErrorDescriptions.Add("");
            return length - 1;
        }


        /// <summary>
        /// Only the element's name changes; ErrorDescriptions is index-based, so it is untouched.
        /// </summary>
        public void RenamePropertySource(int index, string newName)
        {
            PropertyObject source = mImportPropertySources.GetPropertyObjectByOffset(index, PropOption.NoOptions);
            source.Name = newName;
            return;
        }

        /// <summary>
        /// Deletes the element and its error entry, then returns the index to select next: the one
        /// before it, or 0 when the first was removed. Removing index 3 returns 2; removing 0
        /// returns 0 even if the array is now empty.
        /// </summary>
        public int RemovePropertySource(int index)
        {
            mImportPropertySources.DeleteElements(index, 1, PropOption.NoOptions);
            ErrorDescriptions.RemoveAt(index);

            if (index == 0)
                return 0;
            else
                return index - 1;
        }

        /// <summary>
        /// Returns the source's new index. No bounds check is made, so index must be above 0 here
        /// and below Count minus 1 for MovePropertySourceDown.
        /// </summary>
        public int MovePropertySourceUp(int index)
        {
            SwapPropertySource(index, index - 1);
            return index - 1;
        }

        public int MovePropertySourceDown(int index)
        {
            SwapPropertySource(index, index + 1);
            return index + 1;
        }

        /// <summary>
        /// Deletes the element at index1, stores that same object at index2, and swaps the two
        /// error strings so ErrorDescriptions follows the moved source.
        /// </summary>
        private void SwapPropertySource(int index1, int index2)
        {
            PropertyObject source1 = mImportPropertySources.GetPropertyObjectByOffset(index1, PropOption.NoOptions);
            mImportPropertySources.DeleteElements(index1, 1, PropOption.NoOptions);
            mImportPropertySources.SetPropertyObjectByOffset(index2, 1, source1);
            string tempStr = ErrorDescriptions[index2];
            ErrorDescriptions[index2] = ErrorDescriptions[index1];
            ErrorDescriptions[index1] = tempStr;
        }

        public PropertyObject GetPropertySource(int index)
        {
            return mImportPropertySources.GetPropertyObjectByOffset(index, PropOption.NoOptions);
        }

        /// <summary>
        /// Returns the array object itself, so changes made by the caller act on these sources.
        /// </summary>
        public PropertyObject GetAllSources()
        {
            return mImportPropertySources;

        }
        /// <summary>
        /// One entry per source in array order, with its name and Enabled value.
        /// </summary>
        internal List<ImportSourceDetails> GetListOfPropertySources()
        {
            List<ImportSourceDetails> sourcesDetails = new List<ImportSourceDetails>();
            for (int i = 0; i < mImportPropertySources.GetNumElements(); i++)
            {
                sourcesDetails.Add(new ImportSourceDetails(mImportPropertySources.GetPropertyObjectByOffset(i).Name, mImportPropertySources.GetPropertyObjectByOffset(i).GetValBoolean("Enabled", 0)));
            }
            return sourcesDetails;
        }

        /// <summary>
        /// Enabled decides whether a source counts in ErrorDescriptionSummary and
        /// OnlyLegacyPluginsUsed.
        /// </summary>
        public void UpdateEnabledForSource(int index, bool check)
        {
            PropertyObject source = mImportPropertySources.GetPropertyObjectByOffset(index, PropOption.NoOptions);
            source.SetValBoolean("Enabled", PropOption.NoOptions, check);
        }

        public string SelectedSequence
        {
            get
            {
                // Empty when nothing is selected or the index is past the end. The setter has no
                // such check, so a source must be selected before writing.
                if ((mSelectedSourceIndex < 0)
            || (mSelectedSourceIndex >= mImportPropertySources.GetNumElements()))
                    return String.Empty;
                return mImportPropertySources.GetPropertyObjectByOffset(mSelectedSourceIndex).GetValString("Options.CommonOptions.SequenceFile.Sequence", PropOption.NoOptions);
            }
            set
            {
                mImportPropertySources.GetPropertyObjectByOffset(mSelectedSourceIndex).SetValString("Options.CommonOptions.SequenceFile.Sequence", PropOption.NoOptions, value);
            }
        }

        public string PluginId
        {
            get
            {
                if ((mSelectedSourceIndex < 0)
            || ((mSelectedSourceIndex > -1)
            && (mSelectedSourceIndex >= mImportPropertySources.GetNumElements())))
                    return String.Empty;
                return mImportPropertySources.GetPropertyObjectByOffset(mSelectedSourceIndex).GetValString("PluginId", PropOption.NoOptions);
            }
        }

        public string SourceId
        {
            get
            {
                // Unlike PluginId and SelectedSequence, these getters guard only the upper bound,
                // so they return their fallback only when the index is past the end.
                if ((mSelectedSourceIndex > -1)
            && (mSelectedSourceIndex >= mImportPropertySources.GetNumElements()))
                    return String.Empty;
                return mImportPropertySources.GetPropertyObjectByOffset(mSelectedSourceIndex).GetValString("SourceID", PropOption.NoOptions);
            }
        }
        public string SourcePath
        {
            get
            {
                if ((mSelectedSourceIndex > -1)
            && (mSelectedSourceIndex >= mImportPropertySources.GetNumElements()))
                    return String.Empty;
                return mImportPropertySources.GetPropertyObjectByOffset(mSelectedSourceIndex).GetValString("Options.CommonOptions.Source.Location", PropOption.NoOptions);
            }
        }
        public string AliasPath
        {
            get
            {
                if ((mSelectedSourceIndex > -1)
            && (mSelectedSourceIndex >= mImportPropertySources.GetNumElements()))
                    return String.Empty;
                return mImportPropertySources.GetPropertyObjectByOffset(mSelectedSourceIndex).GetValString("Options.CommonOptions.Source.AliasLocation", PropOption.NoOptions);
            }
        }
        public bool UseAlias
        {
            get
            {
                // An index past the end reports true here, while AllPropertiesToBeImported reports
                // false and CommonOptions returns null.
                if ((mSelectedSourceIndex > -1)
            && (mSelectedSourceIndex >= mImportPropertySources.GetNumElements()))
                    return true;
                return mImportPropertySources.GetPropertyObjectByOffset(mSelectedSourceIndex).GetValBoolean("Options.CommonOptions.Source.UseAlias", PropOption.NoOptions);
            }
        }
        public string StepUniqueId
        {
            get
            {
                if ((mSelectedSourceIndex > -1)
                && (mSelectedSourceIndex >= mImportPropertySources.GetNumElements()))
                    return String.Empty;
                return mImportPropertySources.GetPropertyObjectByOffset(mSelectedSourceIndex).GetValString("Options.CommonOptions.StepUniqueIdLookup", PropOption.NoOptions);
            }
        }

        public bool AllPropertiesToBeImported
        {
            get
            {
                if ((mSelectedSourceIndex > -1)
                    && (mSelectedSourceIndex >= mImportPropertySources.GetNumElements()))
                    return false;
                return mImportPropertySources.GetPropertyObjectByOffset(mSelectedSourceIndex).GetValBoolean("Options.CommonOptions.ImportAllDataInSource", PropOption.NoOptions);
            }
        }

        public PropertyObject CommonOptions
        {
            get
            {
                if ((mSelectedSourceIndex > -1)
                && (mSelectedSourceIndex >= mImportPropertySources.GetNumElements()))
                    return null;
                return mImportPropertySources.GetPropertyObjectByOffset(mSelectedSourceIndex).GetPropertyObject("Options.CommonOptions");
            }
        }

        /// <summary>
        /// Reads the selected source's groups into PropertyLoaderGroupDetails, dropping duplicate
        /// lookup strings while keeping first-seen order, and flags which kinds of data each group
        /// touches based on each lookup's category.
        /// </summary>
        internal List<PropertyLoaderGroupDetails> GroupDetails
        {
            get
            {
                List<PropertyLoaderGroupDetails> groups = new List<PropertyLoaderGroupDetails>();
                PropertyObject selectedSource = mImportPropertySources.GetPropertyObjectByOffset(mSelectedSourceIndex);
                PropertyObject importGroups = selectedSource.GetPropertyObject("Options.CommonOptions.SequenceFile.PropertyLoaderGroups");

                for (int i = 0; i < importGroups.GetNumElements(); i++)
                {
                    PropertyObject group = importGroups.GetPropertyObjectByOffset(i);
                    string name = group.GetValString("GroupName");
                    string uniqueId = group.GetValString("GroupId");
                    string description = group.GetValString("GroupDescription");
                    string precondition = group.GetValString("Precondition");
                    PropertyLoaderGroupDetails groupDetails = new PropertyLoaderGroupDetails(uniqueId, name, description, precondition);

                    StringKeyedCollection selectedPropertyLookupStrings = new StringKeyedCollection();
                    StringKeyedCollection allPropertyLookupStrings = new StringKeyedCollection();

                    PropertyObject selectedLookupsObj = group.GetPropertyObject("SelectedProperties");
                    int selectedLookupsElements = selectedLookupsObj.GetNumElements();
                    for (int j = 0; j < selectedLookupsElements; j++)
                    {
                        PropertyObject selectedLookUpPropObj = selectedLookupsObj.GetPropertyObjectByOffset(j);
                        string selectedLookupStr = selectedLookUpPropObj.GetValString("");
                        if (!selectedPropertyLookupStrings.Contains(selectedLookupStr))
                            selectedPropertyLookupStrings.Add(selectedLookupStr);
                    }
                    groupDetails.SelectedLookUpStrings = selectedPropertyLookupStrings;

                    List<string> sequences = new List<string>();
                    PropertyObject allLookupsObj = group.GetPropertyObject("AllProperties");
                    // AllProperties is read as one string array, while SelectedProperties above is
                    // read element by element.
                    var allLookupsStrings = (string[])allLookupsObj.GetValVariant("");
                    foreach (var lookupString in allLookupsStrings)
                    {
                        if (!allPropertyLookupStrings.Contains(lookupString))
                            allPropertyLookupStrings.Add(lookupString);
                        PropertySelectorCategory category = PropertySelectorCategory.PropertySelectorCategory_Locals;
                        string sequenceName, varScope, varName;
                        PropertyLoaderMiscUtil.GetDetailsForLookup(lookupString, out category, out sequenceName, out varScope, out varName);
                        // File globals, station globals and file attributes only set flags. Any
                        // other lookup adds its sequence name once, if it has one, so Sequences
                        // lists each sequence in first-seen order.
                        if (category == PropertySelectorCategory.PropertySelectorCategory_GlobalsInSequenceFile)
                            groupDetails.ContainsFileGlobals = true;
                        else if (category == PropertySelectorCategory.PropertySelectorCategory_GlobalsInStationGlobals)
                            groupDetails.ContainsStationGlobals = true;
                        else if (category == PropertySelectorCategory.PropertySelectorCategory_SequenceFileAttributes)
                            groupDetails.ContainsSequenceFileAttributes = true;
                        else if (!string.IsNullOrEmpty(sequenceName) && !sequences.Contains(sequenceName))
                            sequences.Add(sequenceName);
                    }
                    groupDetails.Sequences = sequences;
                    groupDetails.AllLookUpStrings = new StringKeyedCollection(allPropertyLookupStrings);
                    groups.Add(groupDetails);

                }
                return groups;
            }
        }

        /// <summary>
        /// True only when at least one source exists and every enabled source uses one of the four
        /// listed plugin ids, compared ignoring case; disabled sources are skipped. For example,
        /// two sources that are both disabled give true, while one enabled source with any other id
        /// returns false at once.
        /// </summary>
        public bool OnlyLegacyPluginsUsed
        {
            get
            {
                bool onlyLegacyPlugins = true;
                int count = mImportPropertySources.GetNumElements();
                if (count == 0)
                    onlyLegacyPlugins = false;
                for (int i = 0; i < count; i++)
                {
                    PropertyObject source = mImportPropertySources.GetPropertyObjectByOffset(i);
                    bool enabled = source.GetValBoolean("Enabled", PropOption.NoOptions);
                    if (enabled)
                    {
                        string pluginId = source.GetValString("PluginId", PropOption.NoOptions);
                        if (!MiscUtil.StringEqualsIgnoreCase(pluginId, "E713C9AC-B38F-4069-A53A-23246302E16A") &&
                        !MiscUtil.StringEqualsIgnoreCase(pluginId, "3AC92D5E-4729-45A6-8782-DFF0BEE61398") &&
                        !MiscUtil.StringEqualsIgnoreCase(pluginId, "F0FB00A1-4C07-48EB-91B0-FADA53B589A8") &&
                        !MiscUtil.StringEqualsIgnoreCase(pluginId, "AD1C0092-ED09-4411-B608-E8DB10377A34"))
                        {
                            onlyLegacyPlugins = false;
                            return onlyLegacyPlugins;
                        }
                    }
                }
                return onlyLegacyPlugins;
            }
        }

        /// <summary>
        /// Writes groups back only when their source id equals the selected source's SourceID;
        /// lists built for another source are ignored. The group array is resized to the incoming
        /// count, and each element's fields and both lookup lists are overwritten, with the lists
        /// stored as string arrays.
        /// </summary>
        public void WriteSelectedGroups(SelectedPropertiesList groups)
        {
            PropertyObject selectedSource = mImportPropertySources.GetPropertyObjectByOffset(mSelectedSourceIndex);
            if (groups.GetSourceId().Equals(selectedSource.GetValString("SourceID")))
            {
                PropertyObject importGroups = selectedSource.GetPropertyObject("Options.CommonOptions.SequenceFile.PropertyLoaderGroups");
                importGroups.SetNumElements(groups.GetNumberOfGroups());
                for (int i = 0; i < groups.GetNumberOfGroups(); i++)
                {
                    var group = importGroups.GetPropertyObjectByOffset(i);
                    group.SetValString("GroupId", 0, groups.GetGroupIdByIndex(i));
                    group.SetValString("GroupName", 0, groups.GetGroupNameByIndex(i));
                    group.SetValString("GroupDescription", 0, groups.GetGroupDescriptionByIndex(i));
                    group.SetValString("Precondition", 0, groups.GetGroupPreconditionByIndex(i));

                    StringKeyedCollection selectedPropertyLookupStrings = groups.GetGroupSelectedPropertiesByIndex(i);
                    PropertyObject selectedlookupStrings = group.GetPropertyObject("SelectedProperties");
                    selectedlookupStrings.SetValVariant("", 0, selectedPropertyLookupStrings.ToArray());

                    StringKeyedCollection allPropertyLookupStrings = groups.GetGroupAllPropertiesByIndex(i);
                    PropertyObject alllookupStrings = group.GetPropertyObject("AllProperties");
                    alllookupStrings.SetValVariant("", 0, allPropertyLookupStrings.ToArray());
                }
            }

        }

    }
}
