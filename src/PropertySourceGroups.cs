using System;
using System.Collections;
using System.Collections.Generic;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// A PropertySourceGroup defines a group of properties to be Imported/Exported 
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("42B2E0BF-FE97-4AC7-B90B-018E015D0677"), System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface PropertySourceGroup
    {
        /// <summary>
        /// Sets the Name of the property group.
        /// </summary>
        string Name { set; }

        /// <summary>
        /// The id of the group.
        /// </summary>
        string ID { get; set; }

        /// <summary>
        /// Sets the Description which can be used to provide details of the property group.
        /// </summary>
        string Description { set; }
    }

    /// <summary>
    /// A collection of PropertySourceGroup objects
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("3BB16C62-4CB4-41FA-BF5F-6BAE83549D47"), System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface PropertySourceGroups
    {
        /// <summary>
        /// The number of PropertySourceGroup objects in this collection
        /// </summary>
        Int32 Count { get; }

        /// <summary>
        /// Returns the PropertySourceGroup the collection by index.
        /// </summary>
        PropertySourceGroup this[Int32 item] { get; }

        /// <summary>
        /// The enumerator for the PropertySourceGroup objects in this collection.
        /// </summary>
        /// <returns></returns>
        IEnumerator GetEnumerator();

        /// <summary>
        /// Creates a new empty instance of the PropertySourceGroup class
        /// </summary>
        PropertySourceGroup Create();

        /// <summary>
        /// Adds the object to the PropertySourceGroups collection. 
        /// </summary>
        void Insert(PropertySourceGroup propertySourceGroup);

        /// <summary>
        /// Clears the collection of PropertySourceGroup objects.
        /// </summary>
        void Clear();
        /// <summary>
        /// Removed the PropertySourceGroup object at the specified the specified index.
        /// </summary>
        /// <param name="index"></param>
        void Remove(int index);
    }
}
