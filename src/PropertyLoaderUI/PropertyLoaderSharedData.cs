using NationalInstruments.TestStand.TSDotNetUIControls;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// What the import property selectors of the Import/Export tool share while the tool is open: the filter, the view
    /// and the search text, so that each source's selector shows its properties the same way.
    /// </summary>
    internal static class PropertyLoaderSharedData
    {
        #region Internal Properties

        /// <summary>
        /// Which properties the import property selectors show.
        /// </summary>
        internal static VariablesViewFilter ToolImportPropertySelectorFilter { get; set; }

        /// <summary>
        /// How the import property selectors lay out the properties.
        /// </summary>
        internal static VariablesViewMode ToolImportPropertySelectorView { get; set; }

        /// <summary>
        /// The search text of the import property selectors.
        /// </summary>
        internal static string ToolImportPropertySelectorSearch { get; set; } = string.Empty;

        #endregion

        #region Internal Methods

        /// <summary>
        /// Back to every property, in a tree, with no search text: done when the tool opens.
        /// </summary>
        internal static void ResetData()
        {
            ToolImportPropertySelectorFilter = VariablesViewFilter.All;
            ToolImportPropertySelectorView = VariablesViewMode.Tree;
            ToolImportPropertySelectorSearch = string.Empty;
        }

        #endregion
    }
}
