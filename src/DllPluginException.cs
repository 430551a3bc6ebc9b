using System;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// The error a DLL or managed plug-in reports from one of its functions.
    /// </summary>
    [Serializable]
    internal class DllPluginException : Exception
    {
        /// <summary>
        /// Creates the exception from the message of the plug-in and the name of the function that failed.
        /// </summary>
        internal DllPluginException(string message, string functionName)
            : base(message)
        {
            // Kept apart from the message so a caller can tell which plug-in function failed
            // without parsing the text.
            FunctionName = functionName;
        }

        /// <summary>
        /// The plug-in function that reported the error.
        /// </summary>
        internal string FunctionName { get; private set; }
    }
}
