using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Messages about the plug-in of a Property Loader source.
    /// </summary>
    internal static class PropertyLoaderHelper
    {
        /// <summary>
        /// Returns the error message for a source whose plug-in cannot be found, naming the plug-in file, id and format of the source.
        /// </summary>
        /// <param name="engine">The TestStand engine.</param>
        /// <param name="propertyLoaderSource">The source (an element of PropertyLoaderSources).</param>
        /// <returns>The error message.</returns>
        internal static string GetErrorStringForPluginAbsent(Engine engine, PropertyObject propertyLoaderSource)
        {
            string pluginName = propertyLoaderSource.GetValString(PropertyLoaderConstants.PluginNameLookup, 0);
            string pluginId = propertyLoaderSource.GetValString(PropertyLoaderConstants.PluginIdLookup, 0);
            string pluginFormat = propertyLoaderSource.GetValString("Format", 0);
            // The three values are read from the source itself, not from a plug-in, so the message
            // can still name the file, id and format of a plug-in that cannot be found. They fill
            // UNABLE_DETERMINE_PLUGIN in that order.
            return MiscHelper.GetErrorDescription(engine, "UNABLE_DETERMINE_PLUGIN", pluginName, pluginId, pluginFormat);
        }
    }
}
