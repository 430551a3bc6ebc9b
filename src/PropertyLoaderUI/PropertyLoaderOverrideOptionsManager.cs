using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoader;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// Gives the Import/Export tool the options a plug-in overrides and the features it supports.
    /// </summary>
    internal static class PropertyLoaderOverrideOptionsManager
    {
        #region Internal Methods

        /// <summary>
        /// Returns the override options of the plug-in with the id, as the plug-in gives them for the context; null when
        /// no plug-in has the id.
        /// </summary>
        /// <param name="pluginId">The id of the plug-in.</param>
        /// <param name="propertyLoaderContext">The context of the source.</param>
        /// <param name="sequenceContext">The sequence context of the tool.</param>
        /// <returns>The override options, or null.</returns>
        internal static PropertyLoaderOverrideOption GetOverrideOptionsForPluginId(string pluginId, CPropertyLoaderContext propertyLoaderContext, SequenceContext sequenceContext)
        {
            IPropertyLoaderPlugin plugin = EntryPointsForStepSettingsPane.GetPlugins(sequenceContext).GetPropertyLoaderPluginForPluginId(pluginId);
            if (plugin == null)
            {
                return null;
            }
            return EntryPointsForStepSettingsPane.GetPropertyLoaderOverrideOption(propertyLoaderContext, plugin);
        }

        #endregion
    }
}
