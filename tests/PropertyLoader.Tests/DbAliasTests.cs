/*
 * Checks how DBAliasProcessor reads and writes alias tables, using table names built from a random
 * name for each instance. One test exports a Database source that has an alias location, edits the
 * exported value through its alias, and imports it back. One exports into an existing alias table,
 * and two read a malformed table and a missing one and check the exception messages. The helpers
 * build a processor and its context from the host's empty edit context, and read the alias table
 * back as sorted "alias=lookup" strings. Dispose drops all three tables and then disposes the
 * shared host.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using NationalInstruments.TestStand.Interop.API;
using Xunit;

namespace NationalInstruments.TestStand.PropertyLoader.Tests
{
    /// <summary>
    /// Alias tables in the database of PL_ODBC_CONNECTION (by default the PostgreSQL server .ci/db-setup starts), read and
    /// written by DBAliasProcessor, through the export and import of a Database source; each test works on tables of its own.
    /// </summary>
    public class DbAliasTests : IDisposable
    {
        private const string kDatabaseId = "76806EE6-BD0D-41AE-A58B-B3809508C92B";
        private readonly TestHost mHost = new TestHost();
        /// <summary>
        /// Takes 8 hex digits of a new GUID, so the alias, properties and groups tables of each
        /// instance have their own names.
        /// </summary>
        private readonly string mTable = "pl_aliases_" + Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void ExportStoresTheAliasesInANewAliasTableAndImportResolvesThem()
        {
            SequenceFile file = mHost.OpenSequenceFile(TestHost.Sources(TestHost.Source(true, kDatabaseId, "Database", TestHost.OdbcConnectionString, 0, 0,
                TestHost.Group("G", "Sequence[\"MainSequence\"].Locals.Limit"))), "<Prop Name=\"Limit\" Type=\"Number\" Value=\"4\"/>");
            PropertyObject options = TestHost.LoadStep(file).AsPropertyObject().GetPropertyObject("PropertyLoaderSources[0].Options", 0);
            // The alias location is a quoted string expression. The group and property tables
            // share the alias table's name as a prefix.
            options.SetValString("CommonOptions.Source.AliasLocation", (int)PropertyOptions.PropOption_InsertIfMissing, "\"" + mTable + "\"");
            options.SetValString("PluginSpecific.GroupTableName", (int)PropertyOptions.PropOption_InsertIfMissing, mTable + "_groups");
            options.SetValString("PluginSpecific.PropertyTableName", (int)PropertyOptions.PropOption_InsertIfMissing, mTable + "_properties");
            var aliasNames = new CAliasNames();
            // Maps the lookup of the local Limit to the alias "Limit".
            aliasNames.Insert("Sequence[MainSequence].Locals.Limit", "Limit");

            mHost.ExportStep(file, aliasNames);
            // The export creates the alias table with exactly one row.
            Assert.Equal(new[] { "Limit=Sequence[MainSequence].Locals.Limit" }, Rows());
            // The property table stores the aliased lookup as "<Limit>". The export wrote 4 there,
            // so an import that gives 9 proves the alias resolved back to Locals.Limit.
            TestHost.Sql(mTable, "UPDATE {0}_properties SET value = '9' WHERE lookup = '<Limit>'");
            Assert.Equal(9, mHost.RunStep(file).Locals.GetValNumber("Limit", 0));
        }

        [Fact]
        public void ExportToAnExistingAliasTableUpdatesItsRowsAndAddsNewOnes()
        {
            // Both existing rows point at Locals.Low, so the result shows which rows the export
            // changed.
            TestHost.Sql(mTable, "CREATE TABLE \"{0}\" (\"ALIAS_NAME\" VARCHAR(254) PRIMARY KEY, \"PROPERTY_LOOKUP\" TEXT)",
                "INSERT INTO \"{0}\" VALUES ('Limit', 'Sequence[MainSequence].Locals.Low')", "INSERT INTO \"{0}\" VALUES ('LowLimit', 'Sequence[MainSequence].Locals.Low')");
            var aliases = new AldeLor.AliasItemsList();
            aliases.AliasItems.Add(new AldeLor.AliasItem("Limit", "Sequence[MainSequence].Locals.Limit"));
            aliases.AliasItems.Add(new AldeLor.AliasItem("Gain", "FileGlobals.Gain"));
            // Limit is in the list and in the table, so it is updated; Gain is new, so it is
            // added; LowLimit is not in the list, so it is kept as it was.
            Processor().ExportAliasInformationToDB(aliases, mTable);
            // The rows come back sorted by alias name: Gain, Limit, LowLimit.
            Assert.Equal(new[] { "Gain=FileGlobals.Gain", "Limit=Sequence[MainSequence].Locals.Limit", "LowLimit=Sequence[MainSequence].Locals.Low" }, Rows());
        }

        [Fact]
        public void AliasTableWithAnUnexpectedColumnIsRejected()
        {
            // The second column is named LOOKUP instead of PROPERTY_LOOKUP, and the error reports
            // it at position 1, the second column.
            TestHost.Sql(mTable, "CREATE TABLE \"{0}\" (\"ALIAS_NAME\" VARCHAR(254), \"LOOKUP\" TEXT)");
            var error = Assert.Throws<InvalidDataException>(() => Processor().ReadAliasFromDB(mTable, new CAliasNames(Context())));
            Assert.Equal("The column 'LOOKUP' at position 1 was not expected. The column must be 'PROPERTY_LOOKUP'.", error.Message);
        }

        [Fact]
        public void MissingAliasTableIsReported()
        {
            // No table is created, so the read must fail on a missing table.
            var error = Assert.Throws<InvalidDataException>(() => Processor().ReadAliasFromDB(mTable, new CAliasNames(Context())));
            Assert.Equal("The alias table '" + mTable + "' was not found in the database.", error.Message);
        }

        #region Helpers

        private CPropertyLoaderContext Context()
        {
            return new CPropertyLoaderContext(mHost.EmptyEditContext(), true, TestHost.OdbcConnectionString, mTable, Operation.Export, true);
        }

        private DBAliasProcessor Processor()
        {
            return new DBAliasProcessor(TestHost.OdbcConnectionString, Context());
        }

        private List<string> Rows()
        {
            var rows = new List<string>();
            using (var connection = new OdbcConnection(TestHost.OdbcConnectionString))
            using (var command = new OdbcCommand(string.Format("SELECT * FROM \"{0}\" ORDER BY 1", mTable), connection))
            {
                connection.Open();
                using (OdbcDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Each row becomes "alias=lookup", built from the first two columns.
                        rows.Add(reader.GetString(0) + "=" + reader.GetString(1));
                    }
                }
            }
            return rows;
        }

        public void Dispose()
        {
            // Each test creates only some of the tables, so IF EXISTS keeps the drop from failing.
            // The host is disposed after the tables are dropped.
            TestHost.Sql(mTable, "DROP TABLE IF EXISTS \"{0}\", {0}_properties, {0}_groups");
            mHost.Dispose();
        }

        #endregion
    }
}
