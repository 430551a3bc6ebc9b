/*
 * COM-visible dual collection of AliasName entries that can be enumerated, indexed by an object
 * key, searched by lookup or alias, added to with Insert, which returns the new entry, and emptied
 * with Remove or Clear.
 */
using System;
using System.Collections.Generic;
using NationalInstruments.TestStand.Interop.API;
using System.Collections;
using System.Runtime.InteropServices;

namespace NationalInstruments.TestStand.PropertyLoader
{
    [Guid("18C36E3D-82D5-4122-B7AD-97AA80D4A82A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface AliasNames : IEnumerable<AliasName>, IEnumerable
    {
        int Count { get; }
        AliasName this [object item]
        {
            get;
        }
        AliasName GetItemByLookup(string lookup);
        AliasName GetItemByAlias(string alias);
        System.Collections.IEnumerator GetEnumerator();
        AliasName Insert(string lookupString, string aliasName);
        void Clear();
        void Remove(int index);
        bool ExistsLookup(string lookup);
        bool ExistsAlias(string alias);
        string GetExpandedPropertyLookup(string lookup);
    }
}
