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
    /// written by DBAliasProcessor; each test works on a table of its own name and drops it.
    /// </summary>
    public class DbAliasTests : IDisposable
    {
        internal static readonly string ConnectionString = Environment.GetEnvironmentVariable("PL_ODBC_CONNECTION")
            ?? "Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=5432;Database=propertyloader;Uid=pl;Pwd=pl;";

        private readonly TestHost mHost = new TestHost();
        private readonly string mTable = "Aliases_" + Guid.NewGuid().ToString("N").Substring(0, 8);

        static DbAliasTests()
        {
            OdbcMetadata.OdbcMetadataFactory.Register();
        }

        [Fact]
        public void AliasesAreReadFromTheAliasTable()
        {
            Sql("CREATE TABLE \"{0}\" (\"ALIAS_NAME\" VARCHAR(254) PRIMARY KEY, \"PROPERTY_LOOKUP\" TEXT)",
                "INSERT INTO \"{0}\" VALUES ('Limit', 'Sequence[\"MainSequence\"].Locals.Limit'), ('Gain', 'FileGlobals.Gain')");
            CAliasNames aliasNames = new CAliasNames(Context());
            Processor().ReadAliasFromDB(mTable, aliasNames);
            Assert.Equal("Sequence[\"MainSequence\"].Locals.Limit", aliasNames.GetItemByAlias("Limit").Lookup);
            Assert.Equal("FileGlobals.Gain", aliasNames.GetItemByAlias("Gain").Lookup);
        }

        [Fact]
        public void ExportCreatesTheAliasTableThenUpdatesItsRows()
        {
            Export("Limit", "Locals.Limit");
            Assert.Equal(new[] { "Limit=Locals.Limit" }, Rows());
            Export("Limit", "Locals.Low", "Gain", "FileGlobals.Gain");
            Assert.Equal(new[] { "Gain=FileGlobals.Gain", "Limit=Locals.Low" }, Rows());
        }

        [Fact]
        public void AliasTableWithAnUnexpectedColumnIsRejected()
        {
            Sql("CREATE TABLE \"{0}\" (\"ALIAS_NAME\" VARCHAR(254), \"LOOKUP\" TEXT)");
            var error = Assert.Throws<InvalidDataException>(() => Processor().ReadAliasFromDB(mTable, new CAliasNames(Context())));
            Assert.Equal("The column 'LOOKUP' at position 1 was not expected. The column must be 'PROPERTY_LOOKUP'.", error.Message);
        }

        [Fact]
        public void MissingAliasTableIsReported()
        {
            var error = Assert.Throws<InvalidDataException>(() => Processor().ReadAliasFromDB(mTable, new CAliasNames(Context())));
            Assert.Equal("The alias table '" + mTable + "' was not found in the database.", error.Message);
        }

        #region Helpers

        private CPropertyLoaderContext Context()
        {
            object editArgs;
            SequenceContext context = mHost.Engine.NewEditContext(mHost.Engine.NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0), null, out editArgs);
            return new CPropertyLoaderContext(context, true, ConnectionString, mTable, Operation.Export, true);
        }

        private DBAliasProcessor Processor()
        {
            return new DBAliasProcessor(ConnectionString, Context());
        }

        private void Export(params string[] aliasAndLookups)
        {
            var aliases = new AldeLor.AliasItemsList();
            for (int i = 0; i < aliasAndLookups.Length; i += 2)
            {
                aliases.AliasItems.Add(new AldeLor.AliasItem(aliasAndLookups[i], aliasAndLookups[i + 1]));
            }
            Processor().ExportAliasInformationToDB(aliases, mTable);
        }

        private List<string> Rows()
        {
            var rows = new List<string>();
            using (var connection = new OdbcConnection(ConnectionString))
            using (var command = new OdbcCommand(string.Format("SELECT * FROM \"{0}\" ORDER BY 1", mTable), connection))
            {
                connection.Open();
                using (OdbcDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(reader.GetString(0) + "=" + reader.GetString(1));
                    }
                }
            }
            return rows;
        }

        private void Sql(params string[] statements)
        {
            using (var connection = new OdbcConnection(ConnectionString))
            {
                connection.Open();
                foreach (string statement in statements)
                {
                    new OdbcCommand(string.Format(statement, mTable), connection).ExecuteNonQuery();
                }
            }
        }

        public void Dispose()
        {
            Sql("DROP TABLE IF EXISTS \"{0}\"");
            mHost.Dispose();
        }

        #endregion
    }
}
