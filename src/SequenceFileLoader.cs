using System;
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
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("1C21CD46-A7AB-4196-9F59-F0B9F7492F95"), System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface SequenceFileLoader
    {
        /// <summary>
        /// SequenceFile
        /// </summary>
        SequenceFile SequenceFile { get; }

        /// <summary>
        /// PropertyLoaderGroups
        /// </summary>
        PropertyLoaderGroups PropertyLoaderGroups { get; }

        /// <summary>
        /// AliasNames
        /// </summary>
        AliasNames AliasNames { get; }
        /// <summary>
        /// Gets the specified loader using the category,lookupOrAlias,sequenceName,stepId and propertyLoaderGroupId.
        /// </summary>
        /// <param name="propertyLoaderGroupId">the id of property loader group.</param>
        /// <param name="category">the category of the loader .</param>
        /// <param name="lookupOrAlias">the lookup of the loader .</param>
        /// <param name="sequenceName">If property loader is of category sequence local,parameter then this parameter specifies the sequence name. Otherwise it will be null </param>
        /// <param name="stepId">If property loader is of category step properties then this parameter specifies the stepId(sequenceName:stepName). Otherwise it will be null. </param>
        /// <returns></returns> 
        LoaderObjects GetLoaderObjects(string propertyLoaderGroupId, Category category, string lookupOrAlias, string sequenceName, string stepId);
        /// <summary>
        /// This is a slot for caller state, and no member here reads it; scripting clients get it
        /// as a VARIANT. This GetLoaderObjects takes the group id first, unlike
        /// PropertyLoaderGroup's version. With a dual interface and fixed Guid, slots follow
        /// declaration order, so members are added only after this one.
        /// </summary>
        object UserObject { get; set; }
    }

}
