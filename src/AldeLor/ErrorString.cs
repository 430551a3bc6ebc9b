using System.Diagnostics.CodeAnalysis;

using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoader.AldeLor
{
	/// <summary>
	/// This class contains description of the error strings to be used in the plugin, other
	/// classes and Dll's
	/// </summary>
	internal static class ErrorString
	{
		/// <summary>
		/// This function is a wrapper function to be used in the plugin for getting error 
		/// description, even when the error description is not found. It returns the string
		/// key as return value if the key is not found.
		/// </summary>
		/// <param name="engine">TestStand engine</param>
		/// <param name="key">The key to the resource string that contains the error description</param>
		/// <param name="args">Arguments used to create the error description</param>
		/// <returns>The error description or the key</returns>
		public static string GetErrorDescription(Engine engine, string key, params object[] args)
		{
			// All plug-in error text comes from the PL_PLUGIN resource category.
			return RStringFormat(engine, "PL_PLUGIN", key, args);
		}

		/// <summary>
		/// This function is a wrapper function to be used in the plugin for getting error 
		/// description, even when the error description is not found. It returns the string
		/// key as return value if the key is not found.
		/// </summary>
		/// <param name="engine">TestStand engine</param>
		/// <param name="category">The category corresponding to the error description</param>
		/// <param name="symbol">The key to the resource string that contains the error description</param>
		/// <param name="found">Sets to true if the string is found</param>
		/// <param name="args">Arguments used to create the error description</param>
		/// <returns>The error description or the key</returns>
		public static string RStringFormat(Engine engine, string category, string symbol, out bool found, params object[] args)
		{
            // found reports whether the key exists. The empty default is ignored when it does not.
            string value = engine.GetResourceString(category, symbol, "", out object isFound);
			found = (bool) isFound;
			if (found)
			{
				string formattedString = string.Empty;
				try
				{
					// A format failure, such as "{1}" with a single argument, yields a descriptive
					// string, so building an error message never throws.
					formattedString = string.Format(value, args);
				}
				catch
				{
					formattedString = "Error formatting \"" + value + "\" with args " + string.Join(", ", args);
				}
				return formattedString;
			}
			// A missing key returns the key itself, and the arguments are dropped.
			return symbol;
		}

        /// <summary>
        /// Helper function to return a resource string in a formatted fashion.
        /// </summary>
        public static string RStringFormat(Engine engine, string category, string symbol, params object[] args)
        {
            // The found flag is discarded here.
            return RStringFormat(engine, category, symbol, out bool found, args);
        }

	}
}
