/*
 * Builds, during construction, a sequence file loader that records which properties of a TestStand
 * sequence file take part in an import, an export or an import validation, sorted into groups,
 * categories, sequences and steps. The constructor first checks and resolves the target sequence.
 * It then creates the loader and its alias names, and fills the Internal location fields of each
 * import item by expanding aliases. Finally it fills the loader, either from the group selections
 * held in a property object or, when the import options ask for all source data, from every import
 * item. Both paths end in AddPropertyLookupToGroup, which turns a category, sequence, step and
 * lookup into loader objects and resizes arrays from source dimensions. Outside import-all mode it
 * also recurses into sub-properties and attributes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Holds the inputs for one run and does all of its work in the constructor. The loader it
    /// builds is read afterwards through IntermediateStructure, and nothing rebuilds it.
    /// </summary>
    internal class IntermediateStructureCreator
    {
        /// <summary>
        /// Supplies the operation, options, sequence context, engine and error texts that many of
        /// the methods below read.
        /// </summary>
        CPropertyLoaderContext mPropertyLoaderContext;
        /// <summary>
        /// True only when the context options are ImportOptions with ImportAllDataFromSource set.
        /// It picks the population path, admits every lookup in AddPropertyLookupToGroup and stops
        /// sub-property expansion there.
        /// </summary>
        bool mImportAllFromDataSource;

        SequenceFile mSequenceFile;
        /// <summary>
        /// The structure being built. It is created in CreateIntermediateStructure and exposed by
        /// IntermediateStructure.
        /// </summary>
        CSequenceFileLoader mSequenceFileLoader;
        IPropertyLoaderPlugin mPropertyLoaderPlugin;
        /// <summary>
        /// Items read from the data source. UpdateImportPropertyItems fills their Internal fields,
        /// which are then read when lookups are added. UpdateImportPropertyItems and
        /// CreateAndAddAllPropertiesInGroup allow this to be null.
        /// </summary>
        CImportPropertyItems mImportPropertyItems;
        /// <summary>
        /// Groups present in the source listing. During an import they decide whether a selected
        /// group is loaded.
        /// </summary>
        CPropertySourceGroups mPropertySourceGroups;

        /// <summary>
        /// After the constructor this holds either a real sequence name or one of the all-sequences
        /// placeholders, because the current-sequence placeholders are replaced there.
        /// </summary>
        string mTargetSequenceName;
        /// <summary>
        /// When false, selections are loaded without consulting the source groups or the import
        /// items.
        /// </summary>
        bool mShouldUseImportPropertyItems;
        /// <summary>
        /// An array of group objects, each holding fields such as Precondition, GroupId, GroupName,
        /// IncludeAllPropertiesInGroup, SelectedProperties and SelectedExpressions.
        /// </summary>
        PropertyObject mGroupsPropertyObject;

        /// <summary>
        /// The steps run in a fixed order. The target is checked before its placeholders are
        /// resolved. The loader is created before the import items are updated, because alias
        /// expansion reads its alias names, and both happen before population. Any failure surfaces
        /// as an exception from this constructor.
        /// </summary>
        internal IntermediateStructureCreator(PropertyObject groupsPropertyObject, CPropertyLoaderContext propertyLoaderContext, IPropertyLoaderPlugin propertyLoaderPlugin, CImportPropertyItems importPropertyItems, CPropertySourceGroups propertySourceGroups, string targetSequenceName, SequenceFile targetSequenceFile, bool shouldUseImportPropertyItems)
        {
            mPropertyLoaderContext = propertyLoaderContext;
            mImportPropertyItems = importPropertyItems;
            mPropertySourceGroups = propertySourceGroups;
            mTargetSequenceName = targetSequenceName;
            mSequenceFile = targetSequenceFile;
            mShouldUseImportPropertyItems = shouldUseImportPropertyItems;
            mGroupsPropertyObject = groupsPropertyObject;

            // Check if the target sequence name is valid
            VerifyTargetSequence();

            // Check if the target sequence is either CurrentSequence
            if (MiscUtil.StringEqualsIgnoreCase(mTargetSequenceName, "<CurrentSequence>") || 
                MiscUtil.StringEqualsIgnoreCase(mTargetSequenceName, "<Current Sequence>"))
            {
                // A current-sequence placeholder becomes the name of the sequence running in the
                // context, so later comparisons and defaults see a real name. For example, with
                // the context running in MainSeq, the target becomes MainSeq.
                mTargetSequenceName = propertyLoaderContext.SequenceContext.Sequence.Name;
            }

            mImportAllFromDataSource = false;
            // Options of any other type, such as those used for export, leave import-all off.
            if (propertyLoaderContext.Options is ImportOptions)
            {
                mImportAllFromDataSource = ((ImportOptions)propertyLoaderContext.Options).ImportAllDataFromSource;
            }

            // Assigned before CreateIntermediateStructure, which passes it to AliasHelper.
            mPropertyLoaderPlugin = propertyLoaderPlugin;
            CreateIntermediateStructure();
            
            // Must follow loader creation, since aliases are expanded through the loader's
            // AliasNames. Must precede population, which reads the Internal fields set here.
            UpdateImportPropertyItems();

            // Import-all fills the groups from every import item. Otherwise only what the enabled
            // group selections name is added.
            if(!mImportAllFromDataSource)
                PopulateIntermediateStructureFromStepProperties();
            else
                PopulateIntermediateStructureFromSourceProperties();
        }

        internal CSequenceFileLoader IntermediateStructure
        {
            get 
            {
                // Set by CreateIntermediateStructure, which the constructor calls before
                // returning, so it is available on any constructed instance.
                return mSequenceFileLoader;
            }
        }

        /// <summary>
        /// Creates an intermediate structure which is used to create temporary PropertyObject for validating and as well as for creating 
        /// the final property object in Sequnce File LoaderObject used to populate the data.
        /// </summary>
        void CreateIntermediateStructure()
        {
            // Starts an empty structure tied to the target file, the context and the import items;
            // groups are inserted into it later.
            mSequenceFileLoader = new CSequenceFileLoader(mSequenceFile, mPropertyLoaderContext, mImportPropertyItems);
            AliasHelper aliasHelper = new AliasHelper(mPropertyLoaderContext, mPropertyLoaderPlugin);
            // Fills the loader's alias names, which UpdateImportPropertyItems needs to expand
            // aliased lookups.
            aliasHelper.GetAlias(mSequenceFileLoader.AliasNames);
        }

        /// <summary>
        /// Updates ImportPropertyItems so that category and sequence would be set.
        /// </summary>
        void UpdateImportPropertyItems()
        {
            // A null list is allowed and leaves nothing to resolve.
            if (mImportPropertyItems == null)
            {
                return;
            }

            int count = mImportPropertyItems.Count;
            for (int i = 0; i < count; i++)
            {
                CImportPropertyItem importPropertyItem = mImportPropertyItems[i] as CImportPropertyItem;

                // The Internal fields start as copies of the item's own values. An item without an
                // alias therefore keeps them unchanged, and a category, sequence or step id given
                // explicitly is never replaced below.
                importPropertyItem.InternalCategory = importPropertyItem.Category;
                importPropertyItem.InternalPropertyLookup = importPropertyItem.PropertyLookupOrAlias;
                importPropertyItem.InternalSequenceName = importPropertyItem.SequenceName;
                importPropertyItem.InternalStepId = importPropertyItem.StepId;

                // A '<' marks an aliased lookup. Only these items are expanded, and the expanded
                // form can carry location parts that fill in the fields below.
                if (importPropertyItem.PropertyLookupOrAlias.Contains('<'))
                {
                    // Property look has alias.
                    // Replace the property handle by the corresponding sequence file property alias.    
                    CAliasNames cAliasNames = (mSequenceFileLoader.AliasNames as CAliasNames);
                    string propertyLookup = cAliasNames.GetExpandedPropertyLookup(importPropertyItem.PropertyLookupOrAlias);

                    // The category is taken from the alias only when the item did not give one.
                    if (importPropertyItem.InternalCategory == Category.Unknown)
                    {
                        importPropertyItem.InternalCategory = cAliasNames.GetCategoryFromAliasLookup(propertyLookup);
                    }

                    // Only sequence-scoped categories take a sequence name from the alias. For
                    // globals and file attributes the sequence name stays as copied.
                    if (importPropertyItem.InternalCategory == Category.Locals ||
                       importPropertyItem.InternalCategory == Category.Parameters ||
                       importPropertyItem.InternalCategory == Category.SequenceAttributes ||
                       importPropertyItem.InternalCategory == Category.Step)
                    {
                        if(string.IsNullOrEmpty(importPropertyItem.InternalSequenceName))
                        {
                            importPropertyItem.InternalSequenceName = CAliasNames.GetSequenceFromAliasLookup(propertyLookup);
                        }
                    }

                    // A step id is taken from the alias only for step properties that did not name
                    // a step.
                    if (importPropertyItem.InternalCategory == Category.Step &&
                        string.IsNullOrEmpty(importPropertyItem.InternalStepId))
                    {
                        importPropertyItem.InternalStepId = CAliasNames.GetStepIdFromAliasLookup(propertyLookup);
                    }

                    // The stored lookup becomes the expanded one as returned by
                    // RemoveLocationInformationFromPropertyLookup for the resolved category;
                    // category, sequence and step are kept in their own fields.
                    importPropertyItem.InternalPropertyLookup = 
                        CAliasNames.RemoveLocationInformationFromPropertyLookup(propertyLookup, importPropertyItem.InternalCategory);
                }
            }
        }

        /// <summary>
        /// Populates intermediate structure for the import-export validation when 'Import All Data From Source' option is specified.
        /// </summary>
        void PopulateIntermediateStructureFromSourceProperties()
        {
            // Every import item is placed in the group named by its GroupId. Groups come from the
            // source data alone, and the group selections, preconditions and selection counts are
            // not consulted on this path.
            CPropertyLoaderGroups propertyLoaderGroups = mSequenceFileLoader.PropertyLoaderGroups as CPropertyLoaderGroups;

            int propertyCount = mImportPropertyItems.Count;
            for (int i = 0; i < propertyCount; i++)
            {
                CImportPropertyItem importPropertyItem = mImportPropertyItems[i] as CImportPropertyItem;
                // The group is inserted by id for each item, so items sharing a GroupId go through
                // the same call.
                CPropertyLoaderGroup propertyLoaderGroup = propertyLoaderGroups.Insert(importPropertyItem.GroupId, false) as CPropertyLoaderGroup;

                // Uses the Internal fields filled by UpdateImportPropertyItems, so aliased items
                // arrive already split into category, sequence, step and lookup.
                AddPropertyLookupToGroup(importPropertyItem.InternalCategory, importPropertyItem.InternalSequenceName, importPropertyItem.InternalStepId,
                            importPropertyItem.InternalPropertyLookup, propertyLoaderGroup);
            }
        }

        /// <summary>
        /// Populates intermediate structure for the import-export validation when 'Import All Data From Source' option is not specified.
        /// </summary>
        void PopulateIntermediateStructureFromStepProperties()
        {
            // Counts what the selections name, not what was actually added. A total of zero at the
            // end is an error.
            int numPropertiesSelected = 0;
            int numGroups = mGroupsPropertyObject.GetNumElements();

            CPropertyLoaderGroups propertyLoaderGroups = mSequenceFileLoader.PropertyLoaderGroups as CPropertyLoaderGroups;

            for (int onGroup = 0; onGroup < numGroups; onGroup++)
            {
                // Each array element is one group definition.
                PropertyObject groupPropertyObject = mGroupsPropertyObject.GetPropertyObjectByOffset(onGroup, 0);

                // Check if the group should be considered while getting the selection based on the 'Precondition'.
                if (IsGroupEnabled(groupPropertyObject, onGroup) == false)
                {
                    // A disabled group contributes nothing, not even to numPropertiesSelected.
                    continue;
                }

                // Check whether group Id and Name are literals or expressions.
                bool useExpressionForNameAndId = groupPropertyObject.GetValBoolean("UseExpressionForGroupNameAndId", 0);

                string groupId = string.Empty;
                string groupName = string.Empty;

                if (useExpressionForNameAndId == false)
                {
                    // Use the literal values for Group ID and Name.
                    groupId = groupPropertyObject.GetValString("GroupId", 0);
                    groupName = groupPropertyObject.GetValString("GroupName", 0);
                }
                else
                {
                    // Evaluate the group ID and Name from the Expression that user has specified and extract the literal.
                    string idExpression = groupPropertyObject.GetValString("GroupIdExpression", 0);
                    // The id and name expressions are evaluated against the running sequence
                    // context, and their results are read as strings.
                    groupId = mPropertyLoaderContext.SequenceContext.AsPropertyObject().EvaluateEx(idExpression, 0).GetValString(string.Empty, 0x000301F8);
                    string nameExpression = groupPropertyObject.GetValString("GroupNameExpression", 0);
                    groupName = mPropertyLoaderContext.SequenceContext.AsPropertyObject().EvaluateEx(nameExpression, 0).GetValString(string.Empty, 0x000301F8);
                }

                // Check if we are loading the entire group or only selected properties from group.
                bool loadEntireGroup = groupPropertyObject.GetValBoolean("IncludeAllPropertiesInGroup", 0);

                // Whole-group loading takes every import item whose GroupId matches; the selected
                // property and expression lists of the group are not read.
                if (loadEntireGroup == true)
                {
                    // Add all the property lookups present in the group as mentioned in the XML file.
                    int numProperties = 0;
                    CreateAndAddAllPropertiesInGroup(groupId, out numProperties);
                    // The count is zero when the source has no such group or no import items,
                    // which can lead to the no-selection error below.
                    numPropertiesSelected = numPropertiesSelected + numProperties;
                }
                else
                {
                    // Get the selected properties and selected expressions property objects for the group.
                    PropertyObject selectedProperties = groupPropertyObject.GetPropertyObject("SelectedProperties", 0);
                    PropertyObject selectedExpressions = groupPropertyObject.GetPropertyObject("SelectedExpressions", 0);

                    // Both list sizes count toward the total even if the group is later skipped
                    // because the source lacks it.
                    numPropertiesSelected = numPropertiesSelected + selectedProperties.GetNumElements();
                    numPropertiesSelected = numPropertiesSelected + selectedExpressions.GetNumElements();

                    // When import items are in use, the all-groups id spreads the same selections
                    // into every source group. Each group is created with its source name and
                    // description.
                    if (MiscUtil.StringEqualsIgnoreCase(groupId, "<AllPropertyLoaderGroup>") && mShouldUseImportPropertyItems)
                    {
                        // The group ID is "<AllPropertyLoaderGroup>". We will need to check which all groups needs to be considered for the following reasons:
                        // 1. There might be groups in the import property listing which must not get exported due to the selection in Property Selector.
                        int numPropertyGroups = mPropertySourceGroups.Count;
                        for (int i = 0; i < numPropertyGroups; i++)
                        {
                            CPropertySourceGroup sourceGroup = mPropertySourceGroups[i] as CPropertySourceGroup;

                            CPropertyLoaderGroup propertyLoaderGroup = propertyLoaderGroups.Insert(sourceGroup.ID, false) as CPropertyLoaderGroup;
                            propertyLoaderGroup.Name = sourceGroup.Name;
                            propertyLoaderGroup.Description = sourceGroup.Description;

                            // The same selected lookups are added to each source group in turn.
                            // AddPropertyLookupToGroup then decides, group by group, whether the
                            // source holds each lookup there.
                            AddSelectedProperties(selectedProperties, propertyLoaderGroup);
                            AddSelectedExpressions(selectedExpressions, propertyLoaderGroup);
                        }
                    }
                    else
                    {
                        // Export and validation always create the group. An import creates it only
                        // if it is not using import items or the source contains this group id.
                        if ((mPropertyLoaderContext.Operation == Operation.Export || mPropertyLoaderContext.Operation == Operation.ValidateImport) ||
                            (!mShouldUseImportPropertyItems || mPropertySourceGroups.Exists(groupId)))
                        {
                            CPropertyLoaderGroup propertyLoaderGroup = propertyLoaderGroups.Insert(groupId, false) as CPropertyLoaderGroup;
                            propertyLoaderGroup.Name = groupName;
                            propertyLoaderGroup.Description = groupPropertyObject.GetValString("GroupDescription", 0);

                            AddSelectedProperties(selectedProperties, propertyLoaderGroup);
                            AddSelectedExpressions(selectedExpressions, propertyLoaderGroup);
                        }
                        else
                        {
                            // A group missing from the source is skipped silently unless the
                            // import options say PropertyNotPresentInSource.Error.
                            ImportOptions options = mPropertyLoaderContext.Options as ImportOptions;
                            if (options != null && options.PropertyNotPresentInSourceAction == PropertyNotPresentInSource.Error)
                            {
                                // The group not found and options are specified to throw errors, then throw an exception.         
                                string errorMessage;

                                /// Currently expressions are added in a seperate group called "Expressions", so here we are checking if we are dealing with
                                /// the group "Expressions".
                                if (!MiscUtil.StringEqualsIgnoreCase("Expressions", groupId))
                                {
                                    // For an ordinary group the message names both the id and the
                                    // name.
                                    errorMessage = mPropertyLoaderContext.GetErrorDescription("GROUP_NOT_FOUND", groupId, groupName);
                                    throw new InvalidOperationException(errorMessage);
                                }
                                else
                                {
                                    // The Expressions group gets its own message, built from the
                                    // id alone.
                                    errorMessage = mPropertyLoaderContext.GetErrorDescription("EXPR_GROUP_NOT_FOUND", groupId);
                                    throw new InvalidOperationException(errorMessage);
                                }
                            }
                        }
                    }
                }
            }

            // Reached after all groups. For example, two enabled groups with empty selection
            // lists, or only disabled groups, give zero and end the run with an exception.
            if (numPropertiesSelected == 0)
            {
                string message;
                // Import and validation share one message; export has its own.
                if (mPropertyLoaderContext.Operation != Operation.Export)
                {
                    message = mPropertyLoaderContext.GetErrorDescription("NO_PROP_SELECTED_PROPERTY_SELECTOR_IMPORT");
                    throw new InvalidOperationException(message);
                }
                else
                {
                    message = mPropertyLoaderContext.GetErrorDescription("NO_PROP_SELECTED_PROPERTY_SELECTOR_EXPORT");
                    throw new InvalidOperationException(message);
                }
            }
        }

        /// <summary>
        /// Used for groups marked IncludeAllPropertiesInGroup. The group is inserted into the
        /// loader even when nothing is added to it, and numPropertiesInGroup reports how many
        /// import items matched.
        /// </summary>
        void CreateAndAddAllPropertiesInGroup(string groupId, out int numPropertiesInGroup)
        {
            CPropertyLoaderGroups propertyLoaderGroups = mSequenceFileLoader.PropertyLoaderGroups as CPropertyLoaderGroups;
            CPropertyLoaderGroup propertyLoaderGroup = propertyLoaderGroups.Insert(groupId, false) as CPropertyLoaderGroup;

            numPropertiesInGroup = 0;

            // If the group exists in the source listing, add all the important property items.
            if (mPropertySourceGroups != null && mPropertySourceGroups.Exists(groupId) && mImportPropertyItems != null)
            {
                int importPropertyItemCount = mImportPropertyItems.Count;
                for (int iter = 0; iter < importPropertyItemCount; iter++)
                {
                    CImportPropertyItem importPropertyItem = mImportPropertyItems[iter] as CImportPropertyItem;

                    // Every item in the list is checked, and GroupId is compared with the ordinal,
                    // case-sensitive string equality operator. For example, a group id Limits
                    // matches items with GroupId Limits but not limits.
                    if (importPropertyItem.GroupId == groupId)
                    {
                        AddPropertyLookupToGroup(importPropertyItem.InternalCategory, importPropertyItem.InternalSequenceName, importPropertyItem.InternalStepId,
                            importPropertyItem.InternalPropertyLookup, propertyLoaderGroup);

                        // Counts matching items whether or not AddPropertyLookupToGroup produced
                        // loader objects for them.
                        numPropertiesInGroup++;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the selected lookups as a string array from the property's variant value. Each is
        /// added as a full lookup with location, with the sub-property search turned on. Returns
        /// the number of lookups, which the callers in this class do not use.
        /// </summary>
        int AddSelectedProperties(PropertyObject selectedProperties, PropertyLoaderGroup propertyLoaderGroup)
        {
            string[] propertyLookups = (string[])selectedProperties.GetValVariant("", 0);
            int numProperties = propertyLookups.Length;
            for (int onProperty = 0; onProperty < numProperties; onProperty++)
            {
                AddPropertyLookupWithLocationToGroup(propertyLookups[onProperty], propertyLoaderGroup, true);
            }

            return numProperties;
        }

        /// <summary>
        /// Each selected expression is evaluated in the sequence context with DoNotAlterValues. Its
        /// string result is then treated as a full lookup with location, exactly like a selected
        /// property.
        /// </summary>
        int AddSelectedExpressions(PropertyObject selectedExpressions, PropertyLoaderGroup propertyLoaderGroup)
        {
            int numExpressions = selectedExpressions.GetNumElements();
            for (int onExpression = 0; onExpression < numExpressions; onExpression++)
            {
                string expression = selectedExpressions.GetValStringByOffset(onExpression, 0);
                string propertyLookup = mPropertyLoaderContext.SequenceContext.AsPropertyObject().EvaluateEx(expression, (int)EvaluationOptions.DoNotAlterValues).GetValString(string.Empty, 0x000301F8);
                AddPropertyLookupWithLocationToGroup(propertyLookup, propertyLoaderGroup, true);
            }

            return numExpressions;
        }

        /// <summary>
        /// Adds the property lookup to the group.
        /// </summary>
        /// <param name="propertyLookup">The property lookup to be added to the group.</param>
        /// <param name="propertyLoaderGroup">The property loader group.</param>
        /// <returns>List containing PropertyLoaderObjects added to the group for the specified lookup.</returns>
        List<CLoaderObject> AddPropertyLookupToGroup(Category propertyLoaderCategory, string sequenceName, string stepId, string propertyLookup, PropertyLoaderGroup propertyLoaderGroup)
        {
            // Returns the loader objects created or fetched for this lookup, one per matching
            // collection, so callers can mark or inspect them. Loader objects added by the
            // sub-property recursion below are not included.
            List<CLoaderObject> addedLoaderObjects = new List<CLoaderObject>();

            List<LoaderObjects> allMatchingLoaderObjects = CreateAndGetLoaderObjectsForLookup(propertyLoaderCategory, sequenceName, stepId, propertyLoaderGroup);
            // No matching collections yields an empty result without an error. This happens, for
            // example, for a lookup in a sequence other than the target, or when a missing
            // sequence was skipped.
            if (allMatchingLoaderObjects.Count == 0)
            {
                return addedLoaderObjects;
            }
            
            // A probe item with the same location lets the import items report whether the source
            // holds this lookup.
            CImportPropertyItem importPropertyItem = new CImportPropertyItem();
            importPropertyItem.GroupId = propertyLoaderGroup.ID;
            importPropertyItem.InternalCategory = propertyLoaderCategory;
            importPropertyItem.InternalSequenceName = sequenceName;
            importPropertyItem.InternalStepId = stepId;
            importPropertyItem.InternalPropertyLookup = propertyLookup;
            
            // Export, validation, import-all and runs without import items accept every lookup;
            // otherwise the import items decide whether it is added.
            if (mPropertyLoaderContext.Operation == Operation.Export || 
                mPropertyLoaderContext.Operation == Operation.ValidateImport ||
                mImportAllFromDataSource ||
                (!mShouldUseImportPropertyItems) || 
                mImportPropertyItems.ShouldAddInSequenceFileLoader(importPropertyItem))
            {
                // Add all the PropertyLoaderObject.
                for (int onMatchingLoaderObjects = 0; onMatchingLoaderObjects < allMatchingLoaderObjects.Count; onMatchingLoaderObjects++)
                {
                    CLoaderObjects propertyLoaderObjects = allMatchingLoaderObjects[onMatchingLoaderObjects] as CLoaderObjects;
                    // The lookup is inserted into each matching collection, so a step lookup
                    // without a step id lands in every step of every chosen sequence.
                    CLoaderObject propertyLoaderObject = propertyLoaderObjects.Insert(propertyLookup, false) as CLoaderObject;

                    propertyLoaderObject.ClonePropertyObjectIfNecessary();
                    
                    addedLoaderObjects.Add(propertyLoaderObject);

                    // Update the array dimensions, to support the case where the source data has an array value with more values than array size in Sequence File.
                    IntermediateStructureCreator.UpdateArraySizeIfNecessary(importPropertyItem, propertyLoaderObject, mPropertyLoaderContext, mImportPropertyItems); 

                    // Outside import-all mode, structures, arrays of structures and attributes are
                    // expanded recursively into separate lookups with the same location. In
                    // import-all mode each source item is added on its own by the caller's loop.
                    if (!mImportAllFromDataSource)
                    {
                        // Add the sub lookups for datatype structures, attributes and arrays.
                        List<string> subLookups = GetLookupForAllSubProperties(propertyLoaderObject);
                        for (int onSubLookup = 0; onSubLookup < subLookups.Count; onSubLookup++)
                        {
                            // Recursion stops at properties that are neither containers nor
                            // arrays, because their sub-lookup lists are empty.
                            AddPropertyLookupToGroup(propertyLoaderCategory, sequenceName, stepId, subLookups[onSubLookup], propertyLoaderGroup);
                        }
                    }
                }
            }
            else
            {
                // The property lookup has not been found in the group. Action specified is to throw the error.
                ImportOptions options = mPropertyLoaderContext.Options as ImportOptions;
                // A lookup the source lacks is dropped silently unless the options ask for an
                // error. The message shows the lookup with its location prefix rebuilt, for
                // example Sequence["MainSeq"].Locals.Count.
                if (options != null && options.PropertyNotPresentInSourceAction == PropertyNotPresentInSource.Error)
                {
                    string categoryPrefix = GetPrefixForCategory(propertyLoaderCategory, sequenceName, stepId);
                    string errorMessage = mPropertyLoaderContext.GetErrorDescription("PROP_LOOKUP_NOT_FOUND_IN_GROUP", categoryPrefix + propertyLookup, propertyLoaderGroup.ID, propertyLoaderGroup.Name);
                    throw new InvalidOperationException(errorMessage);
                }
            }
            
            return addedLoaderObjects;
        }

        /// <summary>
        /// Adds the property lookup with location to the propertyLoaderGroup.
        /// </summary>
        /// <param name="propertyLookup">The property lookup.</param>
        /// <param name="propertyLoaderGroup">The property loader group.</param>
        /// <param name="searchAndAddSubProperties">if set to <c>true</c> [search and add sub properties].</param>
        void AddPropertyLookupWithLocationToGroup(string propertyLookup, PropertyLoaderGroup propertyLoaderGroup, bool searchAndAddSubProperties)
        {
            Category category = Category.Unknown;
            string sequenceName = "";
            string stepId = "";
            string lookupWithoutLocation = "";
            // Splits a full lookup into its parts. For example, Sequence["MainSeq"].Locals.Count
            // gives category Locals, sequence MainSeq and lookup Count.
            GetDetailsForLookup(propertyLookup, out category, out sequenceName, out stepId, out lookupWithoutLocation);

            if (category == Category.Locals ||
               category == Category.Parameters ||
               category == Category.SequenceAttributes ||
               category == Category.Step)
            {
                // An omitted sequence name, or a current-sequence placeholder, means the sequence
                // running in the context.
                if (string.IsNullOrEmpty(sequenceName) ||
                    MiscUtil.StringEqualsIgnoreCase(sequenceName, "<CurrentSequence>") ||
                    MiscUtil.StringEqualsIgnoreCase(sequenceName, "<Current Sequence>"))
                {
                    sequenceName = mPropertyLoaderContext.SequenceContext.Sequence.Name;
                }
            }

            if (category != Category.Unknown)
            {
                // Only the loader objects for this exact lookup come back, not those added by its
                // own sub-property recursion.
                List<CLoaderObject> addedLoaderObjects = AddPropertyLookupToGroup(category, sequenceName, stepId, lookupWithoutLocation, propertyLoaderGroup);
                int count = addedLoaderObjects.Count;

                // Set the flag EntireHierarchySelected to true for all the added loader objects.
                for (int iter = 0; iter < count; iter++)
                {
                    // Only the objects for the selected lookup itself are flagged; objects added
                    // for its sub-properties, here or by recursion, are left as they are.
                    addedLoaderObjects[iter].EntireHierarchySelected = true;
                }
                
                if (searchAndAddSubProperties)
                {
                    // One container, or one array of containers, among the added objects is enough
                    // to trigger the sub-property search.
                    bool addSubProperties = false;
                    for (int iter = 0; iter < count; iter++)
                    {
                        CLoaderObject loaderObject = addedLoaderObjects[iter];

                        // Check if the property value object is a user defined data-type or an array of user defined datatype.
                        if (loaderObject.PropertyObject != null &&
                            (loaderObject.PropertyObject.Type.ValueType == PropertyValueTypes.PropValType_Container || 
                             (loaderObject.PropertyObject.Type.ValueType == PropertyValueTypes.PropValType_Array && 
                              loaderObject.PropertyObject.Type.ElementType.ValueType == PropertyValueTypes.PropValType_Container)))
                        {
                            addSubProperties = true;
                            break;
                        }
                    }

                    if(addSubProperties)
                    {
                        // The new loaders are probably going to be user-defined structure.
                        CImportPropertyItem importPropertyItem = new CImportPropertyItem();
                        importPropertyItem.InternalPropertyLookup = lookupWithoutLocation;
                        importPropertyItem.InternalCategory = category;
                        importPropertyItem.GroupId = propertyLoaderGroup.ID;
                        importPropertyItem.InternalSequenceName = sequenceName;
                        importPropertyItem.InternalStepId = stepId;

                        // Sub-properties are found in the import items rather than in the sequence
                        // file, and each one is added using the location stored in the found item.
                        List<CImportPropertyItem> subProperties = mImportPropertyItems.FindSubProperties(importPropertyItem);

                        int numSubProperties = subProperties.Count;
                        for (int iter = 0; iter < numSubProperties; iter++)
                        {
                            CImportPropertyItem subProperty = subProperties[iter];
                            AddPropertyLookupToGroup(subProperty.InternalCategory, subProperty.InternalSequenceName, subProperty.InternalStepId, subProperty.InternalPropertyLookup, propertyLoaderGroup);
                        }
                    }
                }
            }
            else
            {
                // A lookup with no recognized prefix, such as Locals.Count without a sequence
                // part, is rejected, and the group id is included in the message.
                string errorMessage = mPropertyLoaderContext.GetErrorDescription("INVALID_PROPERTY_LOOKUP", propertyLookup, propertyLoaderGroup.ID);
                throw new InvalidDataException(errorMessage);
            }
        }

        /// <summary>
        /// Creates and gets loader objects for lookup.
        /// </summary>
        /// <param name="propertyLoaderCategory">The property loader category.</param>
        /// <param name="propertyLoaderSequenceName">Name of the property loader sequence.</param>
        /// <param name="propertyLoaderStepId">The property loader step unique id.</param>
        /// <param name="propertyLoaderGroup">The property loader group.</param>
        /// <returns></returns>
        List<LoaderObjects> CreateAndGetLoaderObjectsForLookup(Category propertyLoaderCategory, 
                                                               string propertyLoaderSequenceName,
                                                               string propertyLoaderStepId,
                                                               PropertyLoaderGroup propertyLoaderGroup)
        {
            // Maps a location to the loader collections that should hold the lookup. Globals and
            // file attributes give one collection. Sequence-scoped categories give one per chosen
            // sequence, and for steps one per matching step.
            List<LoaderObjects> matchingLoaderObjects = new List<LoaderObjects>();

            if (propertyLoaderCategory == Category.StationGlobals)
            {
                matchingLoaderObjects.Add(propertyLoaderGroup.StationGlobalLoaders);
            }
            else if (propertyLoaderCategory == Category.FileGlobals)
            {
                matchingLoaderObjects.Add(propertyLoaderGroup.FileGlobalLoaders);
            }
            else if (propertyLoaderCategory == Category.SequenceFileAttributes)
            {
                matchingLoaderObjects.Add(propertyLoaderGroup.SequenceFileAttributeLoaders);
            }
            else if (propertyLoaderCategory == Category.Locals ||
                propertyLoaderCategory == Category.Parameters ||
                propertyLoaderCategory == Category.SequenceAttributes ||
                propertyLoaderCategory == Category.Step)
            {
                // 1. Get list of sequences.
                List<string> sequences = new List<string>();
                // Chooses sequences from the target and the item's own sequence name. With an
                // all-sequences target and an empty or all-sequences item name, every sequence in
                // the file is used. An empty name otherwise means the target. An explicit name is
                // used if it equals the target or the target covers all sequences. For example,
                // target MainSeq with item sequence Setup matches no branch, and nothing is added.
                if ((MiscUtil.StringEqualsIgnoreCase(mTargetSequenceName, "<AllSequences>") ||
                     MiscUtil.StringEqualsIgnoreCase(mTargetSequenceName, "<All Sequences>")) &&
                    (MiscUtil.StringEqualsIgnoreCase(propertyLoaderSequenceName, "<AllSequences>") ||
                     MiscUtil.StringEqualsIgnoreCase(propertyLoaderSequenceName, "<All Sequences>") ||
                     string.IsNullOrEmpty(propertyLoaderSequenceName)))
                {
                    SequenceFile tsSequenceFile = mSequenceFileLoader.SequenceFile;
                    int numSequences = tsSequenceFile.NumSequences;
                    for (int onSequence = 0; onSequence < numSequences; onSequence++)
                    {
                        // Collects the names of the sequences in the file by index, in file order.
                        sequences.Add(tsSequenceFile.GetSequence(onSequence).Name);
                    }
                }
                else if (string.IsNullOrEmpty(propertyLoaderSequenceName))
                {
                    sequences.Add(mTargetSequenceName);
                }
                else if (MiscUtil.StringEqualsIgnoreCase(propertyLoaderSequenceName, mTargetSequenceName) ||
                    MiscUtil.StringEqualsIgnoreCase(mTargetSequenceName, "<AllSequences>") ||
                    MiscUtil.StringEqualsIgnoreCase(mTargetSequenceName, "<All Sequences>"))
                {
                    sequences.Add(propertyLoaderSequenceName);
                }
                
                // 2. Based on category add the loader objects corresponding to the category.
                CSequenceLoaders sequenceLoaders = propertyLoaderGroup.SequenceLoaders as CSequenceLoaders;

                // With an empty sequence list the loop does not run, and the result stays empty.
                int count = sequences.Count;
                for (int i = 0; i < count; i++)
                {
                    propertyLoaderSequenceName = sequences[i];

                    // A sequence missing from the file is skipped only when the import options say
                    // PropertyNotPresentInDestination.Skip. In every other case a sequence loader
                    // is still inserted for it.
                    if (!mSequenceFileLoader.SequenceFile.SequenceNameExists(propertyLoaderSequenceName) 
                        && mPropertyLoaderContext.Options is ImportOptions 
                        && ((ImportOptions)mPropertyLoaderContext.Options).PropertyNotPresentInDestinationAction == PropertyNotPresentInDestination.Skip)
                    {
                        continue;
                    }

                    SequenceLoader sequenceLoader = sequenceLoaders.Insert(propertyLoaderSequenceName, false);

                    if (propertyLoaderCategory == Category.Locals)
                    {
                        matchingLoaderObjects.Add(sequenceLoader.LocalLoaders);
                    }
                    else if (propertyLoaderCategory == Category.Parameters)
                    {
                        matchingLoaderObjects.Add(sequenceLoader.ParameterLoaders);
                    }
                    else if (propertyLoaderCategory == Category.SequenceAttributes)
                    {
                        matchingLoaderObjects.Add(sequenceLoader.AttributeLoaders);
                    }
                    else if (propertyLoaderCategory == Category.Step)
                    {
                        CStepLoaders stepLoaders = sequenceLoader.StepLoaders as CStepLoaders;

                        if (!string.IsNullOrEmpty(propertyLoaderStepId))
                        {
                            // This is the case when the property lookup has <Step ID="StepUniqueId"> in the lookup.
                            StepLoader stepLoader = stepLoaders.Insert(propertyLoaderStepId, false);
                            // A null step loader adds nothing for this step.
                            if (stepLoader != null)
                            {
                                matchingLoaderObjects.Add(stepLoader.LoaderObjects);
                            }
                        }
                        else
                        {
                            // Iterate over all the steps in the sequence to extract the step unique id.
                            Sequence tsSequence = sequenceLoader.Sequence;
                            // Steps in the Main, Setup and Cleanup groups are all searched, in
                            // that order.
                            StepGroups[] stepGroups = new StepGroups[3] { StepGroups.StepGroup_Main, StepGroups.StepGroup_Setup, StepGroups.StepGroup_Cleanup };

                            // The option sets how a step's id is formed; GetUniqueIdOfStep turns
                            // it into an id for each step.
                            string uniqueIdLookupString = mPropertyLoaderContext.Options.StepUniqueIdLookup;
                            
                            for (int onStepGroup = 0; onStepGroup < stepGroups.Length; onStepGroup++)
                            {
                                int numSteps = tsSequence.GetNumSteps(stepGroups[onStepGroup]);
                                for (int onStep = 0; onStep < numSteps; onStep++)
                                {
                                    Step step = tsSequence.GetStep(onStep, stepGroups[onStepGroup]);

                                    // Check whether the Step.Name or step.UniqueStepId or combination of both has been selected.
                                    string uniqueId = null;
                                    // A failure while forming one step's id or inserting its
                                    // loader skips only that step; the remaining steps are still
                                    // processed.
                                    try
                                    {
                                        uniqueId = GetUniqueIdOfStep(step, uniqueIdLookupString);

                                        if (uniqueId != null)
                                        {
                                            StepLoader stepLoader = stepLoaders.Insert(uniqueId, false);
                                            if (stepLoader != null)
                                            {
                                                matchingLoaderObjects.Add(stepLoader.LoaderObjects);
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        // Evaluation of the expression failed, so simply ignore.
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return matchingLoaderObjects;
        }

        /// <summary>
        /// Gets the details for lookup.
        /// </summary>
        /// <param name="propertyLookup">The property lookup.</param>
        /// <param name="category">The category of the lookup.</param>
        /// <param name="sequenceName">Name of the sequence.</param>
        /// <param name="stepId">The step id.</param>
        /// <param name="lookupWithoutLocation">The lookup without location.</param>
        static void GetDetailsForLookup(string propertyLookup, out Category category, out string sequenceName, out string stepId, out string lookupWithoutLocation)
        {
            // Initialize out parameters.
            category = Category.Unknown;
            // Unknown, with empty strings, is the result for any lookup that matches none of the
            // patterns below.
            sequenceName = "";
            stepId = "";
            lookupWithoutLocation = "";

            // Used to locate StationGlobals in the lookup
            Match m = Regex.Match(propertyLookup, "StationGlobals\\.", RegexOptions.IgnoreCase);
            // Each prefix must start the lookup; since Regex.Match returns the leftmost match, a
            // later occurrence means no prefix. For example, StationGlobals.Limits.Low gives
            // category StationGlobals and lookup Limits.Low.
            if (m.Success && m.Index == 0)
            {
                category = Category.StationGlobals;
                lookupWithoutLocation = propertyLookup.Substring(m.Length);
                return;
            }

            // Used to locate FileGlobals in the lookup
            m = Regex.Match(propertyLookup, "FileGlobals\\.", RegexOptions.IgnoreCase);
            if (m.Success && m.Index == 0)
            {
                category = Category.FileGlobals;
                lookupWithoutLocation = propertyLookup.Substring(m.Length);
                return;
            }

            // Used to locate SequenceFile Attributes in the lookup
            m = Regex.Match(propertyLookup, "Attributes\\.", RegexOptions.IgnoreCase);            
            // Matches only lookups that begin with Attributes, so file attributes never clash with
            // the sequence forms below, which begin with Sequence.
            if (m.Success && m.Index == 0)
            {
                category = Category.SequenceFileAttributes;
                lookupWithoutLocation = propertyLookup.Substring(m.Length);
                return;
            }

            // Used to locate sequence locals.
            m = Regex.Match(propertyLookup, "Sequence\\[\"(((?!\"]).)+)\"\\]\\.Locals\\.", RegexOptions.IgnoreCase);
            // The sequence name is the text between Sequence[" and the first "], matched
            // case-insensitively. Only the bracketed form is parsed, so a bare
            // Sequence.Locals.Count matches none of these patterns.
            if (m.Success && m.Index == 0)
            {
                category = Category.Locals;
                sequenceName = m.Groups[1].Value;
                lookupWithoutLocation = propertyLookup.Substring(m.Length);
                return;
            }

            // Used to locate sequence parameters.
            m = Regex.Match(propertyLookup, "Sequence\\[\"(((?!\"]).)+)\"\\]\\.Parameters\\.", RegexOptions.IgnoreCase);
            if (m.Success && m.Index == 0)
            {
                category = Category.Parameters;
                sequenceName = m.Groups[1].Value;
                lookupWithoutLocation = propertyLookup.Substring(m.Length);
                return;
            }

            // Used to locate sequence attributes.
            m = Regex.Match(propertyLookup, "Sequence\\[\"(((?!\"]).)+)\"\\]\\.Attributes\\.", RegexOptions.IgnoreCase);
            if (m.Success && m.Index == 0)
            {
                category = Category.SequenceAttributes;
                sequenceName = m.Groups[1].Value;
                lookupWithoutLocation = propertyLookup.Substring(m.Length);
                return;
            }

            // Used to locate step of the sequence.
            m = Regex.Match(propertyLookup, "Sequence\\[\"(((?!\"]).)+)\"\\]\\.Step\\[\"(((?!\"]).)+)\"\\]\\.", RegexOptions.IgnoreCase);
            // Group 3 holds the step id because groups 1 and 2 belong to the sequence part. For
            // example, Sequence["MainSeq"].Step["Id1"].Limits.Low gives sequence MainSeq, step Id1
            // and lookup Limits.Low.
            if (m.Success && m.Index == 0)
            {
                category = Category.Step;
                sequenceName = m.Groups[1].Value;
                stepId = m.Groups[3].Value;
                lookupWithoutLocation = propertyLookup.Substring(m.Length);
                return;
            }
        }

        /// <summary>
        /// Gets the lookups for all sub properties for the property loader object which represents lowest hierarchical property that may point to
        /// a user defined or built-in datatype.
        /// </summary>
        /// <param name="loaderObject">The loader object.</param>
        /// <returns></returns>
        static List<string> GetLookupForAllSubProperties(CLoaderObject loaderObject)
        {   
            // Lists the next level of lookups below a loader object's CompleteLookup. A null
            // value, or a type other than a container or an array, gives an empty list, which ends
            // the recursion in AddPropertyLookupToGroup.
            List<string> subPropertiesLookup = new List<string>();
            
            // Check whether the property value is a user defined datatype or an array of user defined datatype.
            if (loaderObject.PropertyObject != null)
            {
                PropertyObject propVal = loaderObject.PropertyObject;
                string lookup = loaderObject.CompleteLookup;
                PropertyObjectType propType = propVal.Type;
                PropertyValueTypes propValType = propType.ValueType;

                if (propValType == PropertyValueTypes.PropValType_Container ||
                    propValType == PropertyValueTypes.PropValType_Array)
                {
                    switch (propValType)
                    {
                        case PropertyValueTypes.PropValType_Container:
                            {
                                int numSubProperties = propVal.GetNumSubProperties("");
                                for (int onSubProperty = 0; onSubProperty < numSubProperties; onSubProperty++)
                                {
                                    PropertyObject subPropVal = propVal.GetNthSubProperty("", onSubProperty, 0);
                                    PropertyObjectType subPropType = subPropVal.Type;
                                    PropertyValueTypes subPropValType = subPropType.ValueType;
                                    // References, and arrays of references below, are left out of
                                    // the expansion.
                                    if(subPropValType == PropertyValueTypes.PropValType_Reference)
                                    {
                                        continue;
                                    }

                                    if (subPropValType == PropertyValueTypes.PropValType_Array && subPropType.ElementType.ValueType == PropertyValueTypes.PropValType_Reference)
                                    {
                                        continue;
                                    }

                                    // Do not treat alias properties whose parent is a data container property object as a separate property type.
                                    if (subPropVal.IsAliasObject("", 0) && ((subPropVal.GetFlags("", 0) & 131072) != 0))
                                    {
                                        continue;
                                    }

                                    // Named children are appended with a dot; for example, child
                                    // Low under Limits gives Limits.Low.
                                    string subPropValName = subPropVal.Name;
                                    subPropertiesLookup.Add(lookup + "." + subPropValName);

                                    switch (subPropValType)
                                    {
                                        case PropertyValueTypes.PropValType_Container:
                                        case PropertyValueTypes.PropValType_Array:
                                            // No need to check if sub property is a structure or an array, since either the entire hierarchy will be added in sequence file loader
                                            // or it will add the applicable sub properties later. Either ways, we will always receive the entire sub hierarchy under it.
                                            continue;
                                    }

                                    // Only leaf children get their attribute lookups here.
                                    // Container and array children get theirs when their own
                                    // loader objects are expanded, through the attribute step at
                                    // the end of this method.
                                    subPropertiesLookup.AddRange(GetAttributesSubPropertiesLookup(subPropVal, lookup + "." + subPropValName));
                                }
                            }
                            break;
                        case PropertyValueTypes.PropValType_Array:
                            {
                                // Only arrays of containers are expanded into their elements.
                                // Arrays of numbers or strings add just their attributes.
                                if (propType.ElementType.ValueType == PropertyValueTypes.PropValType_Container)
                                {
                                    int numElementsInArray = propVal.GetNumElements();
                                    for (int onSubProperty = 0; onSubProperty < numElementsInArray; onSubProperty++)
                                    {
                                        // Get the absolute indices of the element.
                                        string partialLookup = propVal.GetArrayIndex("", 0, onSubProperty);                                        
                                        // The index string from GetArrayIndex is appended
                                        // directly, with no dot, to form each element lookup.
                                        subPropertiesLookup.Add(lookup + partialLookup);
                                    }
                                }
                            }
                            break;
                    }
                    
                    // Add the sub properties of Attributes as well.
                    subPropertiesLookup.AddRange(GetAttributesSubPropertiesLookup(propVal, lookup));
                }
            }
            
            return subPropertiesLookup;
        }

        /// <summary>
        /// Returns parentLookup.Attributes.Name for each attribute. References, arrays of
        /// references and flagged alias objects are skipped, as in the container case above. For
        /// example, attribute Units on Limits gives Limits.Attributes.Units.
        /// </summary>
        static List<string> GetAttributesSubPropertiesLookup(PropertyObject propertyObject, string parentLookup)
        {
            List<string> lookups = new List<string>();
            if (propertyObject.HasAttributes)
            {
                PropertyObject attributes = propertyObject.Attributes;
                int numSubProperties = attributes.GetNumSubProperties("");
                for (int onSubProperty = 0; onSubProperty < numSubProperties; onSubProperty++)
                {
                    PropertyObject attr = attributes.GetNthSubProperty("", onSubProperty, 0);
                    PropertyObjectType attrType = attr.Type;
                    PropertyValueTypes attrValType = attrType.ValueType;

                    if (attrValType == PropertyValueTypes.PropValType_Reference ||
                       (attrValType == PropertyValueTypes.PropValType_Array && attrType.ElementType.ValueType == PropertyValueTypes.PropValType_Reference))
                    {
                        continue;
                    }

                    if (attr.IsAliasObject("", 0) && ((attr.GetFlags("", 0) & 131072) != 0))
                    {
                        continue;
                    }

                    string attrValName = attr.Name;
                    lookups.Add(parentLookup + ".Attributes." + attrValName);
                }
            }

            return lookups;
        }

        /// <summary>
        /// Overload for callers holding only a loader object. It rebuilds the import item key from
        /// the object's group, category, sequence, step and lookup, then hands over to the private
        /// overload.
        /// </summary>
        internal static void UpdateArraySizeIfNecessary(CLoaderObject loaderObject, CPropertyLoaderContext propertyLoaderContext, CImportPropertyItems importPropertyItems)
        {
            // Applies only to imports whose options create missing destination properties, and
            // only to array values.
            if (propertyLoaderContext.Operation != Operation.Export && 
                propertyLoaderContext.Operation != Operation.ValidateImport && 
                loaderObject.PropertyObject != null && 
                loaderObject.PropertyObject.Type.ValueType == PropertyValueTypes.PropValType_Array &&
                (propertyLoaderContext.Options as CImportOptions).PropertyNotPresentInDestinationAction == PropertyNotPresentInDestination.Create)
            {
                CImportPropertyItem importPropertyItem = new CImportPropertyItem();
                importPropertyItem.GroupId = loaderObject.GetPropertyGroupId();
                importPropertyItem.InternalCategory = loaderObject.Category;
                importPropertyItem.InternalSequenceName = loaderObject.GetSequenceName();
                importPropertyItem.InternalStepId = loaderObject.GetStepId();
                importPropertyItem.InternalPropertyLookup = loaderObject.CompleteLookup;

                UpdateArraySizeIfNecessary(importPropertyItem, loaderObject, propertyLoaderContext, importPropertyItems);
            }
        }

        static void UpdateArraySizeIfNecessary(CImportPropertyItem importPropertyItem, CLoaderObject loaderObject, CPropertyLoaderContext propertyLoaderContext, CImportPropertyItems importPropertyItems)
        {
            if (propertyLoaderContext.Operation != Operation.Export && 
                propertyLoaderContext.Operation != Operation.ValidateImport && 
                loaderObject.PropertyObject != null &&
                loaderObject.PropertyObject.Type.ValueType == PropertyValueTypes.PropValType_Array &&
                (propertyLoaderContext.Options as CImportOptions).PropertyNotPresentInDestinationAction == PropertyNotPresentInDestination.Create)
            {
                // The source item at this location supplies the dimensions. Both the lower and the
                // upper strings must be non-empty; otherwise the array is left as it is.
                CImportPropertyItem indexedImportPropertyItem = importPropertyItems.Find(importPropertyItem);
                if (indexedImportPropertyItem != null 
                        && !string.IsNullOrEmpty(indexedImportPropertyItem.LowerDimension) 
                        && !string.IsNullOrEmpty(indexedImportPropertyItem.UpperDimension))
                {
                    // The bounds are set from the source strings, so the destination array takes
                    // the source's dimensions, including source arrays with more values than the
                    // file holds.
                    loaderObject.PropertyObject.Type.ArrayDimensions.SetBoundsByStrings(indexedImportPropertyItem.LowerDimension, indexedImportPropertyItem.UpperDimension);
                }
            }
        }

        /// <summary>
        /// Gets the prefix for category.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="sequenceName">Name of the sequence.</param>
        /// <param name="stepId">The step id.</param>
        /// <returns></returns>
        static string GetPrefixForCategory(Category category, string sequenceName, string stepId)
        {
            // Rebuilds the location prefix that GetDetailsForLookup strips, for use in error
            // messages. An empty sequence or step gives the plain Sequence. or Step. form, and
            // Unknown gives an empty prefix.
            string prefix = "";

            if (category == Category.StationGlobals)
            {
                prefix = "StationGlobals.";
            }
            else if (category == Category.FileGlobals)
            {
                prefix = "FileGlobals.";
            }
            else if (category == Category.SequenceFileAttributes)
            {
                prefix = "Attributes.";
            }
            else if (category == Category.Locals ||
                category == Category.Parameters ||
                category == Category.SequenceAttributes ||
                category == Category.Step)
            {
                string sequencePrefix = "";
                if (string.IsNullOrEmpty(sequenceName))
                {
                    sequencePrefix = "Sequence.";
                }
                else
                {
                    sequencePrefix = "Sequence[\"" + sequenceName + "\"].";
                }

                if (category == Category.Locals)
                {
                    prefix = sequencePrefix + "Locals.";
                }
                else if (category == Category.Parameters)
                {
                    prefix = sequencePrefix + "Parameters.";
                }
                else if (category == Category.SequenceAttributes)
                {
                    prefix = sequencePrefix + "Attributes.";
                }
                else if (category == Category.Step)
                {
                    string stepPrefix = "";
                    if (string.IsNullOrEmpty(stepId))
                    {
                        stepPrefix = "Step.";
                    }
                    else
                    {
                        stepPrefix = "Step[\"" + stepId + "\"].";
                    }
                    // For example, category Step with sequence MainSeq and no step id gives
                    // Sequence["MainSeq"].Step.
                    prefix = sequencePrefix + stepPrefix;
                }
            }

            return prefix;
        }

        /// <summary>
        /// Accepts the four placeholder spellings, compared case-insensitively, or a name present
        /// in the file. It runs before current-sequence placeholders are resolved, so those
        /// placeholders must pass here.
        /// </summary>
        void VerifyTargetSequence()
        {
            if (!MiscUtil.StringEqualsIgnoreCase(mTargetSequenceName, "<AllSequences>") && 
                !MiscUtil.StringEqualsIgnoreCase(mTargetSequenceName, "<All Sequences>") && 
                !MiscUtil.StringEqualsIgnoreCase(mTargetSequenceName, "<CurrentSequence>") &&
                !MiscUtil.StringEqualsIgnoreCase(mTargetSequenceName, "<Current Sequence>") && 
                !mSequenceFile.SequenceNameExists(mTargetSequenceName))
            {
                string message = mPropertyLoaderContext.GetErrorDescription("UNKNOWN_TARGET_SEQUENCE", mTargetSequenceName);
                throw new InvalidDataException(message);
            }
        }

        /// <summary>
        /// Gets the unique id of step based on uniqueIdLookupString.
        /// </summary>
        /// <param name="step">The step.</param>
        /// <param name="uniqueIdLookupString">The unique id lookup string.</param>
        /// <returns></returns>
        string GetUniqueIdOfStep(Step step, string uniqueIdLookupString)
        {
            // Three fixed expressions are recognized by their text and computed directly; any
            // other expression is evaluated.
            string stepUniqueId = null;
            if (MiscUtil.StringEqualsIgnoreCase(uniqueIdLookupString, "Step.Name"))
            {
                stepUniqueId = step.Name;
            }
            else if (MiscUtil.StringEqualsIgnoreCase(uniqueIdLookupString, "Step.TS.Id"))
            {
                stepUniqueId = step.UniqueStepId;
            }
            else if (MiscUtil.StringEqualsIgnoreCase(uniqueIdLookupString, "Step.Name + \"(\" + Step.TS.Id + \")\""))
            {
                // The result puts a space before the parenthesis; for example, a step named Init
                // with unique id X gives Init (X).
                stepUniqueId = step.Name + " (" + step.UniqueStepId + ")";
            }
            else
            {
                object objContext = "";
                // Any other expression is evaluated against an edit context built from the step.
                // An evaluation error propagates to the caller, which skips that step.
                PropertyObject stepPropVal = mPropertyLoaderContext.Engine.NewEditContext(step.AsPropertyObject(), Type.Missing, out objContext).AsPropertyObject();
                stepUniqueId = stepPropVal.EvaluateEx(uniqueIdLookupString, 0).GetValString(string.Empty, 0x000301F8);
            }

            return stepUniqueId;
        }

        /// <summary>
        /// Decides from the Precondition text whether a group is used. A literal True or False, in
        /// any letter case, is settled without evaluation.
        /// </summary>
        bool IsGroupEnabled(PropertyObject propertyLoaderGroupObject, int groupIndex)
        {
            bool isEnabled = false;
            string preconditionExpression = propertyLoaderGroupObject.GetValString("Precondition", 0);

            if (MiscUtil.StringEqualsIgnoreCase(preconditionExpression, "True"))
            {
                isEnabled = true;
            }
            else if (MiscUtil.StringEqualsIgnoreCase(preconditionExpression, "False"))
            {
                isEnabled = false;
            }
            else
            {
                string groupName = propertyLoaderGroupObject.GetValString("GroupName", 0);
                if (string.IsNullOrEmpty(groupName))
                {
                    // The replacement name is used both in the macro substitution and in the error
                    // message below.
                    groupName = "Default Group";
                }

                preconditionExpression = MiscUtil.StringReplaceIgnoreCase(preconditionExpression, "$(GroupName)", groupName);
                
                string groupId = propertyLoaderGroupObject.GetValString("GroupId", 0);
                preconditionExpression = MiscUtil.StringReplaceIgnoreCase(preconditionExpression, "$(GroupId)", groupId);
                // Macros are replaced as text before evaluation, with the index written in the
                // invariant culture. For example, $(GroupIndex) == 0 for the first group becomes 0
                // == 0, which is true.
                preconditionExpression = MiscUtil.StringReplaceIgnoreCase(preconditionExpression, "$(GroupIndex)", Convert.ToString(groupIndex, CultureInfo.InvariantCulture));

                try
                {
                    isEnabled = mPropertyLoaderContext.SequenceContext.AsPropertyObject().EvaluateEx(preconditionExpression, 0).GetValBoolean("", 0x000301F8);
                }
                catch (Exception ex)
                {
                    // Any evaluation error becomes an InvalidDataException naming the group, with
                    // the original message on a new line. Unlike step id failures, it is not
                    // swallowed, so it ends the whole run.
                    string errMsg = mPropertyLoaderContext.GetErrorDescription("GROUP_PRECONDITION_INVALID", groupName);
                    throw new InvalidDataException(errMsg + Environment.NewLine + ex.Message);
                }
            }

            return isEnabled;
        }
    }
}
