namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// What the property selector chooses properties for.
    /// </summary>
    public enum PropertySelectorOperation
    {
        /// <summary>Properties to import from the source.</summary>
        Import,
        /// <summary>Properties to export to the source.</summary>
        Export
    }
}
