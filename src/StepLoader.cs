using System;
using System.Collections;
using System.Collections.Generic;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// This object defines two different programmatic interfaces: 
    /// a dual interface that implements the form exposed to all scripting clients, 
    /// such as CVI, LabVIEW, as well as Python, C#, and JavaScript code for Windows Script Host (WSH) 
    /// and also one that is exposed to C# client programs. 
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("54FAF9F7-B5BE-4A2C-AFD5-0643BD3B4105"), System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface StepLoader
    {
        /// <summary>
        /// UniqueStepId which is a combination of sequenceName:StepIdOrName
        /// </summary>
        string UniqueStepId { get; }

        /// <summary>
        /// This is the Step object from the TestStand API. StepLoaders.Insert and Exists take
        /// UniqueStepId, not this object.
        /// </summary>
        Interop.API.Step Step { get; }

        /// <summary>
        /// This is the step-level loader collection; attribute, local and parameter loaders live on
        /// SequenceLoader instead.
        /// </summary>
        LoaderObjects LoaderObjects { get; }

        /// <summary>
        /// This is a slot for caller state, and nothing on this interface reads it. COM clients
        /// bind to vtable slots in declaration order on this dual interface, so new members belong
        /// after this one.
        /// </summary>
        object UserObject { get; set; }
    }

    /// <summary>
    /// A collection of StepLoader  objects. 
    /// </summary> 
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("5B89958E-45D4-430D-A0D0-6A099EAF6873"), System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface StepLoaders : IEnumerable<StepLoader>
    {
        /// <summary>
        /// The number of StepLoader  objects in this collection.
        /// </summary>
        Int32 Count { get; }

        /// <summary>
        /// Returns the StepLoader  at the specified zero-based index or the StepLoader with the matching StepName.
        /// </summary>
        StepLoader this[Object item] { get; }

        /// <summary>
        /// The enumerator for the StepLoader  objects in this collection.
        /// </summary>
        /// <returns></returns>
        new IEnumerator GetEnumerator();

        /// <summary>
        /// Inserts a StepLoader  object into the collection.     
        /// </summary>  
        StepLoader Insert(String uniqueStepId);

        /// <summary>
        /// Clears the collection of StepLoader  objects.
        /// </summary>
        void Clear();
        /// <summary>
        /// Removes the StepLoader object at the given zero-based index.
        /// </summary>
        /// <param name="index"></param>
        void Remove(int index);
        /// <summary>
        /// Determines if this unique step id is the id of a StepLoader object.
        /// </summary>
        /// <param name="uniqueStepId"></param>
        /// <returns></returns>
        Boolean Exists(string uniqueStepId);
    }
}
