using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Security;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoader.AldeLor
{
	/// <summary>
	/// Structure that contains the connection properties of a database connection
	/// </summary>
	internal struct DatabaseConnectionProperties
	{
		private string mConnectionString;
		private string mConnectionName;
		private string mProviderName;

		public string ProviderName
		{	
			get
			{
				return mProviderName;
			}
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">Name of the database configuration defined in Database.config</param>
		/// <param name="connectionString">Connection string</param>
		/// <param name="provider">Database provider</param>
		internal  DatabaseConnectionProperties(string name, string connectionString, string provider)
		{
			mConnectionName = name;
			mConnectionString = connectionString;
			mProviderName = provider;
		}
	}

	/// <summary>
	/// Structure that contains information about the current connection to the database. This class is a wrapper 
	/// on top of the ADO.NET provider that is being used to connect to the database
	/// </summary>
	internal class DatabaseConnection
	{
		/// <summary>
		/// Holds an open connection for a DataManager, along with the product type found when it
		/// was opened.
		/// </summary>
		private DatabaseConnectionProperties mConnectionProperties;
		private DBMSTypes mDatabase;
		private string mServer;
		private DbConnection mDbConnection;
		private Engine mEngine;
		public Engine Engine { get { return mEngine; } }

		/// <summary>
		/// Database configuration properties. These are defined in the file Database.config. For every database
		/// connection that is defined, there is one entry in the config file.
		/// </summary>
		public DatabaseConnectionProperties ConnectionProperties
		{
			get
			{
				return mConnectionProperties;
			}
		}

		/// <summary>
		/// Database that we are connected to Type = <see cref="DBMSTypes"/>.
		/// The name is what is specified in the connection string
		/// </summary>
		public DBMSTypes Database
		{
			get
			{
				return mDatabase;
			}
		}

		/// <summary>
		/// The object that allows us to talk with the database. This object is created as per the database 
		/// configuration file "Database.config"
		/// </summary>
		public DbConnection dbConnection
		{
			get
			{
				return mDbConnection;
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="metaDataManager">MetaDataManager object</param>
		internal DatabaseConnection(MetaDataManager metaDataManager)
		{
			// Takes the MetaDataManager's connection without disposing that manager.
			mEngine = metaDataManager.Engine;
			// The null-conditional lets a null connection reach the check below instead of
			// throwing NullReferenceException.
			mConnectionProperties = new DatabaseConnectionProperties(metaDataManager.ConnectionName, metaDataManager.DbConnection?.ConnectionString, metaDataManager.Provider);
			mDbConnection = metaDataManager.DbConnection;
			if (mDbConnection == null)
			{
				string formattedString = ErrorString.GetErrorDescription(Engine, "CREATING_CON_RETURNED_NULL");
				throw new System.ArgumentException(formattedString);
			}
			mDatabase = metaDataManager.DatabaseType;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="connectionString">Connection string</param>
		/// <param name="name">Name of the database configuration defined in Database.config</param>
		/// <param name="engine">Engine object</param>
		internal DatabaseConnection(string connectionString, string name, Engine engine)
		{
			mEngine = engine;
			try
			{
				using (MetaDataManager metaDataManager = new MetaDataManager(connectionString, name, engine))
				{
					mConnectionProperties = new DatabaseConnectionProperties(name, connectionString, metaDataManager.Provider);
					mDbConnection = metaDataManager.DbConnection;
					if (mDbConnection == null)
					{
						string formattedString = ErrorString.GetErrorDescription(Engine, "CREATING_CON_RETURNED_NULL");
						throw new System.ArgumentException(formattedString);
					}
					// Asks again for the product, this time keeping the server and version text in
					// mServer.
					mDatabase = metaDataManager.GetDatabaseProduct(out mServer);
				}
			}
			catch (Exception e)
			{
				string formattedString = ErrorString.GetErrorDescription(Engine, "ERROR_INIT_METADATA");
				string formattedMessage = ErrorString.GetErrorDescription(Engine, "ERROR_MSG", e.Message);
				throw new System.ArgumentException(formattedString + formattedMessage);
			}
		}

	}
}
