using NationalInstruments.TestStand.Interop.API;
using System;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Defines two different programmatic interfaces. One to manage the data in this object
    /// and one that implements a dual-interface for the TestStand API to all scripting
    /// clients, such as CVI, LabVIEW, as well as Python, C#, and JavaScript code
    /// for Windows Script Host (WSH).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("43E81B82-4B2E-4107-9FEE-07122C79E764"), System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface PropertyLoaderGroup
    {
        /// <summary>
        /// Gets the Name of the Group
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the ID of the group
        /// </summary>
        string ID { get; }

        /// <summary>
        /// Gets the description of the group
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Properties at sequence file level
        /// </summary> 
        LoaderObjects SequenceFileAttributeLoaders { get; }
        
        /// <summary>
        /// File Globals grouped by sequence files
        /// </summary>
        LoaderObjects FileGlobalLoaders { get; }

        /// <summary>
        /// Station Globals 
        /// </summary>
        LoaderObjects StationGlobalLoaders { get; }

        /// <summary>
        /// Sequence Loaders
        /// </summary>
        SequenceLoaders SequenceLoaders { get; }

        /// <summary>
        /// Gets the Loaderobjects based on the Category
        /// </summary> 
        /// <param name="category">Category of the load object</param>
        /// <param name="lookupOrAlias">Name of the load object</param>
        /// <param name="sequenceName">Sequence name if the category is Local, Parameter</param>
        /// <param name="stepId">Step name if the category is Step </param>
        /// <returns></returns>
        LoaderObjects GetLoaderObjects(Category category, string lookupOrAlias, string sequenceName, string stepId);
        /// <summary>
        /// This is a slot for caller state, and nothing else on this interface reads it. COM passes
        /// it to scripting clients as a VARIANT. The interface is dual with a fixed Guid, so COM
        /// clients bind to vtable slots in declaration order. New members belong after this one,
        /// and reordering breaks compiled clients.
        /// </summary>
        object UserObject { get; set; }
    }
}
