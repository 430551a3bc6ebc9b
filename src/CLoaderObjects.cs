/*
 * Holds the child loader objects of one owner, keyed by lower-cased lookup string, and resolves
 * lookup paths such as Arr[0].Field one segment at a time. Lookups and inserts split a path at its
 * first dot, move a trailing index bracket off a name, and then recurse into the matched child's
 * own CLoaderObjects with the rest. Insert creates any missing segment on the way. It binds the
 * segment to the matching subproperty of the owner's property object when one exists, and gives
 * new elements the structure of the parent's array element prototype. The segment [] resolves to
 * that prototype instead of a stored child.
 */
#nullable disable
using NationalInstruments.TestStand.Interop.API;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoader
{
    internal class CLoaderObjects : CLoaderBaseObject, LoaderObjects, IEnumerable<LoaderObject>
    {
        #region Class Constructors

        /// <summary>
        /// parentObject is the property object whose subproperties new children bind to. The owner
        /// becomes the parent of every child created here and lends its context and import items;
        /// it is dereferenced, so it can't be null.
        /// </summary>
        internal CLoaderObjects(PropertyObject parentObject, Category propertyLoaderObjectCategory, 
            CLoaderBaseObject propertyLoaderBaseObject)
            : base(propertyLoaderBaseObject, parentObject, propertyLoaderBaseObject.mPropertyLoaderContext,
                   propertyLoaderBaseObject.mImportPropertyItems)
        {
            this.mPropertyLoaderObjectCategory = propertyLoaderObjectCategory;
        }

        #endregion

        #region Member Variables

        /// <summary>
        /// The key is each item's lower-cased lookup string, so two children whose names differ
        /// only in case can't both be added. KeyedCollection also keeps insertion order for access
        /// by index.
        /// </summary>
        private KeyedCollection<string, CLoaderObject> mPropertyLoaderObjects = new LoaderObjectCollection();
        /// <summary>
        /// Category handed to every CLoaderObject this collection creates.
        /// </summary>
        private Category mPropertyLoaderObjectCategory;

        #endregion


        #region Implementation of LoaderObjects Interface

        #region Public Properties

        public int Count
        {
            get
            {
                return mPropertyLoaderObjects.Count;
            }
        }

        // Retrieve PropertyLoaderObject either using index value or a string.
        public LoaderObject this[object item]
        {
            get
            {
                LoaderObject retVal = null;

                // Only a boxed int takes the index path; other numeric types such as long fall
                // through to the ArgumentException. A string is always read as a lookup path,
                // never as an alias.
                if (item is int)
                {
                    retVal = GetItem(((int)item));
                }
                else if (item is string)
                {
                    retVal = GetItem(((string)item), true);
                }
                else
                {
                    throw new ArgumentException(mPropertyLoaderContext.GetErrorDescription("UNEXPECTED_TYPE_FOR_ARRAY_INDEX",
                                                "LoaderObject"));
                }
                return retVal;
            }
        }
        #endregion

        #region Public Methods

        public LoaderObject GetItemByLookup(string lookup)
        {
            return GetItem(lookup, true);
        }

        /// <summary>
        /// The alias search looks only at this level's direct children and does not follow dots.
        /// </summary>
        public LoaderObject GetItemByAlias(string alias)
        {
            return GetItem(alias, false);
        }

        // Inserts a PropertyLoaderObject. The property lookupString gets created implicitly.
        // Unlike the COM based implementation, we don't seem to require here that 
        // the lookupstring exist in the TS model.
        public LoaderObject Insert(string lookupString)
        {
            // errorIfExists is true here, so inserting a path that already resolves throws.
            // Internal callers pass false to get the existing object back.
            return Insert(lookupString, true);
        }

        // Clears all the PropertyLoaderObjects in this collection.
        public void Clear()
        {
            mPropertyLoaderObjects.Clear();
        }

        // Remove a particular PropertyLoaderObject at the specified index.
        public void Remove(int index)
        {
            // An empty collection reports EMPTY_COLLECTION rather than an index error. The index
            // error names Count - 1 as the highest valid index, for example 2 when there are three
            // items.
            if (mPropertyLoaderObjects.Count == 0)
            {
                throw new InvalidOperationException(mPropertyLoaderContext.GetErrorDescription("EMPTY_COLLECTION",
                                                    "PropertyLoaderObjects"));
            }

            if ((index < 0) || (index >= mPropertyLoaderObjects.Count))
            {
                throw new ArgumentException(mPropertyLoaderContext.GetErrorDescription("INVALID_INDEX",
                                                Convert.ToString(mPropertyLoaderObjects.Count - 1, CultureInfo.CurrentCulture)));
            }
            mPropertyLoaderObjects.RemoveAt(index);
        }

        // Returns an enumerator which can be used to iterate through this collection.
        public IEnumerator GetEnumerator()
        {
            return mPropertyLoaderObjects.GetEnumerator();
        }

        IEnumerator<LoaderObject> IEnumerable<LoaderObject>.GetEnumerator()
        {
            return mPropertyLoaderObjects.GetEnumerator();
        }

        public bool ExistsLookup(string lookup)
        {
            // GetItemInternal throws ArgumentNullException for a null or empty name, so the Exists
            // methods never return false for one.
            return Exists(lookup, true);
        }

        public bool ExistsAlias(string alias)
        {
            return Exists(alias, false);
        }
        #endregion

        #endregion

        #region Internal APIs

        /// <summary>
        /// Returns the object at the end of the path and creates each missing segment. With
        /// errorIfExists false, an object that already exists is returned unchanged.
        /// </summary>
        internal LoaderObject Insert(string lookupString, bool errorIfExists)
        {
            if (string.IsNullOrEmpty(lookupString))
            {
                throw new ArgumentNullException("lookupString", mPropertyLoaderContext.GetErrorDescription("EMPTY_PARAMETER", "lookupString"));
            }
            // The whole path is checked first, so a duplicate is caught before anything is
            // created.
            LoaderObject loaderObject = GetItemInternal(lookupString, true);
            if (loaderObject != null)
            {
                if (errorIfExists)
                {
                    throw new ArgumentException(mPropertyLoaderContext.GetErrorDescription("COLLECTION_ITEM_ALREADY_EXIST", "PropertyLoaderObject", lookupString));
                }
                return loaderObject;
            }
            // Implicitly create the lookup items.
            string searchName = lookupString;
            string remainingLookupPart = "";
            int indexOfDot = lookupString.IndexOf('.');
            if (indexOfDot != -1)
            {
                // So lookupString is grand.parent.name. searchName is set to grand, remainingPart is set to parent.name
                searchName = lookupString.Substring(0, indexOfDot);
                remainingLookupPart = lookupString.Substring(indexOfDot + 1);
            }
            // A bracket after a name moves the index into the remaining path. For Arr[2].x,
            // searchName becomes Arr and the rest becomes [2].x, which the child collection then
            // splits at its dot into [2] and x. A bracket at position 0 stays in the name, so
            // array elements are stored as children named like [2].
            int indexOfBracket = searchName.IndexOf('[');
            if (indexOfBracket != -1 && indexOfBracket != 0)
            {
                string temp = searchName;
                searchName = searchName.Substring(0, indexOfBracket);
                remainingLookupPart = temp.Substring(indexOfBracket) + "." + remainingLookupPart;
            }
            // A segment of [] resolves to the owner's array element prototype, so Insert("[].x")
            // adds x under that prototype instead of creating a child named [].
            CLoaderObject propertyLoaderObject = GetItemInternal(searchName, true) as CLoaderObject;
            LoaderObject retPropertyLoaderObject = propertyLoaderObject;
            // If propertyLoaderObject can't be found, create it implicitly
            if (propertyLoaderObject == null)
            {
                PropertyObject propertyObject = null;
                if (mPropertyObject != null)
                {
                    try
                    {
                        // A missing or unresolvable subproperty leaves propertyObject null; the
                        // loader object is still created.
                        propertyObject = mPropertyObject.GetPropertyObject(searchName, (int)PropertyOptions.PropOption_NoOptions);
                    }
                    catch
                    {
                        propertyObject = null;
                    }
                }
                CLoaderObject parentLoaderObject = (mParentPropertyLoaderBaseObject as CLoaderObject);
                // Cloning applies only at the top level, where the owner is not a CLoaderObject.
                // Nested objects keep the property object fetched from their parent's property.
                if (propertyObject != null && parentLoaderObject == null)
                {
                    // Don't modify actual model. It is possible that searchName and actual name of the property do not match.
                    propertyObject = propertyObject.Clone("", (int)(PropertyOptions.PropOption_RuntimeTypesOnly | PropertyOptions.PropOption_NoValue));
                }
                
                // A new child takes its parent's InArrayElementPrototype flag; a top-level child
                // starts with false.
                bool inArrayElementPrototype = false;
                if (parentLoaderObject != null)
                {
                    inArrayElementPrototype = parentLoaderObject.InArrayElementPrototype;
                }
                propertyLoaderObject = new CLoaderObject(searchName, propertyObject, mPropertyLoaderObjectCategory, mParentPropertyLoaderBaseObject, inArrayElementPrototype);
                // Add throws ArgumentException if the lower-cased key already exists; the lookup
                // just above has ruled that out for this segment.
                mPropertyLoaderObjects.Add(propertyLoaderObject);
                IntermediateStructureCreator.UpdateArraySizeIfNecessary(propertyLoaderObject, mPropertyLoaderContext, mImportPropertyItems);
                // Copy the array prototype to the new LoaderObject if parent array prototype isn't null
                if (parentLoaderObject != null)
                {
                    LoaderObject arrayElementPrototype = parentLoaderObject.ArrayElementPrototype;
                    // The prototype is copied only when it has children, so a new element such as
                    // [3] starts with the same sub-structure as the prototype.
                    if (arrayElementPrototype != null && arrayElementPrototype.LoaderObjects.Count != 0)
                    {
                        CopyPropertyLoaderObjects(arrayElementPrototype as CLoaderObject, propertyLoaderObject);
                    }
                }
            }
            // The remainder goes into the child's collection with the same errorIfExists. For A.B
            // with A present and B absent, A is reused and only B is created.
            if (!string.IsNullOrEmpty(remainingLookupPart))
            {
                retPropertyLoaderObject = (propertyLoaderObject.LoaderObjects as CLoaderObjects).Insert(remainingLookupPart, errorIfExists);
            }
            else
            {
                retPropertyLoaderObject = propertyLoaderObject;
            }
            return retPropertyLoaderObject;
        }

        // Remove the property with the specified lookupString or aliasName.
        internal void Remove(string lookupOrAliasName, bool isLookupString)
        {
            // GetItem throws InvalidDataException when nothing matches, and ArgumentNullException
            // for a null or empty name.
            LoaderObject propertyLoaderObject = GetItem(lookupOrAliasName, isLookupString);
            // A dotted or indexed lookup names an object of a child collection: it is removed from that collection.
            LoaderObject parentLoaderObject = propertyLoaderObject.Parent;
            CLoaderObjects loaderObjects = parentLoaderObject == null ? this : parentLoaderObject.LoaderObjects as CLoaderObjects;
            loaderObjects.mPropertyLoaderObjects.Remove(propertyLoaderObject as CLoaderObject);
        }
        #endregion

        #region Helper Class

        // The collections that contains property loader objects. This is a dictionary  where the key is the item's lookup string and the value
        // is the corresponding CLoaderObject instance. It is case-insensitive.
        private class LoaderObjectCollection : KeyedCollection<string, CLoaderObject>
        {
            protected override string GetKeyForItem(CLoaderObject item)
            {
                // This key must match the lower-casing in GetItemInternal, which uses the current
                // culture.
                return item.LookupStringLowerCase;
            }
        }
        #endregion

        #region Private APIs

        private LoaderObject GetItem(int index)
        {
            if (mPropertyLoaderObjects.Count == 0)
            {
                throw new InvalidOperationException(mPropertyLoaderContext.GetErrorDescription("EMPTY_COLLECTION",
                                                    "LoaderObjects"));
            }

            // The same bounds rules as Remove(int).
            if ((index < 0) || (index >= mPropertyLoaderObjects.Count))
            {
                throw new ArgumentException(mPropertyLoaderContext.GetErrorDescription("INVALID_INDEX",
                                                Convert.ToString(mPropertyLoaderObjects.Count - 1, CultureInfo.CurrentCulture)));
            }
            return mPropertyLoaderObjects[index];
        }

        private LoaderObject GetItem(string lookupOrAliasName, bool isLookupString)
        {
            LoaderObject retVal = GetItemInternal(lookupOrAliasName, isLookupString);
            if (retVal == null)
            {
                throw new InvalidDataException(mPropertyLoaderContext.GetErrorDescription("COLLECTION_ITEM_DOES_NOT_EXIST",
                                                "LoaderObject", lookupOrAliasName));
            }
            return retVal;
        }

        /// <summary>
        /// Returns null when a segment is not found at any level; only a null or empty name throws.
        /// Lookup strings are followed segment by segment, while aliases are matched against direct
        /// children only.
        /// </summary>
        private LoaderObject GetItemInternal(string lookupOrAliasName, bool isLookupString)
        {
            LoaderObject retVal = null;
            if (string.IsNullOrEmpty(lookupOrAliasName))
            {
                throw new ArgumentNullException("lookupOrAliasName", mPropertyLoaderContext.GetErrorDescription("EMPTY_PARAMETER", "lookupOrAliasName"));
            }
            if (isLookupString)
            {
                string searchName = lookupOrAliasName;
                string remainingLookupPart = "";
                int indexOfDot = lookupOrAliasName.IndexOf('.');
                if (indexOfDot != -1)
                {
                    searchName = lookupOrAliasName.Substring(0, indexOfDot);
                    remainingLookupPart = lookupOrAliasName.Substring(indexOfDot + 1);
                }
                int indexOfBracket = searchName.IndexOf('[');
                if (indexOfBracket != -1 && indexOfBracket != 0)
                {
                    remainingLookupPart = searchName.Substring(indexOfBracket) + "." + remainingLookupPart;
                    searchName = searchName.Substring(0, indexOfBracket);
                }
                // The segment [] stands for the array element prototype of the owning
                // CLoaderObject, so this branch needs the owner to be a CLoaderObject.
                if (!MiscUtil.StringEqualsIgnoreCase("[]", searchName))
                {
                    int count = mPropertyLoaderObjects.Count;
                    string key = searchName.ToLower(CultureInfo.CurrentCulture);
                    if (mPropertyLoaderObjects.Contains(key))
                    {
                        retVal = mPropertyLoaderObjects[key];
                        if (!string.IsNullOrEmpty(remainingLookupPart))
                        {
                            retVal = (retVal.LoaderObjects as CLoaderObjects).GetItemInternal(remainingLookupPart, true);
                        }
                    }
                    // An element of a numeric array may be referenced by its name, e.g. ["name"].
                    if (retVal == null && indexOfBracket == 0
                        && searchName.StartsWith("[\"", StringComparison.OrdinalIgnoreCase)
                        && searchName.EndsWith("\"]", StringComparison.OrdinalIgnoreCase)
                        && mPropertyObject != null
                        && mPropertyObject.Type.ValueType == PropertyValueTypes.PropValType_Array
                        && mPropertyObject.Type.ElementType.ValueType == PropertyValueTypes.PropValType_Number)
                    {
                        // This fallback for a quoted index runs only when the key lookup failed
                        // and the owner's property is an array of numbers. For ["Gain"] (length
                        // 8), the name is Substring(2, 4) = Gain, which is compared, ignoring
                        // case, with each child's property name.
                        string elementName = searchName.Substring(2, searchName.Length - 4);
                        if (!string.IsNullOrEmpty(elementName))
                        {
                            for (int i = 0; i < count; i++)
                            {
                                LoaderObject loaderObject = mPropertyLoaderObjects[i];
                                if (MiscUtil.StringEqualsIgnoreCase(loaderObject.PropertyObject.Name, elementName))
                                {
                                    if (string.IsNullOrEmpty(remainingLookupPart))
                                    {
                                        retVal = loaderObject;
                                        break;
                                    }
                                    retVal = (loaderObject.LoaderObjects as CLoaderObjects).GetItemInternal(remainingLookupPart, true);
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    LoaderObject arrayElementPrototype = (mParentPropertyLoaderBaseObject as CLoaderObject).ArrayElementPrototype;
                    if (string.IsNullOrEmpty(remainingLookupPart))
                    {
                        retVal = arrayElementPrototype;
                    }
                    else
                    {
                        retVal = (arrayElementPrototype.LoaderObjects as CLoaderObjects).GetItemInternal(remainingLookupPart, true);
                    }
                }
            }
            else
            {
                // A linear scan: the first child whose alias matches, ignoring case, wins.
                int count = mPropertyLoaderObjects.Count;
                for (int i = 0; i < count; i++)
                {
                    LoaderObject loaderObject = mPropertyLoaderObjects[i];
                    string aliasName = loaderObject.AliasName;
                    if (MiscUtil.StringEqualsIgnoreCase(aliasName, lookupOrAliasName))
                    {
                        retVal = loaderObject;
                        break;
                    }
                }
            }
            return retVal;
        }

        private bool Exists(string lookupOrAliasName, bool isLookupString)
        {
            bool retVal = false;
            if (GetItemInternal(lookupOrAliasName, isLookupString) != null)
            {
                retVal = true;
            }
            return retVal;
        }

        // Recursively copy (without values) the property loader objects and their array elements that contain no loader objects.
        private void CopyPropertyLoaderObjects(CLoaderObject source, CLoaderObject destination)
        {
            // Copy the array prototype to the new PropertyLoaderObject if array prototype of source contains more property loader objects
            // or has an array prototype (therefore it has a non empty array prototype)
            if (source.ArrayElementPrototype != null && source.ArrayElementPrototype.LoaderObjects.Count != 0)
            {
                // The source's prototype goes to the destination's setter only when that prototype
                // has children.
                destination.ArrayElementPrototype = source.ArrayElementPrototype;
            }
            int subCount = source.LoaderObjects.Count;
            for (int j = 0; j < subCount; j++)
            {
                LoaderObject item = source.LoaderObjects[j];
                // errorIfExists false lets the copy merge into children the destination already
                // has instead of throwing. Each inserted child is then filled recursively.
                LoaderObject subDestination = (destination.LoaderObjects as CLoaderObjects).Insert(item.LookupString, false);
                CopyPropertyLoaderObjects(item as CLoaderObject, subDestination as CLoaderObject);
            }
        }
        #endregion
    }
}
