/*
 * Lists import data kinds, valued 0 to 9, and declares the import plugin-changed event signature;
 * this enum is public, while the export one is internal.
 */
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    public enum PropertyLoaderImportDataType
    {
        PropertyLoaderObject,
        PluginFormat,
        SourcePath,
        Sequence,
        ImportAllData,
        PropertiesNotPresentInSource,
        PropertiesNotPresentInDestination,
        StepUniqueId,
        AliasPath,
        ImportPreview
    }
    public delegate void PluginChangedImport(object source, PluginChangedEventArgs e);
}
