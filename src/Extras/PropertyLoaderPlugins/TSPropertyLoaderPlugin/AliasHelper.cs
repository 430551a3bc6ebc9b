namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Gets and stores the aliases of a Property Loader source. A plug-in that overrides aliases
    /// (<see cref="OverrideOptions.OverrideAlias"/> set to <see cref="OverrideAlias.Override"/>) reads and writes them itself.
    /// </summary>
    internal class AliasHelper
    {
        private CPropertyLoaderContext mPropertyLoaderContext;
        private IPropertyLoaderPlugin mPropertyLoaderPlugin;

        internal AliasHelper(CPropertyLoaderContext propertyLoaderContext, IPropertyLoaderPlugin propertyLoaderPlugin)
        {
            mPropertyLoaderContext = propertyLoaderContext;
            mPropertyLoaderPlugin = propertyLoaderPlugin;
        }

        /// <summary>
        /// Adds the aliases of the source to the given collection.
        /// </summary>
        /// <param name="aliasNames">The collection to fill.</param>
        internal void GetAlias(AliasNames aliasNames)
        {
            if (PluginOverridesAlias())
            {
                mPropertyLoaderPlugin.ImportAlias(mPropertyLoaderContext, aliasNames);
            }
        }

        /// <summary>
        /// Stores the given aliases in the source.
        /// </summary>
        /// <param name="aliasNames">The aliases to store.</param>
        internal void StoreAlias(AliasNames aliasNames)
        {
            if (PluginOverridesAlias())
            {
                mPropertyLoaderPlugin.ExportAlias(mPropertyLoaderContext, aliasNames);
            }
        }

        private bool PluginOverridesAlias()
        {
            COverrideOptions overrideOptions = new COverrideOptions();
            mPropertyLoaderPlugin.GetOverrideOption(mPropertyLoaderContext, overrideOptions);
            return overrideOptions.OverrideAlias == OverrideAlias.Override;
        }
    }
}
