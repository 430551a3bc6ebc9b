using System;
using System.Collections.Generic;

namespace NationalInstruments.TestStand.PropertyLoader
{
	/// <summary>
	/// This class implements the API for the Property Loader's Plugin Module.
	/// </summary>
	internal class PluginModule : IPluginModule
	{
		/// <summary>
		/// Constructor of the PluginModule class. Used to create an PluginModule object. This constructor is marked internal so as to prevent instantiation
		/// of PluginModule class outside of the PropertyLoader assembly.
		/// </summary>
		/// <param name="propertyLoaderPlugins">Represents the object which implements the IPropertyLoaderPlugins interface. For more about IPropertyLoaderPlugins interface
		/// please refer to documentation of the IPropertyLoaderPlugins</param>
		/// <param name="pluginPath">Represents the plugin path from where the plugin shall be imported.</param>
		/// <param name="pluginType">Represents the type of PluginModule object</param>
		internal PluginModule(IPropertyLoaderPlugins propertyLoaderPlugins, string pluginPath, PluginType pluginType)
		{
			// propertyLoaderPlugins may be null, in which case Load discovers the plugins from
			// pluginPath when first needed. IsPlugin starts true and PluginContainError starts
			// false until a caller sets them otherwise.
			mPropertyLoaderPlugins = propertyLoaderPlugins;
			mPluginPath = pluginPath;
			mPluginType = pluginType;
			mPropertyLoaderPluginInfos = new List<PropertyLoaderPluginInfo>();
			IsPlugin = true;
			PluginContainError = false;
			ErrorDescription = String.Empty;
		}

		/// <summary>
		/// Holds <see cref="NationalInstruments.TestStand.PropertyLoader.IPropertyLoaderPlugins"/> collection.
		/// </summary>
		public IPropertyLoaderPlugins PropertyLoaderPlugins
		{
			get { return mPropertyLoaderPlugins; }
		}

		/// <summary>
		/// Holds Plugin Path from which the file has to be loaded.
		/// </summary>
		public string PluginPath
		{
			get { return mPluginPath; }
		}

		/// <summary>
		/// Determines whether the given file path has a plug-in or not. 
		/// </summary>
		/// <returns>True if the given file has a plugin or False.</returns>
		public bool IsPlugin { get; set; }

		/// <summary>
		/// Determines whether the given file path has a plug-in or not and whether it should be used by Import/Export Operation.
		/// </summary>
		public bool PluginContainError { get; set; }

		/// <summary>
		/// Returns the error description of the given file path if it has a plugin.
		/// </summary>
		/// <returns>Error  description.</returns>
		public string ErrorDescription { get; set; }

		/// <summary>
		/// Gets the type of the plugin i.e Managed, Native, LabVIEW.
		/// </summary>
		public PluginType Type
		{
			get { return mPluginType; }
		}

		/// <summary>
		/// Returns the collection of the plugin informations for all the properties contained in <see cref="NationalInstruments.TestStand.PropertyLoader.IPluginModule"/>.
		/// </summary>
		public IList<PropertyLoaderPluginInfo> PluginInformations
		{
			get { return mPropertyLoaderPluginInfos;}
		}

		/// <summary>
		/// Load the plugin module.
		/// </summary>
		public void Load()
		{		
			// Does nothing if the plugins are already loaded, or if the module is marked as not a
			// plugin or as erroneous. Callers can therefore call Load any number of times.
			if (mPropertyLoaderPlugins == null && IsPlugin && (!PluginContainError))
			{
				IPluginDiscoverer pluginDiscoverer = GetPluginDiscoverer(Type);
				// Discovers the file again and keeps only the plugin collection from the temporary
				// module. The rest of that module, including its plugin information, is dropped.
				mPropertyLoaderPlugins = pluginDiscoverer.GetPluginModuleInFile(PluginPath).PropertyLoaderPlugins;
			}
		}

		/// <summary>
		/// Unload the plugin module.
		/// </summary>
		public void Unload()
		{
			if (mPropertyLoaderPlugins != null)
			{
				if (Type == PluginType.NativePlugin || Type == PluginType.LabVIEWPlugin)
				{
					// For managed plugin clean-up is done by CLR. Native plugin is a ComObject, so we will have to call Dispose to
					// release in case of native or LabVIEW plugins.
					var disposableObject = mPropertyLoaderPlugins as IDisposable;
					if (disposableObject != null)
					{
						disposableObject.Dispose();
					}
				}
				// Clearing the reference lets a later Load reload the file. For managed plugins
				// this is the only release step.
				mPropertyLoaderPlugins = null;
			}
		}

		/// <summary>
		/// Releases the managed and unmanaged resources for the PluginModules object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose of the ComObject if Plugin is native/LabVIEW, release references to mPropertyLoaderPlugin and plugin informations.
		/// </summary>
		/// <param name="disposing">True to release both managed and unmanaged resources, False to release only unmanaged resources.</param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				//dispose the cpp\labview plugin module it is loaded.
				Unload();

				// After disposal the module holds no plugin information, so ID lookups no longer
				// match it.
				mPropertyLoaderPluginInfos.Clear();
				mPropertyLoaderPlugins = null;
			}
		}

		/// <summary>
		/// Based on the plugin type, it returns the corresponding IPluginDisoverer object.
		/// </summary>
		/// <param name="type">The type of the plugin</param>
		/// <returns><see cref="NationalInstruments.TestStand.PropertyLoader.IPluginDiscoverer"/></returns>
		private static IPluginDiscoverer GetPluginDiscoverer(PluginType type)
		{
			IPluginDiscoverer pluginDiscoverer = null;

			// Any other plugin type yields null.
			if (type == PluginType.ManagedPlugin)
			{
				pluginDiscoverer = new ManagedPluginDiscoverer();
			}
			else if (type == PluginType.NativePlugin)
			{
				pluginDiscoverer = new NativePluginDiscoverer();
			}
			else if (type == PluginType.LabVIEWPlugin)
			{
				pluginDiscoverer = new LabVIEWPluginDiscoverer();
			}

			return pluginDiscoverer;
		}

		/// <summary>
		/// This method will load all the PropertyLoader plug-ins and query each one of them to get their information. This information will
		/// then be cached in the <see cref="NationalInstruments.TestStand.PropertyLoader.IPluginModule.PluginInformations"/>
		/// </summary>
		public void PopulatePropertyLoaderPluginInfo()
		{
			if (IsPlugin
				&& (!PluginContainError))
			{
				// Cleared first so that repeated calls replace the cached information instead of
				// appending to it.
				PluginInformations.Clear();
				Load();
				
				foreach (IPropertyLoaderPlugin propertyLoaderPlugin in PropertyLoaderPlugins)
				{
					// Each plugin gets a fresh info object, added in the enumeration order of the
					// plugin collection. Lookups that pair PluginInformations[i] with the i-th
					// plugin rely on this order. The plugins remain loaded afterwards until Unload
					// is called.
					CPropertyLoaderPluginInfo propertyLoaderPluginInformation = new CPropertyLoaderPluginInfo();
					propertyLoaderPlugin.GetPluginInformation(propertyLoaderPluginInformation);
					PluginInformations.Add(propertyLoaderPluginInformation);
				}
			}
		}

		#region Private Members

		/// <summary>
		/// Holds PluginType, It can be Managed, Native The Plugin Type.
		/// </summary>
		private PluginType mPluginType;
		/// <summary>
		/// Holds <see cref="NationalInstruments.TestStand.PropertyLoader.IPropertyLoaderPlugins"/> collection.
		/// </summary>
		private IPropertyLoaderPlugins mPropertyLoaderPlugins;
		/// <summary>
		/// Holds Plugin Path from which the file has to be loaded
		/// </summary>
		private string mPluginPath;
		/// <summary>
		/// Contains the collection of plugin informations for all the properties contained in <see cref="NationalInstruments.TestStand.PropertyLoader.IPluginModule"/>.
		/// </summary>
		private List<PropertyLoaderPluginInfo> mPropertyLoaderPluginInfos;

		#endregion
	}
}
