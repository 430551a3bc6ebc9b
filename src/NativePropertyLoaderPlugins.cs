/*
 * Exposes the property loader plugins in a native DLL through IPropertyLoaderPlugins. It calls a
 * fixed set of exported C functions through the TestStand DLL Flexible Prototype Adapter.
 * Construction checks that the file exists and has the required exports, and records which of four
 * optional exports are present. It then loads one DllModule per export and either checks or builds
 * that module's parameter list. The DLL then reports how many plugins it holds, and one wrapper
 * per index is cached. Each wrapper forwards its calls to the shared modules, passing its index,
 * and turns a nonzero result code into an exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.TSDotNetUIControls;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Owns the loaded DllModules for one DLL file and the cached plugin wrappers; the nested
    /// wrappers reach the modules and the optional-export flags through a reference back to this
    /// instance, and the modules are released only through Dispose.
    /// </summary>
    class NativePropertyLoaderPlugins : IPropertyLoaderPlugins
    {
        /// <summary>
        /// Builds the collection in a fixed order. Validate reads the export list and clears the
        /// optional-export flags, then the CVI flag is read, then the modules are loaded, since
        /// their parameter setup reads both, and last the plugin count is asked of the loaded count
        /// module. Validate and the file-information lookup run before the try block, so if they
        /// fail nothing has been loaded yet.
        /// </summary>
        internal NativePropertyLoaderPlugins(string filePath)
        {
            mFilePath = filePath;
            // Throws FileNotFoundException for a missing file or FormatException for a missing
            // required export. It must come before module loading because the alias, view and
            // browse initializers skip their modules based on the flags it clears.
            Validate();

            // The CVI flag chooses the COM parameter type, C_COM_VARIANT for a CVI DLL and
            // C_COM_DISPATCH otherwise. That type is used when building prototypes and again in
            // IsValidComParameter when checking existing ones, so it has to be known before
            // InitializeTestStandModules runs.
            mIsCVIDll = StaticProperties.TestStandEngine.GetFileInformation(mFilePath).IsCVIDll;

            try
            {
                // Loads every required module and each optional one whose flag is still true. If
                // an initializer throws, the modules already assigned to fields stay non-null and
                // the catch below unloads them.
                InitializeTestStandModules();

                // Count executes the DLL count function rather than reading a list, so its value
                // is read once into a local and the loop does not call into the DLL on every
                // iteration.
                int pluginCount = Count;
                mNativePropertyLoaderPlugins = new List<NativePropertyLoaderPlugin>();
                for (int i = 0; i < pluginCount; i++)
                {
                    // Each wrapper stores only its position and this instance. For a reported
                    // count of 3 the wrappers get indexes 0, 1 and 2, and later pass that index as
                    // argument 1 of every DLL call. A count of zero leaves an empty list and an
                    // empty enumeration.
                    mNativePropertyLoaderPlugins.Add(new NativePropertyLoaderPlugin(i, this));
                }
            }
            catch
            {
                // No object is returned to dispose: unload the modules loaded so far.
                Dispose();
                // The bare throw keeps the original exception and its stack trace, so the caller
                // sees the FileFormatException, InvalidOperationException or other error that
                // stopped construction.
                throw;
            }
        }

        #region IPropertyLoaderPlugins Member

        #region IReadOnlyCollection<IPropertyLoaderPlugin> Member

        /// <summary>
        /// Runs the DLL count function on each read, so the number comes from the DLL at that
        /// moment and not from the cached wrapper list that enumeration walks.
        /// </summary>
        public int Count
        {
            get 
            {
                // NewArguments creates an argument set matching the module's two parameters: the
                // int result of the function and the int written through the address parameter.
                NationalInstruments.TestStand.Interop.AdapterAPI.DllArguments args = mNumFileFormatModule.Parameters.NewArguments();

                // Argument values are engine PropertyObjects. After Execute the adapter has
                // written the C results into them, so the same objects are read back below.
                PropertyObject resultCodeProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                args[0].Value = resultCodeProp;

                PropertyObject numPLSupportActionsProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                // This number object receives the plugin count through the pointer parameter that
                // InitializeNumFileFormatModule declares by address.
                args[1].Value = numPLSupportActionsProp;

                // Execution uses the shared TestStand sequence context from StaticProperties;
                // every module call in this file passes that same context.
                mNumFileFormatModule.Execute(StaticProperties.TestStandSequenceContext, args);
               
                //Check the error code
                int resultCode = (int)resultCodeProp.GetValNumber("", 0);
                // Zero is the success code for every DLL function called here, and any other
                // value, such as 1 or -1, counts as failure. The count function has no
                // error-message buffer, so this exception carries no text.
                if (resultCode != 0)
                {
                    throw new InvalidOperationException();
                }

                // GetValNumber returns a double, and the cast drops any fraction toward zero, so a
                // reported 2.0 becomes 2.
                return (int)numPLSupportActionsProp.GetValNumber("", 0);
            }
        }

        #endregion

        #region IEnumerable<IPropertyLoaderPlugin> Member
        /// <summary>
        /// Enumerates the wrappers cached by the constructor. The list is not rebuilt if the DLL
        /// would now report a different count.
        /// </summary>
        public IEnumerator<IPropertyLoaderPlugin> GetEnumerator()
        {
            return ((IEnumerable<IPropertyLoaderPlugin>)mNativePropertyLoaderPlugins).GetEnumerator();
        }

        #endregion

        #region IEnumerable Members
        /// <summary>
        /// Non-generic enumeration over the same cached list, yielding the wrappers in index order.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return mNativePropertyLoaderPlugins.GetEnumerator();
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Unloads the modules and suppresses finalization. The constructor also calls it when
        /// construction fails, before the object is handed out.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing true, each module field that was assigned is unloaded through the Module
        /// interface. Fields left null are skipped, either because loading stopped early or because
        /// an optional export is absent. With disposing false nothing is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // DllModule is cast to the TestStand Module interface because Unload is called
                // there; the same cast is repeated for each field below.
                if (mNumFileFormatModule != null)
                {
                    ((NationalInstruments.TestStand.Interop.API.Module)mNumFileFormatModule).Unload();
                }

                if (mGetPluginInformationModule != null)
                {
                    ((NationalInstruments.TestStand.Interop.API.Module)mGetPluginInformationModule).Unload();
                }

                if (mDefaultPluginSpecificOptionsModule != null)
                {
                    ((NationalInstruments.TestStand.Interop.API.Module)mDefaultPluginSpecificOptionsModule).Unload();
                }

                if (mPluginSpecificOptionsSummaryModule != null)
                {
                    ((NationalInstruments.TestStand.Interop.API.Module)mPluginSpecificOptionsSummaryModule).Unload();
                }

                if (mDisplayPluginSpecificOptionsHelpModule != null)
                {
                    ((NationalInstruments.TestStand.Interop.API.Module)mDisplayPluginSpecificOptionsHelpModule).Unload();
                }

                if (mConfigurePluginSpecificOptionsModule != null)
                {
                    ((NationalInstruments.TestStand.Interop.API.Module)mConfigurePluginSpecificOptionsModule).Unload();
                }

                if (mOverrideOptionsModule != null)
                {
                    ((NationalInstruments.TestStand.Interop.API.Module)mOverrideOptionsModule).Unload();
                }

                // The alias, view and browse modules stay null when Validate found their optional
                // export missing, and these null checks cover that case.
                if (mImportAliasModule != null)
                {
                    ((NationalInstruments.TestStand.Interop.API.Module)mImportAliasModule).Unload();
                }

                if (mExportAliasModule != null)
                {
                    ((NationalInstruments.TestStand.Interop.API.Module)mExportAliasModule).Unload();
                }

                if (mImportModule != null)
                {
                    ((NationalInstruments.TestStand.Interop.API.Module)mImportModule).Unload();
                }

                if (mExportModule != null)
                {
                    ((NationalInstruments.TestStand.Interop.API.Module)mExportModule).Unload();
                }

                if (mValidateImportModule != null)
                {
                    ((NationalInstruments.TestStand.Interop.API.Module)mValidateImportModule).Unload();
                }

                if (mGetImportPropertyItemsModule != null)
                {
                    ((NationalInstruments.TestStand.Interop.API.Module)mGetImportPropertyItemsModule).Unload();
                }

                if (mBrowseSourceModule != null)
                {
                    ((NationalInstruments.TestStand.Interop.API.Module)mBrowseSourceModule).Unload();
                }

                if (mViewSourceModule != null)
                {
                    ((NationalInstruments.TestStand.Interop.API.Module)mViewSourceModule).Unload();
                }
            }
        }
        #endregion

        #endregion

        #region Nested types

        #region NativePropertyLoaderPlugin

        /// <summary>
        /// Adapts one plugin index of the DLL to IPropertyLoaderPlugin. It holds no module of its
        /// own: each call builds arguments for one of the parent's shared modules, executes it and
        /// checks the result code in argument 0.
        /// </summary>
        private class NativePropertyLoaderPlugin : IPropertyLoaderPlugin
        {
            /// <summary>
            /// Created only by the parent constructor's loop. The index is the plugin's zero-based
            /// position within the count the DLL reported, and it never changes afterwards.
            /// </summary>
            internal NativePropertyLoaderPlugin(int index, NativePropertyLoaderPlugins nativePropertyLoaderPlugins)
            {
                mIndex = index;
                mNativePropertyLoaderPlugins = nativePropertyLoaderPlugins;
            }

            #region IPropertyLoaderPlugin Member
            /// <summary>
            /// Passes the caller's PropertyLoaderPluginInfo to the DLL's GetPluginInformation
            /// export so the native code can work on it. Nothing is returned. The argument order
            /// must match the five-parameter prototype from InitializeGetPluginInformationModule.
            /// </summary>
            public void GetPluginInformation(PropertyLoaderPluginInfo pluginInformation)
            {
                // Argument positions follow that prototype: 0 is the result code, 1 the plugin
                // index, 2 the info object, 3 the error message buffer and 4 the error buffer
                // length.
                NationalInstruments.TestStand.Interop.AdapterAPI.DllArguments args = mNativePropertyLoaderPlugins.mGetPluginInformationModule.Parameters.NewArguments();
                PropertyObject resultCodeProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                args[0].Value = resultCodeProp;

                PropertyObject indexProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                // The plugin index goes in as a number; for the second plugin this is 1, which
                // tells the DLL which of its plugins the call is for.
                indexProp.SetValNumber("", 0, mIndex);
                args[1].Value = indexProp;

                // A COM object is passed by storing its interface in a container PropertyObject
                // with SetValIDispatch and giving that container to the argument, where the
                // prototype declares a COM parameter.
                PropertyObject pluginInformationProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                pluginInformationProp.SetValIDispatch("", 0, pluginInformation);
                args[2].Value = pluginInformationProp;

                // The error message object starts empty. The DLL may write into it, and it is read
                // only when the result code is nonzero.
                PropertyObject errorMessageProp = NewPropertyObject(PropertyValueTypes.PropValType_String);
                args[3].Value = errorMessageProp;

                PropertyObject errorLenProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                // The length argument tells the C function how large the error buffer is; here it
                // is 1024 from mStringBufLen.
                errorLenProp.SetValNumber("", 0, mStringBufLen);
                args[4].Value = errorLenProp;

                // All five arguments must be set before Execute, because the adapter maps each one
                // onto the matching C parameter by position.
                mNativePropertyLoaderPlugins.mGetPluginInformationModule.Execute(StaticProperties.TestStandSequenceContext, args);

                //Check the error code
                int resultCode = (int)resultCodeProp.GetValNumber("", 0);
                if (resultCode != 0)
                {              
                    // On failure the DLL's error text becomes the exception message. This wrapper
                    // uses InvalidOperationException, while the alias, import, export, validate
                    // and item-list wrappers use DllPluginException with the export's name.
                    throw new InvalidOperationException(errorMessageProp.GetValString("", 0));
                }
            }

            /// <summary>
            /// Asks the DLL for this plugin's default options object and returns it. Unlike the
            /// other wrappers, an object comes back out of the call through a pointer parameter
            /// instead of only going in.
            /// </summary>
            public NationalInstruments.TestStand.Interop.API.PropertyObject GetPluginSpecificOptions(PropertyLoaderContext propertyLoaderContext)
            {
                // Positions here are 0 result, 1 index, 2 context, 3 options output, 4 error
                // buffer and 5 error length, matching
                // InitializeDefaultPluginSpecificOptionsModule.
                NationalInstruments.TestStand.Interop.AdapterAPI.DllArguments args = mNativePropertyLoaderPlugins.mDefaultPluginSpecificOptionsModule.Parameters.NewArguments();

                PropertyObject resultCodeProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                args[0].Value = resultCodeProp;

                PropertyObject indexProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                indexProp.SetValNumber("", 0, mIndex);
                args[1].Value = indexProp;

                PropertyObject propertyLoaderContextProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                propertyLoaderContextProp.SetValIDispatch("", 0, propertyLoaderContext);
                args[2].Value = propertyLoaderContextProp;

                // An empty container is passed to the parameter that the prototype declares by
                // address, so the C function can place an options object in it.
                PropertyObject defaultOptionsProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                args[3].Value = defaultOptionsProp;

                PropertyObject errorMessageProp = NewPropertyObject(PropertyValueTypes.PropValType_String);
                args[4].Value = errorMessageProp;

                PropertyObject errorLenProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                errorLenProp.SetValNumber("", 0, mStringBufLen);
                args[5].Value = errorLenProp;

                mNativePropertyLoaderPlugins.mDefaultPluginSpecificOptionsModule.Execute(StaticProperties.TestStandSequenceContext, args);

                //Check the error code
                int resultCode = (int)resultCodeProp.GetValNumber("", 0);
                // On a nonzero code nothing is returned and the options container is dropped.
                if (resultCode != 0)
                {
                    throw new InvalidOperationException(errorMessageProp.GetValString("", 0));
                }

                // If the DLL stored no PropertyObject reference, the container passed in is itself
                // returned as the options object.
                PropertyObject defaultOptions = defaultOptionsProp;
                // When the container now holds a reference to a PropertyObject, that object is
                // pulled out with GetValInterface, so the caller gets the object the DLL supplied
                // and not the wrapping container.
                if (VariablesViewNet.ReferenceValueIsPropertyObject(defaultOptionsProp))
                {
                    defaultOptions = defaultOptionsProp.GetValInterface("", 0) as PropertyObject;
                }

                return defaultOptions;
            }

            /// <summary>
            /// Returns a text describing the given options, written by the DLL into a summary
            /// buffer of 1024 characters; the error buffer uses the same length.
            /// </summary>
            public string GetPluginSpecificOptionsSummary(PropertyLoaderContext propertyLoaderContext, PropertyObject pluginSpecificOptions)
            {
                NationalInstruments.TestStand.Interop.AdapterAPI.DllArguments args = mNativePropertyLoaderPlugins.mPluginSpecificOptionsSummaryModule.Parameters.NewArguments();

                PropertyObject resultCodeProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                args[0].Value = resultCodeProp;

                PropertyObject indexProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                indexProp.SetValNumber("", 0, mIndex);
                args[1].Value = indexProp;

                PropertyObject propertyLoaderContextProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                propertyLoaderContextProp.SetValIDispatch("", 0, propertyLoaderContext);
                args[2].Value = propertyLoaderContextProp;

                // The options PropertyObject is assigned to the argument directly rather than
                // stored in a new container; DisplayPluginSpecificOptionsHelp and
                // ConfigurePluginSpecificOptions do the same.
                args[3].Value = pluginSpecificOptions;

                // The summary buffer and its length take arguments 4 and 5, ahead of the error
                // pair at 6 and 7, matching the eight-parameter prototype.
                PropertyObject summaryProp = NewPropertyObject(PropertyValueTypes.PropValType_String);
                args[4].Value = summaryProp;

                PropertyObject summaryLenProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                summaryLenProp.SetValNumber("", 0, mStringBufLen);
                args[5].Value = summaryLenProp;

                PropertyObject errorMessageProp = NewPropertyObject(PropertyValueTypes.PropValType_String);
                args[6].Value = errorMessageProp;

                PropertyObject errorLenProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                errorLenProp.SetValNumber("", 0, mStringBufLen);
                args[7].Value = errorLenProp;

                // The summary and error buffers are separate, so the DLL can report an error
                // message without overwriting summary text.
                mNativePropertyLoaderPlugins.mPluginSpecificOptionsSummaryModule.Execute(StaticProperties.TestStandSequenceContext, args);

                //Check the error code
                int resultCode = (int)resultCodeProp.GetValNumber("", 0);
                if (resultCode != 0)
                {
                    throw new InvalidOperationException(errorMessageProp.GetValString("", 0));
                }

                // The summary is read only after the result-code check, so a failing call throws
                // and returns no partial text.
                return summaryProp.GetValString("", 0);
            }

            /// <summary>
            /// Lets the DLL show help for the given options. No value comes back; failure is
            /// reported through the result code as in the other wrappers.
            /// </summary>
            public void DisplayPluginSpecificOptionsHelp(PropertyLoaderContext propertyLoaderContext, PropertyObject pluginSpecificOptions)
            {
                // Six arguments: result, index, context, options, error buffer and error length,
                // the same layout as the override and alias calls.
                NationalInstruments.TestStand.Interop.AdapterAPI.DllArguments args = mNativePropertyLoaderPlugins.mDisplayPluginSpecificOptionsHelpModule.Parameters.NewArguments();

                PropertyObject resultCodeProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                args[0].Value = resultCodeProp;

                PropertyObject indexProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                indexProp.SetValNumber("", 0, mIndex);
                args[1].Value = indexProp;

                PropertyObject propertyLoaderContextProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                propertyLoaderContextProp.SetValIDispatch("", 0, propertyLoaderContext);
                args[2].Value = propertyLoaderContextProp;

                args[3].Value = pluginSpecificOptions;

                PropertyObject errorMessageProp = NewPropertyObject(PropertyValueTypes.PropValType_String);
                args[4].Value = errorMessageProp;

                PropertyObject errorLenProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                errorLenProp.SetValNumber("", 0, mStringBufLen);
                args[5].Value = errorLenProp;

                // The call returns only after the DLL function returns, so whatever the DLL does
                // for help completes before the result code is read.
                mNativePropertyLoaderPlugins.mDisplayPluginSpecificOptionsHelpModule.Execute(StaticProperties.TestStandSequenceContext, args);

                //Check the error code
                int resultCode = (int)resultCodeProp.GetValNumber("", 0);
                if (resultCode != 0)
                {
                    throw new InvalidOperationException(errorMessageProp.GetValString("", 0));
                }
            }

            /// <summary>
            /// Hands the caller's OverrideOptions object, with the context and this plugin's index,
            /// to the DLL's GetOverrideOption export; the wrapper returns nothing itself.
            /// </summary>
            public void GetOverrideOption(PropertyLoaderContext propertyLoaderContext, OverrideOptions propertyLoaderOverrideOptions)
            {
                NationalInstruments.TestStand.Interop.AdapterAPI.DllArguments args = mNativePropertyLoaderPlugins.mOverrideOptionsModule.Parameters.NewArguments();

                PropertyObject resultCodeProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                args[0].Value = resultCodeProp;

                PropertyObject indexProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                indexProp.SetValNumber("", 0, mIndex);
                args[1].Value = indexProp;

                PropertyObject propertyLoaderContextProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                propertyLoaderContextProp.SetValIDispatch("", 0, propertyLoaderContext);
                args[2].Value = propertyLoaderContextProp;

                // The override options go in a container at argument 3, which the prototype
                // declares as a COM parameter passed by value.
                PropertyObject propertyLoaderOverrideOptionsProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                propertyLoaderOverrideOptionsProp.SetValIDispatch("", 0, propertyLoaderOverrideOptions);
                args[3].Value = propertyLoaderOverrideOptionsProp;

                PropertyObject errorMessageProp = NewPropertyObject(PropertyValueTypes.PropValType_String);
                args[4].Value = errorMessageProp;

                PropertyObject errorLenProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                errorLenProp.SetValNumber("", 0, mStringBufLen);
                args[5].Value = errorLenProp;

                mNativePropertyLoaderPlugins.mOverrideOptionsModule.Execute(StaticProperties.TestStandSequenceContext, args);

                //Check the error code
                int resultCode = (int)resultCodeProp.GetValNumber("", 0);
                // A nonzero code throws InvalidOperationException with the DLL's error text, the
                // same handling as the options and help wrappers.
                if (resultCode != 0)
                {
                    throw new InvalidOperationException(errorMessageProp.GetValString("", 0));
                }
            }

            /// <summary>
            /// Gives the DLL the context, the options to edit and the SequenceFileLoader in
            /// arguments 2 to 4. The prototype has seven parameters with the error pair last, at 5
            /// and 6.
            /// </summary>
            public void ConfigurePluginSpecificOptions(PropertyLoaderContext propertyLoaderContext, PropertyObject pluginSpecificOptions, SequenceFileLoader sequenceFileLoader)
            {
                NationalInstruments.TestStand.Interop.AdapterAPI.DllArguments args = mNativePropertyLoaderPlugins.mConfigurePluginSpecificOptionsModule.Parameters.NewArguments();

                PropertyObject resultCodeProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                args[0].Value = resultCodeProp;

                PropertyObject indexProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                indexProp.SetValNumber("", 0, mIndex);
                args[1].Value = indexProp;

                PropertyObject propertyLoaderContextProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                propertyLoaderContextProp.SetValIDispatch("", 0, propertyLoaderContext);
                args[2].Value = propertyLoaderContextProp;

                // The options go in directly, as in the summary and help wrappers, while the
                // loader in the next argument is wrapped in a container.
                args[3].Value = pluginSpecificOptions;

                PropertyObject sequenceFileLoaderProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                sequenceFileLoaderProp.SetValIDispatch("", 0, sequenceFileLoader);
                args[4].Value = sequenceFileLoaderProp;

                PropertyObject errorMessageProp = NewPropertyObject(PropertyValueTypes.PropValType_String);
                args[5].Value = errorMessageProp;

                PropertyObject errorLenProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                errorLenProp.SetValNumber("", 0, mStringBufLen);
                args[6].Value = errorLenProp;

                mNativePropertyLoaderPlugins.mConfigurePluginSpecificOptionsModule.Execute(StaticProperties.TestStandSequenceContext, args);

                //Check the error code
                int resultCode = (int)resultCodeProp.GetValNumber("", 0);
                if (resultCode != 0)
                {
                    throw new InvalidOperationException(errorMessageProp.GetValString("", 0));
                }
            }

            /// <summary>
            /// Forwards to the optional ImportAlias export. When Validate did not find it, the
            /// module was never loaded, and this throws NotImplementedException before the null
            /// module field is used.
            /// </summary>
            public void ImportAlias(PropertyLoaderContext propertyLoaderContext, AliasNames aliasNamesObject)
            {
                if (!mNativePropertyLoaderPlugins.mImportAliasFuncExists)
                {
                    throw new NotImplementedException();
                }

                // From here the layout is six arguments: result, index, context, alias names,
                // error buffer and error length.
                NationalInstruments.TestStand.Interop.AdapterAPI.DllArguments args = mNativePropertyLoaderPlugins.mImportAliasModule.Parameters.NewArguments();

                PropertyObject resultCodeProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                args[0].Value = resultCodeProp;

                PropertyObject indexProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                indexProp.SetValNumber("", 0, mIndex);
                args[1].Value = indexProp;

                PropertyObject propertyLoaderContextProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                propertyLoaderContextProp.SetValIDispatch("", 0, propertyLoaderContext);
                args[2].Value = propertyLoaderContextProp;

                PropertyObject aliasNamesObjectProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                aliasNamesObjectProp.SetValIDispatch("", 0, aliasNamesObject);
                args[3].Value = aliasNamesObjectProp;

                PropertyObject errorMessageProp = NewPropertyObject(PropertyValueTypes.PropValType_String);
                args[4].Value = errorMessageProp;

                PropertyObject errorLenProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                errorLenProp.SetValNumber("", 0, mStringBufLen);
                args[5].Value = errorLenProp;

                mNativePropertyLoaderPlugins.mImportAliasModule.Execute(StaticProperties.TestStandSequenceContext, args);

                //Check the error code
                int resultCode = (int)resultCodeProp.GetValNumber("", 0);
                if (resultCode != 0)
                {
                    // Failures are reported as DllPluginException carrying the export's name, so a
                    // handler can tell which native function failed. The name constant belongs to
                    // the outer class and is reachable because nested classes see their
                    // container's members.
                    throw new DllPluginException(errorMessageProp.GetValString("", 0), mImportAliasFuncName);
                }
            }

            /// <summary>
            /// Mirror of ImportAlias for the ExportAlias export, with the same flag check, the same
            /// six-argument layout and DllPluginException on a nonzero result.
            /// </summary>
            public void ExportAlias(PropertyLoaderContext propertyLoaderContext, AliasNames aliasNamesObject)
            {
                if (!mNativePropertyLoaderPlugins.mExportAliasFuncExists)
                {
                    throw new NotImplementedException();
                }

                NationalInstruments.TestStand.Interop.AdapterAPI.DllArguments args = mNativePropertyLoaderPlugins.mExportAliasModule.Parameters.NewArguments();

                PropertyObject resultCodeProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                args[0].Value = resultCodeProp;

                PropertyObject indexProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                indexProp.SetValNumber("", 0, mIndex);
                args[1].Value = indexProp;

                PropertyObject propertyLoaderContextProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                propertyLoaderContextProp.SetValIDispatch("", 0, propertyLoaderContext);
                args[2].Value = propertyLoaderContextProp;

                PropertyObject aliasNamesObjectProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                aliasNamesObjectProp.SetValIDispatch("", 0, aliasNamesObject);
                args[3].Value = aliasNamesObjectProp;

                PropertyObject errorMessageProp = NewPropertyObject(PropertyValueTypes.PropValType_String);
                args[4].Value = errorMessageProp;

                PropertyObject errorLenProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                errorLenProp.SetValNumber("", 0, mStringBufLen);
                args[5].Value = errorLenProp;

                mNativePropertyLoaderPlugins.mExportAliasModule.Execute(StaticProperties.TestStandSequenceContext, args);

                //Check the error code
                int resultCode = (int)resultCodeProp.GetValNumber("", 0);
                if (resultCode != 0)
                {
                    throw new DllPluginException(errorMessageProp.GetValString("", 0), mExportAliasFuncName);
                }
            }

            /// <summary>
            /// Runs an import through the Import export with ten arguments. They are: result,
            /// index, four objects (context, sequence file loader, import options, plugin options),
            /// a summary buffer with its length, and an error buffer with its length.
            /// </summary>
            public void Import(PropertyLoaderContext propertyLoaderContext, SequenceFileLoader sequenceFilePropertyLoaderObject, ImportOptions importOptions, NationalInstruments.TestStand.Interop.API.PropertyObject pluginSpecificOptions, out string importSummary)
            {
                NationalInstruments.TestStand.Interop.AdapterAPI.DllArguments args = mNativePropertyLoaderPlugins.mImportModule.Parameters.NewArguments();

                PropertyObject resultCodeProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                args[0].Value = resultCodeProp;

                PropertyObject indexProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                indexProp.SetValNumber("", 0, mIndex);
                args[1].Value = indexProp;

                PropertyObject propertyLoaderContextProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                propertyLoaderContextProp.SetValIDispatch("", 0, propertyLoaderContext);
                args[2].Value = propertyLoaderContextProp;

                PropertyObject sequenceFilePropertyLoaderObjectProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                sequenceFilePropertyLoaderObjectProp.SetValIDispatch("", 0, sequenceFilePropertyLoaderObject);
                args[3].Value = sequenceFilePropertyLoaderObjectProp;

                PropertyObject importOptionsProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                importOptionsProp.SetValIDispatch("", 0, importOptions);
                args[4].Value = importOptionsProp;

                // Here the plugin options are wrapped in a container like the other objects of
                // this call, not assigned directly as in the summary, help and configure wrappers.
                PropertyObject pluginSpecificOptionsProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                pluginSpecificOptionsProp.SetValIDispatch("", 0, pluginSpecificOptions);
                args[5].Value = pluginSpecificOptionsProp;

                PropertyObject importSummaryProp = NewPropertyObject(PropertyValueTypes.PropValType_String);
                args[6].Value = importSummaryProp;

                // The summary buffer has its own length argument at position 7, separate from the
                // error length at position 9; both get 1024.
                PropertyObject importSummaryLenProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                importSummaryLenProp.SetValNumber("", 0, mStringBufLen);
                args[7].Value = importSummaryLenProp;

                PropertyObject errorMessageProp = NewPropertyObject(PropertyValueTypes.PropValType_String);
                args[8].Value = errorMessageProp;

                PropertyObject errorLenProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                errorLenProp.SetValNumber("", 0, mStringBufLen);
                args[9].Value = errorLenProp;

                // The module is shared by every plugin of this DLL; only the index argument
                // distinguishes which plugin runs the import.
                mNativePropertyLoaderPlugins.mImportModule.Execute(StaticProperties.TestStandSequenceContext, args);

                // The summary is copied out before the result code is checked. An out parameter
                // writes straight to the caller's variable, so that variable already holds the
                // DLL's summary text when the exception below is thrown.
                importSummary = importSummaryProp.GetValString("", 0);
                
                //Check the error code
                int resultCode = (int)resultCodeProp.GetValNumber("", 0);
                if (resultCode != 0)
                {
                    // A nonzero code raises DllPluginException naming the Import export, with the
                    // DLL's error text as the message.
                    throw new DllPluginException(errorMessageProp.GetValString("", 0), mImportFuncName);
                }
            }

            /// <summary>
            /// Export counterpart of Import with the same ten-argument layout; only the options
            /// type, the module and the export name in the exception differ.
            /// </summary>
            public void Export(PropertyLoaderContext propertyLoaderContext, SequenceFileLoader sequenceFilePropertyLoaderObject, ExportOptions exportOptions, NationalInstruments.TestStand.Interop.API.PropertyObject pluginSpecificOptions, out string exportSummary)
            {
                NationalInstruments.TestStand.Interop.AdapterAPI.DllArguments args = mNativePropertyLoaderPlugins.mExportModule.Parameters.NewArguments();

                PropertyObject resultCodeProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                args[0].Value = resultCodeProp;

                PropertyObject indexProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                indexProp.SetValNumber("", 0, mIndex);
                args[1].Value = indexProp;

                PropertyObject propertyLoaderContextProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                propertyLoaderContextProp.SetValIDispatch("", 0, propertyLoaderContext);
                args[2].Value = propertyLoaderContextProp;

                PropertyObject sequenceFilePropertyLoaderObjectProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                sequenceFilePropertyLoaderObjectProp.SetValIDispatch("", 0, sequenceFilePropertyLoaderObject);
                args[3].Value = sequenceFilePropertyLoaderObjectProp;

                PropertyObject exportOptionsProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                exportOptionsProp.SetValIDispatch("", 0, exportOptions);
                args[4].Value = exportOptionsProp;

                PropertyObject pluginSpecificOptionsProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                pluginSpecificOptionsProp.SetValIDispatch("", 0, pluginSpecificOptions);
                args[5].Value = pluginSpecificOptionsProp;

                PropertyObject exportSummaryProp = NewPropertyObject(PropertyValueTypes.PropValType_String);
                args[6].Value = exportSummaryProp;

                PropertyObject exportSummaryLenProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                exportSummaryLenProp.SetValNumber("", 0, mStringBufLen);
                args[7].Value = exportSummaryLenProp;

                PropertyObject errorMessageProp = NewPropertyObject(PropertyValueTypes.PropValType_String);
                args[8].Value = errorMessageProp;

                PropertyObject errorLenProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                errorLenProp.SetValNumber("", 0, mStringBufLen);
                args[9].Value = errorLenProp;

                mNativePropertyLoaderPlugins.mExportModule.Execute(StaticProperties.TestStandSequenceContext, args);

                // As in Import, the summary reaches the caller's out variable before any failure
                // exception is thrown.
                exportSummary = exportSummaryProp.GetValString("", 0);
                
                //Check the error code
                int resultCode = (int)resultCodeProp.GetValNumber("", 0);
                if (resultCode != 0)
                {
                    throw new DllPluginException(errorMessageProp.GetValString("", 0), mExportFuncName);
                }
            }

            /// <summary>
            /// Lets the DLL check import settings with the same four objects that Import receives.
            /// Success is signalled only by a zero result, and nothing else is returned.
            /// </summary>
            public void ValidateImport(PropertyLoaderContext propertyLoaderContext, SequenceFileLoader sequenceFilePropertyLoaderObject, ImportOptions propertyLoaderImportOptions, NationalInstruments.TestStand.Interop.API.PropertyObject pluginSpecificOptions)
            {
                // Eight arguments: like Import without the summary pair, so the error buffer and
                // its length move to positions 6 and 7.
                NationalInstruments.TestStand.Interop.AdapterAPI.DllArguments args = mNativePropertyLoaderPlugins.mValidateImportModule.Parameters.NewArguments();

                PropertyObject resultCodeProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                args[0].Value = resultCodeProp;

                PropertyObject indexProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                indexProp.SetValNumber("", 0, mIndex);
                args[1].Value = indexProp;

                PropertyObject propertyLoaderContextProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                propertyLoaderContextProp.SetValIDispatch("", 0, propertyLoaderContext);
                args[2].Value = propertyLoaderContextProp;

                PropertyObject sequenceFilePropertyLoaderObjectProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                sequenceFilePropertyLoaderObjectProp.SetValIDispatch("", 0, sequenceFilePropertyLoaderObject);
                args[3].Value = sequenceFilePropertyLoaderObjectProp;

                PropertyObject propertyLoaderImportOptionsProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                propertyLoaderImportOptionsProp.SetValIDispatch("", 0, propertyLoaderImportOptions);
                args[4].Value = propertyLoaderImportOptionsProp;

                PropertyObject pluginSpecificOptionsProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                pluginSpecificOptionsProp.SetValIDispatch("", 0, pluginSpecificOptions);
                args[5].Value = pluginSpecificOptionsProp;

                PropertyObject errorMessageProp = NewPropertyObject(PropertyValueTypes.PropValType_String);
                args[6].Value = errorMessageProp;

                PropertyObject errorLenProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                errorLenProp.SetValNumber("", 0, mStringBufLen);
                args[7].Value = errorLenProp;

                mNativePropertyLoaderPlugins.mValidateImportModule.Execute(StaticProperties.TestStandSequenceContext, args);

                //Check the error code
                int resultCode = (int)resultCodeProp.GetValNumber("", 0);
                if (resultCode != 0)
                {
                    // A nonzero code raises DllPluginException naming ValidateImport, so a failed
                    // check stops the caller with the DLL's own message.
                    throw new DllPluginException(errorMessageProp.GetValString("", 0), mValidateImportFuncName);
                }
            }

            /// <summary>
            /// Passes the ImportPropertyItems and PropertySourceGroups objects, the general Options
            /// and the plugin options to the DLL. The call returns nothing, so any outcome is what
            /// the DLL does to the objects passed in. The nine-argument order must match
            /// InitializeGetImportPropertyItemsModule.
            /// </summary>
            public void GetImportPropertyItems(PropertyLoaderContext propertyLoaderContext, ImportPropertyItems importPropertyItems, PropertySourceGroups propertySourceGroups, Options options, NationalInstruments.TestStand.Interop.API.PropertyObject pluginSpecificOptions)
            {
                NationalInstruments.TestStand.Interop.AdapterAPI.DllArguments args = mNativePropertyLoaderPlugins.mGetImportPropertyItemsModule.Parameters.NewArguments();

                PropertyObject resultCodeProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                args[0].Value = resultCodeProp;

                PropertyObject indexProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                indexProp.SetValNumber("", 0, mIndex);
                args[1].Value = indexProp;

                PropertyObject propertyLoaderContextProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                propertyLoaderContextProp.SetValIDispatch("", 0, propertyLoaderContext);
                args[2].Value = propertyLoaderContextProp;

                // Arguments 3 to 6 are each wrapped in a new container holding the caller's
                // object, the same way for all four.
                PropertyObject importPropertyItemsProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                importPropertyItemsProp.SetValIDispatch("", 0, importPropertyItems);
                args[3].Value = importPropertyItemsProp;

                PropertyObject propertySourceGroupsProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                propertySourceGroupsProp.SetValIDispatch("", 0, propertySourceGroups);
                args[4].Value = propertySourceGroupsProp;

                PropertyObject optionsProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                optionsProp.SetValIDispatch("", 0, options);
                args[5].Value = optionsProp;

                PropertyObject pluginSpecificOptionsProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                pluginSpecificOptionsProp.SetValIDispatch("", 0, pluginSpecificOptions);
                args[6].Value = pluginSpecificOptionsProp;

                PropertyObject errorMessageProp = NewPropertyObject(PropertyValueTypes.PropValType_String);
                args[7].Value = errorMessageProp;

                PropertyObject errorLenProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                errorLenProp.SetValNumber("", 0, mStringBufLen);
                args[8].Value = errorLenProp;

                mNativePropertyLoaderPlugins.mGetImportPropertyItemsModule.Execute(StaticProperties.TestStandSequenceContext, args);

                //Check the error code
                int resultCode = (int)resultCodeProp.GetValNumber("", 0);
                if (resultCode != 0)
                {
                    // Failures carry the GetImportPropertyItems export name in DllPluginException.
                    throw new DllPluginException(errorMessageProp.GetValString("", 0), mGetImportPropertyItemsFuncName);
                }
            }

            /// <summary>
            /// Optional view call: it is guarded by the flag Validate set, then run with the
            /// six-argument layout. Failures use InvalidOperationException rather than
            /// DllPluginException.
            /// </summary>
            public void ViewPropertyLoaderSource(PropertyLoaderContext propertyLoaderContext, PropertyObject pluginSpecificOptions)
            {
                // The flag is false only when the ViewPropertyLoaderSource export was missing, in
                // which case the module field is null.
                if (!mNativePropertyLoaderPlugins.mViewSourceFuncExists)
                {
                    throw new NotImplementedException();
                }

                NationalInstruments.TestStand.Interop.AdapterAPI.DllArguments args = mNativePropertyLoaderPlugins.mViewSourceModule.Parameters.NewArguments();

                PropertyObject resultCodeProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                args[0].Value = resultCodeProp;

                PropertyObject indexProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                indexProp.SetValNumber("", 0, mIndex);
                args[1].Value = indexProp;

                PropertyObject propertyLoaderContextProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                propertyLoaderContextProp.SetValIDispatch("", 0, propertyLoaderContext);
                args[2].Value = propertyLoaderContextProp;

                PropertyObject pluginSpecificOptionsProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                pluginSpecificOptionsProp.SetValIDispatch("", 0, pluginSpecificOptions);
                args[3].Value = pluginSpecificOptionsProp;

                PropertyObject errorMessageProp = NewPropertyObject(PropertyValueTypes.PropValType_String);
                args[4].Value = errorMessageProp;

                PropertyObject errorLenProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                errorLenProp.SetValNumber("", 0, mStringBufLen);
                args[5].Value = errorLenProp;

                mNativePropertyLoaderPlugins.mViewSourceModule.Execute(StaticProperties.TestStandSequenceContext, args);

                //Check the error code
                int resultCode = (int)resultCodeProp.GetValNumber("", 0);
                if (resultCode != 0)
                {
                    throw new InvalidOperationException(errorMessageProp.GetValString("", 0));
                }
            }

            /// <summary>
            /// Optional browse call that returns a source location chosen by the DLL. The current
            /// location goes in as an input string, and the answer comes back through a separate
            /// output buffer.
            /// </summary>
            public string BrowsePropertyLoaderSource(PropertyLoaderContext propertyLoaderContext, string sourceLocation, PropertyObject pluginSpecificOptions)
            {
                // Same guard as the view call, keyed on the BrowsePropertyLoaderSource export.
                if (!mNativePropertyLoaderPlugins.mBrowseSourceFuncExists)
                {
                    throw new NotImplementedException();
                }

                NationalInstruments.TestStand.Interop.AdapterAPI.DllArguments args = mNativePropertyLoaderPlugins.mBrowseSourceModule.Parameters.NewArguments();

                PropertyObject resultCodeProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                args[0].Value = resultCodeProp;

                PropertyObject indexProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                indexProp.SetValNumber("", 0, mIndex);
                args[1].Value = indexProp;

                PropertyObject propertyLoaderContextProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                propertyLoaderContextProp.SetValIDispatch("", 0, propertyLoaderContext);
                args[2].Value = propertyLoaderContextProp;

                PropertyObject pluginSpecificOptionsProp = NewPropertyObject(PropertyValueTypes.PropValType_Container);
                pluginSpecificOptionsProp.SetValIDispatch("", 0, pluginSpecificOptions);
                args[3].Value = pluginSpecificOptionsProp;

                // The input location maps to a C_STRING_IN parameter in the prototype and so has
                // no length argument of its own.
                PropertyObject sourceLocationInProp = NewPropertyObject(PropertyValueTypes.PropValType_String);
                sourceLocationInProp.SetValString("", 0, sourceLocation);
                args[4].Value = sourceLocationInProp;

                // The output buffer and its 1024 length take arguments 5 and 6, ahead of the error
                // pair at 7 and 8.
                PropertyObject sourceLocationOutProp = NewPropertyObject(PropertyValueTypes.PropValType_String);
                args[5].Value = sourceLocationOutProp;

                PropertyObject sourceLocationOutLenProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                sourceLocationOutLenProp.SetValNumber("", 0, mStringBufLen);
                args[6].Value = sourceLocationOutLenProp;

                PropertyObject errorMessageProp = NewPropertyObject(PropertyValueTypes.PropValType_String);
                args[7].Value = errorMessageProp;

                PropertyObject errorLenProp = NewPropertyObject(PropertyValueTypes.PropValType_Number);
                errorLenProp.SetValNumber("", 0, mStringBufLen);
                args[8].Value = errorLenProp;

                mNativePropertyLoaderPlugins.mBrowseSourceModule.Execute(StaticProperties.TestStandSequenceContext, args);

                //Check the error code
                int resultCode = (int)resultCodeProp.GetValNumber("", 0);
                if (resultCode != 0)
                {
                    throw new InvalidOperationException(errorMessageProp.GetValString("", 0));
                }

                // Returned only on success; the text the DLL wrote into the output buffer is the
                // new location.
                return sourceLocationOutProp.GetValString("", 0);
            }

            #endregion

            #region Private members
            /// <summary>
            /// Zero-based position of this plugin in the DLL, set from the constructor loop.
            /// </summary>
            private int mIndex;
            /// <summary>
            /// Back-reference used to reach the shared modules and the optional-export flags.
            /// </summary>
            private NativePropertyLoaderPlugins mNativePropertyLoaderPlugins;
            #endregion
        }
        #endregion
        #endregion

        #region Private members

        #region Module initialization functions

        /// <summary>
        /// Checks the DLL before anything is loaded. The file must exist, ten named exports are
        /// required, and four more are optional. The export list comes from the DLL Flexible
        /// Prototype Adapter's GetDllFunctions.
        /// </summary>
        private void Validate()
        {
            // A missing file is reported before the adapter is asked for the export list.
            if (!File.Exists(mFilePath))
            {
                object errorArgs = null;
                // The message text comes from the engine's PROPERTY_LOADER resources and is
                // formatted with the file path as its only argument.
                string exceptionMessage = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "PLUGIN_FILE_DOES_NOT_EXIST", Type.Missing, out errorArgs);
                exceptionMessage = string.Format(CultureInfo.CurrentCulture, exceptionMessage, mFilePath);
                throw new FileNotFoundException(exceptionMessage);
            }

            // The adapter is found by key name; NewLoadedDllModule repeats the same lookup.
            NationalInstruments.TestStand.Interop.AdapterAPI.DllAdapter dllAdapter = StaticProperties.TestStandEngine.GetAdapterByKeyName("DLL Flexible Prototype Adapter") as NationalInstruments.TestStand.Interop.AdapterAPI.DllAdapter;
            // Get the functions in dll
            NationalInstruments.TestStand.Interop.AdapterAPI.DllFunctions dllFunctions = dllAdapter.AsCommonCAdapter().GetDllFunctions(mFilePath);

            // Each required export goes through ValidateFunctionExist, which throws on the first
            // missing name. A DLL lacking both Import and Export therefore reports only Import,
            // the first of them checked.
            ValidateFunctionExist(dllFunctions, mNumFileFormatFuncName);
            ValidateFunctionExist(dllFunctions, mGetPluginInformationFuncName);

            ValidateFunctionExist(dllFunctions, mDefaultPluginSpecificOptionsFuncName);
            ValidateFunctionExist(dllFunctions, mPluginSpecificOptionsSummaryFuncName);
            ValidateFunctionExist(dllFunctions, mDisplayPluginSpecificOptionsHelpFuncName);
            ValidateFunctionExist(dllFunctions, mConfigurePluginSpecificOptionsFuncName);

            ValidateFunctionExist(dllFunctions, mImportFuncName);
            ValidateFunctionExist(dllFunctions, mExportFuncName);
            ValidateFunctionExist(dllFunctions, mValidateImportFuncName);
            ValidateFunctionExist(dllFunctions, mGetImportPropertyItemsFuncName);

            // Optional exports use the same check, but the exception is swallowed and the flag is
            // set false. The flags start true, so an export that is present leaves its flag
            // unchanged.
            try
            {
                ValidateFunctionExist(dllFunctions, mImportAliasFuncName);
            }
            catch
            {
                mImportAliasFuncExists = false;
                //ignore this function. It is optional;
            }

            try
            {
                ValidateFunctionExist(dllFunctions, mExportAliasFuncName);
            }
            catch
            {
                mExportAliasFuncExists = false;
                //ignore this function. It is optional;
            }

            try
            {
                ValidateFunctionExist(dllFunctions, mViewSourceFuncName);
            }
            catch
            {
                mViewSourceFuncExists = false;
                //ignore this function. It is optional;
            }

            try
            {
                ValidateFunctionExist(dllFunctions, mBrowseSourceFuncName);
            }
            catch
            {
                mBrowseSourceFuncExists = false;
                //ignore this function. It is optional;
            }
        }

        /// <summary>
        /// Searches the export list in order, comparing each function's UniqueDisplayName with
        /// StringEqualsIgnoreCase and stopping at the first match. When nothing matches it throws
        /// FormatException naming the function and the file.
        /// </summary>
        private void ValidateFunctionExist(NationalInstruments.TestStand.Interop.AdapterAPI.DllFunctions dllFunctions, string functionName)
        {
            bool functionExist = false;
            foreach (NationalInstruments.TestStand.Interop.AdapterAPI.DllFunction function in dllFunctions)
            {
                if (functionName.StringEqualsIgnoreCase(function.UniqueDisplayName))
                {
                    functionExist = true;
                    break;
                }
            }

            // The flag stays false only when the loop ran through the whole list, or the list was
            // empty, without a match.
            if (!functionExist)
            {
                object errorArgs = null;
                string exceptionMessage = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "FUNCTION_NOT_FOUND_NATIVE_PLUGIN", Type.Missing, out errorArgs);
                exceptionMessage = string.Format(CultureInfo.CurrentCulture, exceptionMessage, functionName, mFilePath);
                // FormatException is caught in Validate for the optional names and propagates out
                // of the constructor for the required ones.
                throw new FormatException(exceptionMessage);
            }
        }

        #region Load functions

        /// <summary>
        /// Initializes the modules in a fixed sequence. An exception at any step leaves the later
        /// fields null, which Dispose allows for.
        /// </summary>
        private void InitializeTestStandModules()
        {
            InitializeNumFileFormatModule();
            InitializeGetPluginInformationModule();
            InitializeDefaultPluginSpecificOptionsModule();
            InitializePluginSpecificOptionsSummaryModule();
            InitializeDisplayPluginSpecificOptionsHelpModule();
            InitializeConfigurePluginSpecificOptionsModule();
            InitializeOverrideOptionsModule();
            // The four optional initializers check their flag and return without loading when the
            // export was missing.
            InitializeImportAliasModule();
            InitializeExportAliasModule();
            InitializeImportModule();
            InitializeExportModule();
            InitializeValidateImportModule();
            InitializeGetImportPropertyItemsModule();
            InitializeViewSource();
            InitializeBrowseSource();
        }

        /// <summary>
        /// Loads the count function and makes sure its prototype is an int result plus an int
        /// written through a pointer. If the loaded prototype already has more than one parameter,
        /// it must match exactly; otherwise the prototype is built here.
        /// </summary>
        private void InitializeNumFileFormatModule()
        {
            mNumFileFormatModule = NewLoadedDllModule(mNumFileFormatFuncName);
            // More than one parameter means a prototype is already present, so it is checked
            // rather than rebuilt.
            if (mNumFileFormatModule.Parameters.Count > 1)
            {
                // Exactly two parameters are accepted. Position 0 must be a numeric int passed by
                // value, which receives the result code, and position 1 a numeric int passed by
                // address. Any other shape throws FileFormatException.
                if (mNumFileFormatModule.Parameters.Count != 2
                    || !IsValidNumericParameter(mNumFileFormatModule.Parameters[0], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidNumericParameter(mNumFileFormatModule.Parameters[1], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Address))
                {
                    object errorArgs = null;
                    string exceptionMessage = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_FUNC_DEF_IN_NATIVE_PLUGIN", Type.Missing, out errorArgs);
                    exceptionMessage = string.Format(CultureInfo.CurrentCulture, exceptionMessage, mNumFileFormatFuncName, mFilePath);
                    // FileFormatException is not caught in this class; it reaches the constructor,
                    // whose catch unloads the modules loaded so far.
                    throw new System.IO.FileFormatException(exceptionMessage);
                }
            }
            else
            {
                // With no usable prototype, parameter 0 becomes an int of the Return category,
                // which Count reads as the result code.
                mNumFileFormatModule.Parameters[0].Category = NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return;
                mNumFileFormatModule.Parameters[0].Type = NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT;

                // The count parameter is inserted at position 1 by address, giving the same
                // two-parameter shape the check above demands.
                mNumFileFormatModule.Parameters.New(1, "NumFileFormat", "", NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Address,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);
            }
        }

        /// <summary>
        /// Sets up the five-parameter GetPluginInformation prototype using the same check-or-build
        /// rule as the count module.
        /// </summary>
        private void InitializeGetPluginInformationModule()
        {
            mGetPluginInformationModule = NewLoadedDllModule(mGetPluginInformationFuncName);
            if (mGetPluginInformationModule.Parameters.Count > 1)
            {
                // Accepted shape: result int, index int by value, info object as COM by value,
                // error message as C_STRING, and error length as int by value. A mismatch at any
                // position throws FileFormatException naming the function and path.
                if (mGetPluginInformationModule.Parameters.Count != 5
                    || !IsValidNumericParameter(mGetPluginInformationModule.Parameters[0], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidNumericParameter(mGetPluginInformationModule.Parameters[1], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mGetPluginInformationModule.Parameters[2], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidStringBufferParameter(mGetPluginInformationModule.Parameters[3], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING)
                    || !IsValidNumericParameter(mGetPluginInformationModule.Parameters[4], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value))
                {
                    object errorArgs = null;
                    string exceptionMessage = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_FUNC_DEF_IN_NATIVE_PLUGIN", Type.Missing, out errorArgs);
                    exceptionMessage = string.Format(CultureInfo.CurrentCulture, exceptionMessage, mGetPluginInformationFuncName, mFilePath);
                    throw new System.IO.FileFormatException(exceptionMessage);
                }
            }
            else
            {
                // The COM type is chosen here for the built prototype; IsValidComParameter applies
                // the same CVI rule when checking an existing one.
                NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes comParameterType = mIsCVIDll ? NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_VARIANT
                                                                                                                    : NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_DISPATCH;


                mGetPluginInformationModule.Parameters[0].Category = NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return;
                mGetPluginInformationModule.Parameters[0].Type = NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT;

                // Parameters.New inserts at the given position. Adding positions 1 to 4 in
                // ascending order produces the layout that the wrapper's argument indexes rely on.
                mGetPluginInformationModule.Parameters.New(1, "index", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);

                // The info object uses the Initialize category with the COM type, the pairing that
                // IsValidComParameter expects.
                mGetPluginInformationModule.Parameters.New(2, "pluginInfo", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                // String buffers use the String category with C_STRING and are followed by an int
                // length parameter, which the wrapper fills with 1024.
                mGetPluginInformationModule.Parameters.New(3, "errorMessage", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.String,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING);

                mGetPluginInformationModule.Parameters.New(4, "errorLen", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);
            }
        }

        /// <summary>
        /// Six-parameter prototype for the default-options call. Its object output at position 3 is
        /// the only COM parameter in this file declared by address.
        /// </summary>
        private void InitializeDefaultPluginSpecificOptionsModule()
        {
            mDefaultPluginSpecificOptionsModule = NewLoadedDllModule(mDefaultPluginSpecificOptionsFuncName);

            NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes comParameterType = mIsCVIDll ? NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_VARIANT
                                                                                                    : NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_DISPATCH;
            if (mDefaultPluginSpecificOptionsModule.Parameters.Count > 1)
            {
                // The check requires position 3 to be a COM parameter passed by address, matching
                // the container that GetPluginSpecificOptions reads back after the call.
                if (mDefaultPluginSpecificOptionsModule.Parameters.Count != 6
                    || !IsValidNumericParameter(mDefaultPluginSpecificOptionsModule.Parameters[0], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidNumericParameter(mDefaultPluginSpecificOptionsModule.Parameters[1], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mDefaultPluginSpecificOptionsModule.Parameters[2], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mDefaultPluginSpecificOptionsModule.Parameters[3], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Address)
                    || !IsValidStringBufferParameter(mDefaultPluginSpecificOptionsModule.Parameters[4], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING)
                    || !IsValidNumericParameter(mDefaultPluginSpecificOptionsModule.Parameters[5], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value))
                {
                    object errorArgs = null;
                    string exceptionMessage = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_FUNC_DEF_IN_NATIVE_PLUGIN", Type.Missing, out errorArgs);
                    exceptionMessage = string.Format(CultureInfo.CurrentCulture, exceptionMessage, mDefaultPluginSpecificOptionsFuncName, mFilePath);
                    throw new System.IO.FileFormatException(exceptionMessage);
                }
            }
            else
            {
                mDefaultPluginSpecificOptionsModule.Parameters[0].Category = NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return;
                mDefaultPluginSpecificOptionsModule.Parameters[0].Type = NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT;

                mDefaultPluginSpecificOptionsModule.Parameters.New(1, "index", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);

                mDefaultPluginSpecificOptionsModule.Parameters.New(2, "propertyLoaderContext", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                // Declared by address so the C function can store an object reference into the
                // argument, which the wrapper then unwraps.
                mDefaultPluginSpecificOptionsModule.Parameters.New(3, "defaultOptions", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Address,
                    comParameterType);

                mDefaultPluginSpecificOptionsModule.Parameters.New(4, "errorMessage", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.String,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING);

                mDefaultPluginSpecificOptionsModule.Parameters.New(5, "errorLen", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);
            }
        }

        /// <summary>
        /// Eight-parameter prototype for the summary call: result, index, context, options, summary
        /// buffer, summary length, error buffer and error length.
        /// </summary>
        private void InitializePluginSpecificOptionsSummaryModule()
        {
            mPluginSpecificOptionsSummaryModule = NewLoadedDllModule(mPluginSpecificOptionsSummaryFuncName);

            NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes comParameterType = mIsCVIDll ? NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_VARIANT
                                                                                                                : NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_DISPATCH;
            if (mPluginSpecificOptionsSummaryModule.Parameters.Count > 1)
            {
                // Two buffer-and-length pairs are checked, at positions 4-5 and 6-7; the wrapper
                // passes them in that order.
                if (mPluginSpecificOptionsSummaryModule.Parameters.Count != 8
                    || !IsValidNumericParameter(mPluginSpecificOptionsSummaryModule.Parameters[0], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidNumericParameter(mPluginSpecificOptionsSummaryModule.Parameters[1], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mPluginSpecificOptionsSummaryModule.Parameters[2], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mPluginSpecificOptionsSummaryModule.Parameters[3], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidStringBufferParameter(mPluginSpecificOptionsSummaryModule.Parameters[4], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING)
                    || !IsValidNumericParameter(mPluginSpecificOptionsSummaryModule.Parameters[5], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidStringBufferParameter(mPluginSpecificOptionsSummaryModule.Parameters[6], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING)
                    || !IsValidNumericParameter(mPluginSpecificOptionsSummaryModule.Parameters[7], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value))
                {
                    object errorArgs = null;
                    string exceptionMessage = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_FUNC_DEF_IN_NATIVE_PLUGIN", Type.Missing, out errorArgs);
                    exceptionMessage = string.Format(CultureInfo.CurrentCulture, exceptionMessage, mPluginSpecificOptionsSummaryFuncName, mFilePath);
                    throw new System.IO.FileFormatException(exceptionMessage);
                }
            }
            else
            {
                mPluginSpecificOptionsSummaryModule.Parameters[0].Category = NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return;
                mPluginSpecificOptionsSummaryModule.Parameters[0].Type = NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT;

                mPluginSpecificOptionsSummaryModule.Parameters.New(1, "index", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);

                mPluginSpecificOptionsSummaryModule.Parameters.New(2, "propertyLoaderContext", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mPluginSpecificOptionsSummaryModule.Parameters.New(3, "pluginSpecificOptions", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                // The summary buffer is declared exactly like the error buffer, with the String
                // category and C_STRING.
                mPluginSpecificOptionsSummaryModule.Parameters.New(4, "summary", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.String,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING);

                mPluginSpecificOptionsSummaryModule.Parameters.New(5, "summaryLenLen", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);

                mPluginSpecificOptionsSummaryModule.Parameters.New(6, "errorMessage", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.String,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING);

                mPluginSpecificOptionsSummaryModule.Parameters.New(7, "errorLen", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);
            }
        }

        /// <summary>
        /// Same six-parameter layout as the override and alias prototypes, with the options object
        /// at position 3.
        /// </summary>
        private void InitializeDisplayPluginSpecificOptionsHelpModule()
        {
            mDisplayPluginSpecificOptionsHelpModule = NewLoadedDllModule(mDisplayPluginSpecificOptionsHelpFuncName);

            NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes comParameterType = mIsCVIDll ? NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_VARIANT
                                                                                                    : NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_DISPATCH;
            if (mDisplayPluginSpecificOptionsHelpModule.Parameters.Count > 1)
            {
                // The check matches InitializeOverrideOptionsModule's except for the function
                // named in the error.
                if (mDisplayPluginSpecificOptionsHelpModule.Parameters.Count != 6
                    || !IsValidNumericParameter(mDisplayPluginSpecificOptionsHelpModule.Parameters[0], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidNumericParameter(mDisplayPluginSpecificOptionsHelpModule.Parameters[1], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mDisplayPluginSpecificOptionsHelpModule.Parameters[2], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mDisplayPluginSpecificOptionsHelpModule.Parameters[3], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidStringBufferParameter(mDisplayPluginSpecificOptionsHelpModule.Parameters[4], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING)
                    || !IsValidNumericParameter(mDisplayPluginSpecificOptionsHelpModule.Parameters[5], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value))
                {
                    object errorArgs = null;
                    string exceptionMessage = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_FUNC_DEF_IN_NATIVE_PLUGIN", Type.Missing, out errorArgs);
                    exceptionMessage = string.Format(CultureInfo.CurrentCulture, exceptionMessage, mDisplayPluginSpecificOptionsHelpFuncName, mFilePath);
                    throw new System.IO.FileFormatException(exceptionMessage);
                }
            }
            else
            {
                mDisplayPluginSpecificOptionsHelpModule.Parameters[0].Category = NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return;
                mDisplayPluginSpecificOptionsHelpModule.Parameters[0].Type = NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT;

                mDisplayPluginSpecificOptionsHelpModule.Parameters.New(1, "index", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);

                mDisplayPluginSpecificOptionsHelpModule.Parameters.New(2, "propertyLoaderContext", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mDisplayPluginSpecificOptionsHelpModule.Parameters.New(3, "pluginSpecificOptions", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mDisplayPluginSpecificOptionsHelpModule.Parameters.New(4, "errorMessage", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.String,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING);

                mDisplayPluginSpecificOptionsHelpModule.Parameters.New(5, "errorLen", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);
            }
        }

        /// <summary>
        /// Six-parameter prototype for GetOverrideOption with the override options as a COM object
        /// passed by value at position 3.
        /// </summary>
        private void InitializeOverrideOptionsModule()
        {
            mOverrideOptionsModule = NewLoadedDllModule(mOverrideOptionsFuncName);

            NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes comParameterType = mIsCVIDll ? NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_VARIANT
                                                                                                                : NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_DISPATCH;
            if (mOverrideOptionsModule.Parameters.Count > 1)
            {
                // A parameter count other than six, or a wrong category, type or pass mode at any
                // position, is rejected.
                if (mOverrideOptionsModule.Parameters.Count != 6
                    || !IsValidNumericParameter(mOverrideOptionsModule.Parameters[0], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidNumericParameter(mOverrideOptionsModule.Parameters[1], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mOverrideOptionsModule.Parameters[2], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mOverrideOptionsModule.Parameters[3], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidStringBufferParameter(mOverrideOptionsModule.Parameters[4], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING)
                    || !IsValidNumericParameter(mOverrideOptionsModule.Parameters[5], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value))
                {
                    object errorArgs = null;
                    string exceptionMessage = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_FUNC_DEF_IN_NATIVE_PLUGIN", Type.Missing, out errorArgs);
                    exceptionMessage = string.Format(CultureInfo.CurrentCulture, exceptionMessage, mOverrideOptionsFuncName, mFilePath);
                    throw new System.IO.FileFormatException(exceptionMessage);
                }
            }
            else
            {
                mOverrideOptionsModule.Parameters[0].Category = NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return;
                mOverrideOptionsModule.Parameters[0].Type = NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT;

                mOverrideOptionsModule.Parameters.New(1, "index", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);

                mOverrideOptionsModule.Parameters.New(2, "propertyLoaderContext", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mOverrideOptionsModule.Parameters.New(3, "overrideOptions", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mOverrideOptionsModule.Parameters.New(4, "errorMessage", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.String,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING);

                mOverrideOptionsModule.Parameters.New(5, "errorLen", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);
            }
        }

        /// <summary>
        /// Seven-parameter prototype with three COM objects at positions 2 to 4: context, plugin
        /// options and sequence file loader.
        /// </summary>
        private void InitializeConfigurePluginSpecificOptionsModule()
        {
            mConfigurePluginSpecificOptionsModule = NewLoadedDllModule(mConfigurePluginSpecificOptionsFuncName);

            NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes comParameterType = mIsCVIDll ? NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_VARIANT
                                                                                                                    : NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_DISPATCH;
            if (mConfigurePluginSpecificOptionsModule.Parameters.Count > 1)
            {
                // Positions 5 and 6 are the error buffer and its length, so
                // ConfigurePluginSpecificOptions fills args[5] and args[6] with them.
                if (mConfigurePluginSpecificOptionsModule.Parameters.Count != 7
                    || !IsValidNumericParameter(mConfigurePluginSpecificOptionsModule.Parameters[0], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidNumericParameter(mConfigurePluginSpecificOptionsModule.Parameters[1], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mConfigurePluginSpecificOptionsModule.Parameters[2], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mConfigurePluginSpecificOptionsModule.Parameters[3], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mConfigurePluginSpecificOptionsModule.Parameters[4], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidStringBufferParameter(mConfigurePluginSpecificOptionsModule.Parameters[5], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING)
                    || !IsValidNumericParameter(mConfigurePluginSpecificOptionsModule.Parameters[6], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value))
                {
                    object errorArgs = null;
                    string exceptionMessage = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_FUNC_DEF_IN_NATIVE_PLUGIN", Type.Missing, out errorArgs);
                    exceptionMessage = string.Format(CultureInfo.CurrentCulture, exceptionMessage, mConfigurePluginSpecificOptionsFuncName, mFilePath);
                    throw new System.IO.FileFormatException(exceptionMessage);
                }
            }
            else
            {
                mConfigurePluginSpecificOptionsModule.Parameters[0].Category = NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return;
                mConfigurePluginSpecificOptionsModule.Parameters[0].Type = NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT;

                mConfigurePluginSpecificOptionsModule.Parameters.New(1, "index", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value, 
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);

                mConfigurePluginSpecificOptionsModule.Parameters.New(2, "propertyLoaderContext", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mConfigurePluginSpecificOptionsModule.Parameters.New(3, "pluginOptions", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mConfigurePluginSpecificOptionsModule.Parameters.New(4, "sequenceFileLoader", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mConfigurePluginSpecificOptionsModule.Parameters.New(5, "errorMessage", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.String,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING);

                mConfigurePluginSpecificOptionsModule.Parameters.New(6, "errorLen", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);
            }
        }

        /// <summary>
        /// Loaded only when Validate found the ImportAlias export; otherwise the field stays null
        /// and the wrapper throws NotImplementedException.
        /// </summary>
        void InitializeImportAliasModule()
        {
            if (mImportAliasFuncExists)
            {
                mImportAliasModule = NewLoadedDllModule(mImportAliasFuncName);

                NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes comParameterType = mIsCVIDll ? NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_VARIANT
                                                                                                                    : NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_DISPATCH;
                if (mImportAliasModule.Parameters.Count > 1)
                {
                    // Six parameters, with the alias names object as a COM parameter at position
                    // 3.
                    if (mImportAliasModule.Parameters.Count != 6
                        || !IsValidNumericParameter(mImportAliasModule.Parameters[0], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                        || !IsValidNumericParameter(mImportAliasModule.Parameters[1], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                        || !IsValidComParameter(mImportAliasModule.Parameters[2], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                        || !IsValidComParameter(mImportAliasModule.Parameters[3], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                        || !IsValidStringBufferParameter(mImportAliasModule.Parameters[4], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING)
                        || !IsValidNumericParameter(mImportAliasModule.Parameters[5], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value))
                    {
                        object errorArgs = null;
                        string exceptionMessage = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_FUNC_DEF_IN_NATIVE_PLUGIN", Type.Missing, out errorArgs);
                        exceptionMessage = string.Format(CultureInfo.CurrentCulture, exceptionMessage, mImportAliasFuncName, mFilePath);
                        throw new System.IO.FileFormatException(exceptionMessage);
                    }
                }
                else
                {
                    mImportAliasModule.Parameters[0].Category = NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return;
                    mImportAliasModule.Parameters[0].Type = NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT;

                    mImportAliasModule.Parameters.New(1, "index", "",
                        NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);

                    mImportAliasModule.Parameters.New(2, "propertyLoaderContext", "",
                        NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                        comParameterType);

                    mImportAliasModule.Parameters.New(3, "aliasNamesObject", "",
                        NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                        comParameterType);

                    mImportAliasModule.Parameters.New(4, "errorMessage", "",
                        NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.String,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING);

                    mImportAliasModule.Parameters.New(5, "errorLen", "",
                        NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);
                }
            }
        }

        /// <summary>
        /// Same conditional load and layout as the import alias module, keyed on the ExportAlias
        /// flag.
        /// </summary>
        void InitializeExportAliasModule()
        {
            if (mExportAliasFuncExists)
            {
                mExportAliasModule = NewLoadedDllModule(mExportAliasFuncName);
                NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes comParameterType = mIsCVIDll ? NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_VARIANT
                                                                                                                    : NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_DISPATCH;
                if (mExportAliasModule.Parameters.Count > 1)
                {
                    if (mExportAliasModule.Parameters.Count != 6
                        || !IsValidNumericParameter(mExportAliasModule.Parameters[0], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                        || !IsValidNumericParameter(mExportAliasModule.Parameters[1], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                        || !IsValidComParameter(mExportAliasModule.Parameters[2], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                        || !IsValidComParameter(mExportAliasModule.Parameters[3], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                        || !IsValidStringBufferParameter(mExportAliasModule.Parameters[4], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING)
                        || !IsValidNumericParameter(mExportAliasModule.Parameters[5], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value))
                    {
                        object errorArgs = null;
                        string exceptionMessage = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_FUNC_DEF_IN_NATIVE_PLUGIN", Type.Missing, out errorArgs);
                        exceptionMessage = string.Format(CultureInfo.CurrentCulture, exceptionMessage, mExportAliasFuncName, mFilePath);
                        throw new System.IO.FileFormatException(exceptionMessage);
                    }
                }
                else
                {
                    mExportAliasModule.Parameters[0].Category = NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return;
                    mExportAliasModule.Parameters[0].Type = NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT;

                    mExportAliasModule.Parameters.New(1, "index", "",
                        NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);

                    mExportAliasModule.Parameters.New(2, "propertyLoaderContext", "",
                        NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                        comParameterType);

                    mExportAliasModule.Parameters.New(3, "aliasNamesObject", "",
                        NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                        comParameterType);

                    mExportAliasModule.Parameters.New(4, "errorMessage", "",
                        NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.String,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING);

                    mExportAliasModule.Parameters.New(5, "errorLen", "",
                        NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);
                }
            }
        }

        /// <summary>
        /// Ten-parameter Import prototype with four COM objects and two buffer-and-length pairs;
        /// the summary pair comes before the error pair.
        /// </summary>
        void InitializeImportModule()
        {
            mImportModule = NewLoadedDllModule(mImportFuncName);

            NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes comParameterType = mIsCVIDll ? NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_VARIANT
                                                                                                                : NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_DISPATCH;

            if (mImportModule.Parameters.Count > 1)
            {
                // Positions 2 to 5 must all be COM by value, positions 6 and 8 C_STRING buffers,
                // and positions 7 and 9 int lengths by value.
                if (mImportModule.Parameters.Count != 10
                    || !IsValidNumericParameter(mImportModule.Parameters[0], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidNumericParameter(mImportModule.Parameters[1], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mImportModule.Parameters[2], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mImportModule.Parameters[3], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mImportModule.Parameters[4], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mImportModule.Parameters[5], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidStringBufferParameter(mImportModule.Parameters[6], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING)
                    || !IsValidNumericParameter(mImportModule.Parameters[7], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidStringBufferParameter(mImportModule.Parameters[8], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING)
                    || !IsValidNumericParameter(mImportModule.Parameters[9], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value))
                {
                    object errorArgs = null;
                    string exceptionMessage = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_FUNC_DEF_IN_NATIVE_PLUGIN", Type.Missing, out errorArgs);
                    exceptionMessage = string.Format(CultureInfo.CurrentCulture, exceptionMessage, mImportFuncName, mFilePath);
                    throw new System.IO.FileFormatException(exceptionMessage);
                }
            }
            else
            {
                mImportModule.Parameters[0].Category = NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return;
                mImportModule.Parameters[0].Type = NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT;

                mImportModule.Parameters.New(1, "index", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);

                mImportModule.Parameters.New(2, "propertyLoaderContext", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mImportModule.Parameters.New(3, "sequenceFilePropertyLoaderObject", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mImportModule.Parameters.New(4, "importOptions", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mImportModule.Parameters.New(5, "pluginSpecificOptions", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                // The summary buffer gets its own length parameter at position 7, which the
                // wrapper fills with 1024.
                mImportModule.Parameters.New(6, "importSummary", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.String,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING);

                mImportModule.Parameters.New(7, "importSummaryLen", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);

                mImportModule.Parameters.New(8, "errorMessage", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.String,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING);

                mImportModule.Parameters.New(9, "errorLen", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);
            }
        }

        /// <summary>
        /// Export uses the same ten-parameter layout as Import, with the export options at position
        /// 4.
        /// </summary>
        void InitializeExportModule()
        {
            mExportModule = NewLoadedDllModule(mExportFuncName);

            NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes comParameterType = mIsCVIDll ? NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_VARIANT
                                                                                                                : NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_DISPATCH;
            if (mExportModule.Parameters.Count > 1)
            {
                // The check is the same as Import's, position by position.
                if (mExportModule.Parameters.Count != 10
                    || !IsValidNumericParameter(mExportModule.Parameters[0], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidNumericParameter(mExportModule.Parameters[1], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mExportModule.Parameters[2], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mExportModule.Parameters[3], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mExportModule.Parameters[4], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mExportModule.Parameters[5], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidStringBufferParameter(mExportModule.Parameters[6], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING)
                    || !IsValidNumericParameter(mExportModule.Parameters[7], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidStringBufferParameter(mExportModule.Parameters[8], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING)
                    || !IsValidNumericParameter(mExportModule.Parameters[9], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value))
                {
                    object errorArgs = null;
                    string exceptionMessage = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_FUNC_DEF_IN_NATIVE_PLUGIN", Type.Missing, out errorArgs);
                    exceptionMessage = string.Format(CultureInfo.CurrentCulture, exceptionMessage, mExportFuncName, mFilePath);
                    throw new System.IO.FileFormatException(exceptionMessage);
                }
            }
            else
            {
                mExportModule.Parameters[0].Category = NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return;
                mExportModule.Parameters[0].Type = NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT;

                mExportModule.Parameters.New(1, "index", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);

                mExportModule.Parameters.New(2, "propertyLoaderContext", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mExportModule.Parameters.New(3, "sequenceFilePropertyLoaderObject", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mExportModule.Parameters.New(4, "exportOptions", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mExportModule.Parameters.New(5, "pluginSpecificOptions", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mExportModule.Parameters.New(6, "exportSummary", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.String,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING);

                mExportModule.Parameters.New(7, "exportSummaryLen", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);

                mExportModule.Parameters.New(8, "errorMessage", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.String,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING);

                mExportModule.Parameters.New(9, "errorLen", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);
            }
        }

        /// <summary>
        /// Eight parameters: like Import without the summary pair, so the error pair sits at
        /// positions 6 and 7.
        /// </summary>
        void InitializeValidateImportModule()
        {
            mValidateImportModule = NewLoadedDllModule(mValidateImportFuncName);

            NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes comParameterType = mIsCVIDll ? NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_VARIANT
                                                                                                                : NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_DISPATCH;
            if (mValidateImportModule.Parameters.Count > 1)
            {
                // Four COM objects at positions 2 to 5 are required, matching the four containers
                // ValidateImport passes.
                if (mValidateImportModule.Parameters.Count != 8
                    || !IsValidNumericParameter(mValidateImportModule.Parameters[0], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidNumericParameter(mValidateImportModule.Parameters[1], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mValidateImportModule.Parameters[2], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mValidateImportModule.Parameters[3], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mValidateImportModule.Parameters[4], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mValidateImportModule.Parameters[5], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidStringBufferParameter(mValidateImportModule.Parameters[6], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING)
                    || !IsValidNumericParameter(mValidateImportModule.Parameters[7], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value))
                {
                    object errorArgs = null;
                    string exceptionMessage = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_FUNC_DEF_IN_NATIVE_PLUGIN", Type.Missing, out errorArgs);
                    exceptionMessage = string.Format(CultureInfo.CurrentCulture, exceptionMessage, mValidateImportFuncName, mFilePath);
                    throw new System.IO.FileFormatException(exceptionMessage);
                }
            }
            else
            {
                mValidateImportModule.Parameters[0].Category = NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return;
                mValidateImportModule.Parameters[0].Type = NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT;

                mValidateImportModule.Parameters.New(1, "index", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);

                mValidateImportModule.Parameters.New(2, "propertyLoaderContext", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mValidateImportModule.Parameters.New(3, "sequenceFilePropertyLoaderObject", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mValidateImportModule.Parameters.New(4, "importOptions", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mValidateImportModule.Parameters.New(5, "pluginSpecificOptions", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mValidateImportModule.Parameters.New(6, "errorMessage", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.String,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING);

                mValidateImportModule.Parameters.New(7, "errorLen", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);
            }
        }

        /// <summary>
        /// Nine parameters, with five COM objects at positions 2 to 6 and the error pair at 7 and
        /// 8.
        /// </summary>
        void InitializeGetImportPropertyItemsModule()
        {
            mGetImportPropertyItemsModule = NewLoadedDllModule(mGetImportPropertyItemsFuncName);
            NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes comParameterType = mIsCVIDll ? NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_VARIANT
                                                                                                                : NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_DISPATCH;
            if (mGetImportPropertyItemsModule.Parameters.Count > 1)
            {
                // Each of the five object positions is checked with IsValidComParameter by value.
                if (mGetImportPropertyItemsModule.Parameters.Count != 9
                    || !IsValidNumericParameter(mGetImportPropertyItemsModule.Parameters[0], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidNumericParameter(mGetImportPropertyItemsModule.Parameters[1], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mGetImportPropertyItemsModule.Parameters[2], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mGetImportPropertyItemsModule.Parameters[3], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mGetImportPropertyItemsModule.Parameters[4], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mGetImportPropertyItemsModule.Parameters[5], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidComParameter(mGetImportPropertyItemsModule.Parameters[6], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                    || !IsValidStringBufferParameter(mGetImportPropertyItemsModule.Parameters[7], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING)
                    || !IsValidNumericParameter(mGetImportPropertyItemsModule.Parameters[8], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value))
                {
                    object errorArgs = null;
                    string exceptionMessage = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_FUNC_DEF_IN_NATIVE_PLUGIN", Type.Missing, out errorArgs);
                    exceptionMessage = string.Format(CultureInfo.CurrentCulture, exceptionMessage, mGetImportPropertyItemsFuncName, mFilePath);
                    throw new System.IO.FileFormatException(exceptionMessage);
                }
            }
            else
            {
                mGetImportPropertyItemsModule.Parameters[0].Category = NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return;
                mGetImportPropertyItemsModule.Parameters[0].Type = NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT;

                mGetImportPropertyItemsModule.Parameters.New(1, "index", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);

                mGetImportPropertyItemsModule.Parameters.New(2, "propertyLoaderContext", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mGetImportPropertyItemsModule.Parameters.New(3, "importPropertyItems", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mGetImportPropertyItemsModule.Parameters.New(4, "propertySourceGroups", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mGetImportPropertyItemsModule.Parameters.New(5, "options", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mGetImportPropertyItemsModule.Parameters.New(6, "pluginSpecificOptions", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    comParameterType);

                mGetImportPropertyItemsModule.Parameters.New(7, "errorMessage", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.String,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING);

                mGetImportPropertyItemsModule.Parameters.New(8, "errorLen", "",
                    NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                    NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);
            }
        }

        /// <summary>
        /// Optional six-parameter view prototype, skipped when the flag is false.
        /// </summary>
        void InitializeViewSource()
        {
            if (mViewSourceFuncExists)
            {
                mViewSourceModule = NewLoadedDllModule(mViewSourceFuncName);
                NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes comParameterType = mIsCVIDll ? NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_VARIANT
                                                                                                                        : NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_DISPATCH;
                if (mViewSourceModule.Parameters.Count > 1)
                {
                    if (mViewSourceModule.Parameters.Count != 6
                        || !IsValidNumericParameter(mViewSourceModule.Parameters[0], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                        || !IsValidNumericParameter(mViewSourceModule.Parameters[1], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                        || !IsValidComParameter(mViewSourceModule.Parameters[2], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                        || !IsValidComParameter(mViewSourceModule.Parameters[3], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                        || !IsValidStringBufferParameter(mViewSourceModule.Parameters[4], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING)
                        || !IsValidNumericParameter(mViewSourceModule.Parameters[5], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value))
                    {
                        object errorArgs = null;
                        string exceptionMessage = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_FUNC_DEF_IN_NATIVE_PLUGIN", Type.Missing, out errorArgs);
                        exceptionMessage = string.Format(CultureInfo.CurrentCulture, exceptionMessage, mViewSourceFuncName, mFilePath);
                        throw new System.IO.FileFormatException(exceptionMessage);
                    }
                }
                else
                {
                    mViewSourceModule.Parameters[0].Category = NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return;
                    mViewSourceModule.Parameters[0].Type = NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT;

                    mViewSourceModule.Parameters.New(1, "index", "",
                        NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);

                    mViewSourceModule.Parameters.New(2, "propertyLoaderContext", "",
                        NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                        comParameterType);

                    mViewSourceModule.Parameters.New(3, "pluginSpecificOptions", "",
                        NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                        comParameterType);

                    mViewSourceModule.Parameters.New(4, "errorMessage", "",
                       NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.String,
                       NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                       NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING);

                    mViewSourceModule.Parameters.New(5, "errorLen", "",
                        NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);
                }
            }
        }

        /// <summary>
        /// Optional nine-parameter browse prototype. It is the only one here with an input string,
        /// declared C_STRING_IN, alongside two output buffers.
        /// </summary>
        void InitializeBrowseSource()
        {
            if (mBrowseSourceFuncExists)
            {
                mBrowseSourceModule = NewLoadedDllModule(mBrowseSourceFuncName);
                NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes comParameterType = mIsCVIDll ? NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_VARIANT
                                                                                                                        : NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_DISPATCH;
                if (mBrowseSourceModule.Parameters.Count > 1)
                {
                    // Position 4 must be C_STRING_IN while positions 5 and 7 must be C_STRING, so
                    // IsValidStringBufferParameter is given the expected type each time.
                    if (mBrowseSourceModule.Parameters.Count != 9
                        || !IsValidNumericParameter(mBrowseSourceModule.Parameters[0], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                        || !IsValidNumericParameter(mBrowseSourceModule.Parameters[1], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                        || !IsValidComParameter(mBrowseSourceModule.Parameters[2], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                        || !IsValidComParameter(mBrowseSourceModule.Parameters[3], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                        || !IsValidStringBufferParameter(mBrowseSourceModule.Parameters[4], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING_IN)
                        || !IsValidStringBufferParameter(mBrowseSourceModule.Parameters[5], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING)
                        || !IsValidNumericParameter(mBrowseSourceModule.Parameters[6], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value)
                        || !IsValidStringBufferParameter(mBrowseSourceModule.Parameters[7], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING)
                        || !IsValidNumericParameter(mBrowseSourceModule.Parameters[8], NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value))
                    {
                        object errorArgs = null;
                        string exceptionMessage = StaticProperties.TestStandEngine.GetResourceString("PROPERTY_LOADER", "INVALID_FUNC_DEF_IN_NATIVE_PLUGIN", Type.Missing, out errorArgs);
                        exceptionMessage = string.Format(CultureInfo.CurrentCulture, exceptionMessage, mBrowseSourceFuncName, mFilePath);
                        throw new System.IO.FileFormatException(exceptionMessage);
                    }
                }
                else
                {
                    mBrowseSourceModule.Parameters[0].Category = NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return;
                    mBrowseSourceModule.Parameters[0].Type = NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT;

                    mBrowseSourceModule.Parameters.New(1, "index", "",
                        NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);

                    mBrowseSourceModule.Parameters.New(2, "propertyLoaderContext", "",
                        NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                        comParameterType);

                    mBrowseSourceModule.Parameters.New(3, "pluginSpecificOptions", "",
                        NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                        comParameterType);

                    // The input location uses the String category like the buffers but with the
                    // C_STRING_IN type.
                    mBrowseSourceModule.Parameters.New(4, "sourceLocationIn", "",
                        NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.String,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING_IN);

                    mBrowseSourceModule.Parameters.New(5, "sourceLocationOut", "",
                        NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.String,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING);

                    mBrowseSourceModule.Parameters.New(6, "sourceLocationOutLen", "",
                        NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);

                     mBrowseSourceModule.Parameters.New(7, "errorMessage", "",
                        NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.String,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_STRING);

                    mBrowseSourceModule.Parameters.New(8, "errorLen", "",
                        NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions.Value,
                        NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT);
                }
            }
        }

        /// <summary>
        /// Creates a module for one named export of the DLL through the DLL Flexible Prototype
        /// Adapter, loads it and its prototype, and returns it so the caller can check or fill in
        /// its parameters. The caller stores it in a field, and Dispose unloads it.
        /// </summary>
        private NationalInstruments.TestStand.Interop.AdapterAPI.DllModule NewLoadedDllModule(string functionName)
        {
            NationalInstruments.TestStand.Interop.AdapterAPI.DllAdapter dllAdapter = StaticProperties.TestStandEngine.GetAdapterByKeyName("DLL Flexible Prototype Adapter") as NationalInstruments.TestStand.Interop.AdapterAPI.DllAdapter;
            // Each call creates a separate module, so each of the fifteen module fields holds its
            // own.
            NationalInstruments.TestStand.Interop.AdapterAPI.DllModule dllModule = dllAdapter.NewModule();
            dllModule.AsCommonCModule().FunctionName = functionName;
            // Function name and path are set before Load and LoadPrototype, so those calls act on
            // this export of this file.
            dllModule.AsCommonCModule().ModulePath = mFilePath;

            // The cast exposes the TestStand Module interface, which provides Load and
            // LoadPrototype.
            Module module = dllModule as Module;
            bool loaded = module.Load(48, System.Type.Missing);
            // The parameter list the initializers inspect is read after both load calls have run.
            module.LoadPrototype(0);

            return dllModule;
        }

        /// <summary>
        /// True only when the parameter has the Return category and the C_INT type and is passed
        /// the requested way. A parameter of any other type, or an int passed by address where
        /// Value is required, returns false.
        /// </summary>
        private static bool IsValidNumericParameter(NationalInstruments.TestStand.Interop.AdapterAPI.DllParameter parameter, NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions passOptions)
        {
            bool result = false;
            if (parameter.Category == NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Return
                && parameter.Type == NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_INT
                && parameter.AsCommonCParameter().Pass == passOptions)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Checks only the String category and the given C type; pass mode is not compared here.
        /// </summary>
        private static bool IsValidStringBufferParameter(NationalInstruments.TestStand.Interop.AdapterAPI.DllParameter parameter, NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes parameterType)
        {
            bool result = false;
            if (parameter.Category == NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.String
                && parameter.Type == parameterType)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// An instance method because the expected COM type depends on mIsCVIDll. The category must
        /// be Initialize and the pass mode must match, so the default-options output parameter is
        /// checked with Address.
        /// </summary>
        private bool IsValidComParameter(NationalInstruments.TestStand.Interop.AdapterAPI.DllParameter parameter, NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterPassOptions passOptions)
        {
            bool result = false;
            NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes parameterType = mIsCVIDll ? NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_VARIANT
                                                                                                                : NationalInstruments.TestStand.Interop.AdapterAPI.CommonCParameterTypes.C_COM_DISPATCH;
            if (parameter.Category == NationalInstruments.TestStand.Interop.AdapterAPI.DllParameterCategories.Initialize
                && parameter.Type == parameterType
                && parameter.AsCommonCParameter().Pass == passOptions)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Every argument object in this file is created here, with the given value type and the
        /// fixed remaining arguments shown.
        /// </summary>
        private static PropertyObject NewPropertyObject(PropertyValueTypes propertyValueType)
        {
            return StaticProperties.TestStandEngine.NewPropertyObject(propertyValueType, false, "", 0);
        }
        #endregion

        #endregion

        #endregion

        #region Fields

        /// <summary>
        /// Path of the DLL, used for the existence check, as every module's ModulePath, and in
        /// error messages.
        /// </summary>
        private string mFilePath;
        /// <summary>
        /// Set once in the constructor from the engine's file information, before any module is
        /// built.
        /// </summary>
        private bool mIsCVIDll;

        // TestStand module init functions names
        internal const string mNumFileFormatFuncName = "GetNumPropertyLoaderSourceFormat";
        /// <summary>
        /// Export names are looked up in the DLL and used as module function names; the alias,
        /// import, export, validate and item-list names also go into DllPluginException.
        /// </summary>
        internal const string mGetPluginInformationFuncName = "GetPluginInformation";
        internal const string mDefaultPluginSpecificOptionsFuncName = "GetPluginSpecificOptions";
        internal const string mPluginSpecificOptionsSummaryFuncName = "GetPluginSpecificOptionsSummary";
        internal const string mDisplayPluginSpecificOptionsHelpFuncName = "DisplayPluginSpecificOptionsHelp";
        internal const string mOverrideOptionsFuncName = "GetOverrideOption";
        internal const string mConfigurePluginSpecificOptionsFuncName = "ConfigurePluginSpecificOptions";
        internal const string mImportAliasFuncName = "ImportAlias";
        internal const string mExportAliasFuncName = "ExportAlias";
        internal const string mImportFuncName = "Import";
        internal const string mExportFuncName = "Export";
        internal const string mValidateImportFuncName = "ValidateImport";
        internal const string mGetImportPropertyItemsFuncName = "GetImportPropertyItems";
        internal const string mViewSourceFuncName = "ViewPropertyLoaderSource";
        internal const string mBrowseSourceFuncName = "BrowsePropertyLoaderSource";

        // TestStand modules
        private NationalInstruments.TestStand.Interop.AdapterAPI.DllModule mNumFileFormatModule;
        /// <summary>
        /// One module per export, loaded by the initializers; the four optional ones stay null when
        /// their export is absent.
        /// </summary>
        private NationalInstruments.TestStand.Interop.AdapterAPI.DllModule mGetPluginInformationModule;
        private NationalInstruments.TestStand.Interop.AdapterAPI.DllModule mDefaultPluginSpecificOptionsModule;
        private NationalInstruments.TestStand.Interop.AdapterAPI.DllModule mPluginSpecificOptionsSummaryModule;
        private NationalInstruments.TestStand.Interop.AdapterAPI.DllModule mDisplayPluginSpecificOptionsHelpModule;
        private NationalInstruments.TestStand.Interop.AdapterAPI.DllModule mOverrideOptionsModule;
        private NationalInstruments.TestStand.Interop.AdapterAPI.DllModule mConfigurePluginSpecificOptionsModule;
        private NationalInstruments.TestStand.Interop.AdapterAPI.DllModule mImportAliasModule;
        private NationalInstruments.TestStand.Interop.AdapterAPI.DllModule mExportAliasModule;
        private NationalInstruments.TestStand.Interop.AdapterAPI.DllModule mImportModule;
        private NationalInstruments.TestStand.Interop.AdapterAPI.DllModule mExportModule;
        private NationalInstruments.TestStand.Interop.AdapterAPI.DllModule mValidateImportModule;
        private NationalInstruments.TestStand.Interop.AdapterAPI.DllModule mGetImportPropertyItemsModule;
        private NationalInstruments.TestStand.Interop.AdapterAPI.DllModule mViewSourceModule;
        private NationalInstruments.TestStand.Interop.AdapterAPI.DllModule mBrowseSourceModule;

        // Misc
        bool mImportAliasFuncExists = true;
        /// <summary>
        /// The four optional-export flags start true and are cleared by Validate. The optional
        /// initializers read them, and so do the wrappers before using the matching module.
        /// </summary>
        bool mExportAliasFuncExists = true;
        bool mViewSourceFuncExists = true;
        bool mBrowseSourceFuncExists = true;
        /// <summary>
        /// Length passed for every output string buffer, error and summary alike, so each call
        /// passes 1024.
        /// </summary>
        private const int mStringBufLen = 1024;

        //Cache of the native plugins
        private List<NativePropertyLoaderPlugin> mNativePropertyLoaderPlugins;
        #endregion
    }
}
