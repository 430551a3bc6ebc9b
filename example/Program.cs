/*
 * Runs the Property Loader from the command line against the Property Loader steps of one sequence
 * in a sequence file, MainSequence when no sequence is named. Main checks the arguments, creates
 * an Engine and loads the file and sequence. The "tool", "plugins" and "legacy" commands act once
 * on the sequence and return. Every other command walks the steps that PropertyLoaderSteps yields
 * and acts on each step in an edit context, or, for "run", in a context of one shared execution.
 * Output goes to the console through PrintResult, PrintVariables, PrintProperties and Format, and
 * an error in one step is printed and the loop goes on to the next step.
 */
using System;
using System.IO;
using System.Linq;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.SequenceAnalyzer;
using NationalInstruments.TestStand.PropertyLoader;

namespace PropertyLoaderExample
{
    /// <summary>
    /// The host: does what TestStand does to run the Property Loader, and no more.
    /// </summary>
    internal static class Program
    {
        private const string kUsage =
            "usage: PropertyLoaderExample run FILE [SEQUENCE]     run the sequence's Property Loader steps\n" +
            "       PropertyLoaderExample export FILE [SEQUENCE [ALIAS=LOOKUP...]]\n" +
            "                                                     export from the Property Loader steps' sources, storing the aliases\n" +
            "       PropertyLoaderExample plugins FILE            list the plug-ins, as the step settings pane does\n" +
            "       PropertyLoaderExample items FILE [SEQUENCE]   list the groups and items in the steps' sources\n" +
            "       PropertyLoaderExample preview FILE [SEQUENCE] open the Import Preview dialog for the steps\n" +
            "       PropertyLoaderExample tool FILE [SEQUENCE]    open the Import/Export Properties tool (Tools menu)\n" +
            "       PropertyLoaderExample analyze FILE [SEQUENCE] run the Sequence Analyzer rule on the steps\n" +
            "       PropertyLoaderExample legacy FILE             open the legacy plug-ins' option editors on new options";

        [STAThread]
        private static int Main(string[] args)
        {
            // args.Skip(3) skips the command, file and sequence, so every ALIAS=LOOKUP argument
            // must contain '='; for example "export f.seq MainSequence A=Locals.x B" is rejected
            // because of "B".
            if (args.Length < 2 || Array.IndexOf(new[] { "run", "export", "plugins", "items", "preview", "tool", "analyze", "legacy" }, args[0]) < 0
                || (args[0] == "export" && args.Skip(3).Any(alias => alias.IndexOf('=') < 0)))
            {
                Console.Error.WriteLine(kUsage);
                // Exit code 2 means a usage error; every other path returns 0, even when a step's
                // call failed.
                return 2;
            }

            // TestStand's process has .NET's ODBC provider, schema collections included: here Mono's, with the stand-in's.
            OdbcMetadata.OdbcMetadataFactory.Register();
            var engine = new Engine();
            // A relative FILE is resolved against the current directory before the engine loads
            // it.
            SequenceFile sequenceFile = engine.GetSequenceFileEx(Path.GetFullPath(args[1]));
            Sequence sequence = sequenceFile.GetSequenceByName(args.Length > 2 ? args[2] : "MainSequence");
            if (args[0] == "tool")
            {
                // As the sequence editor's Tools menu does, on the file and sequence selected in its view.
                object toolArgs;
                NationalInstruments.TestStand.PropertyLoader.ImportExportTool.ImportExportTool.LaunchImportExportTool(
                    engine.NewEditContext(sequence.AsPropertyObject(), null, out toolArgs), sequenceFile, sequence);
                // Prints the file globals' default values and the sequence's locals after the tool
                // closes, so that changes made in the tool can be seen.
                PrintProperties("FileGlobals", sequenceFile.FileGlobalsDefaultValues);
                PrintProperties("Locals", sequence.Locals);
                return 0;
            }
            if (args[0] == "plugins" || args[0] == "legacy")
            {
                // The settings pane's plug-in list and the legacy editors need no particular step.
                object paneArgs;
                SequenceContext paneContext = engine.NewEditContext(sequence.AsPropertyObject(), null, out paneArgs);
                if (args[0] == "plugins")
                {
                    SettingsPane.Plugins(paneContext);
                }
                else
                {
                    LegacyEditors.Show(paneContext);
                }
                return 0;
            }
            // One execution serves all steps of a "run"; it is created for the other step commands
            // as well, though only "run" uses it.
            Execution execution = engine.NewExecution(sequenceFile, sequence.Name);
            // Steps are visited in Setup, Main and Cleanup order, and within each group in step
            // order.
            foreach (Step step in PropertyLoaderSteps(sequence))
            {
                // The settings pane works at edit time, on the step in the file.
                object editArgs;
                SequenceContext editContext = engine.NewEditContext(step.AsPropertyObject(), null, out editArgs);
                try
                {
                    switch (args[0])
                    {
                        case "run":
                            // As TestStand runs the step's code module, in the execution.
                            SequenceContext context = execution.NewSequenceContext(step);
                            // Import writes its outcome to the step's Result, which PrintResult
                            // then reads from the same context.
                            EntryPoints.Import(context);
                            PrintResult(context.Step);
                            PrintVariables(context);
                            break;
                        case "export":
                            // Aliases returns null when no ALIAS=LOOKUP argument was given.
                            EntryPoints.Export(editContext, true, Aliases(editContext, args));
                            PrintExportLocations(step, editContext);
                            break;
                        case "items":
                            SettingsPane.Items(editContext);
                            break;
                        case "preview":
                            SettingsPane.Preview(editContext);
                            break;
                        case "analyze":
                            // As TestStand's Sequence Analyzer calls the rule for each Property Loader step.
                            var analysisContext = new AnalysisContext(editContext, step);
                            PropertyLoaderAnalyzer.ValidatePropertyLoaderStep(analysisContext);
                            // Prints every message the rule added to the analysis context, each
                            // with its rule id.
                            analysisContext.Messages.ForEach(message => Console.WriteLine("Step \"{0}\": {1}: {2}", step.Name, message.RuleId, message.Text));
                            break;
                    }
                }
                catch (Exception e)
                {
                    // As the settings pane shows the error of a call, and goes on.
                    Console.WriteLine("Step \"{0}\": Error: {1}", step.Name, e.Message);
                }
            }
            return 0;
        }

        /// <summary>
        /// The aliases typed for an export (the ALIAS=LOOKUP arguments after the sequence), in the Property Loader's own
        /// alias collection, which the settings pane gets from a sequence file loader; null when none is typed.
        /// </summary>
        private static AliasNames Aliases(SequenceContext editContext, string[] args)
        {
            // Fewer than four arguments means that no ALIAS=LOOKUP argument follows the sequence
            // name.
            if (args.Length < 4)
            {
                return null;
            }
            // The context is created for an export, with import options made from empty and zero
            // values.
            PropertyLoaderContext loaderContext = EntryPointsForStepSettingsPane.CreatePropertyLoaderContext(editContext, "", "", Operation.Export,
                EntryPointsForStepSettingsPane.GetImportOptions("", false, false, 0, 0, ""), editContext.SequenceFile, false, true);
            // The loader is built over a new empty container; only its AliasNames collection is
            // used.
            AliasNames aliasNames = EntryPointsForStepSettingsPane.GetSequenceFileLoader(editContext.SequenceFile, loaderContext,
                editContext.Engine.NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0)).AliasNames;
            for (int i = 3; i < args.Length; i++)
            {
                // A split count of 2 keeps any later '=' in the lookup: "A=Locals.x=1" gives alias
                // "A" and lookup "Locals.x=1". Main has already checked that each argument
                // contains '='.
                string[] aliasAndLookup = args[i].Split(new[] { '=' }, 2);
                // Insert takes the lookup first and the alias second.
                aliasNames.Insert(aliasAndLookup[1], aliasAndLookup[0]);
            }
            return aliasNames;
        }

        private static System.Collections.Generic.IEnumerable<Step> PropertyLoaderSteps(Sequence sequence)
        {
            foreach (StepGroups group in new[] { StepGroups.StepGroup_Setup, StepGroups.StepGroup_Main, StepGroups.StepGroup_Cleanup })
            {
                for (int i = 0; i < sequence.GetNumSteps(group); i++)
                {
                    Step step = sequence.GetStep(i, group);
                    // A step is treated as a Property Loader step when it has a
                    // PropertyLoaderSources property, whatever its step type.
                    if (step.AsPropertyObject().Exists("PropertyLoaderSources", 0))
                    {
                        yield return step;
                    }
                }
            }
        }

        private static void PrintResult(Step step)
        {
            PropertyObject result = step.AsPropertyObject().GetPropertyObject("Result", 0);
            Console.WriteLine("Step \"{0}\":", step.Name);
            // When the step reports an error, only its code and message are printed and the
            // per-file results are skipped.
            if (result.GetValBoolean("Error.Occurred", 0))
            {
                Console.WriteLine("  Error {0}: {1}", result.GetValNumber("Error.Code", 0), result.GetValString("Error.Msg", 0));
                return;
            }
            // Each element of PropertyLoaderResults names a sequence file, with its count and list
            // of updated properties.
            PropertyObject results = result.GetPropertyObject("PropertyLoaderResults", 0);
            for (int i = 0; i < results.GetNumElements(); i++)
            {
                PropertyObject fileResult = results.GetPropertyObjectByOffset(i, 0);
                Console.WriteLine("  {0}: {1} properties updated", fileResult.GetValString("SequenceFile", 0), fileResult.GetValNumber("NumberOfUpdatedProperties", 0));
                PropertyObject updated = fileResult.GetPropertyObject("ListOfUpdatedProperties", 0);
                for (int j = 0; j < updated.GetNumElements(); j++)
                {
                    PropertyObject item = updated.GetPropertyObjectByOffset(j, 0);
                    // Old and new values both go through Format, so array values print as
                    // bracketed lists.
                    Console.WriteLine("    {0}: {1} -> {2}", item.GetValString("PropertyLookup", 0), Format(item.GetPropertyObject("OldValue", 0)), Format(item.GetPropertyObject("NewValue", 0)));
                }
            }
        }

        private static void PrintVariables(SequenceContext context)
        {
            Console.WriteLine("Values after the step:");
            PrintProperties("StationGlobals", context.StationGlobals);
            PrintProperties("FileGlobals", context.FileGlobals);
            PrintProperties("Locals", context.Locals);
            PrintProperties("Parameters", context.Parameters);
        }

        private static void PrintProperties(string prefix, PropertyObject parent)
        {
            for (int i = 0; i < parent.GetNumSubProperties(""); i++)
            {
                PropertyObject property = parent.GetNthSubProperty("", i, 0);
                string lookup = prefix + "." + property.Name;
                // Containers are printed recursively with the lookup as the new prefix, so a value
                // nested in a container prints as, for example, "StationGlobals.Group.Value".
                if (property.Type.ValueType == PropertyValueTypes.PropValType_Container)
                {
                    PrintProperties(lookup, property);
                }
                else
                {
                    Console.WriteLine("  {0} = {1}", lookup, Format(property));
                }
            }
        }

        /// <summary>
        /// Scalars print as their value string; arrays print element by element, for example "[1,
        /// 2, 3]", and an empty array prints as "[]".
        /// </summary>
        private static string Format(PropertyObject value)
        {
            if (value.Type.ValueType != PropertyValueTypes.PropValType_Array)
            {
                return value.GetValString("", 0);
            }
            var elements = new string[value.GetNumElements()];
            for (int i = 0; i < elements.Length; i++)
            {
                elements[i] = value.GetValStringByOffset(i, 0);
            }
            return "[" + string.Join(", ", elements) + "]";
        }

        private static void PrintExportLocations(Step step, SequenceContext context)
        {
            PropertyObject sources = step.AsPropertyObject().GetPropertyObject("PropertyLoaderSources", 0);
            for (int i = 0; i < sources.GetNumElements(); i++)
            {
                PropertyObject source = sources.GetPropertyObjectByOffset(i, 0);
                // Only enabled sources are printed, and each enabled source prints its own line.
                if (source.GetValBoolean("Enabled", 0))
                {
                    // The source location is an expression that is evaluated in the edit context,
                    // so the printed value is the evaluated location and not the expression text.
                    string location = context.AsPropertyObject().EvaluateEx(source.GetValString("Options.CommonOptions.Source.Location", 0), 0).GetValString("", 0);
                    Console.WriteLine("Step \"{0}\" exported to {1}", step.Name, location);
                }
            }
        }
    }
}
