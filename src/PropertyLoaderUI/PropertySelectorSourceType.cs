namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// Kind of source a plug-in reads and writes, as the Import/Export tool sorts plug-ins. The values are those of
    /// <see cref="NationalInstruments.TestStand.PropertyLoader.SourceType"/>.
    /// </summary>
    public enum PropertySelectorSourceType
    {
        /// <summary>A file source.</summary>
        File = 0,
        /// <summary>A database source.</summary>
        Database = 1
    }
}
