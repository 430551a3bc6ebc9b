/*
 * Drives, from the console, the entry points that the step settings pane uses, each on the
 * edit-time context of a Property Loader step. Plugins lists the plug-in modules found. Items and
 * Preview both walk the step's PropertyLoaderSources array and read each element's
 * Options.CommonOptions. Items turns those options into import options and a loader context,
 * evaluating the sequence and location options through Evaluate, and then asks the source's
 * plug-in for its groups and items. Preview wraps the enabled sources, hands them to the Import
 * Preview dialog and disposes them afterwards.
 */
using System;
using System.Collections.Generic;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.PropertyLoader;
using NationalInstruments.TestStand.PropertyLoaderUI;

namespace PropertyLoaderExample
{
    /// <summary>
    /// The calls the step settings pane of the sequence editor makes, at edit time, on a Property Loader step.
    /// Each takes the edit-time context of the step (Engine.NewEditContext on the step).
    /// </summary>
    internal static class SettingsPane
    {
        /// <summary>
        /// Prints the plug-in modules found, with the plug-ins they hold and their errors.
        /// </summary>
        internal static void Plugins(SequenceContext context)
        {
            // Each module is printed with its path and type, and is marked when it isn't a
            // plug-in; any error is printed before the plug-ins it holds.
            foreach (PluginModuleInformation module in EntryPointsForStepSettingsPane.GetPluginsInformation(context, false))
            {
                Console.WriteLine("{0} ({1}{2})", module.PluginPath, module.Type, module.IsPlugin ? "" : ", not a plug-in");
                if (module.PluginContainError)
                {
                    Console.WriteLine("  Error: {0}", module.ErrorDescription);
                }
                foreach (PropertyLoaderPluginInformation plugin in module.PluginInformations)
                {
                    Console.WriteLine("  {0} {1} [{2} .{3}]: {4}", plugin.Id, plugin.FormatDescription, plugin.Type, plugin.Extension, plugin.Description);
                }
            }
        }

        /// <summary>
        /// Prints the groups and the property items in each source of the step, as its plug-in reads them.
        /// </summary>
        internal static void Items(SequenceContext context)
        {
            PropertyObject sources = context.Step.AsPropertyObject().GetPropertyObject("PropertyLoaderSources", 0);
            for (int i = 0; i < sources.GetNumElements(); i++)
            {
                PropertyObject source = sources.GetPropertyObjectByOffset(i, 0);
                PropertyObject commonOptions = source.GetPropertyObject("Options.CommonOptions", 0);
                // The two missing-property actions are stored as numbers and passed as ints. The
                // target sequence is stored as an expression, so it is evaluated first, like the
                // two locations below.
                ImportOptions options = EntryPointsForStepSettingsPane.GetImportOptions(commonOptions.GetValString("StepUniqueIdLookup", 0),
                    commonOptions.GetValBoolean("ImportAllDataInSource", 0), commonOptions.GetValBoolean("ExpandToRelatedExecutions", 0),
                    (int)commonOptions.GetValNumber("PropertiesMissingInSourceAction", 0), (int)commonOptions.GetValNumber("PropertiesMissingInDestinationAction", 0),
                    Evaluate(context, commonOptions.GetValString("SequenceFile.Sequence", 0)));
                string location = Evaluate(context, commonOptions.GetValString("Source.Location", 0));
                // The context is built for Operation.Import on the step's own sequence file;
                // UseAlias selects whether the alias location is used.
                PropertyLoaderContext loaderContext = EntryPointsForStepSettingsPane.CreatePropertyLoaderContext(context, location,
                    Evaluate(context, commonOptions.GetValString("Source.AliasLocation", 0)), Operation.Import, options, context.SequenceFile,
                    true, commonOptions.GetValBoolean("Source.UseAlias", 0));

                List<ImportPropertyItemInSouce> items;
                List<PropertySourceGroupInSouce> groups;
                // The plug-in is picked by the source's id and reads its specific options; items
                // and groups come back through out parameters.
                EntryPointsForStepSettingsPane.GetImportPropertyItems(source.GetValString("PluginId", 0), loaderContext,
                    source.GetPropertyObject("Options.PluginSpecific", 0), source, out items, out groups);
                Console.WriteLine("Source {0} ({1}): {2}", i, source.GetValString("PluginName", 0), location);
                // A null item list is taken to mean that no plug-in has the source's id, so the
                // source is skipped after its header.
                if (items == null)
                {
                    Console.WriteLine("  No plug-in with id {0}", source.GetValString("PluginId", 0));
                    continue;
                }
                foreach (PropertySourceGroupInSouce group in groups)
                {
                    Console.WriteLine("  Group \"{0}\" ({1}) {2}", group.ID, group.Name, group.Description);
                }
                foreach (ImportPropertyItemInSouce item in items)
                {
                    // Columns are padded to 16 and 40 characters. The range shows only when
                    // UpperDimension is set, so lower 0 and upper 3 give " 0..3". The group shows
                    // only when GroupId is set.
                    Console.WriteLine("  {0,-16} {1,-40} {2}{3}{4}", item.Category, Location(item) + item.PropertyLookupOrAlias, item.TypeName,
                        string.IsNullOrEmpty(item.UpperDimension) ? "" : " " + item.LowerDimension + ".." + item.UpperDimension,
                        string.IsNullOrEmpty(item.GroupId) ? "" : "  group \"" + item.GroupId + "\"");
                }
            }
        }

        /// <summary>
        /// Opens the Import Preview dialog for the enabled sources of the step.
        /// </summary>
        internal static void Preview(SequenceContext context)
        {
            PropertyObject sources = context.Step.AsPropertyObject().GetPropertyObject("PropertyLoaderSources", 0);
            List<ImportPreviewSourceInfo> previewSources = new List<ImportPreviewSourceInfo>();
            try
            {
                for (int i = 0; i < sources.GetNumElements(); i++)
                {
                    PropertyObject source = sources.GetPropertyObjectByOffset(i, 0);
                    if (source.GetValBoolean("Enabled", 0))
                    {
                        // Each wrapper may load the target sequence file, so it joins the list at
                        // once to be released below.
                        previewSources.Add(new ImportPreviewSourceInfo(source, context));
                    }
                }
                EntryPointsForStepSettingsPane.ImportPreview(previewSources, context);
            }
            finally
            {
                // Runs even when a constructor or the preview throws, releasing every wrapper
                // created so far.
                previewSources.ForEach(source => source.Dispose());
            }
        }

        private static string Location(ImportPropertyItemInSouce item)
        {
            // SequenceName "Main" and StepId "S1" give "Main: S1: "; empty parts are omitted, and
            // both empty give "".
            return (string.IsNullOrEmpty(item.SequenceName) ? "" : item.SequenceName + ": ") + (string.IsNullOrEmpty(item.StepId) ? "" : item.StepId + ": ");
        }

        private static string Evaluate(SequenceContext context, string expression)
        {
            // An empty or null option yields "" without evaluation; otherwise the expression's
            // result is read as a string, so "a" + "b" gives ab.
            return string.IsNullOrEmpty(expression) ? "" : context.AsPropertyObject().EvaluateEx(expression, 0).GetValString("", 0);
        }
    }
}
