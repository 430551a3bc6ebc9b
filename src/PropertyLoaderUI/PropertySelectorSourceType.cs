namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// Kind of source a plug-in reads and writes, as the Import/Export tool sorts plug-ins. The values are those of
    /// <see cref="NationalInstruments.TestStand.PropertyLoader.SourceType"/>. The import side of the tool names them File and
    /// Database, the export side FileSource and ModelSource (the source whose alias locations are tables).
    /// </summary>
    public enum PropertySelectorSourceType
    {
        /// <summary>A file source.</summary>
        File = 0,
        /// <summary>A database source.</summary>
        Database = 1,
        /// <summary>A file source (export side name).</summary>
        FileSource = File,
        /// <summary>A database source (export side name).</summary>
        ModelSource = Database
    }
}
