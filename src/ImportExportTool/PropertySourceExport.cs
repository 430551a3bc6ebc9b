/*
 * Wraps the TestStand property object that describes one export source and reads its settings from
 * fixed lookup paths. The constructor either adopts a caller's object or builds a default preset
 * to the CSV format and the plugin ID that ExportOptionsUserControl pairs with
 * CSVandTXTExportControl. WriteSelectedGroups stores the chosen groups and their property lookups
 * in the PropertyLoaderGroups array. GroupDetails reads that same array back into
 * PropertyLoaderGroupDetails objects, so the two make a round trip through one object. Every
 * getter reads the object on each access, so it reflects writes made in between.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoaderUI;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    internal class PropertySourceExport
    {
        #region Public Variables and Properties

        internal string ErrorDescription { get; set; }

        #endregion

        #region private variables

        /// <summary>
        /// Holds either the caller's object, kept by reference so writes here change it, or the
        /// default built by the constructor.
        /// </summary>
        private readonly PropertyObject mExportPropertySource;
        private readonly Engine mEngine;

        #endregion

        #region public functions

        /// <summary>
        /// A null object gets a new NI_PropertyLoaderSource instance with PluginId and Format
        /// preset. SourceID and PluginName are not set by this branch.
        /// </summary>
        internal PropertySourceExport(Engine engine, PropertyObject exportPropertyObject)
        {
            mEngine = engine;
            if (exportPropertyObject == null)
            {
                mExportPropertySource = mEngine.NewPropertyObject(
                    PropertyValueTypes.PropValType_Container, false,
                    "NI_PropertyLoaderSource", (int)PropertyOptions.PropOption_NoOptions);
                mExportPropertySource.SetValString("PluginId",
                    (int)PropertyOptions.PropOption_NoOptions, "41DC9DED-3DD3-4F46-89E2-BA08B660973B");
                mExportPropertySource.SetValString("Format",
                    (int)PropertyOptions.PropOption_NoOptions, "NI Comma Delimited Text (*.csv)");

                // The plugin-specific options are an NI_CSVFileExportOptions instance renamed
                // PluginSpecific. It replaces whatever Options.PluginSpecific the new source
                // instance came with and is inserted at index 1 within Options.
                var pluginSpecific = mEngine.NewPropertyObject(
                    PropertyValueTypes.PropValType_Container, false,
                    "NI_CSVFileExportOptions", (int)PropertyOptions.PropOption_NoOptions);
                pluginSpecific.Name = "PluginSpecific";
                mExportPropertySource.DeleteSubProperty("Options.PluginSpecific",
                   (int)PropertyOptions.PropOption_NoOptions);
                mExportPropertySource.InsertSubProperty("Options",
                   (int)PropertyOptions.PropOption_NoOptions,
                   1, pluginSpecific);
                // Returning here keeps the default object from being overwritten by the null
                // argument below.
                return;
            }
            mExportPropertySource = exportPropertyObject;
        }

        #endregion

        /// <summary>
        /// Returns the stored object itself, so callers and this wrapper see each other's changes.
        /// </summary>
        public PropertyObject GetPropertySource()
        {
            return mExportPropertySource;
        }

        #region common option

        /// <summary>
        /// Each of these getters reads one value or sub-object by lookup path at call time. Nothing
        /// is cached.
        /// </summary>
        public string PluginId
        {
            get
            {
                return mExportPropertySource.GetValString("PluginId",
                    (int)NationalInstruments.TestStand.Interop.API.PropertyOptions.PropOption_NoOptions);
            }
        }
        public string PluginName
        {
            get
            {
                return mExportPropertySource.GetValString("PluginName",
                    (int)NationalInstruments.TestStand.Interop.API.PropertyOptions.PropOption_NoOptions);
            }
        }
        public string PluginFormat
        {
            get
            {
                return mExportPropertySource.GetValString("Format",
                    (int)NationalInstruments.TestStand.Interop.API.PropertyOptions.PropOption_NoOptions);
            }
        }
        public string SourceId
        {
            get
            {
                return mExportPropertySource.GetValString("SourceID",
                    (int)NationalInstruments.TestStand.Interop.API.PropertyOptions.PropOption_NoOptions);
            }
        }
        public string SourcePath
        {
            get
            {
                return mExportPropertySource.GetValString(
                    "Options.CommonOptions.Source.Location",
                    (int)NationalInstruments.TestStand.Interop.API.PropertyOptions.PropOption_NoOptions);
            }
        }
        public string AliasPath
        {
            get
            {
                return mExportPropertySource.GetValString(
                    "Options.CommonOptions.Source.AliasLocation",
                    (int)NationalInstruments.TestStand.Interop.API.PropertyOptions.PropOption_NoOptions);
            }
        }
        public bool UseAlias
        {
            get
            {
                return mExportPropertySource.GetValBoolean("Options.CommonOptions.Source.UseAlias",
                    (int)NationalInstruments.TestStand.Interop.API.PropertyOptions.PropOption_NoOptions);
            }
        }
        public string StepUniqueId
        {
            get
            {
                return mExportPropertySource.
                    GetValString("Options.CommonOptions.StepUniqueIdLookup",
                    (int)NationalInstruments.TestStand.Interop.API.PropertyOptions.PropOption_NoOptions);
            }

        }
        /// <summary>
        /// This is the same array that WriteSelectedGroups resizes and GroupDetails reads.
        /// </summary>
        public PropertyObject GroupProperties
        {
            get
            {
                return mExportPropertySource.GetPropertyObject(
                    "Options.CommonOptions.SequenceFile.PropertyLoaderGroups",
                    (int)NationalInstruments.TestStand.Interop.API.PropertyOptions.PropOption_NoOptions);
            }
        }
        public PropertyObject PluginSpecificObject
        {
            get
            {
                return mExportPropertySource.GetPropertyObject(
                    "Options.PluginSpecific",
                    (int)NationalInstruments.TestStand.Interop.API.PropertyOptions.PropOption_NoOptions);
            }
        }
        public PropertyObject CommonOptionObject
        {
            get
            {
                return mExportPropertySource.GetPropertyObject(
                    "Options.CommonOptions",
                    (int)NationalInstruments.TestStand.Interop.API.PropertyOptions.PropOption_NoOptions);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Writes only when the list's source ID equals the stored SourceID under case-sensitive
        /// string.Equals. A mismatch returns without changing anything. Otherwise the group array
        /// is resized to the list's group count and each element is overwritten by index, in list
        /// order.
        /// </summary>
        public void WriteSelectedGroups(SelectedPropertiesList selectedGroups)
        {
            var exportOptionsPropertyObject = mExportPropertySource;
            if (selectedGroups.GetSourceId().Equals(
                exportOptionsPropertyObject.GetValString("SourceID",
                (int)PropertyOptions.PropOption_NoOptions)))
            {
                var groupObject = exportOptionsPropertyObject.GetPropertyObject(
                    "Options.CommonOptions.SequenceFile.PropertyLoaderGroups",
                    (int)PropertyOptions.PropOption_NoOptions);
                // Resizing first makes GetPropertyObjectByOffset valid for every index in the
                // loop. For example, 3 groups written over an array of 5 leave elements 0 to 2.
                groupObject.SetNumElements(selectedGroups.GetNumberOfGroups(),
                    (int)PropertyOptions.PropOption_NoOptions);
                for (int indx = 0; indx < selectedGroups.GetNumberOfGroups(); indx++)
                {
                    var propertyObject = groupObject.GetPropertyObjectByOffset(indx,
                        (int)PropertyOptions.PropOption_NoOptions);
                    string groupName = selectedGroups.GetGroupNameByIndex(indx);
                    string groupId = selectedGroups.GetGroupIdByIndex(indx);
                    string groupDescription = selectedGroups.GetGroupDescriptionByIndex(indx);
                    string groupPrecondition = selectedGroups.GetGroupPreconditionByIndex(indx);
                    // A group named Expressions in any casing takes its name as its ID. For
                    // example, the name "expressions" gives GroupId "expressions" whatever ID the
                    // list held.
                    if (MiscUtil.StringEqualsIgnoreCase(groupName, "Expressions"))
                    {
                        groupId = groupName;
                    }
                    propertyObject.SetValString("GroupId",
                        (int)PropertyOptions.PropOption_NoOptions, groupId);
                    propertyObject.SetValString("GroupName",
                        (int)PropertyOptions.PropOption_NoOptions, groupName);
                    propertyObject.SetValString("GroupDescription",
                        (int)PropertyOptions.PropOption_NoOptions, groupDescription);
                    propertyObject.SetValString("Precondition",
                        (int)PropertyOptions.PropOption_NoOptions, groupPrecondition);
                    var selectedPropertyList = selectedGroups.GetGroupSelectedPropertiesByIndex(indx);
                    var properties = propertyObject.GetPropertyObject("SelectedProperties",
                       (int)PropertyOptions.PropOption_NoOptions);
                    // An empty lookup string addresses SelectedProperties itself, so the whole
                    // string array replaces its elements in one call.
                    properties.SetValVariant("",
                        (int)PropertyOptions.PropOption_NoOptions, selectedPropertyList.ToArray());
                }
            }
        }

        /// <summary>
        /// Builds a fresh list on each access by walking the PropertyLoaderGroups array in order.
        /// It makes one PropertyLoaderGroupDetails per element, using the four strings from the
        /// fields WriteSelectedGroups writes.
        /// </summary>
        internal List<PropertyLoaderGroupDetails> GroupDetails
        {
            get
            {
                var groupDetails = new List<PropertyLoaderGroupDetails>();
                var loaderGroups = mExportPropertySource.GetPropertyObject(
                    "Options.CommonOptions.SequenceFile.PropertyLoaderGroups",
                    (int)PropertyOptions.PropOption_NoOptions);
                int selectionCount = loaderGroups.GetNumElements();
                for (int index = 0; index < selectionCount; index++)
                {
                    var loaderGroup = loaderGroups.GetPropertyObjectByOffset(index,
                        (int)PropertyOptions.PropOption_NoOptions);
                    string groupName = loaderGroup.GetValString("GroupName",
                        (int)PropertyOptions.PropOption_NoOptions);
                    string groupId = loaderGroup.GetValString("GroupId",
                        (int)PropertyOptions.PropOption_NoOptions);
                    string groupDescription = loaderGroup.GetValString("GroupDescription",
                        (int)PropertyOptions.PropOption_NoOptions);
                    string groupPrecondition = loaderGroup.GetValString("Precondition",
                        (int)PropertyOptions.PropOption_NoOptions);
                    var tempGroup = new PropertyLoaderGroupDetails(groupId, groupName,
                        groupDescription, groupPrecondition);
                    var properties = loaderGroup.GetPropertyObject("SelectedProperties",
                        (int)PropertyOptions.PropOption_NoOptions);
                    // The variant is cast to string[] only when the array has elements. An empty
                    // SelectedProperties leaves the group with an empty collection.
                    int numberOfProperties = properties.GetNumElements();
                    var finalSelectedProperties = new StringKeyedCollection();
                    if (numberOfProperties > 0)
                    {
                        string[] selectedProperties = (string[])properties.GetValVariant("",
                            (int)PropertyOptions.PropOption_NoOptions);
                        foreach (string str in selectedProperties)
                        {
                            finalSelectedProperties.Add(str);
                        }
                    }
                    // Both collections start with the same lookups. A group saved with Locals.A
                    // and Locals.B gets those two in SelectedLookUpStrings and in
                    // AllLookUpStrings, the latter being a separate collection built from the
                    // former.
                    tempGroup.SelectedLookUpStrings = finalSelectedProperties;
                    tempGroup.AllLookUpStrings = new StringKeyedCollection(finalSelectedProperties);
                    groupDetails.Add(tempGroup);
                }
                return groupDetails;
            }
        }
        #endregion
    }
}
