using System;
using System.Collections;
using System.Collections.Generic;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// A collection of PropertyLoaderGroup objects
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("27AD1FB4-E3CF-442A-A5A5-8F5687A6FB90"), System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface PropertyLoaderGroups :  IEnumerable<PropertyLoaderGroup>
    {
        /// <summary>
        /// The number of PropertyLoaderGroup objects in this collection
        /// </summary>
        Int32 Count { get; }

        /// <summary>
        /// Returns the PropertyLoaderGroup object at the specified zero-based index or the group with the matching GroupID.
        /// </summary>
        PropertyLoaderGroup this[Object item] { get; }

        /// <summary>
        /// The enumerator for the PropertyLoaderGroup objects in this collection.
        /// </summary>
        /// <returns></returns>
        new IEnumerator GetEnumerator();

        /// <summary>
        /// Adds a new PropertyLoaderGroup with specified GroupId to the PropertyLoaderGroups collection.
        /// </summary>
        PropertyLoaderGroup Insert(string groupId);

        /// <summary>
        /// Clears the collection of PropertyLoaderGroup objects.
        /// </summary>
        void Clear();
        /// <summary>
        /// Removed the PropertyLoaderGroup object at the specified the specified zero-based index.
        /// </summary>
        /// <param name="index"></param>
        void Remove(int index);
        /// <summary>
        /// Returns true if the groupId exists in the collection.
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        Boolean Exists(string groupId);
    }
}
