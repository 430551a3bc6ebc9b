/*
 * Lists export data kinds, valued 0 to 4, and declares the export plugin-changed event signature.
 */
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    internal enum PropertyLoaderExportDataType
    {
        PropertyLoaderObject,
        PluginFormat,
        SourcePath,
        AliasPath,
        StepUniqueId
    }
    public delegate void PluginChangedExport(object source, PluginChangedEventArgs e);
}
