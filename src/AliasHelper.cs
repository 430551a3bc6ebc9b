using NationalInstruments.TestStand.PropertyLoader.AldeLor;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Gets and stores the aliases of a Property Loader source. A plug-in that overrides aliases
    /// (<see cref="OverrideOptions.OverrideAlias"/> set to <see cref="OverrideAlias.Override"/>) reads and writes them itself.
    /// Otherwise the aliases are in the alias table that the source's alias location names, in the database that the
    /// source location (a connection string) names.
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
            // The plug-in is asked for its override option on every call, so reading and storing
            // each follow whatever the plug-in reports at that moment.
            if (PluginOverridesAlias())
            {
                mPropertyLoaderPlugin.ImportAlias(mPropertyLoaderContext, aliasNames);
            }
            else if (HasAliasTable())
            {
                // With no plug-in override and a null or empty alias location, nothing is read and
                // the collection is left as the caller passed it.
                new DBAliasProcessor(mPropertyLoaderContext.SourceLocation, mPropertyLoaderContext)
                    .ReadAliasFromDB(mPropertyLoaderContext.AliasLocation, aliasNames);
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
            else if (HasAliasTable())
            {
                // The database export takes an AliasItemsList, so each alias is copied into an
                // alias and lookup pair first.
                AliasItemsList aliasItemsList = new AliasItemsList();
                foreach (AliasName aliasName in aliasNames)
                {
                    aliasItemsList.AliasItems.Add(new AliasItem(aliasName.Alias, aliasName.Lookup));
                }
                new DBAliasProcessor(mPropertyLoaderContext.SourceLocation, mPropertyLoaderContext)
                    .ExportAliasInformationToDB(aliasItemsList, mPropertyLoaderContext.AliasLocation);
            }
        }

        /// <summary>
        /// Whether the source names an alias table (its alias location).
        /// </summary>
        private bool HasAliasTable()
        {
            return !string.IsNullOrEmpty(mPropertyLoaderContext.AliasLocation);
        }

        private bool PluginOverridesAlias()
        {
            // The plug-in fills a new options object on each call; only Override counts, and any
            // other value falls back to the alias table.
            COverrideOptions overrideOptions = new COverrideOptions();
            mPropertyLoaderPlugin.GetOverrideOption(mPropertyLoaderContext, overrideOptions);
            return overrideOptions.OverrideAlias == OverrideAlias.Override;
        }
    }
}
