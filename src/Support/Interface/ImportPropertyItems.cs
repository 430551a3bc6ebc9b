/*
 * COM-visible dual collection of ImportPropertyItem entries indexed by integer position, with
 * Create to obtain a new item, Insert to add one, and Remove and Clear to drop entries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections;

namespace NationalInstruments.TestStand.PropertyLoader
{
    [Guid("8E5AF504-1B08-45CE-8961-339F43F5BACD")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface  ImportPropertyItems
    {
        int Count { get; }
        ImportPropertyItem this [int item]
        {
            get;
        }
        System.Collections.IEnumerator GetEnumerator();
        ImportPropertyItem Create();
        void Insert(ImportPropertyItem importPropertyItem);
        void Clear();
        void Remove(int index);
    }
}
