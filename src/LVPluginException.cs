using System;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// The error a LabVIEW plug-in reports from one of its VIs.
    /// </summary>
    [Serializable]
    internal class LVPluginException : Exception
    {
        /// <summary>
        /// Creates the exception from the message of the plug-in and the name of the VI that failed.
        /// </summary>
        internal LVPluginException(string message, string viName)
            : base(message)
        {
            // The VI name is kept apart from the message so a caller can report which VI failed.
            // The callers pass it without the extension, for example "Import" for "Import.vi".
            ViName = viName;
        }

        /// <summary>
        /// The plug-in VI that reported the error.
        /// </summary>
        internal string ViName { get; private set; }
    }
}
