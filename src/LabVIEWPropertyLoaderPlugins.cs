/*
 * Adapts a LabVIEW library file, given by path, to the TestStand property loader plug-in
 * interfaces. The constructor checks that the library holds the required VIs and loads one LabVIEW
 * module per VI. It checks each module's terminals against an exact set of named, typed
 * parameters, then runs the format-count VI to learn how many formats the library offers. It
 * creates one nested plug-in per format index; each shares the outer object's loaded modules and
 * sends its index on every VI call. Each call binds PropertyObjects to the VI's inputs, outputs
 * and error cluster, runs the module, and turns a set error status into an exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.TSDotNetUIControls;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Contains definitions for the TestStand plug-in API methods implemented in LabVIEW.
    /// </summary>
    internal class LabVIEWPropertyLoaderPlugins : IPropertyLoaderPlugins, IDisposable
    {
        /// <summary>
        /// Path of the LabVIEW library. Every VI path is built by appending a backslash and the VI
        /// name, so Plugins.llb and Import.vi give Plugins.llb\Import.vi. It is set first in the
        /// constructor because Validate reads it.
        /// </summary>
        private string mFilePath;

        /// <summary>
        /// File names of the VIs looked up inside the library. Validate and
        /// InitializeTestStandModules treat ImportAlias.vi, ExportAlias.vi,
        /// ViewPropertyLoaderSource.vi and BrowsePropertyLoaderSource.vi as optional and the rest
        /// as required. The nested plug-in also uses several of these names, stripped of their
        /// extension, as the VI name in LVPluginException.
        /// </summary>
        internal const string mNumFileFormatViName = "PropertyLoaderSourceFormatCount.vi";
        internal const string mGetPluginInformationViName = "PluginInformation.vi";
        internal const string mDefaultPluginSpecificOptionsViName = "PluginSpecificOptions.vi";
        internal const string mPluginSpecificOptionsSummaryViName = "PluginSpecificOptionsSummary.vi";
        internal const string mDisplayPluginSpecificOptionsHelpViName = "DisplayPluginSpecificOptionsHelp.vi";
        internal const string mOverrideOptionsViName = "OverrideOptions.vi";
        internal const string mConfigurePluginSpecificOptionsViName = "ConfigurePluginSpecificOptions.vi";
        internal const string mImportAliasViName = "ImportAlias.vi";
        internal const string mExportAliasViName = "ExportAlias.vi";
        internal const string mImportViName = "Import.vi";
        internal const string mExportViName = "Export.vi";
        internal const string mValidateImportViName = "ValidateImport.vi";
        internal const string mGetImportPropertyItemsViName = "GetImportPropertyItems.vi";
        internal const string mViewSourceViName = "ViewPropertyLoaderSource.vi";
        internal const string mBrowseSourceViName = "BrowsePropertyLoaderSource.vi";

        /// <summary>
        /// One loaded LabVIEW module per VI, created in InitializeTestStandModules and shared by
        /// every nested plug-in; the plug-ins differ only in the Index argument they send. A field
        /// stays null if its initializer never ran or NewLoadedLVModule threw before returning.
        /// Dispose relies on that null check when it unloads.
        /// </summary>
        LabVIEWModule mNumFileFormatModule;
        LabVIEWModule mGetPluginInformationModule;
        LabVIEWModule mDefaultPluginSpecificOptionsModule;
        LabVIEWModule mPluginSpecificOptionsSummaryModule;
        LabVIEWModule mDisplayPluginSpecificOptionsHelpModule;
        LabVIEWModule mOverrideOptionsModule;
        LabVIEWModule mConfigurePluginSpecificOptionsModule;
        LabVIEWModule mImportAliasModule;
        LabVIEWModule mExportAliasModule;
        LabVIEWModule mImportModule;
        LabVIEWModule mExportModule;
        LabVIEWModule mValidateImportModule;
        LabVIEWModule mGetImportPropertyItemsModule;
        LabVIEWModule mViewSourceModule;
        LabVIEWModule mBrowseSourceModule;

        /// <summary>
        /// Terminal names the VIs must use. GetParameterIndex matches them ignoring case, so a
        /// terminal named error out matches Error Out. Most VIs pair an In and an Out terminal. The
        /// load-time checks require both, but the calls bind only the In side and a few single
        /// outputs such as Count, the summaries and Source Location Out.
        /// </summary>
        const string mIndexParameterName = "Index";
        const string mErrorOutParameterName = "Error Out";
        const string mIdOutParameterName = "ID";
        const string mPropertyLoaderContextInParameterName = "Property Loader Context In";
        const string mPropertyLoaderContextOutParameterName = "Property Loader Context Out";
        const string mPropertyLoaderPluginInfoInParameterName = "Plugin Information In";
        const string mPropertyLoaderPluginInfoOutParameterName = "Plugin Information Out";
        const string mSequenceFilePropertyLoaderObjectInParameterName = "Sequence File Loader In";
        const string mSequenceFilePropertyLoaderObjectOutParameterName = "Sequence File Loader Out";
        const string mFileFormatCountOutParameterName = "Count";
        const string mOverrideOptionsInParameterName = "Override Options In";
        const string mOverrideOptionsOutParameterName = "Override Options Out";
        const string mAliasNamesObjectInParameterName = "Alias Names In";
        const string mAliasNamesObjectOutParameterName = "Alias Names Out";
        const string mPropertyLoaderImportOptionsInParameterName = "Import Options In";
        const string mPropertyLoaderImportOptionsOutParameterName = "Import Options Out";
        const string mPropertyLoaderExportOptionsInParameterName = "Export Options In";
        const string mPropertyLoaderExportOptionsOutParameterName = "Export Options Out";
        const string mPluginSpecificOptionsInParameterName = "Plugin Specific Options In";
        const string mPluginSpecificOptionsOutParameterName = "Plugin Specific Options Out";
        const string mImportPropertyItemsInParameterName = "Import Property Items In";
        const string mImportPropertyItemsOutParameterName = "Import Property Items Out";
        const string mPropertySourceGroupsInParameterName = "Property Source Groups In";
        const string mPropertySourceGroupsOutParameterName = "Property Source Groups Out";
        const string mOptionsInParameterName = "Options In";
        const string mOptionsOutParameterName = "Options Out";
        const string mSourceLocationInParameterName = "Source Location In";
        const string mSourceLocationOutParameterName = "Source Location Out";
        const string mImportSummaryOutParameterName = "Import Summary";
        const string mExportSummaryOutParameterName = "Export Summary";
        const string mPluginSpecificOptionsSummaryParameterName = "Plugin Specific Options Summary";

        /// <summary>
        /// One plug-in per format index, 0 through count minus 1, filled once in the constructor.
        /// The enumerators hand out this list, so the set of plug-ins is fixed at construction even
        /// though Count runs the VI again on every read.
        /// </summary>
        List<LabVIEWPropertyLoaderPlugin> mLabVIEWPropertyLoaderPlugins;

        /// <summary>
        /// These flags start true. Validate sets one false when its optional VI is missing from the
        /// library. InitializeTestStandModules sets one false when the module fails to load or
        /// fails its terminal check. Nothing sets them back to true. The nested plug-in tests the
        /// matching flag before touching the module field, which may be null, and throws
        /// NotImplementedException when it is false.
        /// </summary>
        bool mImportAliasViExists = true;
        bool mExportAliasViExists = true;
        bool mViewSourceViExists = true;
        bool mBrowseSourceViExists = true;

        /// <summary>
        /// Validate runs outside the try because it loads no module, so a missing file or required
        /// VI leaves nothing to unload. Inside the try, the modules must be initialized before
        /// Count is read, because Count executes mNumFileFormatModule. For example, if the count VI
        /// reports 3, three plug-ins are created with indices 0, 1 and 2, each holding a reference
        /// back to this object.
        /// </summary>
        internal LabVIEWPropertyLoaderPlugins(string filePath)
        {
            mFilePath = filePath;
            Validate();

            try
            {
                InitializeTestStandModules();

                // Read once into a local because each access to Count runs the VI again. Using
                // Count in the loop condition would run it on every iteration.
                int count = Count;
                mLabVIEWPropertyLoaderPlugins = new List<LabVIEWPropertyLoaderPlugin>();
                // A count of zero or less leaves the list empty instead of failing.
                for (int i = 0; i < count; ++i)
                {
                    mLabVIEWPropertyLoaderPlugins.Add(new LabVIEWPropertyLoaderPlugin(i, this));
                }
            }
            catch
            {
                // No object is returned to dispose: unload the modules loaded so far.
                Dispose();
                // The bare throw rethrows the caught exception and keeps its stack trace, so
                // callers see the real cause after the cleanup.
                throw;
            }
        }

        #region IDisposable
        /// <inheritdoc/>
        public void Dispose()
        {
            // Does the work through Dispose(true), then calls GC.SuppressFinalize as the standard
            // dispose pattern prescribes.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Implements <see cref="Dispose()"/>. 
        /// </summary>
        /// <param name="disposing">
        /// Indicates whether it is called explicitly in code or by the garbage collector. 
        /// If called explicitly, managed objects also can be disposed.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Modules are unloaded only on the explicit path; when disposing is false nothing
            // happens. Each field is tested for null because the constructor's catch may call this
            // after loading stopped partway, and optional modules may never have been created.
            // Each LabVIEWModule is cast to Module because Unload is a member of the general
            // module interface.
            if (disposing)
            {
                if (mNumFileFormatModule != null)
                    (mNumFileFormatModule as Module).Unload();
                if (mGetPluginInformationModule != null)
                    (mGetPluginInformationModule as Module).Unload();
                if (mDefaultPluginSpecificOptionsModule != null)
                    (mDefaultPluginSpecificOptionsModule as Module).Unload();
                if (mPluginSpecificOptionsSummaryModule != null)
                    (mPluginSpecificOptionsSummaryModule as Module).Unload();
                if (mDisplayPluginSpecificOptionsHelpModule != null)
                    (mDisplayPluginSpecificOptionsHelpModule as Module).Unload();
                if (mConfigurePluginSpecificOptionsModule != null)
                    (mConfigurePluginSpecificOptionsModule as Module).Unload();
                if (mOverrideOptionsModule != null)
                    (mOverrideOptionsModule as Module).Unload();
                if (mImportAliasModule != null)
                    (mImportAliasModule as Module).Unload();
                if (mExportAliasModule != null)
                    (mExportAliasModule as Module).Unload();
                if (mImportModule != null)
                    (mImportModule as Module).Unload();
                if (mExportModule != null)
                    (mExportModule as Module).Unload();
                if (mValidateImportModule != null)
                    (mValidateImportModule as Module).Unload();
                if (mGetImportPropertyItemsModule != null)
                    (mGetImportPropertyItemsModule as Module).Unload();
                if (mBrowseSourceModule != null)
                    (mBrowseSourceModule as Module).Unload();
                if (mViewSourceModule != null)
                    (mViewSourceModule as Module).Unload();
            }
        }
        #endregion

        #region Validate

        /// <summary>
        /// Runs before any module is loaded. The library file must exist, and then each required VI
        /// must be inside it; either failure throws an exception with a localized message. The
        /// optional VIs are checked with every exception swallowed, so a missing one only clears
        /// its flag. OverrideOptions.vi is not in this list; it is checked only when
        /// InitializeOverrideOptionsModule loads it and checks its terminals.
        /// </summary>
        private void Validate()
        {
            // Check that filename exists
            if (!File.Exists(mFilePath))
            {
                // GetResourceString needs the out argument, but its value is not read.
                // Type.Missing leaves the optional third argument unset.
                object dummy = null;
                string message = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "PLUGIN_FILE_DOES_NOT_EXIST", Type.Missing, out dummy);
                // The library path is the only format argument, and formatting uses the current
                // culture.
                message = String.Format(CultureInfo.CurrentCulture, message, mFilePath);
                throw new FileNotFoundException(message);
            }

            // Check that all mandatory LabVIEW plug-in VIs exist.
            LabVIEWAdapter lvAdapter = StaticProperties.TestStandEngine.GetAdapterByKeyName("G Flexible VI Adapter") as LabVIEWAdapter;
            // Each check throws FormatException at the first missing VI, which ends Validate and
            // makes the constructor fail before any module is loaded.
            ValidateViExist(lvAdapter, mNumFileFormatViName);
            ValidateViExist(lvAdapter, mGetPluginInformationViName);
            ValidateViExist(lvAdapter, mDefaultPluginSpecificOptionsViName);
            ValidateViExist(lvAdapter, mPluginSpecificOptionsSummaryViName);
            ValidateViExist(lvAdapter, mDisplayPluginSpecificOptionsHelpViName);
            ValidateViExist(lvAdapter, mConfigurePluginSpecificOptionsViName);
            ValidateViExist(lvAdapter, mImportViName);
            ValidateViExist(lvAdapter, mExportViName);
            ValidateViExist(lvAdapter, mValidateImportViName);
            ValidateViExist(lvAdapter, mGetImportPropertyItemsViName);

            // Check that optional LabVIEW plug-in VIs exist.
            try
            {
                // Any exception clears the flag here, not only a missing VI. The same pattern
                // repeats for the other three optional VIs.
                ValidateViExist(lvAdapter, mImportAliasViName);
            }
            catch
            {
                mImportAliasViExists = false;
            }

            try
            {
                ValidateViExist(lvAdapter, mExportAliasViName);
            }
            catch
            {
                mExportAliasViExists = false;
            }

            try
            {
                ValidateViExist(lvAdapter, mViewSourceViName);
            }
            catch
            {
                mViewSourceViExists = false;
            }

            try
            {
                ValidateViExist(lvAdapter, mBrowseSourceViName);
            }
            catch
            {
                mBrowseSourceViExists = false;
            }
        }

        private void ValidateViExist(LabVIEWAdapter lvAdapter, string viName)
        {
            // Asks the adapter whether the combined path names a VI inside the library, for
            // example Plugins.llb\PluginInformation.vi.
            bool viExist = lvAdapter.FileExistsInLLB(mFilePath + "\\" + viName);
            if (!viExist)
            {
                object dummy = null;
                // This message is formatted with the VI name as argument 0 and the library path as
                // argument 1. The FormatException thrown from it is what Validate's optional
                // checks catch to clear their flags.
                string message = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "VI_NOT_FOUND_LV_PLUGIN", Type.Missing, out dummy);
                message = String.Format(CultureInfo.CurrentCulture, message, viName, mFilePath);
                throw new FormatException(message);
            }
        }

        #endregion

        #region IPropertyLoaderPlugins Public Methods.

        /// <summary>
        /// Runs the format-count VI with fresh arguments each time it is read and returns its Count
        /// output. In this class only the constructor reads it, and it must not be read before
        /// InitializeTestStandModules has loaded mNumFileFormatModule. A set error status becomes
        /// InvalidOperationException with the error source text as its message.
        /// </summary>
        public int Count
        {
            get
            {
                // The arguments are created from the module's own parameter list, so the positions
                // returned by GetParameterIndex address the matching argument slots.
                LabVIEWParameters lvParameters = mNumFileFormatModule.Parameters;
                LabVIEWArguments lvArguments = lvParameters.NewArguments();

                PropertyObject failed = NewPropertyObject(PropertyValueTypes.PropValType_Boolean);
                PropertyObject code = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                PropertyObject source = NewPropertyObject(PropertyValueTypes.PropValType_String);
                int errorOutIndex = GetParameterIndex(lvParameters, mErrorOutParameterName);
                var errorOutElement = lvArguments[errorOutIndex].Elements;
                // The element order follows the LabVIEW error cluster: 0 is status, 1 is code, 2
                // is source. The holders must be bound before Execute so the VI's Error Out has
                // somewhere to be written.
                errorOutElement[0].Value = failed;
                errorOutElement[1].Value = code;
                errorOutElement[2].Value = source;

                int countIndex = GetParameterIndex(lvParameters, mFileFormatCountOutParameterName);
                PropertyObject count = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                // An empty number holder is bound to the Count output so the VI's result can be
                // read from it after Execute.
                lvArguments[countIndex].Value = count;

                mNumFileFormatModule.Execute(StaticProperties.TestStandSequenceContext, lvArguments);

                // Tested after Execute; a true status means the VI reported an error through its
                // cluster.
                bool hasError = failed.GetValBoolean("", 0);
                if (hasError)
                {
                    throw new InvalidOperationException(source.GetValString("", 0));
                }

                // The VI gives a double, and the int cast truncates toward zero, so 2.9 becomes 2.
                // A negative value makes the constructor loop run zero times.
                return (int)count.GetValNumber("", 0);
            }
        }

        #region GetEnumerator

        /// <summary>
        /// Both enumerators walk the list built in the constructor, so enumerating runs no VI. The
        /// non-generic one serves IEnumerable callers.
        /// </summary>
        public IEnumerator<IPropertyLoaderPlugin> GetEnumerator()
        {
            return mLabVIEWPropertyLoaderPlugins.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return mLabVIEWPropertyLoaderPlugins.GetEnumerator();
        }

        #endregion

        #endregion

        #region Private Methods

        #region InitializeTestStandModules.
        /// <summary>
        /// Loads and checks the modules in a fixed order, starting with the plug-in information and
        /// format-count modules. A failing required module throws straight out to the constructor,
        /// which unloads those already loaded. The four optional modules are wrapped in try/catch
        /// so any failure only clears the matching flag. The flags are not read first, so an
        /// optional VI that Validate already found missing is still tried here and its failure
        /// caught.
        /// </summary>
        private void InitializeTestStandModules()
        {
            #region GetPluginInformation initialization.
            InitializePluginInformationModule();
            #endregion

            #region NumFileFormat initialization.
            InitializeNumFileFormatModule();
            #endregion

            #region GetPluginSpecificOptions initialization.
            InitializeDefaultPluginSpecificOptionsModule();
            #endregion

            #region PluginSpecificOptionsSummary initialization.
            InitializePluginSpecificOptionsSummaryModule();
            #endregion

            #region DisplayPluginSpecificOptionsHelp initialization.
            InitializeDisplayPluginSpecificOptionsHelpModule();
            #endregion

            #region ConfigurePluginSpecificOptions initialization.
            InitializeConfigurePluginSpecificOptionsModule();
            #endregion

            #region OverideOptions initialization.
            InitializeOverrideOptionsModule();
            #endregion

            #region ImportAlias initialization.
            try
            {
                // The field is assigned before the terminal check runs. A module that loads but
                // fails its check is therefore still held and unloaded by Dispose, even though its
                // flag is now false.
                InitializeImportAliasModule();
            }
            catch // The plug-in can optionally support this TestStand API function.
            {
                mImportAliasViExists = false;
            }
            #endregion

            #region ExportAlias initialization.
            try
            {
                InitializeExportAliasModule();
            }
            catch // The plug-in can optionally support this TestStand API function.
            {
                mExportAliasViExists = false;
            }
            #endregion

            #region Import initialization.
            InitializeImportModule();
            #endregion

            #region Export initialization.
            InitializeExportModule();
            #endregion

            #region ValidateImport initialization.
            InitializeValidateImportModule();
            #endregion

            #region GetImportPropertyItems initialization
            InitializeGetImportPropertyItems();
            #endregion

            #region ViewSource initialization.
            try
            {
                InitializeViewSource();
            }
            catch // The plug-in can optionally support this TestStand API function.
            {
                mViewSourceViExists = false;
            }
            #endregion

            #region BrowseSource initialization.
            try
            {
                InitializeBrowseSource();
            }
            catch // The plug-in can optionally support this TestStand API function.
            {
                mBrowseSourceViExists = false;
            }
            #endregion
        }

        /// <summary>
        /// Requires exactly four terminals: a numeric Index input, Plugin Information In and Out as
        /// IDispatch COM references, and an Error Out cluster. The count equals the number of
        /// distinct names checked and each name must be found, so no other terminal is allowed. If
        /// the count is wrong, short-circuit evaluation skips the name lookups and
        /// FileFormatException is thrown. If the count is right but a name is absent, GetParameter
        /// throws InvalidOperationException instead.
        /// </summary>
        private void InitializePluginInformationModule()
        {
            // Stored in the field before the check, so Dispose can unload it if the check throws.
            mGetPluginInformationModule = NewLoadedLVModule(mGetPluginInformationViName);

            // Validate inputs and output.
            if (mGetPluginInformationModule.Parameters.Count != 4 ||
                !IsValidNumericParameter(GetParameter(mGetPluginInformationModule, mIndexParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mGetPluginInformationModule, mPropertyLoaderPluginInfoInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mGetPluginInformationModule, mPropertyLoaderPluginInfoOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidErrorOutParameter(GetParameter(mGetPluginInformationModule, mErrorOutParameterName)))
            {
                object dummy = null;
                // A localized message, formatted with the VI name and the library path, that all
                // terminal checks share.
                string message = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_VI_DEF_IN_NATIVE_PLUGIN", Type.Missing, out dummy);
                message = String.Format(CultureInfo.CurrentCulture, message, mGetPluginInformationViName, mFilePath);
                // This propagates out of InitializeTestStandModules to the constructor, which
                // unloads the modules loaded so far and rethrows.
                throw new FileFormatException(message);
            }
        }

        /// <summary>
        /// Requires two terminals only: the numeric Count output and Error Out. There is no Index
        /// input, because the count describes the whole library rather than one format.
        /// </summary>
        private void InitializeNumFileFormatModule()
        {
            // Loaded second, right after the plug-in information module. It must be loaded before
            // the constructor reads Count.
            mNumFileFormatModule = NewLoadedLVModule(mNumFileFormatViName);

            // Validate inputs and output.
            if (mNumFileFormatModule.Parameters.Count != 2 ||
                !IsValidNumericParameter(GetParameter(mNumFileFormatModule, mFileFormatCountOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidErrorOutParameter(GetParameter(mNumFileFormatModule, mErrorOutParameterName)))
            {
                object dummy = null;
                string message = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_VI_DEF_IN_NATIVE_PLUGIN", Type.Missing, out dummy);
                message = String.Format(CultureInfo.CurrentCulture, message, mNumFileFormatViName, mFilePath);
                throw new FileFormatException(message);
            }
        }

        /// <summary>
        /// Requires five terminals: Index, the context In/Out pair, Plugin Specific Options Out and
        /// Error Out. That output is the one GetPluginSpecificOptions binds and returns. Context
        /// Out must exist, but the call leaves it unbound.
        /// </summary>
        private void InitializeDefaultPluginSpecificOptionsModule()
        {
            mDefaultPluginSpecificOptionsModule = NewLoadedLVModule(mDefaultPluginSpecificOptionsViName);

            // Validate inputs and output.
            if (mDefaultPluginSpecificOptionsModule.Parameters.Count != 5 ||
                !IsValidNumericParameter(GetParameter(mDefaultPluginSpecificOptionsModule, mIndexParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mDefaultPluginSpecificOptionsModule, mPropertyLoaderContextInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mDefaultPluginSpecificOptionsModule, mPropertyLoaderContextOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mDefaultPluginSpecificOptionsModule, mPluginSpecificOptionsOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidErrorOutParameter(GetParameter(mDefaultPluginSpecificOptionsModule, mErrorOutParameterName)))
            {
                object dummy = null;
                string message = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_VI_DEF_IN_NATIVE_PLUGIN", Type.Missing, out dummy);
                message = String.Format(CultureInfo.CurrentCulture, message, mDefaultPluginSpecificOptionsViName, mFilePath);
                throw new FileFormatException(message);
            }
        }

        /// <summary>
        /// Requires six terminals: Index, In/Out pairs for context and override options, and Error
        /// Out. GetOverrideOption binds only the In sides and reads nothing back except the error
        /// cluster.
        /// </summary>
        private void InitializeOverrideOptionsModule()
        {
            mOverrideOptionsModule = NewLoadedLVModule(mOverrideOptionsViName);

            // Validate inputs and output.
            if (mOverrideOptionsModule.Parameters.Count != 6 ||
                !IsValidNumericParameter(GetParameter(mOverrideOptionsModule, mIndexParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mOverrideOptionsModule, mPropertyLoaderContextInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mOverrideOptionsModule, mPropertyLoaderContextOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mOverrideOptionsModule, mOverrideOptionsInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mOverrideOptionsModule, mOverrideOptionsOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidErrorOutParameter(GetParameter(mOverrideOptionsModule, mErrorOutParameterName)))
            {
                object dummy = null;
                string message = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_VI_DEF_IN_NATIVE_PLUGIN", Type.Missing, out dummy);
                message = String.Format(CultureInfo.CurrentCulture, message, mOverrideOptionsViName, mFilePath);
                throw new FileFormatException(message);
            }
        }

        /// <summary>
        /// Requires seven terminals: the usual Index, context pair and options pair, plus Plugin
        /// Specific Options Summary as a string output, and Error Out.
        /// GetPluginSpecificOptionsSummary returns that output after a run without error.
        /// </summary>
        private void InitializePluginSpecificOptionsSummaryModule()
        {
            mPluginSpecificOptionsSummaryModule = NewLoadedLVModule(mPluginSpecificOptionsSummaryViName);

            // Validate inputs and output.
            if (mPluginSpecificOptionsSummaryModule.Parameters.Count != 7 ||
                !IsValidNumericParameter(GetParameter(mPluginSpecificOptionsSummaryModule, mIndexParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mPluginSpecificOptionsSummaryModule, mPropertyLoaderContextInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mPluginSpecificOptionsSummaryModule, mPropertyLoaderContextOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mPluginSpecificOptionsSummaryModule, mPluginSpecificOptionsInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mPluginSpecificOptionsSummaryModule, mPluginSpecificOptionsOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidStringParameter(GetParameter(mPluginSpecificOptionsSummaryModule, mPluginSpecificOptionsSummaryParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidErrorOutParameter(GetParameter(mPluginSpecificOptionsSummaryModule, mErrorOutParameterName)))
            {
                object dummy = null;
                string message = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_VI_DEF_IN_NATIVE_PLUGIN", Type.Missing, out dummy);
                message = String.Format(CultureInfo.CurrentCulture, message, mPluginSpecificOptionsSummaryViName, mFilePath);
                throw new FileFormatException(message);
            }
        }

        /// <summary>
        /// Requires six terminals: Index, the context pair, the plug-in options pair and Error Out.
        /// This is the same shape the view-source VI must have.
        /// </summary>
        private void InitializeDisplayPluginSpecificOptionsHelpModule()
        {
            mDisplayPluginSpecificOptionsHelpModule = NewLoadedLVModule(mDisplayPluginSpecificOptionsHelpViName);

            // Validate inputs and output.
            if (mDisplayPluginSpecificOptionsHelpModule.Parameters.Count != 6 ||
                !IsValidNumericParameter(GetParameter(mDisplayPluginSpecificOptionsHelpModule, mIndexParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mDisplayPluginSpecificOptionsHelpModule, mPropertyLoaderContextInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mDisplayPluginSpecificOptionsHelpModule, mPropertyLoaderContextOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mDisplayPluginSpecificOptionsHelpModule, mPluginSpecificOptionsInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mDisplayPluginSpecificOptionsHelpModule, mPluginSpecificOptionsOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidErrorOutParameter(GetParameter(mDisplayPluginSpecificOptionsHelpModule, mErrorOutParameterName)))
            {
                object dummy = null;
                string message = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_VI_DEF_IN_NATIVE_PLUGIN", Type.Missing, out dummy);
                message = String.Format(CultureInfo.CurrentCulture, message, mDisplayPluginSpecificOptionsHelpViName, mFilePath);
                throw new FileFormatException(message);
            }
        }

        /// <summary>
        /// Requires eight terminals: the six of the help VI plus a Sequence File Loader In/Out
        /// pair. The VI therefore also receives the SequenceFileLoader passed to
        /// ConfigurePluginSpecificOptions.
        /// </summary>
        private void InitializeConfigurePluginSpecificOptionsModule()
        {
            mConfigurePluginSpecificOptionsModule = NewLoadedLVModule(mConfigurePluginSpecificOptionsViName);

            // Validate inputs and output.
            if (mConfigurePluginSpecificOptionsModule.Parameters.Count != 8 ||
                !IsValidNumericParameter(GetParameter(mConfigurePluginSpecificOptionsModule, mIndexParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mConfigurePluginSpecificOptionsModule, mPropertyLoaderContextInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mConfigurePluginSpecificOptionsModule, mPropertyLoaderContextOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mConfigurePluginSpecificOptionsModule, mPluginSpecificOptionsInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mConfigurePluginSpecificOptionsModule, mPluginSpecificOptionsOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mConfigurePluginSpecificOptionsModule, mSequenceFilePropertyLoaderObjectInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mConfigurePluginSpecificOptionsModule, mSequenceFilePropertyLoaderObjectOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidErrorOutParameter(GetParameter(mConfigurePluginSpecificOptionsModule, mErrorOutParameterName)))
            {
                object dummy = null;
                string message = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_VI_DEF_IN_NATIVE_PLUGIN", Type.Missing, out dummy);
                message = String.Format(CultureInfo.CurrentCulture, message, mConfigurePluginSpecificOptionsViName, mFilePath);
                throw new FileFormatException(message);
            }
        }

        /// <summary>
        /// An optional VI with six terminals: Index, the context pair, the Alias Names In/Out pair
        /// and Error Out. Its exceptions are caught in InitializeTestStandModules, so a wrong
        /// terminal set only turns ImportAlias into a NotImplementedException.
        /// </summary>
        private void InitializeImportAliasModule()
        {
            mImportAliasModule = NewLoadedLVModule(mImportAliasViName);

            // Validate inputs and output.
            if (mImportAliasModule.Parameters.Count != 6 ||
                !IsValidNumericParameter(GetParameter(mImportAliasModule, mIndexParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mImportAliasModule, mPropertyLoaderContextInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mImportAliasModule, mPropertyLoaderContextOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mImportAliasModule, mAliasNamesObjectOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mImportAliasModule, mAliasNamesObjectInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidErrorOutParameter(GetParameter(mImportAliasModule, mErrorOutParameterName)))
            {
                object dummy = null;
                String message = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_VI_DEF_IN_NATIVE_PLUGIN", Type.Missing, out dummy);
                message = String.Format(CultureInfo.CurrentCulture, message, mImportAliasViName, mFilePath);
                throw new FileFormatException(message);
            }
        }

        /// <summary>
        /// Same terminal set as ImportAlias.vi; only the VI, the field and the flag differ.
        /// </summary>
        private void InitializeExportAliasModule()
        {
            mExportAliasModule = NewLoadedLVModule(mExportAliasViName);

            // Validate inputs and output.
            if (mExportAliasModule.Parameters.Count != 6 ||
                !IsValidNumericParameter(GetParameter(mExportAliasModule, mIndexParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mExportAliasModule, mPropertyLoaderContextInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mExportAliasModule, mPropertyLoaderContextOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mExportAliasModule, mAliasNamesObjectOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mExportAliasModule, mAliasNamesObjectInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidErrorOutParameter(GetParameter(mExportAliasModule, mErrorOutParameterName)))
            {
                object dummy = null;
                String message = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_VI_DEF_IN_NATIVE_PLUGIN", Type.Missing, out dummy);
                message = String.Format(CultureInfo.CurrentCulture, message, mExportAliasViName, mFilePath);
                throw new FileFormatException(message);
            }
        }

        /// <summary>
        /// Requires eleven terminals: Index, In/Out pairs for context, sequence file loader, import
        /// options and plug-in options, the string Import Summary output, and Error Out. Import
        /// binds the In sides and the summary output.
        /// </summary>
        private void InitializeImportModule()
        {
            mImportModule = NewLoadedLVModule(mImportViName);

            // Validate inputs and output.
            if (mImportModule.Parameters.Count != 11 ||
                !IsValidNumericParameter(GetParameter(mImportModule, mIndexParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mImportModule, mPropertyLoaderContextInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mImportModule, mPropertyLoaderContextOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mImportModule, mSequenceFilePropertyLoaderObjectInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mImportModule, mSequenceFilePropertyLoaderObjectOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mImportModule, mPropertyLoaderImportOptionsInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mImportModule, mPropertyLoaderImportOptionsOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mImportModule, mPluginSpecificOptionsInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mImportModule, mPluginSpecificOptionsOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidStringParameter(GetParameter(mImportModule, mImportSummaryOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidErrorOutParameter(GetParameter(mImportModule, mErrorOutParameterName)))
            {
                object dummy = null;
                string message = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_VI_DEF_IN_NATIVE_PLUGIN", Type.Missing, out dummy);
                message = String.Format(CultureInfo.CurrentCulture, message, mImportViName, mFilePath);
                throw new FileFormatException(message);
            }
        }

        /// <summary>
        /// The export counterpart of the import check, with Export Options In/Out and Export
        /// Summary in place of the import terminals, for eleven in all.
        /// </summary>
        private void InitializeExportModule()
        {
            mExportModule = NewLoadedLVModule(mExportViName);

            // Validate inputs and output.
            if (mExportModule.Parameters.Count != 11 ||
                !IsValidNumericParameter(GetParameter(mExportModule, mIndexParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mExportModule, mPropertyLoaderContextInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mExportModule, mPropertyLoaderContextOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mExportModule, mSequenceFilePropertyLoaderObjectInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mExportModule, mSequenceFilePropertyLoaderObjectOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mExportModule, mPropertyLoaderExportOptionsInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mExportModule, mPropertyLoaderExportOptionsOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mExportModule, mPluginSpecificOptionsInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mExportModule, mPluginSpecificOptionsOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidStringParameter(GetParameter(mExportModule, mExportSummaryOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidErrorOutParameter(GetParameter(mExportModule, mErrorOutParameterName)))
            {
                object dummy = null;
                string message = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_VI_DEF_IN_NATIVE_PLUGIN", Type.Missing, out dummy);
                message = String.Format(CultureInfo.CurrentCulture, message, mExportViName, mFilePath);
                throw new FileFormatException(message);
            }
        }

        /// <summary>
        /// Requires the import VI's terminals minus the summary output, which gives ten.
        /// </summary>
        private void InitializeValidateImportModule()
        {
            mValidateImportModule = NewLoadedLVModule(mValidateImportViName);

            // Validate inputs and output.
            if (mValidateImportModule.Parameters.Count != 10 ||
                !IsValidNumericParameter(GetParameter(mValidateImportModule, mIndexParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mValidateImportModule, mPropertyLoaderContextInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mValidateImportModule, mPropertyLoaderContextOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mValidateImportModule, mSequenceFilePropertyLoaderObjectInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mValidateImportModule, mSequenceFilePropertyLoaderObjectOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mValidateImportModule, mPropertyLoaderImportOptionsInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mValidateImportModule, mPropertyLoaderImportOptionsOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mValidateImportModule, mPluginSpecificOptionsInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mValidateImportModule, mPluginSpecificOptionsOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidErrorOutParameter(GetParameter(mValidateImportModule, mErrorOutParameterName)))
            {
                object dummy = null;
                string message = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_VI_DEF_IN_NATIVE_PLUGIN", Type.Missing, out dummy);
                message = String.Format(CultureInfo.CurrentCulture, message, mValidateImportViName, mFilePath);
                throw new FileFormatException(message);
            }
        }

        /// <summary>
        /// Requires twelve terminals, the most of any VI here: Index, Error Out and five In/Out
        /// pairs for context, import property items, property source groups, options and plug-in
        /// options.
        /// </summary>
        private void InitializeGetImportPropertyItems()
        {
            mGetImportPropertyItemsModule = NewLoadedLVModule(mGetImportPropertyItemsViName);

            // Validate inputs and output.
            if (mGetImportPropertyItemsModule.Parameters.Count != 12 ||
                !IsValidNumericParameter(GetParameter(mGetImportPropertyItemsModule, mIndexParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mGetImportPropertyItemsModule, mPropertyLoaderContextInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mGetImportPropertyItemsModule, mPropertyLoaderContextOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mGetImportPropertyItemsModule, mImportPropertyItemsInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mGetImportPropertyItemsModule, mImportPropertyItemsOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mGetImportPropertyItemsModule, mPropertySourceGroupsInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mGetImportPropertyItemsModule, mPropertySourceGroupsOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mGetImportPropertyItemsModule, mOptionsInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mGetImportPropertyItemsModule, mOptionsOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mGetImportPropertyItemsModule, mPluginSpecificOptionsInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mGetImportPropertyItemsModule, mPluginSpecificOptionsOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidErrorOutParameter(GetParameter(mGetImportPropertyItemsModule, mErrorOutParameterName)))
            {
                object dummy = null;
                string message = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_VI_DEF_IN_NATIVE_PLUGIN", Type.Missing, out dummy);
                message = String.Format(CultureInfo.CurrentCulture, message, mGetImportPropertyItemsViName, mFilePath);
                throw new FileFormatException(message);
            }
        }

        /// <summary>
        /// An optional VI with the same six-terminal shape as the help VI. ViewPropertyLoaderSource
        /// calls it only while mViewSourceViExists is still true.
        /// </summary>
        private void InitializeViewSource()
        {
            mViewSourceModule = NewLoadedLVModule(mViewSourceViName);

            // Validate inputs and output.
            if (mViewSourceModule.Parameters.Count != 6 ||
                !IsValidNumericParameter(GetParameter(mViewSourceModule, mIndexParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mViewSourceModule, mPropertyLoaderContextInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mViewSourceModule, mPropertyLoaderContextOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mViewSourceModule, mPluginSpecificOptionsInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mViewSourceModule, mPluginSpecificOptionsOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidErrorOutParameter(GetParameter(mViewSourceModule, mErrorOutParameterName)))
            {
                object dummy = null;
                string message = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_VI_DEF_IN_NATIVE_PLUGIN", Type.Missing, out dummy);
                message = String.Format(CultureInfo.CurrentCulture, message, mViewSourceViName, mFilePath);
                throw new FileFormatException(message);
            }
        }

        /// <summary>
        /// An optional VI with eight terminals: the view shape plus Source Location In and Out.
        /// Both are checked as string terminals with their own directions.
        /// </summary>
        private void InitializeBrowseSource()
        {
            mBrowseSourceModule = NewLoadedLVModule(mBrowseSourceViName);

            // Validate inputs and output.
            if (mBrowseSourceModule.Parameters.Count != 8 ||
                !IsValidNumericParameter(GetParameter(mBrowseSourceModule, mIndexParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mBrowseSourceModule, mPropertyLoaderContextInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mBrowseSourceModule, mPropertyLoaderContextOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidComParameter(GetParameter(mBrowseSourceModule, mPluginSpecificOptionsInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidComParameter(GetParameter(mBrowseSourceModule, mPluginSpecificOptionsOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidStringParameter(GetParameter(mBrowseSourceModule, mSourceLocationInParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn) ||
                !IsValidStringParameter(GetParameter(mBrowseSourceModule, mSourceLocationOutParameterName), LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut) ||
                !IsValidErrorOutParameter(GetParameter(mBrowseSourceModule, mErrorOutParameterName)))
            {
                object dummy = null;
                string message = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_VI_DEF_IN_NATIVE_PLUGIN", Type.Missing, out dummy);
                message = String.Format(CultureInfo.CurrentCulture, message, mBrowseSourceViName, mFilePath);
                throw new FileFormatException(message);
            }
        }
        #endregion

        /// <summary>
        /// Creates a new module on the LabVIEW adapter and points it at the VI inside the library.
        /// It then loads the module and its prototype, so that Parameters lists the VI's terminals
        /// for the Initialize checks. The module is returned before any check, which lets each
        /// caller store it in its field first.
        /// </summary>
        private LabVIEWModule NewLoadedLVModule(string viName)
        {
            LabVIEWAdapter lvAdapter = StaticProperties.TestStandEngine.GetAdapterByKeyName("G Flexible VI Adapter") as LabVIEWAdapter;
            LabVIEWModule lvModule = lvAdapter.NewModule();
            // The same path scheme as ValidateViExist, so both look at the same VI inside the
            // library.
            lvModule.VIPath = mFilePath + "\\" + viName;
            // Load and LoadPrototype belong to the general Module interface, so the LabVIEW module
            // is cast to it.
            Module module = lvModule as Module;
            bool loadSuccess = module.Load(48, Type.Missing);
            // The Initialize methods read Parameters right after this call to check the VI's
            // terminals.
            module.LoadPrototype(0);
            return lvModule;
        }

        /// <summary>
        /// Looks up a terminal by name and throws InvalidOperationException when it is absent. A
        /// missing name in an Initialize check therefore aborts the whole condition with that
        /// exception rather than FileFormatException.
        /// </summary>
        private static LabVIEWParameter GetParameter(LabVIEWModule lvModule, string parameterName)
        {
            var index = GetParameterIndex(lvModule.Parameters, parameterName);
            if (index == -1)
            {
                throw new InvalidOperationException();
            }
            return lvModule.Parameters[index];
        }

        /// <summary>
        /// A linear, case-insensitive scan that returns the first matching position, or -1 when no
        /// terminal has the name; an empty list gives -1 at once. The call sites that index
        /// arguments directly rely on the load-time checks having found every name they use.
        /// </summary>
        private static int GetParameterIndex(LabVIEWParameters lvParameters, string parameterName)
        {
            int index = -1;
            int count = lvParameters.Count;
            for (int i = 0; i < count; ++i)
            {
                // A break after the first hit means that, if two terminals share a name ignoring
                // case, the earlier one wins.
                if (MiscUtil.StringEqualsIgnoreCase(parameterName, lvParameters[i].ParameterName))
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Accepts any terminal in the Scalar category with the wanted direction. The exact scalar
        /// type is not tested.
        /// </summary>
        private static bool IsValidNumericParameter(LabVIEWParameter parameter, LabVIEWParameterDirections direction)
        {
            var isValid = false;
            if (parameter.Category == LabVIEWParameterCategories.LabVIEWParameterCategories_Scalar &&
                parameter.Direction == direction)
            {
                isValid = true; // LabVIEW definition of TS DBL type.
            }
            return isValid;
        }

        /// <summary>
        /// Requires the COM category, the IDispatch type and the wanted direction. This matches the
        /// calls, which wrap each TestStand object in a reference PropertyObject set through
        /// SetValIDispatch.
        /// </summary>
        private static bool IsValidComParameter(LabVIEWParameter parameter, LabVIEWParameterDirections direction)
        {
            var isValid = false;
            if (parameter.Category == LabVIEWParameterCategories.LabVIEWParameterCategories_COM &&
                parameter.Type == LabVIEWParameterTypes.LabVIEWParameterTypes_IDispatch &&
                parameter.Direction == direction)
            {
                isValid = true; // LabVIEW definition of TS COM type.
            }
            return isValid;
        }

        /// <summary>
        /// Tests only the category and the direction.
        /// </summary>
        private static bool IsValidStringParameter(LabVIEWParameter parameter, LabVIEWParameterDirections direction)
        {
            var isValid = false;
            if (parameter.Category == LabVIEWParameterCategories.LabVIEWParameterCategories_Array &&
                parameter.Direction == direction)
            {
                isValid = true; // LabVIEW definition of TS string type.
            }
            return isValid;
        }

        /// <summary>
        /// An error terminal must be a Cluster of the ErrorClust type and must be an output. Every
        /// caller binds its first three elements as status, code and source.
        /// </summary>
        private static bool IsValidErrorOutParameter(LabVIEWParameter parameter)
        {
            var isValid = false;
            if (parameter.Category == LabVIEWParameterCategories.LabVIEWParameterCategories_Cluster &&
                parameter.Type == LabVIEWParameterTypes.LabVIEWParameterTypes_ErrorClust &&
                parameter.Direction == LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut)
            {
                isValid = true;
            }
            return isValid;
        }

        /// <summary>
        /// Creates a non-array PropertyObject of the given type, with no type name and option value
        /// 0, through the engine. The calls use these objects as holders for the values passed to
        /// and from the VIs.
        /// </summary>
        private static PropertyObject NewPropertyObject(PropertyValueTypes propertyValueType)
        {
            return StaticProperties.TestStandEngine.NewPropertyObject(propertyValueType, false, String.Empty, 0);
        }
        #endregion

        /// <summary>
        /// One property loader plug-in per format index in the library. It owns no modules: each
        /// method uses the outer object's shared module and binds mIndex to the Index terminal so
        /// the VI knows which format is meant. The methods share one pattern: bind the error
        /// cluster, Index and the In-side references, execute, then throw if the status is set.
        /// They differ in which extra inputs are bound, which output is read and which exception
        /// type is raised.
        /// </summary>
        private class LabVIEWPropertyLoaderPlugin : IPropertyLoaderPlugin
        {
            /// <summary>
            /// Zero-based format index from the constructor loop, sent as a number on every call.
            /// </summary>
            int mIndex;
            /// <summary>
            /// Owner whose modules and optional-VI flags every call uses. After the owner is
            /// disposed, the modules these calls run have been unloaded.
            /// </summary>
            LabVIEWPropertyLoaderPlugins mLabVIEWPropertyLoaderPlugins;

            internal LabVIEWPropertyLoaderPlugin(int index, LabVIEWPropertyLoaderPlugins labViewPropertyLoaderPlugins)
            {
                mIndex = index;
                mLabVIEWPropertyLoaderPlugins = labViewPropertyLoaderPlugins;
            }

            #region IPropertyLoaderPlugin Members

            /// <summary>
            /// Sends the caller's PluginInformation object to the VI by reference, together with
            /// the index. The method returns nothing, so any result reaches the caller only through
            /// that object. A set error status becomes InvalidOperationException with the source
            /// text.
            /// </summary>
            public void GetPluginInformation(PropertyLoaderPluginInfo pluginInformation)
            {
                LabVIEWParameters lvParameters = mLabVIEWPropertyLoaderPlugins.mGetPluginInformationModule.Parameters;
                LabVIEWArguments lvArguments = lvParameters.NewArguments();
                
                // Status, code and source holders for the error cluster's three elements. After
                // Execute, only failed and source are read.
                PropertyObject failed = NewPropertyObject(PropertyValueTypes.PropValType_Boolean);
                PropertyObject code = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                PropertyObject source = NewPropertyObject(PropertyValueTypes.PropValType_String);
                int errorOutIndex = GetParameterIndex(lvParameters, mErrorOutParameterName);
                var errorOutElements = lvArguments[errorOutIndex].Elements;
                errorOutElements[0].Value = failed;
                errorOutElements[1].Value = code;
                errorOutElements[2].Value = source;
                
                int indexIndex = GetParameterIndex(lvParameters, mIndexParameterName);
                PropertyObject index = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                // The int index is stored as a TestStand number to match the scalar terminal;
                // index 1 is sent as 1.0.
                index.SetValNumber("", 0, mIndex);
                lvArguments[indexIndex].Value = index;
                
                int pluginInfoIndex = GetParameterIndex(lvParameters, mPropertyLoaderPluginInfoInParameterName);
                // A reference holder carrying the COM object as IDispatch, which matches the
                // IDispatch type checked at load time.
                PropertyObject infoObject = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                infoObject.SetValIDispatch("", 0, pluginInformation);
                lvArguments[pluginInfoIndex].Value = infoObject;
                
                // The VI's outputs land in the holders bound above, so failed is read only after
                // this call.
                mLabVIEWPropertyLoaderPlugins.mGetPluginInformationModule.Execute(StaticProperties.TestStandSequenceContext, lvArguments);
                
                bool hasError = failed.GetValBoolean("", 0);
                if (hasError)
                {
                    throw new InvalidOperationException(source.GetValString("", 0));
                }
            }

            /// <summary>
            /// Runs the VI to get this format's default plug-in options and returns them. The
            /// output terminal gets an empty reference holder. After a run without error, the
            /// method returns either the PropertyObject inside that holder or the holder itself.
            /// </summary>
            public PropertyObject GetPluginSpecificOptions(PropertyLoaderContext propertyLoaderContext)
            {
                LabVIEWParameters lvParameters = mLabVIEWPropertyLoaderPlugins.mDefaultPluginSpecificOptionsModule.Parameters;
                LabVIEWArguments lvArguments = lvParameters.NewArguments();

                PropertyObject failed = NewPropertyObject(PropertyValueTypes.PropValType_Boolean);
                PropertyObject code = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                PropertyObject source = NewPropertyObject(PropertyValueTypes.PropValType_String);
                int errorOutIndex = GetParameterIndex(lvParameters, mErrorOutParameterName);
                var errorOutElements = lvArguments[errorOutIndex].Elements;
                errorOutElements[0].Value = failed;
                errorOutElements[1].Value = code;
                errorOutElements[2].Value = source;

                int indexIndex = GetParameterIndex(lvParameters, mIndexParameterName);
                PropertyObject index = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                index.SetValNumber("", 0, mIndex);
                lvArguments[indexIndex].Value = index;

                int pluginLoaderContextIndex = GetParameterIndex(lvParameters, mPropertyLoaderContextInParameterName);
                PropertyObject pluginLoaderContextObject = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                pluginLoaderContextObject.SetValIDispatch("", 0, propertyLoaderContext);
                lvArguments[pluginLoaderContextIndex].Value = pluginLoaderContextObject;

                // The only output bound besides the error cluster; Property Loader Context Out is
                // left unbound.
                int pluginOptionsIndex = GetParameterIndex(lvParameters, mPluginSpecificOptionsOutParameterName);
                PropertyObject pluginOptions = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                lvArguments[pluginOptionsIndex].Value = pluginOptions;

                mLabVIEWPropertyLoaderPlugins.mDefaultPluginSpecificOptionsModule.Execute(StaticProperties.TestStandSequenceContext, lvArguments);

                bool hasError = failed.GetValBoolean("", 0);
                if (hasError)
                {
                    // The check runs before the options are read, so a failing VI never returns a
                    // half-filled holder.
                    throw new InvalidOperationException(source.GetValString("", 0));
                }

                var optionsToReturn = pluginOptions;
                // If the holder's reference is itself a PropertyObject, the caller gets that inner
                // object rather than the reference property around it. If GetValInterface then
                // returns something that is not a PropertyObject, the as cast yields null.
                bool isPropertyObjectWrapper = VariablesViewNet.ReferenceValueIsPropertyObject(pluginOptions);
                if (isPropertyObjectWrapper)
                {
                    optionsToReturn = pluginOptions.GetValInterface("", 0) as PropertyObject;
                }

                return optionsToReturn;
            }

            /// <summary>
            /// Sends the context and the given options to the summary VI and returns the text it
            /// writes to its summary output. A set error status throws InvalidOperationException
            /// before the summary is read.
            /// </summary>
            public string GetPluginSpecificOptionsSummary(PropertyLoaderContext propertyLoaderContext, PropertyObject pluginSpecificOptions)
            {
                LabVIEWParameters lvParameters = mLabVIEWPropertyLoaderPlugins.mPluginSpecificOptionsSummaryModule.Parameters;
                LabVIEWArguments lvArguments = lvParameters.NewArguments();

                PropertyObject failed = NewPropertyObject(PropertyValueTypes.PropValType_Boolean);
                PropertyObject code = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                PropertyObject source = NewPropertyObject(PropertyValueTypes.PropValType_String);
                int errorOutIndex = GetParameterIndex(lvParameters, mErrorOutParameterName);
                var errorOutElements = lvArguments[errorOutIndex].Elements;
                errorOutElements[0].Value = failed;
                errorOutElements[1].Value = code;
                errorOutElements[2].Value = source;

                int indexIndex = GetParameterIndex(lvParameters, mIndexParameterName);
                PropertyObject index = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                index.SetValNumber("", 0, mIndex);
                lvArguments[indexIndex].Value = index;

                int pluginLoaderContextIndex = GetParameterIndex(lvParameters, mPropertyLoaderContextInParameterName);
                PropertyObject pluginLoaderContextObject = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                pluginLoaderContextObject.SetValIDispatch("", 0, propertyLoaderContext);
                lvArguments[pluginLoaderContextIndex].Value = pluginLoaderContextObject;

                int pluginOptionsInIndex = GetParameterIndex(lvParameters, mPluginSpecificOptionsInParameterName);
                PropertyObject pluginOptions = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                // The caller's options object goes in by reference. Plugin Specific Options Out is
                // not bound, so no changed copy comes back.
                pluginOptions.SetValIDispatch("", 0, pluginSpecificOptions);
                lvArguments[pluginOptionsInIndex].Value = pluginOptions;

                int pluginOptionsSummaryIndex = GetParameterIndex(lvParameters, mPluginSpecificOptionsSummaryParameterName);
                // A string holder the VI writes the summary into, read only after the error check
                // passes.
                PropertyObject pluginOptionsSummary = NewPropertyObject(PropertyValueTypes.PropValType_String);
                lvArguments[pluginOptionsSummaryIndex].Value = pluginOptionsSummary;

                mLabVIEWPropertyLoaderPlugins.mPluginSpecificOptionsSummaryModule.Execute(StaticProperties.TestStandSequenceContext, lvArguments);

                bool hasError = failed.GetValBoolean("", 0);
                if (hasError)
                {
                    throw new InvalidOperationException(source.GetValString("", 0));
                }

                return pluginOptionsSummary.GetValString("", 0);
            }

            /// <summary>
            /// Runs the help VI for this format with the context and the current options. Nothing
            /// comes back except the error cluster, which becomes InvalidOperationException when
            /// its status is set.
            /// </summary>
            public void DisplayPluginSpecificOptionsHelp(PropertyLoaderContext propertyLoaderContext, PropertyObject pluginSpecificOptions)
            {
                LabVIEWParameters lvParameters = mLabVIEWPropertyLoaderPlugins.mDisplayPluginSpecificOptionsHelpModule.Parameters;
                LabVIEWArguments lvArguments = lvParameters.NewArguments();

                PropertyObject failed = NewPropertyObject(PropertyValueTypes.PropValType_Boolean);
                PropertyObject code = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                PropertyObject source = NewPropertyObject(PropertyValueTypes.PropValType_String);
                int errorOutIndex = GetParameterIndex(lvParameters, mErrorOutParameterName);
                var errorOutElements = lvArguments[errorOutIndex].Elements;
                errorOutElements[0].Value = failed;
                errorOutElements[1].Value = code;
                errorOutElements[2].Value = source;

                int indexIndex = GetParameterIndex(lvParameters, mIndexParameterName);
                PropertyObject index = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                index.SetValNumber("", 0, mIndex);
                lvArguments[indexIndex].Value = index;

                int pluginLoaderContextIndex = GetParameterIndex(lvParameters, mPropertyLoaderContextInParameterName);
                PropertyObject pluginLoaderContextObject = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                pluginLoaderContextObject.SetValIDispatch("", 0, propertyLoaderContext);
                lvArguments[pluginLoaderContextIndex].Value = pluginLoaderContextObject;

                int pluginOptionsIndex = GetParameterIndex(lvParameters, mPluginSpecificOptionsInParameterName);
                PropertyObject pluginOptions = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                pluginOptions.SetValIDispatch("", 0, pluginSpecificOptions);
                lvArguments[pluginOptionsIndex].Value = pluginOptions;

                mLabVIEWPropertyLoaderPlugins.mDisplayPluginSpecificOptionsHelpModule.Execute(StaticProperties.TestStandSequenceContext, lvArguments);

                bool hasError = failed.GetValBoolean("", 0);
                if (hasError)
                {
                    throw new InvalidOperationException(source.GetValString("", 0));
                }
            }

            /// <summary>
            /// Sends the context and the caller's OverrideOptions object by reference. No output
            /// besides the error cluster is bound, so any result must reach the caller through that
            /// object. A set status throws InvalidOperationException.
            /// </summary>
            public void GetOverrideOption(PropertyLoaderContext propertyLoaderContext, OverrideOptions propertyLoaderOverrideOptions)
            {
                LabVIEWParameters lvParameters = mLabVIEWPropertyLoaderPlugins.mOverrideOptionsModule.Parameters;
                LabVIEWArguments lvArguments = lvParameters.NewArguments();

                PropertyObject failed = NewPropertyObject(PropertyValueTypes.PropValType_Boolean);
                PropertyObject code = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                PropertyObject source = NewPropertyObject(PropertyValueTypes.PropValType_String);
                int errorOutIndex = GetParameterIndex(lvParameters, mErrorOutParameterName);
                var errorOutElements = lvArguments[errorOutIndex].Elements;
                errorOutElements[0].Value = failed;
                errorOutElements[1].Value = code;
                errorOutElements[2].Value = source;

                int indexIndex = GetParameterIndex(lvParameters, mIndexParameterName);
                PropertyObject index = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                index.SetValNumber("", 0, mIndex);
                lvArguments[indexIndex].Value = index;

                int pluginLoaderContextIndex = GetParameterIndex(lvParameters, mPropertyLoaderContextInParameterName);
                PropertyObject pluginLoaderContextObject = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                pluginLoaderContextObject.SetValIDispatch("", 0, propertyLoaderContext);
                lvArguments[pluginLoaderContextIndex].Value = pluginLoaderContextObject;

                int overrideOptionsIndex = GetParameterIndex(lvParameters, mOverrideOptionsInParameterName);
                PropertyObject overrideOptionsObject = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                overrideOptionsObject.SetValIDispatch("", 0, propertyLoaderOverrideOptions);
                lvArguments[overrideOptionsIndex].Value = overrideOptionsObject;

                mLabVIEWPropertyLoaderPlugins.mOverrideOptionsModule.Execute(StaticProperties.TestStandSequenceContext, lvArguments);

                bool hasError = failed.GetValBoolean("", 0);
                if (hasError)
                {
                    throw new InvalidOperationException(source.GetValString("", 0));
                }
            }

            /// <summary>
            /// Sends the context, the options object and the SequenceFileLoader by reference. Only
            /// the error cluster is read back, so any change reaches the caller through those
            /// objects. A set status throws InvalidOperationException.
            /// </summary>
            public void ConfigurePluginSpecificOptions(PropertyLoaderContext propertyLoaderContext, PropertyObject pluginSpecificOptions, SequenceFileLoader sequenceFileLoader)
            {
                LabVIEWParameters lvParameters = mLabVIEWPropertyLoaderPlugins.mConfigurePluginSpecificOptionsModule.Parameters;
                LabVIEWArguments lvArguments = lvParameters.NewArguments();

                PropertyObject failed = NewPropertyObject(PropertyValueTypes.PropValType_Boolean);
                PropertyObject code = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                PropertyObject source = NewPropertyObject(PropertyValueTypes.PropValType_String);
                int errorOutIndex = GetParameterIndex(lvParameters, mErrorOutParameterName);
                var errorOutElements = lvArguments[errorOutIndex].Elements;
                errorOutElements[0].Value = failed;
                errorOutElements[1].Value = code;
                errorOutElements[2].Value = source;

                int indexIndex = GetParameterIndex(lvParameters, mIndexParameterName);
                PropertyObject index = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                index.SetValNumber("", 0, mIndex);
                lvArguments[indexIndex].Value = index;

                int pluginLoaderContextIndex = GetParameterIndex(lvParameters, mPropertyLoaderContextInParameterName);
                PropertyObject pluginLoaderContextObject = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                pluginLoaderContextObject.SetValIDispatch("", 0, propertyLoaderContext);
                lvArguments[pluginLoaderContextIndex].Value = pluginLoaderContextObject;

                int pluginOptionsInIndex = GetParameterIndex(lvParameters, mPluginSpecificOptionsInParameterName);
                PropertyObject pluginOptionsIn = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                pluginOptionsIn.SetValIDispatch("", 0, pluginSpecificOptions);
                lvArguments[pluginOptionsInIndex].Value = pluginOptionsIn;

                int sequenceFileLoaderIndex = GetParameterIndex(lvParameters, mSequenceFilePropertyLoaderObjectInParameterName);
                PropertyObject sequenceFilePropertyLoaderObject = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                sequenceFilePropertyLoaderObject.SetValIDispatch("", 0, sequenceFileLoader);
                // Binds the loader to Sequence File Loader In, one of the two extra terminals that
                // InitializeConfigurePluginSpecificOptionsModule requires.
                lvArguments[sequenceFileLoaderIndex].Value = sequenceFilePropertyLoaderObject;

                mLabVIEWPropertyLoaderPlugins.mConfigurePluginSpecificOptionsModule.Execute(StaticProperties.TestStandSequenceContext, lvArguments);

                bool hasError = failed.GetValBoolean("", 0);
                if (hasError)
                {
                    throw new InvalidOperationException(source.GetValString("", 0));
                }
            }

            /// <summary>
            /// Sends the context and the alias names object by reference. A set error status raises
            /// LVPluginException with the source text and the VI name without its extension, here
            /// ImportAlias.
            /// </summary>
            public void ImportAlias(PropertyLoaderContext propertyLoaderContext, AliasNames aliasNamesObject)
            {
                if (!mLabVIEWPropertyLoaderPlugins.mImportAliasViExists)
                {
                    // Thrown before any argument is built. When the flag is false,
                    // mImportAliasModule may be null, and this keeps the call from reaching it.
                    throw new NotImplementedException();
                }

                LabVIEWParameters lvParameters = mLabVIEWPropertyLoaderPlugins.mImportAliasModule.Parameters;
                LabVIEWArguments lvArguments = lvParameters.NewArguments();

                PropertyObject failed = NewPropertyObject(PropertyValueTypes.PropValType_Boolean);
                PropertyObject code = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                PropertyObject source = NewPropertyObject(PropertyValueTypes.PropValType_String);
                int errorOutIndex = GetParameterIndex(lvParameters, mErrorOutParameterName);
                var errorOutElements = lvArguments[errorOutIndex].Elements;
                errorOutElements[0].Value = failed;
                errorOutElements[1].Value = code;
                errorOutElements[2].Value = source;

                int indexIndex = GetParameterIndex(lvParameters, mIndexParameterName);
                PropertyObject index = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                index.SetValNumber("", 0, mIndex);
                lvArguments[indexIndex].Value = index;

                int pluginLoaderContextIndex = GetParameterIndex(lvParameters, mPropertyLoaderContextInParameterName);
                PropertyObject pluginLoaderContextObject = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                pluginLoaderContextObject.SetValIDispatch("", 0, propertyLoaderContext);
                lvArguments[pluginLoaderContextIndex].Value = pluginLoaderContextObject;

                int aliasNamesInIndex = GetParameterIndex(lvParameters, mAliasNamesObjectInParameterName);
                PropertyObject aliasNamesObjectIn = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                aliasNamesObjectIn.SetValIDispatch("", 0, aliasNamesObject);
                lvArguments[aliasNamesInIndex].Value = aliasNamesObjectIn;

                mLabVIEWPropertyLoaderPlugins.mImportAliasModule.Execute(StaticProperties.TestStandSequenceContext, lvArguments);

                bool hasError = failed.GetValBoolean("", 0);
                if (hasError)
                {
                    throw new LVPluginException(source.GetValString("", 0), Path.GetFileNameWithoutExtension(mImportAliasViName));
                }
            }

            /// <summary>
            /// The same flow as ImportAlias against ExportAlias.vi, guarded by
            /// mExportAliasViExists; its errors name ExportAlias.
            /// </summary>
            public void ExportAlias(PropertyLoaderContext propertyLoaderContext, AliasNames aliasNamesObject)
            {
                if (!mLabVIEWPropertyLoaderPlugins.mExportAliasViExists)
                {
                    throw new NotImplementedException();
                }

                LabVIEWParameters lvParameters = mLabVIEWPropertyLoaderPlugins.mExportAliasModule.Parameters;
                LabVIEWArguments lvArguments = lvParameters.NewArguments();

                PropertyObject failed = NewPropertyObject(PropertyValueTypes.PropValType_Boolean);
                PropertyObject code = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                PropertyObject source = NewPropertyObject(PropertyValueTypes.PropValType_String);
                int errorOutIndex = GetParameterIndex(lvParameters, mErrorOutParameterName);
                var errorOutElements = lvArguments[errorOutIndex].Elements;
                errorOutElements[0].Value = failed;
                errorOutElements[1].Value = code;
                errorOutElements[2].Value = source;
                
                int indexIndex = GetParameterIndex(lvParameters, mIndexParameterName);
                PropertyObject index = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                index.SetValNumber("", 0, mIndex);
                lvArguments[indexIndex].Value = index;

                int pluginLoaderContextIndex = GetParameterIndex(lvParameters, mPropertyLoaderContextInParameterName);
                PropertyObject pluginLoaderContextObject = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                pluginLoaderContextObject.SetValIDispatch("", 0, propertyLoaderContext);
                lvArguments[pluginLoaderContextIndex].Value = pluginLoaderContextObject;

                int aliasNamesInIndex = GetParameterIndex(lvParameters, mAliasNamesObjectInParameterName);
                PropertyObject aliasNamesObjectIn = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                aliasNamesObjectIn.SetValIDispatch("", 0, aliasNamesObject);
                lvArguments[aliasNamesInIndex].Value = aliasNamesObjectIn;

                mLabVIEWPropertyLoaderPlugins.mExportAliasModule.Execute(StaticProperties.TestStandSequenceContext, lvArguments);

                bool hasError = failed.GetValBoolean("", 0);
                if (hasError)
                {
                    throw new LVPluginException(source.GetValString("", 0), Path.GetFileNameWithoutExtension(mExportAliasViName));
                }
            }

            /// <summary>
            /// Runs the import VI with the context, the sequence file loader, the import options
            /// and the plug-in options, and hands back the VI's summary through the out parameter.
            /// Errors raise LVPluginException naming Import rather than InvalidOperationException.
            /// </summary>
            public void Import(PropertyLoaderContext propertyLoaderContext, SequenceFileLoader sequenceFileLoader, ImportOptions importOptions, PropertyObject pluginSpecificOptions, out string importSummary)
            {
                LabVIEWParameters lvParameters = mLabVIEWPropertyLoaderPlugins.mImportModule.Parameters;
                LabVIEWArguments lvArguments = lvParameters.NewArguments();

                PropertyObject failed = NewPropertyObject(PropertyValueTypes.PropValType_Boolean);
                PropertyObject code = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                PropertyObject source = NewPropertyObject(PropertyValueTypes.PropValType_String);
                int errorOutIndex = GetParameterIndex(lvParameters, mErrorOutParameterName);
                var errorOutElements = lvArguments[errorOutIndex].Elements;
                errorOutElements[0].Value = failed;
                errorOutElements[1].Value = code;
                errorOutElements[2].Value = source;

                int indexIndex = GetParameterIndex(lvParameters, mIndexParameterName);
                PropertyObject index = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                index.SetValNumber("", 0, mIndex);
                lvArguments[indexIndex].Value = index;

                int pluginLoaderContextIndex = GetParameterIndex(lvParameters, mPropertyLoaderContextInParameterName);
                PropertyObject pluginLoaderContextObject = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                pluginLoaderContextObject.SetValIDispatch("", 0, propertyLoaderContext);
                lvArguments[pluginLoaderContextIndex].Value = pluginLoaderContextObject;

                int sequenceFilePropertyLoaderObjectIndex = GetParameterIndex(lvParameters, mSequenceFilePropertyLoaderObjectInParameterName);
                PropertyObject sequenceFilePropertyLoaderObject = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                sequenceFilePropertyLoaderObject.SetValIDispatch("", 0, sequenceFileLoader);
                lvArguments[sequenceFilePropertyLoaderObjectIndex].Value = sequenceFilePropertyLoaderObject;

                int propertyLoaderImportOptionsIndex = GetParameterIndex(lvParameters, mPropertyLoaderImportOptionsInParameterName);
                PropertyObject propertyLoaderImportOptionsObject = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                propertyLoaderImportOptionsObject.SetValIDispatch("", 0, importOptions);
                lvArguments[propertyLoaderImportOptionsIndex].Value = propertyLoaderImportOptionsObject;

                int pluginOptionsInIndex = GetParameterIndex(lvParameters, mPluginSpecificOptionsInParameterName);
                PropertyObject pluginOptionsIn = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                pluginOptionsIn.SetValIDispatch("", 0, pluginSpecificOptions);
                lvArguments[pluginOptionsInIndex].Value = pluginOptionsIn;

                int importSummaryIndex = GetParameterIndex(lvParameters, mImportSummaryOutParameterName);
                PropertyObject importSummaryObject = NewPropertyObject(PropertyValueTypes.PropValType_String);
                // The only output bound besides the error cluster; the In/Out pairs are bound on
                // their In side only.
                lvArguments[importSummaryIndex].Value = importSummaryObject;

                mLabVIEWPropertyLoaderPlugins.mImportModule.Execute(StaticProperties.TestStandSequenceContext, lvArguments);

                // Read before the error check. An out parameter writes straight to the caller's
                // variable, so the caller holds the summary text even when the throw below
                // follows.
                importSummary = importSummaryObject.GetValString("", 0);

                bool hasError = failed.GetValBoolean("", 0);
                if (hasError)
                {
                    // Path.GetFileNameWithoutExtension turns Import.vi into Import, so the
                    // exception names the VI without its extension.
                    throw new LVPluginException(source.GetValString("", 0), Path.GetFileNameWithoutExtension(mImportViName));
                }
            }

            /// <summary>
            /// The export counterpart of Import, with ExportOptions and the Export Summary output.
            /// The summary is assigned before the error check in the same way, and errors name
            /// Export.
            /// </summary>
            public void Export(PropertyLoaderContext propertyLoaderContext, SequenceFileLoader sequenceFilePropertyLoaderObject, ExportOptions propertyLoaderExportOptions, PropertyObject pluginSpecificOptions, out string exportSummary)
            {
                LabVIEWParameters lvParameters = mLabVIEWPropertyLoaderPlugins.mExportModule.Parameters;
                LabVIEWArguments lvArguments = lvParameters.NewArguments();

                PropertyObject failed = NewPropertyObject(PropertyValueTypes.PropValType_Boolean);
                PropertyObject code = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                PropertyObject source = NewPropertyObject(PropertyValueTypes.PropValType_String);
                int errorOutIndex = GetParameterIndex(lvParameters, mErrorOutParameterName);
                var errorOutElements = lvArguments[errorOutIndex].Elements;
                errorOutElements[0].Value = failed;
                errorOutElements[1].Value = code;
                errorOutElements[2].Value = source;

                int indexIndex = GetParameterIndex(lvParameters, mIndexParameterName);
                PropertyObject index = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                index.SetValNumber("", 0, mIndex);
                lvArguments[indexIndex].Value = index;

                int pluginLoaderContextIndex = GetParameterIndex(lvParameters, mPropertyLoaderContextInParameterName);
                PropertyObject pluginLoaderContextObject = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                pluginLoaderContextObject.SetValIDispatch("", 0, propertyLoaderContext);
                lvArguments[pluginLoaderContextIndex].Value = pluginLoaderContextObject;

                int sequenceFilePropertyLoaderObjectIndex = GetParameterIndex(lvParameters, mSequenceFilePropertyLoaderObjectInParameterName);
                PropertyObject sequenceFileLoaderObject = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                sequenceFileLoaderObject.SetValIDispatch("", 0, sequenceFilePropertyLoaderObject);
                lvArguments[sequenceFilePropertyLoaderObjectIndex].Value = sequenceFileLoaderObject;

                int propertyLoaderExportOptionsIndex = GetParameterIndex(lvParameters, mPropertyLoaderExportOptionsInParameterName);
                PropertyObject propertyLoaderExportOptionsObject = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                propertyLoaderExportOptionsObject.SetValIDispatch("", 0, propertyLoaderExportOptions);
                lvArguments[propertyLoaderExportOptionsIndex].Value = propertyLoaderExportOptionsObject;

                int pluginOptionsInIndex = GetParameterIndex(lvParameters, mPluginSpecificOptionsInParameterName);
                PropertyObject pluginOptionsIn = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                pluginOptionsIn.SetValIDispatch("", 0, pluginSpecificOptions);
                lvArguments[pluginOptionsInIndex].Value = pluginOptionsIn;

                int exportSummaryIndex = GetParameterIndex(lvParameters, mExportSummaryOutParameterName);
                PropertyObject exportSummaryObject = NewPropertyObject(PropertyValueTypes.PropValType_String);
                lvArguments[exportSummaryIndex].Value = exportSummaryObject;

                mLabVIEWPropertyLoaderPlugins.mExportModule.Execute(StaticProperties.TestStandSequenceContext, lvArguments);

                exportSummary = exportSummaryObject.GetValString("", 0);

                bool hasError = failed.GetValBoolean("", 0);
                if (hasError)
                {
                    throw new LVPluginException(source.GetValString("", 0), Path.GetFileNameWithoutExtension(mExportViName));
                }
            }

            /// <summary>
            /// Runs the validation VI with the same inputs as Import but with no summary output.
            /// Success is signalled only by the absence of an exception; a set status raises
            /// LVPluginException naming ValidateImport.
            /// </summary>
            public void ValidateImport(PropertyLoaderContext propertyLoaderContext, SequenceFileLoader sequenceFilePropertyLoaderObject, ImportOptions propertyLoaderImportOptions, PropertyObject pluginSpecificOptions)
            {
                LabVIEWParameters lvParameters = mLabVIEWPropertyLoaderPlugins.mValidateImportModule.Parameters;
                LabVIEWArguments lvArguments = lvParameters.NewArguments();

                PropertyObject failed = NewPropertyObject(PropertyValueTypes.PropValType_Boolean);
                PropertyObject code = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                PropertyObject source = NewPropertyObject(PropertyValueTypes.PropValType_String);
                int errorOutIndex = GetParameterIndex(lvParameters, mErrorOutParameterName);
                var errorOutElements = lvArguments[errorOutIndex].Elements;
                errorOutElements[0].Value = failed;
                errorOutElements[1].Value = code;
                errorOutElements[2].Value = source;

                int indexIndex = GetParameterIndex(lvParameters, mIndexParameterName);
                PropertyObject index = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                index.SetValNumber("", 0, mIndex);
                lvArguments[indexIndex].Value = index;

                int pluginLoaderContextIndex = GetParameterIndex(lvParameters, mPropertyLoaderContextInParameterName);
                PropertyObject pluginLoaderContextObject = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                pluginLoaderContextObject.SetValIDispatch("", 0, propertyLoaderContext);
                lvArguments[pluginLoaderContextIndex].Value = pluginLoaderContextObject;

                int sequenceFilePropertyLoaderObjectIndex = GetParameterIndex(lvParameters, mSequenceFilePropertyLoaderObjectInParameterName);
                PropertyObject sequenceFileLoaderObject = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                sequenceFileLoaderObject.SetValIDispatch("", 0, sequenceFilePropertyLoaderObject);
                lvArguments[sequenceFilePropertyLoaderObjectIndex].Value = sequenceFileLoaderObject;

                int propertyLoaderImportOptionsIndex = GetParameterIndex(lvParameters, mPropertyLoaderImportOptionsInParameterName);
                PropertyObject propertyLoaderImportOptionsObject = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                propertyLoaderImportOptionsObject.SetValIDispatch("", 0, propertyLoaderImportOptions);
                lvArguments[propertyLoaderImportOptionsIndex].Value = propertyLoaderImportOptionsObject;

                int pluginOptionsInIndex = GetParameterIndex(lvParameters, mPluginSpecificOptionsInParameterName);
                PropertyObject pluginOptionsIn = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                pluginOptionsIn.SetValIDispatch("", 0, pluginSpecificOptions);
                lvArguments[pluginOptionsInIndex].Value = pluginOptionsIn;

                mLabVIEWPropertyLoaderPlugins.mValidateImportModule.Execute(StaticProperties.TestStandSequenceContext, lvArguments);

                bool hasError = failed.GetValBoolean("", 0);
                if (hasError)
                {
                    throw new LVPluginException(source.GetValString("", 0), Path.GetFileNameWithoutExtension(mValidateImportViName));
                }
            }

            /// <summary>
            /// Sends five objects by reference: context, import property items, property source
            /// groups, options and plug-in options. No output terminal is bound, so results can
            /// only come back through those objects. Errors raise LVPluginException naming
            /// GetImportPropertyItems.
            /// </summary>
            public void GetImportPropertyItems(PropertyLoaderContext propertyLoaderContext, ImportPropertyItems importPropertyItems, PropertySourceGroups propertySourceGroups, Options options, PropertyObject pluginSpecificOptions)
            {
                LabVIEWParameters lvParameters = mLabVIEWPropertyLoaderPlugins.mGetImportPropertyItemsModule.Parameters;
                LabVIEWArguments lvArguments = lvParameters.NewArguments();

                PropertyObject failed = NewPropertyObject(PropertyValueTypes.PropValType_Boolean);
                PropertyObject code = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                PropertyObject source = NewPropertyObject(PropertyValueTypes.PropValType_String);
                int errorOutIndex = GetParameterIndex(lvParameters, mErrorOutParameterName);
                var errorOutElements = lvArguments[errorOutIndex].Elements;
                errorOutElements[0].Value = failed;
                errorOutElements[1].Value = code;
                errorOutElements[2].Value = source;

                int indexIndex = GetParameterIndex(lvParameters, mIndexParameterName);
                PropertyObject index = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                index.SetValNumber("", 0, mIndex);
                lvArguments[indexIndex].Value = index;

                int pluginLoaderContextIndex = GetParameterIndex(lvParameters, mPropertyLoaderContextInParameterName);
                PropertyObject pluginLoaderContextObject = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                pluginLoaderContextObject.SetValIDispatch("", 0, propertyLoaderContext);
                lvArguments[pluginLoaderContextIndex].Value = pluginLoaderContextObject;

                int importPropertyItemsInIndex = GetParameterIndex(lvParameters, mImportPropertyItemsInParameterName);
                PropertyObject importPropertyItemsIn = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                importPropertyItemsIn.SetValIDispatch("", 0, importPropertyItems);
                lvArguments[importPropertyItemsInIndex].Value = importPropertyItemsIn;

                int propertySourceGroupsInIndex = GetParameterIndex(lvParameters, mPropertySourceGroupsInParameterName);
                PropertyObject propertySourceGroupsIn = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                propertySourceGroupsIn.SetValIDispatch("", 0, propertySourceGroups);
                lvArguments[propertySourceGroupsInIndex].Value = propertySourceGroupsIn;

                int optionsInIndex = GetParameterIndex(lvParameters, mOptionsInParameterName);
                PropertyObject optionsIn = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                optionsIn.SetValIDispatch("", 0, options);
                lvArguments[optionsInIndex].Value = optionsIn;

                int pluginOptionsInIndex = GetParameterIndex(lvParameters, mPluginSpecificOptionsInParameterName);
                PropertyObject pluginOptionsIn = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                pluginOptionsIn.SetValIDispatch("", 0, pluginSpecificOptions);
                lvArguments[pluginOptionsInIndex].Value = pluginOptionsIn;

                mLabVIEWPropertyLoaderPlugins.mGetImportPropertyItemsModule.Execute(StaticProperties.TestStandSequenceContext, lvArguments);

                bool hasError = failed.GetValBoolean("", 0);
                if (hasError)
                {
                    throw new LVPluginException(source.GetValString("", 0), Path.GetFileNameWithoutExtension(mGetImportPropertyItemsViName));
                }
            }

            /// <summary>
            /// Guarded by mViewSourceViExists like the alias methods. Unlike them, a VI error
            /// raises InvalidOperationException rather than LVPluginException.
            /// </summary>
            public void ViewPropertyLoaderSource(PropertyLoaderContext propertyLoaderContext, PropertyObject pluginSpecificOptions)
            {
                if (!mLabVIEWPropertyLoaderPlugins.mViewSourceViExists)
                {
                    throw new NotImplementedException();
                }

                LabVIEWParameters lvParameters = mLabVIEWPropertyLoaderPlugins.mViewSourceModule.Parameters;
                LabVIEWArguments lvArguments = lvParameters.NewArguments();

                PropertyObject failed = NewPropertyObject(PropertyValueTypes.PropValType_Boolean);
                PropertyObject code = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                PropertyObject source = NewPropertyObject(PropertyValueTypes.PropValType_String);
                int errorOutIndex = GetParameterIndex(lvParameters, mErrorOutParameterName);
                var errorOutElements = lvArguments[errorOutIndex].Elements;
                errorOutElements[0].Value = failed;
                errorOutElements[1].Value = code;
                errorOutElements[2].Value = source;
                
                int indexIndex = GetParameterIndex(lvParameters, mIndexParameterName);
                PropertyObject index = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                index.SetValNumber("", 0, mIndex);
                lvArguments[indexIndex].Value = index;

                int pluginLoaderContextIndex = GetParameterIndex(lvParameters, mPropertyLoaderContextInParameterName);
                PropertyObject pluginLoaderContextObject = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                pluginLoaderContextObject.SetValIDispatch("", 0, propertyLoaderContext);
                lvArguments[pluginLoaderContextIndex].Value = pluginLoaderContextObject;

                int pluginOptionsInIndex = GetParameterIndex(lvParameters, mPluginSpecificOptionsInParameterName);
                PropertyObject pluginOptions = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                pluginOptions.SetValIDispatch("", 0, pluginSpecificOptions);
                lvArguments[pluginOptionsInIndex].Value = pluginOptions;

                mLabVIEWPropertyLoaderPlugins.mViewSourceModule.Execute(StaticProperties.TestStandSequenceContext, lvArguments);

                bool hasError = failed.GetValBoolean("", 0);
                if (hasError)
                {
                    throw new InvalidOperationException(source.GetValString("", 0));
                }
            }

            /// <summary>
            /// Sends the context, the options and the current source location, and returns the
            /// string the VI writes to Source Location Out. It is guarded by mBrowseSourceViExists,
            /// and a set error status throws InvalidOperationException before that output is read.
            /// </summary>
            public string BrowsePropertyLoaderSource(PropertyLoaderContext propertyLoaderContext, String sourceLocation, PropertyObject pluginSpecificOptions)
            {
                if (!mLabVIEWPropertyLoaderPlugins.mBrowseSourceViExists)
                {
                    throw new NotImplementedException();
                }

                LabVIEWParameters lvParameters = mLabVIEWPropertyLoaderPlugins.mBrowseSourceModule.Parameters;
                LabVIEWArguments lvArguments = lvParameters.NewArguments();

                PropertyObject failed = NewPropertyObject(PropertyValueTypes.PropValType_Boolean);
                PropertyObject code = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                PropertyObject source = NewPropertyObject(PropertyValueTypes.PropValType_String);
                int errorOutIndex = GetParameterIndex(lvParameters, mErrorOutParameterName);
                var errorOutElements = lvArguments[errorOutIndex].Elements;
                errorOutElements[0].Value = failed;
                errorOutElements[1].Value = code;
                errorOutElements[2].Value = source;

                int indexIndex = GetParameterIndex(lvParameters, mIndexParameterName);
                PropertyObject index = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                index.SetValNumber("", 0, mIndex);
                lvArguments[indexIndex].Value = index;

                int pluginLoaderContextIndex = GetParameterIndex(lvParameters, mPropertyLoaderContextInParameterName);
                PropertyObject pluginLoaderContextObject = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                pluginLoaderContextObject.SetValIDispatch("", 0, propertyLoaderContext);
                lvArguments[pluginLoaderContextIndex].Value = pluginLoaderContextObject;

                int pluginOptionsInIndex = GetParameterIndex(lvParameters, mPluginSpecificOptionsInParameterName);
                PropertyObject pluginOptions = NewPropertyObject(PropertyValueTypes.PropValType_Reference);
                pluginOptions.SetValIDispatch("", 0, pluginSpecificOptions);
                lvArguments[pluginOptionsInIndex].Value = pluginOptions;

                int sourceLocationInIndex = GetParameterIndex(lvParameters, mSourceLocationInParameterName);
                PropertyObject sourceLocationIn = NewPropertyObject(PropertyValueTypes.PropValType_String);
                // The location string is placed in a string holder to match the string input
                // terminal checked at load time.
                sourceLocationIn.SetValString("", 0, sourceLocation);
                lvArguments[sourceLocationInIndex].Value = sourceLocationIn;

                int sourceLocationOutIndex = GetParameterIndex(lvParameters, mSourceLocationOutParameterName);
                PropertyObject sourceLocationOut = NewPropertyObject(PropertyValueTypes.PropValType_String);
                // An empty string holder for the VI's chosen location, read by the return
                // statement below.
                lvArguments[sourceLocationOutIndex].Value = sourceLocationOut;

                mLabVIEWPropertyLoaderPlugins.mBrowseSourceModule.Execute(StaticProperties.TestStandSequenceContext, lvArguments);

                bool hasError = failed.GetValBoolean("", 0);
                if (hasError)
                {
                    throw new InvalidOperationException(source.GetValString("", 0));
                }

                return sourceLocationOut.GetValString("", 0);
            }

            #endregion
        }
    }
}
