/*
 * Writes committed loader values into TestStand property objects. Update walks every loader group:
 * it first imports station globals, file globals and sequence file attributes, then each
 * sequence's locals, parameters, steps and attributes. A sequence is written into its edit-time
 * sequence when the import runs as a tool or the sequence is in the current call chain. When the
 * import is not running as a tool, the sequence is also written into the execution's sequence
 * default values. Writes that land on station globals with a parent, or on objects located under
 * the sequence file's Data, are wrapped in undo edits, and the resulting items are pushed onto one
 * of two undo stacks that callers read afterwards. UpdatePropertyObject does the recursive value
 * copy, with type checks and the configured action for properties missing from the destination.
 */
using System;
using System.Linq;
using TSAPI = NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// SequenceFileUpdater class used to update seq file with all the commited data
    /// </summary>
    internal class SequenceFileUpdater
    {
        #region private members

        /// <summary>
        /// Supplies the engine, execution, options, error texts and the sequence context that every
        /// import step reads.
        /// </summary>
        private CPropertyLoaderContext mPropertyLoaderContext;
        /// <summary>
        /// Loader tree for one sequence file. Its SequenceFile is both the edit-time target and the
        /// reference point for locations.
        /// </summary>
        private CSequenceFileLoader mSequenceFilePropertyLoaderObjects;
        /// <summary>
        /// Assigned anew in each iteration of Update and read by
        /// ImportGlobalsAndSequenceFileAttributes, so it must be set before that call.
        /// </summary>
        private CPropertyLoaderGroup mCurrentPropertyLoaderObjectGroup;
        /// <summary>
        /// Snapshot of the call chain at construction, used to decide whether a sequence is
        /// currently running.
        /// </summary>
        private ExecutionHierarchyHelper mExecutionHierarchyHelper;
        /// <summary>
        /// Receives undo items only for edits made to station globals.
        /// </summary>
        private TSAPI.UndoStack mStationGlobalsUndoStack;
        /// <summary>
        /// Receives undo items for every other tracked edit: file globals, sequence file
        /// attributes, locals, parameters, steps and sequence attributes.
        /// </summary>
        private TSAPI.UndoStack mSequenceFileEditTimeUndoStack;

        #endregion

        #region public member functions

        /// <summary>
        /// Builds the hierarchy snapshot and both undo stacks, so each updater instance has its own
        /// stacks.
        /// </summary>
        internal SequenceFileUpdater(CPropertyLoaderContext propertyLoaderContext, CSequenceFileLoader sequenceFilePropertyLoaderObjects)
        {
            mPropertyLoaderContext = propertyLoaderContext;
            mSequenceFilePropertyLoaderObjects = sequenceFilePropertyLoaderObjects;
            mExecutionHierarchyHelper = new ExecutionHierarchyHelper(mPropertyLoaderContext.SequenceContext);
            mStationGlobalsUndoStack = mPropertyLoaderContext.Engine.NewUndoStack();
            mSequenceFileEditTimeUndoStack = mPropertyLoaderContext.Engine.NewUndoStack();
        }

        /// <summary>
        /// For each group, globals and file attributes are imported before that group's sequences,
        /// in list order.
        /// </summary>
        internal void Update()
        {
            int propertyLoaderGroupCount = mSequenceFilePropertyLoaderObjects.PropertyLoaderGroups.Count;
            for (int propertyLoaderGroupIndex = 0; propertyLoaderGroupIndex < propertyLoaderGroupCount; propertyLoaderGroupIndex++)
            {
                // The group is cast with as, so the imports rely on the entries being
                // CPropertyLoaderGroup.
                mCurrentPropertyLoaderObjectGroup = mSequenceFilePropertyLoaderObjects.PropertyLoaderGroups[propertyLoaderGroupIndex] as CPropertyLoaderGroup;

                //import file gloabls, station globals and seq file attributes
                ImportGlobalsAndSequenceFileAttributes();

                SequenceLoaders sequenceLoaders = mCurrentPropertyLoaderObjectGroup.SequenceLoaders;

                int sequenceLoaderCount = sequenceLoaders.Count;
                for (int sequenceLoaderIndex = 0; sequenceLoaderIndex < sequenceLoaderCount; sequenceLoaderIndex++)
                {
                    CSequenceLoader sequencePropertyLoaderObjects = sequenceLoaders[sequenceLoaderIndex] as CSequenceLoader;

                    ImportSequence(sequencePropertyLoaderObjects);
                }
            }
        }

        /// <summary>
        /// Exposed so a caller can undo or inspect the station global changes after Update.
        /// </summary>
        internal TSAPI.UndoStack StationGlobalsUndoStack
        {
            get
            {
                return mStationGlobalsUndoStack;
            }
        }

        /// <summary>
        /// Exposed for the edits recorded against the sequence file.
        /// </summary>
        internal TSAPI.UndoStack SequenceFileUndoStack
        {
            get
            {
                return mSequenceFileEditTimeUndoStack;
            }
        }

        #endregion

        #region private member functions

        /// <summary>
        /// PropertyObjectForUndo is only compared with the station globals object to choose the
        /// globals path. The undo edit itself is begun on the destination or fallback object.
        /// </summary>
        private class UndoStackContext
        {
            internal readonly TSAPI.PropertyObject PropertyObjectForUndo;
            internal readonly TSAPI.UndoStack UndoStack;

            internal UndoStackContext(TSAPI.PropertyObject objectForUndo, TSAPI.UndoStack undoStack)
            {
                PropertyObjectForUndo = objectForUndo;
                UndoStack = undoStack;
            }
        }

        /// <summary>
        /// Picks the destination sequences for one sequence loader. Either branch, or both, may
        /// run.
        /// </summary>
        private void ImportSequence(CSequenceLoader sequencePropertyLoaderObjects)
        {
            string sequenceName = sequencePropertyLoaderObjects.Sequence.Name;

            // Tool mode always writes to the loader's own sequence. Otherwise that sequence is
            // written only if the call chain contains the same file path and sequence name.
            if (mPropertyLoaderContext.IsUsingTool ||
                mExecutionHierarchyHelper.Exists(mSequenceFilePropertyLoaderObjects.SequenceFile.Path, sequenceName))
            {
                //import into source seqfile
                ImportSequence(sequencePropertyLoaderObjects, sequencePropertyLoaderObjects.Sequence);
            }

            //if using template, import into seq file
            if (!mPropertyLoaderContext.IsUsingTool)
            {
                // Run scope is the default. When ImportToRelatedExecutions is set, the scope
                // widens to the root sequence call chain.
                TSAPI.SequenceDefaultValueScopes sequenceDefaultValueScope = TSAPI.SequenceDefaultValueScopes.ScopeRun;
                if ((mPropertyLoaderContext.Options as ImportOptions).ImportToRelatedExecutions)
                {
                    sequenceDefaultValueScope = TSAPI.SequenceDefaultValueScopes.ScopeRootSequenceCallChain;
                }
                // Looks up the sequence by name in the loader's sequence file to serve as the
                // template for default values.
                TSAPI.Sequence sequence = mSequenceFilePropertyLoaderObjects.SequenceFile.GetSequenceByName(sequencePropertyLoaderObjects.Sequence.Name);
                // Reuses the default-value sequence already stored for this scope. When none
                // exists, it creates one from the sequence.
                TSAPI.Sequence sequenceDefaultValues = mPropertyLoaderContext.Execution.GetSequenceDefaultValues(sequence, sequenceDefaultValueScope);
                if (sequenceDefaultValues == null)
                {
                    sequenceDefaultValues = mPropertyLoaderContext.Execution.NewSequenceDefaultValues(sequence);
                }

                // The values are written first and then stored back under the same scope, so the
                // execution sees the updated copy.
                ImportSequence(sequencePropertyLoaderObjects, sequenceDefaultValues);
                mPropertyLoaderContext.Execution.SetSequenceDefaultValues(sequenceDefaultValues, sequenceDefaultValueScope);
            }
        }

        /// <summary>
        /// Values go into the given sequence. The same-named sequence in the loader's sequence file
        /// supplies the objects paired with the undo stack. The order is locals, parameters, steps,
        /// then sequence attributes.
        /// </summary>
        private void ImportSequence(CSequenceLoader sequencePropertyLoaderObjects, TSAPI.Sequence sequence)
        {
            LoaderObjects localLoaders = sequencePropertyLoaderObjects.LocalLoaders;
            LoaderObjects paramLoaders = sequencePropertyLoaderObjects.ParameterLoaders;

            // This is the edit-time sequence, even when the target is a default-value copy.
            TSAPI.Sequence source = mSequenceFilePropertyLoaderObjects.SequenceFile.GetSequenceByName(sequencePropertyLoaderObjects.Sequence.Name);

            var locals = new UndoStackContext(source.Locals, mSequenceFileEditTimeUndoStack);
            ImportPropertyLoaderObjects(localLoaders, sequence.Locals, locals);

            var parameters = new UndoStackContext(source.Parameters, mSequenceFileEditTimeUndoStack);
            ImportPropertyLoaderObjects(paramLoaders, sequence.Parameters, parameters);

            //now import steps
            StepLoaders stepLoaders = sequencePropertyLoaderObjects.StepLoaders;

            int stepLoaderCount = stepLoaders.Count;
            for (int stepLoaderIndex = 0; stepLoaderIndex < stepLoaderCount; stepLoaderIndex++)
            {
                CStepLoader stepLoader = stepLoaders[stepLoaderIndex] as CStepLoader;
                string uniqueId = stepLoader.Step.UniqueStepId;

                // A step is located by its unique id in both the target and the source sequence,
                // so a loader step must exist in both.
                TSAPI.Step step = sequence.GetStepByUniqueId(uniqueId);
                LoaderObjects stepLoaderObjects = stepLoader.LoaderObjects;
                TSAPI.Step source_step = source.GetStepByUniqueId(uniqueId);
                var step_undo = new UndoStackContext(source_step.AsPropertyObject(), mSequenceFileEditTimeUndoStack);
                ImportPropertyLoaderObjects(stepLoaderObjects, step.AsPropertyObject(), step_undo);
            }

            var seqFileAttributes = new UndoStackContext(source.AsPropertyObject().Attributes, mSequenceFileEditTimeUndoStack);
            LoaderObjects sequenceAttributeLoaders = sequencePropertyLoaderObjects.AttributeLoaders;
            ImportPropertyLoaderObjects(sequenceAttributeLoaders, sequence.AsPropertyObject().Attributes, seqFileAttributes);
        }

        /// <summary>
        /// Station globals use the station undo stack. File globals and the attributes of the
        /// file's Data property use the sequence file stack.
        /// </summary>
        private void ImportGlobalsAndSequenceFileAttributes()
        {
            //import function station globals
            var stationGlobals = new UndoStackContext(mPropertyLoaderContext.SequenceContext.StationGlobals, mStationGlobalsUndoStack);
            LoaderObjects stationGlobalLoaders = mCurrentPropertyLoaderObjectGroup.StationGlobalLoaders;
            ImportPropertyLoaderObjects(stationGlobalLoaders, mPropertyLoaderContext.SequenceContext.StationGlobals, stationGlobals);

            //import files globals
            var fileGlobals = new UndoStackContext(mSequenceFilePropertyLoaderObjects.SequenceFile.FileGlobalsDefaultValues, mSequenceFileEditTimeUndoStack);
            LoaderObjects fileGlobalLoaders = mCurrentPropertyLoaderObjectGroup.FileGlobalLoaders;
            // When the file is executing in the call chain, its run-time FileGlobals are written.
            // Otherwise the file's FileGlobalsDefaultValues are written.
            TSAPI.PropertyObject currentFileGlobals = mPropertyLoaderContext.ExecutionHierarchyHelper.GetFileGlobals(mSequenceFilePropertyLoaderObjects.SequenceFile.Path);
            if (currentFileGlobals == null)
            {
                currentFileGlobals = mSequenceFilePropertyLoaderObjects.SequenceFile.FileGlobalsDefaultValues;
            }
            ImportPropertyLoaderObjects(fileGlobalLoaders, currentFileGlobals, fileGlobals);

            //import seq file attributes
            TSAPI.PropertyObject seqFileAttributes = mSequenceFilePropertyLoaderObjects.SequenceFile.AsPropertyObject().GetPropertyObject("Data", 0).Attributes;
            // The attributes object is both the write target and the object paired with the undo
            // stack.
            var fileAttribs = new UndoStackContext(seqFileAttributes, mSequenceFileEditTimeUndoStack);
            LoaderObjects fileAttribLoaders = mCurrentPropertyLoaderObjectGroup.SequenceFileAttributeLoaders;
            ImportPropertyLoaderObjects(fileAttribLoaders, seqFileAttributes, fileAttribs);
        }

        /// <summary>
        /// Handles each loader that has a committed PropertyObject. Loaders without one are
        /// skipped, so uncommitted UI edits are never written.
        /// </summary>
        private void ImportPropertyLoaderObjects(LoaderObjects propertyLoaderObjects, TSAPI.PropertyObject parentObject, UndoStackContext undoStackContext)
        {
            int propertyLoaderObjectCount = propertyLoaderObjects.Count;
            var cLoaderObjects = propertyLoaderObjects as CLoaderObjects;

            // The comparison uses == on interface references, so it holds only for the context's
            // own StationGlobals object.
            bool isStationGlobals = (undoStackContext.PropertyObjectForUndo == mPropertyLoaderContext.SequenceContext.StationGlobals);

            for (int propertyLoaderObjectIndex = 0; propertyLoaderObjectIndex < propertyLoaderObjectCount; propertyLoaderObjectIndex++)
            {
                LoaderObject propertyLoaderObject = propertyLoaderObjects[propertyLoaderObjectIndex];

                // Only process PropertyLoaderObjects that have been commited
                // so that any inplace editing in the UI does not get propogated to the sequence file
                TSAPI.PropertyObject sourceObject = propertyLoaderObject.PropertyObject;

                if (sourceObject != null)
                {
                    TSAPI.PropertyObject destinationObject = null;
                    try
                    {
                        // A lookup that throws is treated the same as a missing property. The
                        // recursive update then applies the missing-property action.
                        destinationObject = parentObject.GetPropertyObject(propertyLoaderObject.LookupString, 0);
                    }
                    catch
                    {
                        destinationObject = null;
                    }

                    TSAPI.PropertyObject destinationLocatorObject = destinationObject;
                    if (destinationLocatorObject == null)
                    {
                        // With no destination, the collection's own object stands in so that a
                        // location can still be computed and the undo edit has an object to begin
                        // on.
                        destinationLocatorObject = cLoaderObjects.mPropertyObject;
                    }
                    // The location is computed relative to the sequence file. Objects stored in
                    // that file yield a path that starts with Data.
                    string propObjLocation = destinationLocatorObject.GetLocation(mSequenceFilePropertyLoaderObjects.SequenceFile.AsPropertyObject());

                    // The undo-tracked branch is used for station globals that have a parent, or
                    // for anything inside the sequence file's Data. Run-time targets outside the
                    // file, such as execution file globals, go to the plain write below.
                    if ((isStationGlobals && mPropertyLoaderContext.SequenceContext.StationGlobals.Parent != null) ||
                        propObjLocation.StartsWith("Data.", StringComparison.OrdinalIgnoreCase))
                    {
                        TSAPI.UndoItemCreator undoItemCreator = null;
                        if (isStationGlobals)
                        {
                            // Station global edits are attributed to the engine's globals file.
                            // All other tracked edits are attributed to the sequence file.
                            undoItemCreator = mPropertyLoaderContext.Engine.NewUndoItemCreator(
                                TSAPI.EditKinds.EditKindOperationState,
                                mPropertyLoaderContext.Engine.GlobalsFile,
                                "");
                        }
                        else
                        {
                            undoItemCreator = mPropertyLoaderContext.Engine.NewUndoItemCreator(
                                TSAPI.EditKinds.EditKindOperationState,
                                mSequenceFilePropertyLoaderObjects.SequenceFile.AsPropertyObjectFile(),
                                "");
                        }
                        // The edit is bracketed, and EndEdit runs in finally so the edit is closed
                        // even when the update throws. The exception still propagates to the
                        // caller.
                        undoItemCreator.BeginEditEx(destinationLocatorObject, "");
                        try
                        {
                            UpdatePropertyObject(propertyLoaderObject, destinationObject, parentObject);
                        }
                        finally
                        {
                            undoItemCreator.EndEdit();
                        }

                        // Only an edit that changed something marks the matching file as modified
                        // and produces an undo item, which goes onto the stack paired with this
                        // target.
                        if (undoItemCreator.HaveEditsBeenMade)
                        {
                            if (!isStationGlobals)
                            {
                                mSequenceFilePropertyLoaderObjects.SequenceFile.IncChangeCount();
                            }
                            else
                            {
                                mPropertyLoaderContext.Engine.GlobalsFile.IncChangeCount();
                            }

                            TSAPI.IUndoItem undoItem = undoItemCreator.CreateAndPostUndoItem(
                                1,
                                TSAPI.ApplicationSites.ApplicationSiteNone,
                                Type.Missing);

                            undoStackContext.UndoStack.Push(undoItem);
                        }
                    }
                    else
                    {
                        // Writes to these targets leave no undo item and do not bump any change
                        // count.
                        UpdatePropertyObject(propertyLoaderObject, destinationObject, parentObject);
                    }
                }
            }
        }

        /// <summary>
        /// Copies one loader's value, flags and children onto the destination. It recurses through
        /// children, array elements and array attributes. A null source ends the call with no
        /// effect.
        /// </summary>
        private void UpdatePropertyObject(LoaderObject sourcePropertyLoaderObject, TSAPI.PropertyObject destinationObject,
            TSAPI.PropertyObject destinationParentObject)
        {

            TSAPI.PropertyObject sourceObject = sourcePropertyLoaderObject.PropertyObject;
            if (sourceObject == null)
            {
                return;
            }

            // Cleared by the array branches, which handle their children themselves, so the
            // generic child loop below does not run a second time.
            bool recurseLoaderObjects = true;
            // See if we need to create destination object
            if (destinationObject != null)
            {
                // Validate that both the sourceObject and the destinationObject are the same type.
                if (sourceObject.Type.ValueType != destinationObject.Type.ValueType
                    || (sourceObject.Type.ValueType == TSAPI.PropertyValueTypes.PropValType_Array
                        && sourceObject.Type.ElementType.ValueType != destinationObject.Type.ElementType.ValueType))
                {
                    // Throws on a differing value type, or on arrays whose element types differ. A
                    // number array loaded into a string array therefore fails here.
                    string lookupString = (sourcePropertyLoaderObject as CLoaderObject).CompleteLookupWithLocation;
                    string strErrorMsg = mPropertyLoaderContext.GetErrorDescription("TYPE_MISMATCH",
                        lookupString,
                        sourceObject.Type.ValueType.ToString(),
                        destinationObject.Type.ValueType.ToString());
                    throw new InvalidOperationException(strErrorMsg);
                }
            }
            else
            {
                // See if we need to create the object.
                PropertyNotPresentInDestination action = (mPropertyLoaderContext.Options as ImportOptions).PropertyNotPresentInDestinationAction;

                // Create clones the source and inserts it under the lookup path minus its last
                // segment. For example, Parent.Child gives Parent, and a lookup without a dot
                // gives the empty string. The insert happens before the children are processed so
                // they can find their parent.
                if (action == PropertyNotPresentInDestination.Create)
                {
                    string subPropertyName = "";
                    int pos = sourcePropertyLoaderObject.LookupString.LastIndexOf('.');
                    if (pos != -1)
                    {
                        subPropertyName = sourcePropertyLoaderObject.LookupString.Substring(0, pos);
                    }
                    // Create empty and insert before so that children can be created
                    destinationObject = sourceObject.Clone("", 0);
                    destinationParentObject.InsertSubProperty(subPropertyName,
                        (int)TSAPI.PropertyOptions.PropOption_InsertIfMissing,
                        0, destinationObject);
                }
                else if (action == PropertyNotPresentInDestination.Error)
                {
                    // Error stops the whole import with an exception naming the full lookup.
                    string lookupString = (sourcePropertyLoaderObject as CLoaderObject).CompleteLookupWithLocation;
                    string errmsg = mPropertyLoaderContext.GetErrorDescription("UNABLE_TO_CREATE_PROP_OBJ", lookupString);
                    throw new InvalidOperationException(errmsg);
                }
                else if (action == PropertyNotPresentInDestination.Skip)
                {
                    // Return now since processing would recurse into children with
                    // null destination object and fail.
                    return;
                }
            }

            switch (sourceObject.Type.ValueType)
            {
                case TSAPI.PropertyValueTypes.PropValType_Number:
                    {
                        // A number whose parent exists and is not an array may take the source's
                        // representation. An array element or a parentless number must already
                        // match, or the import fails.
                        if (destinationObject.Parent != null &&
                            destinationObject.Parent.Type.ValueType != TSAPI.PropertyValueTypes.PropValType_Array)
                        {
                            destinationObject.Type.Representation = sourceObject.Type.Representation;
                        }
                        else if (destinationObject.Type.Representation != sourceObject.Type.Representation)
                        {
                            string lookupString = (sourcePropertyLoaderObject as CLoaderObject).CompleteLookupWithLocation;
                            string strErrorMsg = mPropertyLoaderContext.GetErrorDescription("UNABLE_TO_MODIFY_NUM_REP", lookupString);
                            throw new InvalidOperationException(strErrorMsg);
                        }
                        // The getter and setter match the representation. A representation not
                        // listed here has no value copied, but its flags and children are still
                        // processed.
                        switch (sourceObject.Type.Representation)
                        {
                            case TSAPI.PropertyRepresentations.PropRep_Double:
                            case TSAPI.PropertyRepresentations.PropRep_Single:
#pragma warning disable CA1806 // Do not ignore method results
                                destinationObject.SetValNumber("", TSAPI.PropertySearchOptions.PropOption_NoOptions,
                                    sourceObject.GetValNumber("", TSAPI.PropertySearchOptions.PropOption_NoOptions));
#pragma warning restore CA1806 // Do not ignore method results
                                break;
                            case TSAPI.PropertyRepresentations.PropRep_Int64:
                                destinationObject.SetValInteger64("", TSAPI.PropertySearchOptions.PropOption_NoOptions,
                                    sourceObject.GetValInteger64("", TSAPI.PropertySearchOptions.PropOption_NoOptions));
                                break;
                            case TSAPI.PropertyRepresentations.PropRep_UInteger64:
                                destinationObject.SetValUnsignedInteger64("", TSAPI.PropertySearchOptions.PropOption_NoOptions,
                                    sourceObject.GetValUnsignedInteger64("", TSAPI.PropertySearchOptions.PropOption_NoOptions));
                                break;
                        }
                    }
                    break;
                case TSAPI.PropertyValueTypes.PropValType_String:
                    {
                        destinationObject.SetValString("", TSAPI.PropertySearchOptions.PropOption_NoOptions,
                            sourceObject.GetValString("", TSAPI.PropertySearchOptions.PropOption_NoOptions));
                    }
                    break;
                case TSAPI.PropertyValueTypes.PropValType_Boolean:
                    {
                        destinationObject.SetValBoolean("", TSAPI.PropertySearchOptions.PropOption_NoOptions,
                            sourceObject.GetValBoolean("", TSAPI.PropertySearchOptions.PropOption_NoOptions));
                    }
                    break;
                case TSAPI.PropertyValueTypes.PropValType_Enum:
                    {
                        // An enum is copied by its string form when one is available. Otherwise
                        // its numeric value is copied using the destination's representation.
                        string enumValue = sourceObject.GetValString("", 192);
                        if (!string.IsNullOrEmpty(enumValue))
                        {
                            destinationObject.SetValString("",
                                197112,
                                enumValue);
                        }
                        else
                        {
                            switch (destinationObject.Type.Representation)
                            {
                                case TSAPI.PropertyRepresentations.PropRep_Int64:
#pragma warning disable CA1806 // Do not ignore method results
                                    destinationObject.SetValInteger64("", 24,
                                        sourceObject.GetValInteger64("", 192));
#pragma warning restore CA1806 // Do not ignore method results
                                    break;

                                case TSAPI.PropertyRepresentations.PropRep_UInteger64:
#pragma warning disable CA1806 // Do not ignore method results
                                    destinationObject.SetValUnsignedInteger64("", 24,
                                        sourceObject.GetValUnsignedInteger64("", 192));
#pragma warning restore CA1806 // Do not ignore method results
                                    break;
                                default:
#pragma warning disable CA1806 // Do not ignore method results
                                    destinationObject.SetValNumber("", 24,
                                        sourceObject.GetValNumber("", 192));
#pragma warning restore CA1806 // Do not ignore method results
                                    break;
                            }
                        }
                    }
                    break;
                case TSAPI.PropertyValueTypes.PropValType_Array:
                    {
                        // For container elements, the bounds are copied first so the destination
                        // has the same shape. Each element loader is then matched by its lookup.
                        if (destinationObject.Type.ElementType.ValueType == TSAPI.PropertyValueTypes.PropValType_Container)
                        {
                            destinationObject.Type.ArrayDimensions.SetBoundsByStrings(sourceObject.Type.ArrayDimensions.LowerBoundsString,
                                sourceObject.Type.ArrayDimensions.UpperBoundsString);
                            // Counts the destination slots used by elements that have no usable
                            // lookup.
                            int destinationElementIndex = 0;
                            for (int sourceElementIndex = 0, total = sourcePropertyLoaderObject.LoaderObjects.Count; sourceElementIndex < total; sourceElementIndex++)
                            {
                                var element = sourcePropertyLoaderObject.LoaderObjects[sourceElementIndex];
                                TSAPI.PropertyObject elementDestination = null;
                                if (destinationObject.Exists(element.LookupString, TSAPI.PropertySearchOptions.PropOption_NoOptions))
                                {
                                    elementDestination = destinationObject.GetPropertyObject(element.LookupString, TSAPI.PropertySearchOptions.PropOption_NoOptions);
                                }
                                else if (element.LookupString.StartsWith("[\"", StringComparison.OrdinalIgnoreCase) &&
                                    destinationElementIndex < destinationObject.GetNumElements())
                                { // Mixed array with values withou offsets
                                    elementDestination = destinationObject.GetPropertyObjectByOffset(destinationElementIndex, TSAPI.PropertySearchOptions.PropOption_NoOptions);
                                    destinationElementIndex++;
                                }

                                UpdatePropertyObject(element, elementDestination, destinationObject);
                            }
                            // The elements were already updated above, so the generic child loop
                            // is skipped.
                            recurseLoaderObjects = false;
                        }
                        else if (destinationObject.Type.ElementType.ValueType == TSAPI.PropertyValueTypes.PropValType_Number
                            || destinationObject.Type.ElementType.ValueType == TSAPI.PropertyValueTypes.PropValType_String
                            || destinationObject.Type.ElementType.ValueType == TSAPI.PropertyValueTypes.PropValType_Boolean
                            || destinationObject.Type.ElementType.ValueType == TSAPI.PropertyValueTypes.PropValType_Enum)
                        {
                            // Simple element arrays are copied whole as a variant. Afterwards,
                            // only an Attributes child loader is applied, and other child loaders
                            // are ignored.
                            destinationObject.SetValVariant("", TSAPI.PropertySearchOptions.PropOption_NoOptions, sourceObject.GetValVariant("", TSAPI.PropertySearchOptions.PropOption_NoOptions));
                            if (sourceObject.HasAttributes)
                            {
                                if (sourcePropertyLoaderObject.LoaderObjects.ExistsLookup("Attributes"))
                                {
                                    var attribLoader = sourcePropertyLoaderObject.LoaderObjects["Attributes"];
                                    var attribDestination = destinationObject.Attributes;
                                    UpdatePropertyObject(attribLoader, attribDestination, destinationObject);
                                }
                            }
                            recurseLoaderObjects = false;
                        }
                        else
                        {
                            // Arrays of any other element type stop the import with
                            // UNSUPPORTED_ARRAY.
                            string lookupString = (sourcePropertyLoaderObject as CLoaderObject).CompleteLookupWithLocation;
                            string errmsg = mPropertyLoaderContext.GetErrorDescription("UNSUPPORTED_ARRAY",
                                destinationObject.Type.ElementType.ValueType.ToString(), lookupString);
                            throw new InvalidOperationException(errmsg);
                        }
                    }
                    break;
                case TSAPI.PropertyValueTypes.PropValType_Reference:
                    {
                        // Object references cannot be imported and always raise
                        // UNSUPPORTED_OBJ_REF.
                        string lookupString = (sourcePropertyLoaderObject as CLoaderObject).CompleteLookupWithLocation;
                        string errmsg = mPropertyLoaderContext.GetErrorDescription("UNSUPPORTED_OBJ_REF", lookupString);
                        throw new InvalidOperationException(errmsg);
                    }
                // Other value types, such as containers, get no value copy here. Their content
                // arrives through the child loop below.
                default:
                    break;

            }

            // Flags are copied for every type that reaches this point, after the value.
            destinationObject.SetFlags("", TSAPI.PropertySearchOptions.PropOption_NoOptions, sourceObject.GetFlags("", TSAPI.PropertySearchOptions.PropOption_NoOptions));

            // Update each child source property loader object
            if (recurseLoaderObjects)
            {
                // Each child is looked up by its own lookup string. A failed or throwing lookup
                // passes null, so the child goes through the create, error or skip handling.
                for (int propertyLoaderObjectIndex = 0, total = sourcePropertyLoaderObject.LoaderObjects.Count; propertyLoaderObjectIndex < total; propertyLoaderObjectIndex++)
                {
                    var childSourcePropertyLoaderObject = sourcePropertyLoaderObject.LoaderObjects[propertyLoaderObjectIndex];
                    TSAPI.PropertyObject childDestinationObject = null;
                    try
                    {
                        childDestinationObject = destinationObject.GetPropertyObject(childSourcePropertyLoaderObject.LookupString, TSAPI.PropertySearchOptions.PropOption_NoOptions);
                    }
                    catch
                    {
                        childDestinationObject = null;
                    }

                    UpdatePropertyObject(childSourcePropertyLoaderObject, childDestinationObject, destinationObject);
                }
            }
        }

        #endregion
    }
}
