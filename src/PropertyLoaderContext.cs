using NationalInstruments.TestStand.Interop.API;
using System;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Provides the PropertyLoader plugin and tool a set of contextual information.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("F2682DC3-0E79-402E-9DA4-8A2CD85D292B"), System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface PropertyLoaderContext 
    {
        /// <summary>
        /// Powerful engine that provides plugins with a means to load sequence files,
        /// create new reports, get engine properties and other functions.            
        /// This is an instance of the Engine class.
        /// </summary>
        Engine Engine { get; }

        /// <summary>
        /// Gets the sequence execution context. 
        /// </summary>
        SequenceContext SequenceContext { get; }

        /// <summary>
        /// Gets the source location specified in the Source tab
        /// </summary>
        string SourceLocation { get; }

        /// <summary>
        /// Gets the alias location specified in the Source tab
        /// </summary>
        string AliasLocation { get; }

        /// <summary>
        /// Gets the operation to be performed
        /// </summary>
        Operation Operation { get; }

        /// <summary>
        /// Gets if Using PropertyLoader is a tool or a step
        /// </summary> 
        bool IsUsingTool { get; }
        
        /// <summary>
        /// Gets the TargetSequenceFile specified for the Multiple instances feature
        /// ,if using the PropertyLoader step
        /// </summary> 
        SequenceFile TargetSequenceFile { get; }
    }
}
