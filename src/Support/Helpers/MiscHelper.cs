using System;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Helpers shared by the Property Loader code that has only the engine at hand.
    /// </summary>
    internal static class MiscHelper
    {
        /// <summary>
        /// Returns the error description of the given key in the PROPERTY_LOADER section of the resource strings,
        /// formatted with the given arguments ({0}, {1}, ...).
        /// </summary>
        /// <param name="engine">The TestStand engine.</param>
        /// <param name="key">The string key.</param>
        /// <param name="args">The format arguments.</param>
        /// <returns>The error description.</returns>
        internal static string GetErrorDescription(Engine engine, string key, params object[] args)
        {
            return MiscUtil.RStringFormat(engine, "PROPERTY_LOADER", key, args);
        }

        /// <summary>
        /// Returns a window wrapping the main window of the host application, to be the owner of a modal dialog.
        /// The caller releases the handle.
        /// </summary>
        /// <param name="dialogId">The modal dialog id the engine returned for the dialog.</param>
        /// <returns>The owner window.</returns>
        internal static NativeWindow GetWindowFromHost(int dialogId)
        {
            NativeWindow window = new NativeWindow();
            window.AssignHandle(new IntPtr(StaticProperties.TestStandEngine.AppMainHwnd));
            return window;
        }
    }
}
