// Stand-in for the schema part of .NET Framework's ODBC provider (the "System.Data.Odbc" DbProviderFactory): Mono's
// OdbcConnection opens connections and runs queries, but its GetSchema throws (Mono ships no ODBC metadata).
// This factory hands everything to Mono's OdbcFactory and OdbcConnection, except GetSchema, which OdbcMetadataConnection
// answers from the database's own catalog (see there).
//
// Registration: Mono's DbProviderFactories.GetFactory(invariant) reads only its provider table, built from the
// configuration with the framework's own entries (Odbc among them) put over any app.config entry. Mono 6.8 also has
// DbProviderFactories.RegisterFactory, but it only fills a dictionary that GetFactory(invariant) never reads. So Register()
// points the provider table's "System.Data.Odbc" row at this factory (through reflection: the table is private and
// its type column read-only).
using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Reflection;

namespace OdbcMetadata
{
    /// <summary>
    /// The "System.Data.Odbc" provider factory with schema collections: Mono's ODBC objects, connections wrapped in
    /// <see cref="OdbcMetadataConnection"/>.
    /// </summary>
    public sealed class OdbcMetadataFactory : DbProviderFactory
    {
        /// <summary>The provider invariant name this factory stands in for.</summary>
        public const string InvariantName = "System.Data.Odbc";

        /// <summary>The instance DbProviderFactories hands out (it reads the public static field Instance).</summary>
        public static readonly OdbcMetadataFactory Instance = new OdbcMetadataFactory();

        /// <summary>
        /// Makes DbProviderFactories.GetFactory("System.Data.Odbc") return this factory in this process.
        /// </summary>
        public static void Register()
        {
            DbProviderFactories.GetFactoryClasses(); // builds the provider table
            FieldInfo tableField = typeof(DbProviderFactories).GetField("_providerTable", BindingFlags.NonPublic | BindingFlags.Static);
            DataTable providerTable = (DataTable)tableField.GetValue(null);
            DataColumn typeColumn = providerTable.Columns["AssemblyQualifiedName"];
            typeColumn.ReadOnly = false;
            providerTable.Rows.Find(InvariantName)[typeColumn] = typeof(OdbcMetadataFactory).AssemblyQualifiedName;
            typeColumn.ReadOnly = true;
        }

        /// <summary>A connection whose GetSchema answers from the database.</summary>
        public override DbConnection CreateConnection()
        {
            return new OdbcMetadataConnection(new OdbcConnection());
        }

        /// <summary>Mono's ODBC command builder.</summary>
        public override DbCommandBuilder CreateCommandBuilder()
        {
            return OdbcFactory.Instance.CreateCommandBuilder();
        }

        /// <summary>Mono's ODBC data adapter.</summary>
        public override DbDataAdapter CreateDataAdapter()
        {
            return OdbcFactory.Instance.CreateDataAdapter();
        }
    }
}
