using System;
using System.Data.Odbc;
using System.IO;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoader.Tests
{
    /// <summary>
    /// Does the host's part for the tests: writes a sequence file in the stand-in's format into a folder of its own,
    /// opens it and runs its Property Loader step as TestStand runs a step's code module.
    /// </summary>
    internal sealed class TestHost : IDisposable
    {
        /// <summary>Id of the CSV plug-in.</summary>
        internal const string CsvId = "41DC9DED-3DD3-4F46-89E2-BA08B660973B";
        /// <summary>Header row of the CSV plug-in's table.</summary>
        internal const string CsvHeader = "Group,Sequence,StepId,Category,Lookup,Type,Dimensions,Value\n";
        /// <summary>ODBC connection string of the test database (PL_ODBC_CONNECTION, by default the PostgreSQL server .ci/db-setup starts).</summary>
        internal static readonly string OdbcConnectionString = Environment.GetEnvironmentVariable("PL_ODBC_CONNECTION")
            ?? "Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=5432;Database=propertyloader;Uid=pl;Pwd=pl;";

        internal readonly Engine Engine = new Engine();

        /// <summary>
        /// Each host gets a fresh folder, so concurrent hosts never share files. Dispose removes it
        /// with everything in it.
        /// </summary>
        internal readonly string Folder = Path.Combine(Path.GetTempPath(), "PropertyLoaderTests", Guid.NewGuid().ToString("N"));

        /// <summary>
        /// A static constructor runs once, before the first host is made, so the provider is
        /// registered once per process.
        /// </summary>
        static TestHost()
        {
            // TestStand's process has .NET's ODBC provider, schema collections included: here Mono's, with the stand-in's.
            OdbcMetadata.OdbcMetadataFactory.Register();
        }

        internal TestHost()
        {
            Directory.CreateDirectory(Folder);
        }

        /// <summary>A sequence file with file globals, locals and one Property Loader step whose sources are given.</summary>
        internal SequenceFile OpenSequenceFile(string sourcesXml, string localsXml = "", string fileGlobalsXml = "")
        {
            // The name is fixed, so opening a second file on one host overwrites the first on
            // disk.
            string path = Path.Combine(Folder, "Test.seq.xml");
            File.WriteAllText(path,
                "<SequenceFile><FileGlobals>" + fileGlobalsXml + "</FileGlobals><Sequence Name=\"MainSequence\"><Locals>" + localsXml + "</Locals><Main>" +
                "<Step Name=\"Load\" Type=\"NI_PropertyLoader\" Id=\"ID#:Load\">" + sourcesXml + "</Step>" +
                "<Step Name=\"Measure\" Type=\"Action\" Id=\"ID#:Measure\"><Prop Name=\"Limit\" Type=\"Number\" Value=\"1\"/></Step>" +
                "</Main></Sequence></SequenceFile>");
            return Engine.GetSequenceFileEx(path);
        }

        /// <summary>One source element of the step's PropertyLoaderSources array.</summary>
        internal static string Source(bool enabled, string pluginId, string pluginName, string location, int missingInSourceAction = 0, int missingInDestinationAction = 0, string groupXml = "")
        {
            // Location holds an expression, so the path is wrapped in escaped quotes to make it a
            // string literal. bool concatenates as "True" or "False", and the one name fills both
            // PluginName and Format.
            return "<Prop><Prop Name=\"Enabled\" Value=\"" + enabled + "\"/><Prop Name=\"PluginId\" Value=\"" + pluginId + "\"/>" +
                "<Prop Name=\"PluginName\" Value=\"" + pluginName + "\"/><Prop Name=\"Format\" Value=\"" + pluginName + "\"/>" +
                "<Prop Name=\"Options\"><Prop Name=\"CommonOptions\"><Prop Name=\"Source\"><Prop Name=\"Location\" Value=\"&quot;" + location + "&quot;\"/></Prop>" +
                "<Prop Name=\"PropertiesMissingInSourceAction\" Value=\"" + missingInSourceAction + "\"/>" +
                "<Prop Name=\"PropertiesMissingInDestinationAction\" Value=\"" + missingInDestinationAction + "\"/>" + groupXml + "</Prop></Prop></Prop>";
        }

        /// <summary>The source's one property loader group, with its selected property lookups.</summary>
        internal static string Group(string groupId, params string[] selectedProperties)
        {
            string selected = "";
            foreach (string lookup in selectedProperties)
            {
                // Lookups go into an XML attribute, so their double quotes are written as &quot;
                // to keep the attribute closed.
                selected += "<Prop Value=\"" + lookup.Replace("\"", "&quot;") + "\"/>";
            }
            // Upper is the last index, not the count: two lookups give Upper="[1]", and none give
            // "[-1]", an empty array.
            return "<Prop Name=\"SequenceFile\"><Prop Name=\"PropertyLoaderGroups\" Upper=\"[0]\"><Prop><Prop Name=\"GroupId\" Value=\"" + groupId + "\"/>" +
                "<Prop Name=\"SelectedProperties\" Upper=\"[" + (selectedProperties.Length - 1) + "]\">" + selected + "</Prop></Prop></Prop></Prop>";
        }

        /// <summary>Writes a file beside the sequence file.</summary>
        internal string WriteFile(string name, string text)
        {
            string path = Path.Combine(Folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        internal static string Sources(params string[] sources)
        {
            // Same last-index rule as in Group: no sources give Upper="[-1]".
            return "<Prop Name=\"PropertyLoaderSources\" Upper=\"[" + (sources.Length - 1) + "]\">" + string.Concat(sources) + "</Prop>";
        }

        /// <summary>Runs the file's Property Loader step in a new execution and returns the step's run-time context.</summary>
        internal SequenceContext RunStep(SequenceFile sequenceFile)
        {
            // A context for the Load step in a new execution, handed to Import as the step's code
            // module would get it.
            SequenceContext context = Engine.NewExecution(sequenceFile, "MainSequence").NewSequenceContext(LoadStep(sequenceFile));
            EntryPoints.Import(context);
            return context;
        }

        /// <summary>Exports through the file's Property Loader step at edit time, as the step's settings pane does.</summary>
        internal void ExportStep(SequenceFile sequenceFile, CAliasNames aliasNames = null)
        {
            EntryPoints.Export(EditContext(sequenceFile), true, aliasNames);
        }

        /// <summary>The edit-time context of the file's Property Loader step, as its settings pane has it.</summary>
        internal SequenceContext EditContext(SequenceFile sequenceFile)
        {
            object editArgs;
            return Engine.NewEditContext(LoadStep(sequenceFile).AsPropertyObject(), null, out editArgs);
        }

        /// <summary>An edit-time context of no particular object.</summary>
        internal SequenceContext EmptyEditContext()
        {
            object editArgs;
            // An empty container serves as the edited object.
            return Engine.NewEditContext(Engine.NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0), null, out editArgs);
        }

        /// <summary>Runs the statements, with {0} replaced by the table name, on the test database.</summary>
        internal static void Sql(string table, params string[] statements)
        {
            using (var connection = new OdbcConnection(OdbcConnectionString))
            {
                connection.Open();
                foreach (string statement in statements)
                {
                    // string.Format runs over every statement, so any literal brace in the SQL
                    // must be doubled as {{ or }}.
                    new OdbcCommand(string.Format(statement, table), connection).ExecuteNonQuery();
                }
            }
        }

        internal static Step LoadStep(SequenceFile sequenceFile)
        {
            return sequenceFile.GetSequenceByName("MainSequence").GetStepByUniqueId("ID#:Load");
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// A TestStand root of the test's own (TESTSTAND_STANDIN_ROOT) holding the installed strings and types and the given
    /// plug-in files; on Dispose the previous root is set back and its plug-ins discovered again.
    /// </summary>
    internal sealed class PluginRoot : IDisposable
    {
        private readonly TestHost mHost;
        /// <summary>
        /// Read when the field is initialized, before the constructor sets the variable, so Dispose
        /// can put back the earlier value. Null removes the variable again.
        /// </summary>
        private readonly string mPreviousRoot = Environment.GetEnvironmentVariable("TESTSTAND_STANDIN_ROOT");

        /// <summary>Lays out the root and makes it the engine's root.</summary>
        /// <param name="host">The test's host.</param>
        /// <param name="pluginFileNames">Names of the plug-in files to put in Components/PropertyLoader.</param>
        /// <param name="copyOf">File to copy under each name, or null for a file that is not an assembly.</param>
        internal PluginRoot(TestHost host, string pluginFileNames, string copyOf)
        {
            mHost = host;
            string root = Path.Combine(host.Folder, "TestStand");
            foreach (string folder in new[] { Path.Combine("Components", "Language", "English"), Path.Combine("Components", "TypePalettes") })
            {
                Directory.CreateDirectory(Path.Combine(root, folder));
                // File.Copy does not overwrite, so a second PluginRoot on the same host fails
                // here.
                foreach (string file in Directory.GetFiles(Path.Combine(Engine.RootFolder, folder)))
                {
                    File.Copy(file, Path.Combine(root, folder, Path.GetFileName(file)));
                }
            }
            Directory.CreateDirectory(Path.Combine(root, "Components", "PropertyLoader"));
            // Each comma-separated name becomes one file. A repeated name overwrites the
            // placeholder text but throws when copying an assembly.
            foreach (string pluginFileName in pluginFileNames.Split(','))
            {
                string path = Path.Combine(root, "Components", "PropertyLoader", pluginFileName);
                if (copyOf == null)
                {
                    File.WriteAllText(path, "fake plug-in");
                }
                else
                {
                    File.Copy(copyOf, path);
                }
                // Joined with backslashes rather than Path.Combine, to match TestStand's form of
                // the name. Only the last name is kept.
                PluginPath = root + "\\Components\\PropertyLoader\\" + pluginFileName;
            }
            // This is set only after the files are in place. Nothing is discovered from the new
            // root until Discover is called.
            Environment.SetEnvironmentVariable("TESTSTAND_STANDIN_ROOT", root);
        }

        /// <summary>The (last) plug-in file as TestStand names it.</summary>
        internal string PluginPath { get; }

        /// <summary>Sets the engine and an edit context of the test's host as the static properties, as an entry point does.</summary>
        internal IDisposable SetStaticProperties()
        {
            return new DisposableStaticProperties(mHost.EmptyEditContext());
        }

        /// <summary>Discovers the plug-ins of the current root.</summary>
        internal void Discover()
        {
            // RePopulatePlugins runs with the static properties set, as under an entry point, and
            // they are disposed again right after.
            using (SetStaticProperties())
            {
                PluginModules.Instance.RePopulatePlugins();
            }
        }

        public void Dispose()
        {
            // Restore the root before discovering again, so later tests see the earlier root's
            // plug-ins rather than this one's.
            Environment.SetEnvironmentVariable("TESTSTAND_STANDIN_ROOT", mPreviousRoot);
            Discover();
        }
    }
}
