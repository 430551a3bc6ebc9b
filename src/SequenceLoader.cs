using System;
using System.Collections;
using System.Collections.Generic;
using NationalInstruments.TestStand.Interop.API;
using System.Runtime.InteropServices;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// This object defines two different programmatic interfaces: 
    /// a dual interface that implements the form exposed to all scripting clients, 
    /// such as CVI, LabVIEW, as well as Python, C#, and JavaScript code for Windows Script Host (WSH) 
    /// and also one that is exposed to C# client programs. 
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("1B32A6ED-BEBC-420E-BDD2-3F05FE0F25C4"), System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface SequenceLoader
    {
        /// <summary>
        /// The TestStand Sequence Object
        /// </summary>
        Interop.API.Sequence Sequence { get; }

        /// <summary>
        /// AttributeLoaders
        /// </summary>
        LoaderObjects AttributeLoaders { get; }
        /// <summary>
        /// Local LoaderObject
        /// </summary>

        LoaderObjects LocalLoaders { get; }
        /// <summary>
        /// Parameter LoaderObject
        /// </summary>
        LoaderObjects ParameterLoaders { get; }
        /// <summary>
        /// StepLoaders
        /// </summary>
        StepLoaders StepLoaders { get; }
        /// <summary>
        /// This is a slot for caller state, and nothing on this interface reads it. COM passes it
        /// to scripting clients as a VARIANT, so it should hold COM-visible objects. The interface
        /// is dual with a fixed Guid, so compiled COM clients bind to vtable slots in declaration
        /// order. Inserting a member above this one or reordering existing members breaks those
        /// clients. New members belong at the end.
        /// </summary>
        object UserObject { get; set; }
    }

    /// <summary>
    /// A collection of SequenceLoader  objects. 
    /// </summary> 
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("5EB4AEC5-A835-4C43-BD50-B006F6D78715"), System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface SequenceLoaders :  IEnumerable<SequenceLoader>
    {
        /// <summary>
        /// The number of SequenceLoader  objects in this collection.
        /// </summary>
        Int32 Count { get; }

        /// <summary>
        /// Returns the SequenceLoader  at the specified zero-based index or the SequenceLoader with the matching SequenceName.
        /// </summary>
        SequenceLoader this[Object item] { get; }

        /// <summary>
        /// The enumerator for the SequenceLoader  objects in this collection.
        /// </summary>
        /// <returns></returns>
        new IEnumerator GetEnumerator();

        /// <summary>
        /// Inserts a SequenceLoader  object into the collection.     
        /// </summary>  
        SequenceLoader Insert(String sequenceName);

        /// <summary>
        /// Clears the collection of SequenceLoader  objects.
        /// </summary>
        void Clear();
        /// <summary>
        /// Removes the SequenceLoader object at the specified zero-based index.
        /// </summary>
        /// <param name="index"></param>
        void Remove(int index);
        /// <summary>
        /// Determines if this sequence name is the name of a SequenceLoader object.
        /// </summary>
        /// <param name="sequenceName"></param>
        /// <returns></returns>
        Boolean Exists(string sequenceName);
    }
}
