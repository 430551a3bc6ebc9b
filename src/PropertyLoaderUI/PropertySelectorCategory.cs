namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// Where a property of a Property Loader group lookup lives, as the property selector sorts it.
    /// </summary>
    public enum PropertySelectorCategory
    {
        /// <summary>StationGlobals.</summary>
        PropertySelectorCategory_GlobalsInStationGlobals,
        /// <summary>FileGlobals of the sequence file.</summary>
        PropertySelectorCategory_GlobalsInSequenceFile,
        /// <summary>Attributes of the sequence file.</summary>
        PropertySelectorCategory_SequenceFileAttributes,
        /// <summary>A variable of a sequence: its locals, parameters or steps' properties.</summary>
        PropertySelectorCategory_Locals
    }
}
