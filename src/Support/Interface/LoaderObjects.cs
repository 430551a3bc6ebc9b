/*
 * COM-visible dual collection of LoaderObject entries, enumerable and indexed by an object key,
 * with lookups and existence checks by lookup string or alias. Unlike AliasNames.Insert, Insert
 * here takes only a lookup string and returns the new LoaderObject.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections;

namespace NationalInstruments.TestStand.PropertyLoader
{
    [Guid("7B148C71-44A2-4B33-9F52-3207FDCCAF80")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface  LoaderObjects  : IEnumerable<LoaderObject>, IEnumerable
    {
        int Count { get; }
        LoaderObject this[object item]
        {
            get;
        }
        LoaderObject GetItemByLookup(string lookup);
        LoaderObject GetItemByAlias(string alias);
        System.Collections.IEnumerator GetEnumerator();
        LoaderObject Insert(string lookupString);
        void Clear();
        void Remove(int index);
        bool ExistsLookup(string lookup);
        bool ExistsAlias(string alias);
    }
}
