namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Operations on the intermediate structure and on the import property items of a source.
    /// </summary>
    internal static class IntermediateStructureHelper
    {
        /// <summary>
        /// Removes the loader objects whose property does not exist in the destination, so that the plug-in does not load them.
        /// </summary>
        /// <param name="sequenceFileLoader">The intermediate structure.</param>
        internal static void RemoveLoaderObjectWithNoDestinationObject(CSequenceFileLoader sequenceFileLoader)
        {
            // Every loader collection of every group goes through the same pruning: the file-level
            // collections, then each sequence's collections and the objects of each of its steps.
            PropertyLoaderGroups groups = sequenceFileLoader.PropertyLoaderGroups;
            for (int groupIndex = 0; groupIndex < groups.Count; groupIndex++)
            {
                PropertyLoaderGroup group = groups[groupIndex];
                // Only the loader objects are removed. Groups, sequence loaders and step loaders
                // stay even when all their loader objects are gone.
                RemoveLoaderObjects(group.SequenceFileAttributeLoaders);
                RemoveLoaderObjects(group.FileGlobalLoaders);
                RemoveLoaderObjects(group.StationGlobalLoaders);
                for (int sequenceIndex = 0; sequenceIndex < group.SequenceLoaders.Count; sequenceIndex++)
                {
                    SequenceLoader sequenceLoader = group.SequenceLoaders[sequenceIndex];
                    RemoveLoaderObjects(sequenceLoader.AttributeLoaders);
                    RemoveLoaderObjects(sequenceLoader.LocalLoaders);
                    RemoveLoaderObjects(sequenceLoader.ParameterLoaders);
                    for (int stepIndex = 0; stepIndex < sequenceLoader.StepLoaders.Count; stepIndex++)
                    {
                        RemoveLoaderObjects(sequenceLoader.StepLoaders[stepIndex].LoaderObjects);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the aliases in the property lookups of the import property items by the lookups, categories,
        /// sequences and steps they stand for.
        /// </summary>
        /// <param name="propertyLoaderContext">The context of the operation.</param>
        /// <param name="propertyLoaderPlugin">The plug-in of the source.</param>
        /// <param name="importPropertyItems">The items to update.</param>
        internal static void ReplaceAliasInImportPropertyItems(CPropertyLoaderContext propertyLoaderContext, IPropertyLoaderPlugin propertyLoaderPlugin, CImportPropertyItems importPropertyItems)
        {
            // The plug-in must fill the alias names before any lookup can be expanded, so this
            // runs once, before the loop.
            CAliasNames aliasNames = new CAliasNames(propertyLoaderContext);
            new AliasHelper(propertyLoaderContext, propertyLoaderPlugin).GetAlias(aliasNames);

            for (int i = 0; i < importPropertyItems.Count; i++)
            {
                CImportPropertyItem item = importPropertyItems[i] as CImportPropertyItem;
                // Only lookups containing "<" are treated as aliases. Any other item is left as it
                // is, including its category, sequence name and step ID.
                if (!item.PropertyLookupOrAlias.Contains("<"))
                {
                    continue;
                }

                string propertyLookup = aliasNames.GetExpandedPropertyLookup(item.PropertyLookupOrAlias);
                // A category the item already has takes precedence over the one the alias implies.
                if (item.Category == Category.Unknown)
                {
                    item.Category = aliasNames.GetCategoryFromAliasLookup(propertyLookup);
                }
                // A sequence name is taken from the alias only for categories that belong to a
                // sequence, and only when the item does not already name one.
                if ((item.Category == Category.Locals || item.Category == Category.Parameters ||
                     item.Category == Category.SequenceAttributes || item.Category == Category.Step) &&
                    string.IsNullOrEmpty(item.SequenceName))
                {
                    item.SequenceName = CAliasNames.GetSequenceFromAliasLookup(propertyLookup);
                }
                // A step ID is needed only for step items, and one already set is kept.
                if (item.Category == Category.Step && string.IsNullOrEmpty(item.StepId))
                {
                    item.StepId = CAliasNames.GetStepIdFromAliasLookup(propertyLookup);
                }
                // This must come last because it uses the final category, which may have been
                // resolved from the alias just above.
                item.PropertyLookupOrAlias = CAliasNames.RemoveLocationInformationFromPropertyLookup(propertyLookup, item.Category);
            }
        }

        // Removes the loader objects without a property object and, in the others, their sub loader objects without one.
        private static void RemoveLoaderObjects(LoaderObjects loaderObjects)
        {
            // The loop runs backwards so that Remove(i) does not shift the entries that are still
            // to be visited.
            for (int i = loaderObjects.Count - 1; i >= 0; i--)
            {
                LoaderObject loaderObject = loaderObjects[i];
                if (loaderObject.PropertyObject == null)
                {
                    loaderObjects.Remove(i);
                }
                else
                {
                    // Sub loader objects are checked only under a kept parent. A removed parent
                    // takes its whole subtree with it.
                    RemoveLoaderObjects(loaderObject.LoaderObjects);
                }
            }
        }
    }
}
