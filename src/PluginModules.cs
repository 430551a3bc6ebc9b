using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using NationalInstruments.TestStand.TSUtils;
using TEFwk = Win32Interop.TEFwk;
using API = NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoader
{
	/// <summary>
	/// PluginModules is a collection of plugin modules that the Property Loader utility discovers during the import/export operation. A plugin module is either a managed plugin written in .NET or computer level unmanaged plugin written in C++. 
	/// </summary>
	/// <remarks>
	/// Plugin modules provide the Property Loader utility with the implementation of methods to import or export property data in a specific format.
	/// </remarks>
	public sealed class PluginModules : IReadOnlyCollection<IPluginModule>, IEnumerable<IPluginModule>
	{
		/// <summary>
		/// Lazy&lt;T&gt; in its default mode builds only one instance, even when first accessed
		/// from several threads at once. The constructor only creates the discoverers; no directory
		/// is searched until a lookup or RePopulatePlugins runs.
		/// </summary>
		private static readonly Lazy<PluginModules> mPluginModulesInstance = new Lazy<PluginModules>(() => CreateAndCachePluginModulesInstance());
		private static PluginModules CreateAndCachePluginModulesInstance()
		{
			return new PluginModules();
		}

		private object lockObject = new object();

		private List<IPluginModule> mPluginModules = new List<IPluginModule>();

		/// <summary>
		/// The internal to class list to contain instances of <see cref="IPluginDiscoverer"/>. At initialization two implementations of abstract class
		/// <see cref="IPluginDiscoverer"/> is added
		/// </summary>
		private List<IPluginDiscoverer> mPluginDiscoverers = new List<IPluginDiscoverer>();

		/// <summary>
		/// The internal to class list of paths where loader will check for the plugins.
		/// </summary>
		private List<string> mPluginSearchDirectories = new List<string>();
		/// <summary>
		/// Set only at the end of RePopulatePlugins and never reset in this class. Once it is true,
		/// lookups stop triggering discovery.
		/// </summary>
		private bool mAllPluginModulesDiscovered;

		/// <summary>
		/// Gets the PluginModules instance.
		/// </summary>
		public static PluginModules Instance
		{
			get { return mPluginModulesInstance.Value; }
		}

		/// <summary>
		/// Constructor of <see cref="NationalInstruments.TestStand.PropertyLoader.PluginModules"/>, which is hidden object.
		/// Initializes the internal-to-class <see cref="PluginDiscoverers"/> array with all different implementations
		/// of <see cref="IPluginDiscoverer"/>
		private PluginModules()
		{
			// Discoverers run in the order managed, native, LabVIEW. Together with the directory
			// order, this fixes the order of mPluginModules, which decides which module keeps a
			// duplicated plugin ID.
			mPluginDiscoverers = GetPluginDiscoverers();
		}

		/// <summary>
		/// Gets the number of elements in the collection of Plugin Modules
		/// </summary>
		public int Count
		{
			get
			{
				lock (lockObject)
				{
					return mPluginModules.Count;
				}
			}
		}

		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
		/// </returns>
		public IEnumerator<IPluginModule> GetEnumerator()
		{
			lock (lockObject)
			{
				// Enumerates a copy made under the lock. Callers can iterate without holding the
				// lock, and a repopulation running at the same time neither shows up in nor breaks
				// the iteration.
				return new List<IPluginModule>(mPluginModules).GetEnumerator();
			}
		}

		/// <summary>
		/// This is an interface dependent method of <see cref="System.Collections.Generic.IEnumerable"/>
		/// </summary>
		/// <returns>Returns an enumerator that iterates through a collection.</returns>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// This method returns the plugin module information for a specified plugin identified by its Plugin ID.
		/// </summary>
		/// <param name="pluginId">The Plugin ID.</param>
		/// <returns>Plugin module information for a plugin.</returns>
		public IPropertyLoaderPlugin GetPropertyLoaderPluginForPluginId(string pluginId)
		{	
			lock (lockObject)
			{
				// A C# lock is reentrant on the same thread, so RePopulatePlugins can take the
				// same lock again from within this call.
				return GetPropertyLoaderPluginForPluginId(pluginId, true);
			}
		}
		/// <summary>
		/// Gets or Sets the status of property loader plugin modules search.
		/// </summary>
		public bool AllPluginModuleDiscovered
		{
			// Read without taking the lock.
			get { return mAllPluginModulesDiscovered;}
		}

		/// <summary>
		/// This method will not throw any exception but will return null as a result of properly handled error conditions. 
		/// </summary>
		/// <param name="pluginId"></param>
		/// <param name="shouldRepopulatePlugins"></param>
		/// <returns></returns>
		private IPropertyLoaderPlugin GetPropertyLoaderPluginForPluginId(string pluginId, bool shouldRepopulatePlugins)
		{
			// If list is not populated, re-populate it. 
			// Else, caller might call GetPropertyLoaderPluginForPluginId for any number of times.
			if (!mAllPluginModulesDiscovered & shouldRepopulatePlugins)
			{
				// Through this path, full discovery happens at most once; later calls use the
				// cached modules.
				RePopulatePlugins();
			}

			IPropertyLoaderPlugin propertyLoaderPluginWithGivenId = null;

			// The module is found through the Instance enumerator, which works on a copy, so
			// modules added during this search do not disturb it.
			IPluginModule pluginModule = GetPluginModuleForPluginId(pluginId);
			if (pluginModule != null && pluginModule.IsPlugin 
				&& (!pluginModule.PluginContainError))
			{
				// Only load if it is not already loaded and wasn't already checked to be errored out.
				pluginModule.Load();

				int index = 0;
				foreach (IPropertyLoaderPlugin propertyLoaderPlugin in pluginModule.PropertyLoaderPlugins)
				{
					// Pairs the index-th plugin with PluginInformations[index]. This works because
					// PopulatePropertyLoaderPluginInfo records information in the same enumeration
					// order. The ID match ignores case.
					if (MiscUtil.StringEqualsIgnoreCase(pluginId, ((CPropertyLoaderPluginInfo)pluginModule.PluginInformations[index]).Id))
					{
						propertyLoaderPluginWithGivenId = propertyLoaderPlugin;
						break;
					}
					index++;
				}
			}

			return propertyLoaderPluginWithGivenId;
		}
		
		/// <summary>
		/// Re-Populates the plugins. If the plugin files are saved in either $TestStandDir/Components/PropertyLoader or $TestStandPublicDir/Components/PropertyLoader
		/// in between two calls to this method, the new plugins will be discovered.
		/// </summary>
		internal void RePopulatePlugins()
		{
			lock (lockObject)
			{
				// Loaded plugins are released before the modules are disposed and the list is
				// cleared. Each repopulation therefore starts from an empty cache and finds files
				// added since the last call.
				Unload();

				// For each call to re-populate the plugins, release the cached plugin information.
				DisposePluginModules();
			
				// Each time, we need to configure  search path, discover plugins, verify plugins.
				ReconfigurePluginSearchDirectories();

				// The outer loop is over discoverers and the inner one over directories. All
				// managed modules from both directories come before any native module.
				foreach (var pluginDiscoverer in mPluginDiscoverers)
				{
					foreach (var pluginDirectory in mPluginSearchDirectories)
					{
						mPluginModules.AddRange(pluginDiscoverer.GetPluginModulesInDirectory(pluginDirectory));
					}
				}

				// Reading each module's information leaves it loaded. The Unload below releases
				// them all, and later lookups load only the module they need.
				foreach (IPluginModule pluginModule in mPluginModules)
				{
					pluginModule.PopulatePropertyLoaderPluginInfo();
				}

				Unload();

				// Runs after all information has been gathered, so duplicate IDs across different
				// files are caught.
				ValidatePlugins();

				// Set last, so an exception part way through leaves it false and the next lookup
				// tries discovery again.
				mAllPluginModulesDiscovered = true;
			}
		}
			
		/// <summary>
		/// First, it checks if the plugins have already been populated. If not, it calls RePopulate plugins and checks whether the plugin of Plugin ID can be
		///  found. Also, if a pluginFileName is supplied, only that particular file is explored looking for the plugin with the given id.
		/// This will not throw any exception but will return null as a result of properly handled error conditions. 
		/// </summary>
		/// <param name="pluginId">The Plugin ID of the plugin.</param>
		/// <param name="pluginFileName">The file name of the plug-in.</param>
		/// <returns>The IPropertyLoaderPlugin object having plugin ID passed in.</returns>
		internal IPropertyLoaderPlugin GetPropertyLoaderPluginForPluginId(string pluginId, string pluginFileName)
		{
			lock (lockObject)
			{
				IPropertyLoaderPlugin propertyLoaderPluginWithGivenId = null;
				
				// Once discovery has completed, the file name is not used.
				if (mAllPluginModulesDiscovered)
				{
					propertyLoaderPluginWithGivenId = GetPropertyLoaderPluginForPluginId(pluginId);
				}
				else
				{
					// Check if the cached plugins does not contain the one with the pluginId, if so then check if the pluginFileName 
					// variable has any value or not. If the pluginFileName has value, do the following steps
					// Plugin modules are not populated so as to ensure that a separate file in lookup path is not held open.
					propertyLoaderPluginWithGivenId = GetPropertyLoaderPluginForPluginId(pluginId, false);
					// The file-based search only runs when the cache has no match and a file name
					// was given.
					if (propertyLoaderPluginWithGivenId == null && !string.IsNullOrEmpty(pluginFileName))
					{
						IPluginModule pluginModuleHavingFileName = GetPluginModuleForFileName(pluginFileName);
						
						if (pluginModuleHavingFileName != null && pluginModuleHavingFileName.IsPlugin 
							&& (!pluginModuleHavingFileName.PluginContainError))
						{
							// Only load if it is not already loaded and wasn't already checked to be errored out.
							pluginModuleHavingFileName.Load();

							int count = pluginModuleHavingFileName.PluginInformations.Count;
							for (int i = 0; i < count; i++)
							{
								var pluginModuleInformation = pluginModuleHavingFileName.PluginInformations[i] as CPropertyLoaderPluginInfo;

								if (MiscUtil.StringEqualsIgnoreCase(pluginModuleInformation.Id, pluginId))
								{
									// Here the plugin information is queried again from each
									// loaded plugin instead of being paired by index. The outer
									// break ends the search after the first entry with this ID,
									// whether or not a plugin matched.
									foreach (IPropertyLoaderPlugin propertyLoaderPlugin in pluginModuleHavingFileName.PropertyLoaderPlugins)
									{
										CPropertyLoaderPluginInfo propertyLoaderPluginInfo = new CPropertyLoaderPluginInfo();
										propertyLoaderPlugin.GetPluginInformation(propertyLoaderPluginInfo);
										if (MiscUtil.StringEqualsIgnoreCase(propertyLoaderPluginInfo.Id, pluginId))
										{
											propertyLoaderPluginWithGivenId = propertyLoaderPlugin;
											break;
										}
									}
									break;
								}
							}
						}
					}
				}

				// If nothing was found, the public overload repopulates all plugins when discovery
				// has not completed, so a miss here still ends in a full search.
				if (propertyLoaderPluginWithGivenId == null)
				{
					propertyLoaderPluginWithGivenId = GetPropertyLoaderPluginForPluginId(pluginId);
				}

				return propertyLoaderPluginWithGivenId;
			}
		}

		/// <summary>
		/// Returns the first module in list order that has information with this ID, ignoring case.
		/// Modules marked as erroneous are still returned, and the callers filter them.
		/// </summary>
		private static IPluginModule GetPluginModuleForPluginId(string pluginId)
		{
			IPluginModule pluginModule = null;
			PluginModules plugins = Instance;
			foreach (IPluginModule pm in plugins)
			{
				foreach(CPropertyLoaderPluginInfo pluginInfo in pm.PluginInformations)
				{
					if (MiscUtil.StringEqualsIgnoreCase(pluginId, pluginInfo.Id))
					{
						pluginModule = pm;
						break;
					}
				}
				
				if (pluginModule != null)
				{
					break;
				}
			}

			return pluginModule;
		}

		/// <summary>
		/// Error checks the plugins for the loader. Here, this method checks if two plugins with the same plugin Id has been loaded.
		/// If detected, it provides an error in the plugins so that they can't be used anymore, because the JobManager would not be able to decide which plugin to invoke.
		/// </summary>
		private void ValidatePlugins()
		{
			var pluginIdModuleDict = new Dictionary<String, List<IPluginModule>>();

			foreach (IPluginModule pluginModule in mPluginModules)
			{
				foreach(CPropertyLoaderPluginInfo pluginInfo in pluginModule.PluginInformations)
				{
					string pluginId = pluginInfo.Id;
					if (pluginIdModuleDict.ContainsKey(pluginId))
					{
						List<IPluginModule> pluginModules = pluginIdModuleDict[pluginId];
						pluginModules.Add(pluginModule);
					}
					else
					{
						var pluginModules = new List<IPluginModule> {pluginModule};
						pluginIdModuleDict[pluginId] = pluginModules;
					}
				}
			}

			foreach (var item in pluginIdModuleDict)
			{
				// Only IDs shared by more than one module are reported.
				if (item.Value.Count > 1)
				{
					string paths = "";
					// Convert the array of paths to ToString
					foreach (var pluginModule in item.Value)
					{
						if (!string.IsNullOrEmpty(paths))
						{
							paths += Environment.NewLine;
						}
						paths += pluginModule.PluginPath;
					}
					// paths lists every module with this ID, one per line. With modules at A and B
					// it is "A", a newline, then "B".
					var error = MiscHelper.GetErrorDescription(StaticProperties.TestStandEngine,
						"MULTIPLE_PLUGINS_WITH_SAME_ID", item.Key, paths);

					int size = item.Value.Count;
					
					// Starts at 1 so the first module in discovery order keeps the ID and stays
					// usable. Every later module is marked erroneous, and lookups skip it.
					for (int i = 1; i < size; i++)
					{
						var pluginModule = item.Value[i] as PluginModule;
						pluginModule.PluginContainError = true;
						// The new error is appended after a newline so any earlier error
						// description on the same module is kept.
						if (!string.IsNullOrEmpty(pluginModule.ErrorDescription))
						{
							pluginModule.ErrorDescription += Environment.NewLine;
						}

						pluginModule.ErrorDescription += error;
					}	
				}
			}
		}

		private void Unload()
		{
			foreach(IPluginModule plugin in mPluginModules)
			{
				plugin.Unload();
			}
		}

		private void DisposePluginModules()
		{
			foreach (IPluginModule plugin in mPluginModules)
			{
				// Dispose unloads each module before its information is cleared.
				plugin.Dispose();
			}

			mPluginModules.Clear();
		}

		private void ReconfigurePluginSearchDirectories()
		{
			//reconfigure the directories 
			mPluginSearchDirectories.Clear();
			var engine = StaticProperties.TestStandEngine;

			// The ProgramFilesComponentsAbsolutePath would be of the form
			// C:\ProgramFilesFolder\...\TestStand_X.X\Components\PropertyLoader
			const string kTestStandPluginDirectory = "PropertyLoader";
			var testStandPath = engine.GetTestStandPath(Interop.API.TestStandPaths.TestStandPath_ProgramFilesComponent);
			string testStandEvalSearchPath = testStandPath + "\\" + kTestStandPluginDirectory;

			// The PublicComponentsAbsolutePath would be of the form
			// C:\ApplicationDataFolder\...\TestStand\Components\PropertyLoader
			var testStandPublicPath = engine.GetTestStandPath(Interop.API.TestStandPaths.TestStandPath_PublicComponent);
			// The _x64 suffix is added to the whole public component path, and only in a 64-bit
			// process on a dev build. A path ending in Components then becomes
			// Components_x64\PropertyLoader.
			if (Environment.Is64BitProcess && TEFwk.IsDevBuild())
			{
				testStandPublicPath += "_x64";
			}
			string publicEvalSearchPath = testStandPublicPath + "\\" + kTestStandPluginDirectory;

			// Order of plugin searching is - TestStand, Public
			mPluginSearchDirectories.Add(testStandEvalSearchPath);
			// The program-files directory is added first, so its modules precede public ones and
			// keep an ID that both define.
			mPluginSearchDirectories.Add(publicEvalSearchPath);
		}

		private static List<IPluginDiscoverer> GetPluginDiscoverers()
		{		
			var discoverers = new List<IPluginDiscoverer>();
			discoverers.Add(new ManagedPluginDiscoverer());
			discoverers.Add(new NativePluginDiscoverer());
			discoverers.Add(new LabVIEWPluginDiscoverer());
			
			return discoverers;
		}

		private IPluginModule GetPluginModuleForFileName(string pluginFileName)
		{
			IPluginModule pluginModuleHavingFileName = null;
			// If pluginFileName is NULL, return. Should not even search plugin directory.
			if (!String.IsNullOrEmpty(pluginFileName))
			{
				bool pluginExistenceStatus = false;
				// First, search is limited to plugin directory. i.e. Search is case:
				// 1. $(TestStand)/Components/PropertyLoader/<plug-in File Name> , if exists do not search in TSPublic.
				// 2. $(TSPublic) | $(TSPublic_x64) /Components/PropertyLoader/<plug-in File Name>, only if case # 1 file is not found.
				const string testStandDirectory = "PropertyLoader";
				string testStandPath = StaticProperties.TestStandEngine.GetTestStandPath(Interop.API.TestStandPaths.TestStandPath_ProgramFilesComponent);
				string pluginAbsolutePathTestStand = testStandPath + @"\" + testStandDirectory + @"\" + pluginFileName;							
				// A file in the program-files component directory hides one with the same name in
				// the public directory. The public directory is only checked when the first file
				// is absent.
				if (File.Exists(pluginAbsolutePathTestStand))
				{
					pluginExistenceStatus = true;
				}
				else
				{									
					// When we are in this 'else' we are checking for the file in PublicX and PublicX64 directory.
					// Apart from these 2 paths, we are not searching the file in any other location.

					// i.e. In PublicX64 why is there no check for the file in PublicX ? 
					// Because, as of now, in a TestStand process either only 32bit or only 64bit plugins will be loaded, not both.
					// in future, a combination of this scenario can occur.
					
					// the check below is specifically for native 64bit TestStand process like TestExec, TestStand API, LabVIEW 64 bit sync RT target.
					// So, when we are loading the properties.dll, we will only load properties_x64.dll
					string testStandPublicPath = StaticProperties.TestStandEngine.GetTestStandPath(Interop.API.TestStandPaths.TestStandPath_PublicComponent);							
					// Here _x64 is chosen whenever the process is 64-bit and that directory
					// exists, without the dev-build condition used during discovery.
					if (Environment.Is64BitProcess && Directory.Exists(testStandPublicPath + "_x64"))
					{
						testStandPublicPath = testStandPublicPath + "_x64";
					}	
										
					pluginAbsolutePathTestStand = testStandPublicPath + @"\" + testStandDirectory + @"\" + pluginFileName;								
					if (File.Exists(pluginAbsolutePathTestStand))
					{
						pluginExistenceStatus = true;						
					}
				}
			
				if (pluginExistenceStatus)
				{
					foreach(IPluginModule pluginModule in mPluginModules)
					{
						// The path comparison ignores case, so a module already in the cache is
						// reused instead of being loaded a second time.
						if (MiscUtil.StringEqualsIgnoreCase(pluginModule.PluginPath, pluginAbsolutePathTestStand))
						{
							pluginModuleHavingFileName = pluginModule;
							break;
						}
					}

					if (pluginModuleHavingFileName == null)
					{
						//Load the cached plugin module for the pluginFileName.
						IPluginDiscoverer pluginDiscoverer = GetPluginDiscovererForFile(pluginAbsolutePathTestStand);
						if (pluginDiscoverer != null)
						{
							// Cache the plug-in.
							pluginModuleHavingFileName = pluginDiscoverer.GetPluginModuleInFile(pluginAbsolutePathTestStand);
							// Only valid plugin modules are populated and cached. An invalid
							// module is still returned, and callers check IsPlugin and
							// PluginContainError themselves.
							if (pluginModuleHavingFileName != null && pluginModuleHavingFileName.IsPlugin
								&& (!pluginModuleHavingFileName.PluginContainError))
							{
								pluginModuleHavingFileName.PopulatePropertyLoaderPluginInfo();
								mPluginModules.Add(pluginModuleHavingFileName);
							}
						}
					}
				}
			}

			return pluginModuleHavingFileName;
		}

		private static IPluginDiscoverer GetPluginDiscovererForFile(string pluginFilePath)
		{
			// Find the plugin discoverer
			IPluginDiscoverer pluginDiscoverer = null;
			// Path.GetExtension includes the leading dot. Files that are neither .llb nor .dll get
			// no discoverer, so no module is created for them.
			string pluginFileExtension = Path.GetExtension(pluginFilePath);
			if (MiscUtil.StringEqualsIgnoreCase(pluginFileExtension, ".llb"))
			{
				pluginDiscoverer = new LabVIEWPluginDiscoverer();
			}
			else if (MiscUtil.StringEqualsIgnoreCase(pluginFileExtension, ".dll"))
			{
				// A .dll is treated as managed only if it is a .NET assembly. Anything else,
				// including a hybrid LabVIEW plugin, goes through the native discoverer.
				API.FileInformation fileInformation = StaticProperties.TestStandEngine.GetFileInformation(pluginFilePath);
				// Determine file is hybrid LVA plugin or native plugin
				if (fileInformation.IsDotNetAssembly)
				{
					//is it a managed plugin?.
					pluginDiscoverer = new ManagedPluginDiscoverer();
				}
				else
				{
					// Check if it is hybrid LVA plugin or native cpp plugin.
					// For a hybrid LVA plugin we load it using the native plugin discoverer.
					pluginDiscoverer = new NativePluginDiscoverer();
				}
			}

			return pluginDiscoverer;
		}
	}
}
