using System.Collections.Generic;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// The collection of property loader plug-ins that one plug-in module (a .NET assembly, a DLL or a LabVIEW library) provides.
    /// A managed plug-in module exports its implementation through MEF with <c>[Export(typeof(IPropertyLoaderPlugins))]</c>.
    /// </summary>
    public interface IPropertyLoaderPlugins : IEnumerable<IPropertyLoaderPlugin>
    {
    }
}
