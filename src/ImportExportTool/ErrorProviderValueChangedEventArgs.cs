using System;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    /// <summary>
    /// Event args for a change of the error shown by an error provider.
    /// </summary>
    public class ErrorProviderValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the ErrorProviderValueChangedEventArgs class.
        /// </summary>
        /// <param name="errorDescription">Gets or sets a string that represents the error associated with the control. The string that is 
        /// specified for this property is displayed when the error icon is shown next to the control. If this value is null or string.Empty, 
        /// the error icon is not displayed.</param>
        /// <param name="operation">The corresponding operation of where the error should be shown.</param>
        public ErrorProviderValueChangedEventArgs(string errorDescription, Operation operation)
        {
            ErrorDescription = errorDescription;
            this.Operation = operation;
            // -1 marks an error that came from the module rather than from a source tab check box
            // column; callers set the real index afterwards.
            SourceIndex = -1;
        }

        /// <summary>
        /// Gets or sets a <see cref="NationalInstruments.TestStand.PropertyLoader.ImportExportTool.Operation"/> value that represents the corresponding operation of where the error should be shown.
        /// </summary>
        public Operation Operation { get; private set; }

        /// <summary>
        /// Get or sets a string that represents the error associated with the control. The string that is specified for this property is displayed 
        /// when the error icon is shown next to the control. If this value is null or string.Empty, the error icon is not displayed.
        /// </summary>
        public string ErrorDescription { get; private set; }

        /// <summary>
        /// Gets or sets index of source tab check box column in row. value is "-1" if error originated from module.
        /// </summary>
        public int SourceIndex { get; set; }


    }

    /// <summary>
    /// Stores the overrride settings associated with a plugin. There is one COverrideOptions object created for each selected plugin. 
    /// </summary>
    public static class OverrideOptionsManager
    {
        /// <summary>
        /// Cache of one options object per plugin id, created lazily on the first request.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, COverrideOptions> mDictionary;
        /// <summary>
        /// Gets the overrride options for the selected plugin.
        /// </summary>
        public static COverrideOptions GetOverrideOptionsForPluginId(string pluginId, PropertyLoaderContext propertyLoaderContext)
        {
            if (mDictionary == null)
            {
                mDictionary = new System.Collections.Generic.Dictionary<string, COverrideOptions>();
            }

            COverrideOptions options = null;
            // Only the first request for a plugin id asks the plugin. Later calls return that same
            // object, and the context passed with them is ignored. A null plugin id throws here.
            if (!mDictionary.TryGetValue(pluginId, out options))
            {
                // Add cannot hit a duplicate key because TryGetValue has just missed.
                options = GetPluginOverrideOptions(pluginId, propertyLoaderContext);
                mDictionary.Add(pluginId, options);
            }
            return options;
        }

        private static COverrideOptions GetPluginOverrideOptions(string pluginId, PropertyLoaderContext propertyLoaderContext)
        {
            IPropertyLoaderPlugin plugin = PluginModules.Instance.GetPropertyLoaderPluginForPluginId(pluginId);
            COverrideOptions overrideOptions = new COverrideOptions();
            // The plugin fills in the options object it is given rather than returning one.
            plugin.GetOverrideOption(propertyLoaderContext, overrideOptions);
            return overrideOptions;
        }

    }
}
