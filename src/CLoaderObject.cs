// STANDARD BOILERPLATE - Includes
using System;
using TSAP = NationalInstruments.TestStand.Interop.API;
using TSUI = NationalInstruments.TestStand.Interop.UI;
using System.IO;
using System.Text.RegularExpressions;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Summary description for CLoaderObject.
    /// </summary>
    internal class CLoaderObject : CLoaderBaseObject, LoaderObject
    {
        /// <summary>
        /// Lookup of this node relative to its parent, such as "Foo", "[2]" or "[]"; the
        /// PropertyObject setter splits it at its last period, so it may also hold a dotted path.
        /// </summary>
        private string mLookupString;
        // This is used for case-insensitive lookups.
        private string mLookupStringLowerCase;
        /// <summary>
        /// Full lookup from the top of the category, without the category prefix; built once in the
        /// constructor from the parent's value and left empty for nodes inside an array element
        /// prototype.
        /// </summary>
        private string mCompleteLookupString;
        /// <summary>
        /// Set only by CalculateAliasName; stays null when none of its four lookups finds an alias.
        /// </summary>
        private string mAliasName;
        private Category mCategory;
        /// <summary>
        /// Null unless ClonePropertyObjectIfNecessary cloned an array of numbers, strings or
        /// booleans.
        /// </summary>
        private TSAP.PropertyObject mOriginalPropertyObject;
        private CLoaderObjects mSubPropertyLoaderObjects;
        /// <summary>
        /// Created on first read of ArrayElementPrototype, so it costs nothing for nodes that never
        /// need it.
        /// </summary>
        private CLoaderObject mArrayElementPrototype;
        /// <summary>
        /// True for the element prototype and everything under it; such nodes have no concrete
        /// index, so they get no complete lookup, alias or created property.
        /// </summary>
        private bool mChildDataWillBeInArrayPrototype;
        /// <summary>
        /// Value string captured at construction, before any import writes to the property;
        /// NewValue reads the current value for comparison.
        /// </summary>
        private string mOldValue;

        /// <summary>
        /// Order matters here: the complete lookup must be built before CalculateAliasName and
        /// CreatePropertyObjectIfNecessary run, since both read it, and the child collection is
        /// built last so it wraps any property object created on the way. Nodes inside an array
        /// element prototype skip all three lookup-based steps and keep an empty complete lookup
        /// and a null alias.
        /// </summary>
        internal CLoaderObject(string lookupString, TSAP.PropertyObject propertyObject, Category category, CLoaderBaseObject propertyLoaderBaseObject, bool insideArrayPrototype)
            : base(propertyLoaderBaseObject, propertyObject, propertyLoaderBaseObject.mPropertyLoaderContext, propertyLoaderBaseObject.mImportPropertyItems)
        {
            mLookupString = lookupString;
            mLookupStringLowerCase = mLookupString.ToLower(System.Globalization.CultureInfo.CurrentCulture);
            mCompleteLookupString = "";
            mPropertyObject = propertyObject;
            mCategory = category;
            // Null when the parent is a group, sequence or step loader rather than another
            // property node, so top-level nodes start their complete lookup empty.
            CLoaderObject parent = mParentPropertyLoaderBaseObject as CLoaderObject;
            // A null property object or an enum holding an invalid value is not read; both give an
            // empty old value.
            if (propertyObject != null
                    && (propertyObject.Type.ValueType != TSAP.PropertyValueTypes.Enum
                    || propertyObject.EnumIsValid()))
            {
                mOldValue = propertyObject.GetValString("", (int)(TSAP.PropertyOptions.DoNotCreate
                        | TSAP.PropertyOptions.QuietInvalidType
                        | TSAP.PropertyOptions.DisableErrorReporting));
            }
            else
            {
                mOldValue = "";
            }

            mChildDataWillBeInArrayPrototype = insideArrayPrototype;
            // A node named "[]" is itself an element prototype, so it is treated as inside one
            // even when the caller passed false.
            if (!mChildDataWillBeInArrayPrototype && mLookupString == "[]")   // Should never happen.
            {
                mChildDataWillBeInArrayPrototype = true;
            }

            if (!mChildDataWillBeInArrayPrototype)
            {
                if (null != parent)
                {
                    mCompleteLookupString = parent.mCompleteLookupString;
                }

                // No period is added before an index, so with parent "Foo" a child "Bar" gives
                // "Foo.Bar" and a child "[2]" gives "Foo[2]"; with an empty parent the child's
                // lookup stands alone.
                if (!string.IsNullOrEmpty(mCompleteLookupString) && mLookupString[0] != '[')
                {
                    mCompleteLookupString += ".";
                }

                mCompleteLookupString += mLookupString;

                CalculateAliasName();

                // Missing properties are created only during an import, and not while a plugin is
                // running.
                if (null == mPropertyObject
                        && mPropertyLoaderContext.Operation != Operation.Export
                        && !mPropertyLoaderContext.InsidePlugin)
                {
                    CreatePropertyObjectIfNecessary();
                }
            }

            mSubPropertyLoaderObjects = new CLoaderObjects(mPropertyObject, category, this);
            mOriginalPropertyObject = null;
            EntireHierarchySelected = false;
        }

        #region Public Version of the Members

        public string LookupString { get { return mLookupString; } }
        public string AliasName { get { return mAliasName; } }
        public TSAP.PropertyObject PropertyObject
        {
            get
            {
                return mPropertyObject;
            }
            set
            {
                // Assigning null only clears the field; a non-null value is also placed into the
                // TestStand tree when the parent node wraps a container.
                if (null != value)
                {
                    CLoaderObject parent = mParentPropertyLoaderBaseObject as CLoaderObject;
                    if (null != parent
                            && null != parent.PropertyObject
                            && parent.PropertyObject.Type.ValueType
                                == TSAP.PropertyValueTypes.Container)
                    {
                        if (null != mPropertyObject)
                        {
                            // The replaced object is removed by its own name from its own parent,
                            // so the parent does not keep it alongside the new one.
                            mPropertyObject.Parent.DeleteSubProperty(mPropertyObject.Name,
                                    (int)TSAP.PropertyOptions.NoOptions);
                        }
                        string parentName = "";
                        string childName = mLookupString;
                        // With lookup "A.B" the new object is named "B" and inserted under the
                        // parent's sub-property "A"; with no period, parentName stays empty and it
                        // goes directly into the parent.
                        int lastPeriodIndex = mLookupString.LastIndexOf('.');

                        if (lastPeriodIndex != -1)
                        {
                            parentName = mLookupString.Substring(0, lastPeriodIndex);
                            childName = mLookupString.Substring(lastPeriodIndex + 1);
                        }

                        value.Name = childName;
                        parent.mPropertyObject.InsertSubProperty(parentName,
                            (int)TSAP.PropertyOptions.EnableBuiltInLookup, 0, value);
                    }
                }
                mPropertyObject = value;
            }
        }
        public LoaderObjects LoaderObjects { get { return mSubPropertyLoaderObjects; } }
        public LoaderObject Parent
        {
            get
            {
                // Returns null when the parent is not a property node, such as a group or step
                // loader.
                return mParentPropertyLoaderBaseObject as LoaderObject;
            }

        }
        public bool EntireHierarchySelected { get; internal set; }

        #endregion

        #region Non-Public Version of the Members

        internal string LookupStringLowerCase { get { return mLookupStringLowerCase; } }
        internal LoaderObject ArrayElementPrototype
        {
            get
            {
                // The prototype is built with lookup "[]", no property object and
                // insideArrayPrototype set, so it computes no alias and creates nothing.
                if (mArrayElementPrototype == null)
                {
                    mArrayElementPrototype = new CLoaderObject("[]", null, mCategory, this, true);
                }
                return mArrayElementPrototype;
            }
            set
            {
                // A value that is not a CLoaderObject is stored as null, and the next read builds
                // a fresh prototype.
                mArrayElementPrototype = value as CLoaderObject;
            }
        }
        internal string CompleteLookup
        {
            get
            {
                return mCompleteLookupString;
            }
        }
        internal string CompleteLookupWithLocation
        {
            get
            {
                // Example: a Step node in sequence "Main" with step id "S1" and complete lookup
                // "Limits.Low" yields "Sequence[Main].Step[S1].Limits.Low"; for StationGlobals it
                // yields "StationGlobals.Limits.Low".
                string sequenceName = GetSequenceName();
                string stepId = GetStepId();

                string prefix = GetPrefixForCategory(sequenceName, stepId);

                return prefix + mCompleteLookupString;
            }
        }
        internal string OldValue
        {
            get { return mOldValue; }
        }
        internal string NewValue
        {
            get
            {
                // Read fresh on every call and needs a non-null property object; the same options
                // as the old-value read keep errors quiet.
                return mPropertyObject.GetValString("", (int)(TSAP.PropertyOptions.DoNotCreate
                        | TSAP.PropertyOptions.QuietInvalidType
                        | TSAP.PropertyOptions.DisableErrorReporting));
            }
        }
        internal bool InArrayElementPrototype
        {
            get
            {
                return mChildDataWillBeInArrayPrototype;
            }
        }
        internal TSAP.PropertyObject OriginalPropertyObject { get { return mOriginalPropertyObject; } }

        /// <summary>
        /// This method is used to make a copy of the current value of the Property if Pseudo ActiveXDataType is used
        /// This is done here, since before it is time to use this cloned PropertyObject, it will be normalized
        /// and the PseudoActiveXDataType being TSDataTypeID will not be there.
        /// </summary>
        internal void ClonePropertyObjectIfNecessary()
        {
            // Skipped when the tool is in use; non-array properties and arrays of other element
            // types leave the original null.
            if (!mPropertyLoaderContext.IsUsingTool && mPropertyObject != null &&
                (mPropertyObject.Type.ValueType == TSAP.PropertyValueTypes.Array))
            {
                if (mPropertyObject.Type.ElementType.ValueType == TSAP.PropertyValueTypes.Number ||
                    mPropertyObject.Type.ElementType.ValueType == TSAP.PropertyValueTypes.String ||
                    mPropertyObject.Type.ElementType.ValueType == TSAP.PropertyValueTypes.Boolean)
                {
                    mOriginalPropertyObject = mPropertyObject.Clone("", 0x28000000);
                }
            }
        }
        internal int BasicTypeLoaderObjectCount
        {
            get
            {
                // Counts leaf values in this subtree: one for this node if it is a boolean,
                // number, string or enum, plus each child's count. A container holding two numbers
                // and a nested container with one string gives 3; arrays and containers themselves
                // add nothing.
                int resultCount = 0;
                if (mPropertyObject != null && (mPropertyObject.Type.ValueType == TSAP.PropertyValueTypes.Boolean || mPropertyObject.Type.ValueType == TSAP.PropertyValueTypes.Number ||
                    mPropertyObject.Type.ValueType == TSAP.PropertyValueTypes.String || mPropertyObject.Type.ValueType == TSAP.PropertyValueTypes.Enum))
                {
                    resultCount++;
                }

                int subPropertyCount = mSubPropertyLoaderObjects.Count;
                for (int i = 0; i < subPropertyCount; ++i)
                {
                    // Every child in the collection is assumed to be a CLoaderObject.
                    resultCount += (mSubPropertyLoaderObjects[i] as CLoaderObject).BasicTypeLoaderObjectCount;
                }
                return resultCount;
            }
        }

        #endregion

        #region Helper Methods

        //create the property object if it doesn't exist, use import preview dialog to help
        private void CreatePropertyObjectIfNecessary()
        {
            if (null == PropertyObject)  // it will be null if it is "does not exist", or (in rare cases) if the source had an item with this name but the destination had a child with this name, but it wasn't of the container type.
            {
                // Only import options can request creation; with any other option type, or an
                // action other than Create or Error, the property stays null.
                ImportOptions importOption = mPropertyLoaderContext.Options as ImportOptions;
                if (importOption != null)
                {
                    //if the user specified create non-existent property, then go ahead and create it now based on the typeinfo from the preview dialog
                    if (importOption.PropertyNotPresentInDestinationAction == PropertyNotPresentInDestination.Create)
                    {
                        // The search key matches the preview-dialog entry by category, sequence,
                        // step, complete lookup and group.
                        CImportPropertyItem importPropertyItem = new CImportPropertyItem();
                        importPropertyItem.InternalCategory = mCategory;
                        importPropertyItem.InternalSequenceName = GetSequenceName();
                        importPropertyItem.InternalStepId = GetStepId();
                        importPropertyItem.InternalPropertyLookup = CompleteLookup;
                        importPropertyItem.GroupId = GetPropertyGroupId();

                        //will get the type info from the list of items created from the import preview dialog
                        CImportPropertyItem foundImportPropertyItem = mImportPropertyItems.Find(importPropertyItem);
                        // Creation needs a matching preview entry that carries a type name; a
                        // missing entry or an empty type name each throw InvalidDataException with
                        // the located lookup and group in the message.
                        if (null == foundImportPropertyItem)
                        {
                            string propertyGroupId = GetPropertyGroupId();
                            string propertyGroupName = GetPropertyGroupName();
                            string errorDescription
                                = mPropertyLoaderContext.GetErrorDescription(
                                "PROP_NOT_FOUND_TO_CREATE", CompleteLookupWithLocation,
                                propertyGroupId, propertyGroupName);
                            throw new InvalidDataException(errorDescription);
                        }
                        else if (string.IsNullOrEmpty(foundImportPropertyItem.TypeName))
                        {
                            string propertyGroupId = GetPropertyGroupId();
                            string propertyGroupName = GetPropertyGroupName();
                            string errorDescription
                                = mPropertyLoaderContext.GetErrorDescription(
                                "TYPE_INFO_NOT_FOUND_TO_CREATE", CompleteLookupWithLocation,
                                propertyGroupId, propertyGroupName);
                            throw new InvalidDataException(errorDescription);
                        }
                        else
                        {
                            // Assigning through the property setter also inserts the new object
                            // into the parent container.
                            PropertyObject = CreatePropertyObject(foundImportPropertyItem);
                        }
                    }
                    else if (importOption.PropertyNotPresentInDestinationAction == PropertyNotPresentInDestination.Error)
                    {
                        string errorDescription
                            = mPropertyLoaderContext.GetErrorDescription(
                            "PROP_NOT_FOUND_IN_DESTINATION", CompleteLookupWithLocation);
                        throw new InvalidDataException(errorDescription);
                    }
                }
            }
        }

        private TSAP.PropertyObject CreatePropertyObject(CImportPropertyItem importPropertyItem)
        {
            // Example: "Number {Unsigned 64-bit Integer}[]" sets isArray, is stripped to "Number
            // {Unsigned 64-bit Integer}", maps to Number with an empty type name, and later gets
            // the UInt64 representation.
            string typeName = importPropertyItem.TypeName;
            bool isArray = false;

            if (typeName.EndsWith("[]", StringComparison.OrdinalIgnoreCase))
            {
                isArray = true;
                typeName = typeName.Substring(0, typeName.Length - 2); //strip off the [] which is typically at the end
            }

            TSAP.PropertyValueTypes valueType = TSAP.PropertyValueTypes.UnknownDataType;
            // A name the engine knows as a type definition is created as an instance of that type
            // and is checked before the built-in names; unmatched names stay UnknownDataType and
            // keep their type name.
            if (null != mPropertyLoaderContext.Engine.GetTypeDefinition(typeName))
            {
                valueType = TSAP.PropertyValueTypes.ActiveXData;
            }
            else if (MiscUtil.StringEqualsIgnoreCase(typeName, "Number")
                || MiscUtil.StringEqualsIgnoreCase(typeName, "Number {Signed 64-bit Integer}")
                || MiscUtil.StringEqualsIgnoreCase(typeName, "Number {Unsigned 64-bit Integer}"))
            {
                valueType = TSAP.PropertyValueTypes.Number;
                typeName = "";
            }
            else if (MiscUtil.StringEqualsIgnoreCase(typeName, "String"))
            {
                valueType = TSAP.PropertyValueTypes.String;
                typeName = "";
            }
            else if (MiscUtil.StringEqualsIgnoreCase(typeName, "Boolean"))
            {
                valueType = TSAP.PropertyValueTypes.Boolean;
                typeName = "";
            }
            else if (MiscUtil.StringEqualsIgnoreCase(typeName, "Container"))
            {
                valueType = TSAP.PropertyValueTypes.Container;
                typeName = "";
            }

            TSAP.PropertyObject newPropertyObject = mPropertyLoaderContext.Engine.NewPropertyObject(
                    valueType, isArray, typeName, (int)TSAP.PropertyOptions.NoOptions);
            // The new object takes this node's relative lookup as its name, which the setter may
            // later shorten to the part after the last period.
            newPropertyObject.Name = LookupString;
            if (valueType == TSAP.PropertyValueTypes.Number)
            {
                TSAP.PropertyRepresentations representation = TSAP.PropertyRepresentations.Default;
                // TrimEnd drops trailing brackets from the original name so the array form matches
                // as well; plain "Number" keeps the default representation.
                if (MiscUtil.StringEqualsIgnoreCase(importPropertyItem.TypeName.TrimEnd('[', ']'), "Number {Signed 64-bit Integer}"))
                {
                    representation = TSAP.PropertyRepresentations.Int64;
                }
                else if (MiscUtil.StringEqualsIgnoreCase(importPropertyItem.TypeName.TrimEnd('[', ']'), "Number {Unsigned 64-bit Integer}"))
                {
                    representation = TSAP.PropertyRepresentations.UInt64;
                }
                newPropertyObject.Type.Representation = representation;
            }
            // Bounds are set only for arrays whose preview entry gives both dimension strings;
            // otherwise the array keeps the bounds NewPropertyObject gave it.
            if (isArray && !string.IsNullOrEmpty(importPropertyItem.LowerDimension) && !string.IsNullOrEmpty(importPropertyItem.UpperDimension))
            {
                newPropertyObject.Type.ArrayDimensions.SetBoundsByStrings(importPropertyItem.LowerDimension, importPropertyItem.UpperDimension);
            }

            return newPropertyObject;
        }

        /// <summary>
        /// Tries four keys in order and keeps the first alias found: located prefix plus exact
        /// lookup, default prefix plus exact lookup, then the same two with array indices
        /// generalized. A more specific match always wins over a more general one.
        /// </summary>
        private void CalculateAliasName()
        {
            CAliasNames aliases = mAliasNamesObject as CAliasNames;

            string sequenceName = GetSequenceName();
            string stepId = GetStepId();

            string prefix = GetPrefixForCategory(sequenceName, stepId);
            // Empty sequence and step give the unlocated form, such as "Sequence.Step." for a Step
            // node, which matches aliases written for any sequence or step.
            string defaultPrefix = GetPrefixForCategory("", "");

            string completeLookupString = mCompleteLookupString;
            // Each run of bracketed indices becomes one "[]": "Arr[0][1].Val" gives "Arr[].Val"
            // and "A[1].B[2]" gives "A[].B[]", so one alias can cover every element.
            string completeArrayLookupString = Regex.Replace(mCompleteLookupString, @"(\[.+?\])+", "[]");

            //step 1: try to find a match for prefix.completeLookup
            string lookupKey = prefix + completeLookupString;
            AliasName aliasName = aliases.GetItemForCompleteLookup(lookupKey);
            if (null != aliasName)
            {
                mAliasName = aliasName.Alias;
                return;
            }

            //step 2: try to find a match for completelookup
            lookupKey = defaultPrefix + completeLookupString;
            aliasName = aliases.GetItemForCompleteLookup(lookupKey);
            if (null != aliasName)
            {
                mAliasName = aliasName.Alias;
                return;
            }

            //step 3: try to find a match for prefix.completearraylookup
            lookupKey = prefix + completeArrayLookupString;
            aliasName = aliases.GetItemForCompleteLookup(lookupKey);
            if (null != aliasName)
            {
                mAliasName = aliasName.Alias;
                return;
            }

            //step 4: try to find a match for completearraylookup
            lookupKey = defaultPrefix + completeArrayLookupString;
            aliasName = aliases.GetItemForCompleteLookup(lookupKey);
            if (null != aliasName)
            {
                mAliasName = aliasName.Alias;
                return;
            }
        }

        /// <summary>
        /// Builds the category part of a full lookup. Categories not listed return an empty prefix;
        /// sequence-scoped ones use "Sequence." or "Sequence[name].", and Step adds "Step." or
        /// "Step[id].", for example "Sequence[Main].Step[S1].".
        /// </summary>
        private string GetPrefixForCategory(string sequenceName, string stepId)
        {
            string prefix = "";
            if (mCategory == Category.StationGlobals)
            {
                prefix = "StationGlobals.";
            }
            else if (mCategory == Category.FileGlobals)
            {
                prefix = "FileGlobals.";
            }
            else if (mCategory == Category.SequenceFileAttributes)
            {
                prefix = "Attributes.";
            }
            else if (mCategory == Category.Locals
                    || mCategory == Category.Parameters
                    || mCategory == Category.SequenceAttributes
                    || mCategory == Category.Step)
            {
                // Add up whole prefix.
                string commonPrefix = "";
                if (string.IsNullOrEmpty(sequenceName))
                {
                    commonPrefix = "Sequence.";
                }
                else
                {
                    commonPrefix = "Sequence[" + sequenceName + "].";
                }

                if (mCategory == Category.Locals)
                {
                    prefix = commonPrefix + "Locals.";
                }
                else if (mCategory == Category.Parameters)
                {
                    prefix = commonPrefix + "Parameters.";
                }
                else if (mCategory == Category.SequenceAttributes)
                {
                    prefix = commonPrefix + "Attributes.";
                }
                else if (mCategory == Category.Step)
                {
                    string stepPrefix = "";
                    if (string.IsNullOrEmpty(stepId))
                    {
                        stepPrefix = "Step.";
                    }
                    else
                    {
                        stepPrefix = "Step[" + stepId + "].";
                    }
                    prefix = commonPrefix + stepPrefix;
                }
            }
            return prefix;
        }

        internal string GetStepId()
        {
            string stepId = "";
            // Walks up to the nearest step loader; a Step node must have one among its ancestors,
            // and other categories return an empty string without walking.
            if (mCategory == Category.Step)
            {
                CLoaderBaseObject parent = mParentPropertyLoaderBaseObject;
                while (!(parent is CStepLoader))
                {
                    parent = parent.mParentPropertyLoaderBaseObject;
                }
                stepId = (parent as CStepLoader).UniqueStepId;
            }
            return stepId;
        }

        internal string GetSequenceName()
        {
            string sequenceName = "";
            // Only sequence-scoped categories walk up to the nearest sequence loader, which must
            // exist for them; globals and file attributes return an empty string.
            if (mCategory == Category.Locals || mCategory == Category.Parameters || mCategory == Category.SequenceAttributes || mCategory == Category.Step)
            {
                CLoaderBaseObject parent = mParentPropertyLoaderBaseObject;
                while (!(parent is CSequenceLoader))
                {
                    parent = parent.mParentPropertyLoaderBaseObject;
                }
                sequenceName = ((parent as CSequenceLoader).Sequence).Name;
            }
            return sequenceName;
        }

        /// <summary>
        /// Done for every category, so every node must sit below a property loader group.
        /// </summary>
        internal string GetPropertyGroupId()
        {
            string groupId = "";
            CLoaderBaseObject parent = mParentPropertyLoaderBaseObject;
            while (!(parent is CPropertyLoaderGroup))
            {
                parent = parent.mParentPropertyLoaderBaseObject;
            }
            groupId = (parent as CPropertyLoaderGroup).ID;
            return groupId;
        }

        internal string GetPropertyGroupName()
        {
            string groupName = "";
            CLoaderBaseObject parent = mParentPropertyLoaderBaseObject;
            while (!(parent is CPropertyLoaderGroup))
            {
                parent = parent.mParentPropertyLoaderBaseObject;
            }
            groupName = (parent as CPropertyLoaderGroup).Name;
            return groupName;
        }

        #endregion

        #region Internal Properties

        internal Category Category { get { return mCategory; } }

        #endregion

        #region Private Properties

        private AliasNames mAliasNamesObject
        {
            get
            {
                // Walks the parent chain on every read; the topmost ancestor must be a
                // CSequenceFileLoader or the cast yields null.
                CLoaderBaseObject root = mParentPropertyLoaderBaseObject;
                while (root.mParentPropertyLoaderBaseObject != null)
                {
                    root = root.mParentPropertyLoaderBaseObject;
                }

                return (root as CSequenceFileLoader).AliasNames;
            }
        }
        #endregion
    }
}
