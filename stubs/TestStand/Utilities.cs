// Stand-in for NI's libraries beside the TestStand engine: TSUtils (MiscUtil string, resource and icon helpers,
// TSImages, TSMessageBox, AutoWaitCursor, TSHelpManager; TSUtils.Logging is only imported), TSDotNetUIControls
// (VariablesViewNet), Win32Interop (TEFwk, WindowsFunction), and the namespaces Interop.UI (TextTypes), Interop.UI.Ax
// (only imported). The Sequence Analyzer's stand-in is in SequenceAnalyzer.cs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.TSUtils
{
    /// <summary>String and resource helpers.</summary>
    public static class MiscUtil
    {
        /// <summary>Case-insensitive equality (also usable as an extension on string).</summary>
        public static bool StringEqualsIgnoreCase(this string first, string second) => string.Equals(first, second, StringComparison.OrdinalIgnoreCase);

        /// <summary>Case-insensitive Contains.</summary>
        public static bool StringContainsIgnoreCase(string text, string part) => text != null && part != null && text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;

        /// <summary>Replaces every occurrence of oldValue, ignoring case.</summary>
        public static string StringReplaceIgnoreCase(string text, string oldValue, string newValue)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(oldValue)) return text;
            var sb = new System.Text.StringBuilder();
            int start = 0, found;
            while ((found = text.IndexOf(oldValue, start, StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                sb.Append(text, start, found - start).Append(newValue);
                start = found + oldValue.Length;
            }
            return sb.Append(text, start, text.Length - start).ToString();
        }

        /// <summary>True for null or "".</summary>
        public static bool IsEmpty(string text) => string.IsNullOrEmpty(text);

        /// <summary>Integer as text (with group separators when useSeparators).</summary>
        public static string IntToString(int value, bool useSeparators = false) => value.ToString(useSeparators ? "N0" : "D", CultureInfo.CurrentCulture);

        /// <summary>Resource string of the engine's string files.</summary>
        public static string RString(Engine engine, string category, string symbol) => engine.RString(category, symbol);

        /// <summary>Resource string with {0}.. placeholders filled.</summary>
        public static string RStringFormat(Engine engine, string category, string symbol, params object[] args) =>
            string.Format(CultureInfo.CurrentCulture, engine.RString(category, symbol), args ?? new object[0]);

        /// <summary>Names of TestStand's icon files.</summary>
        public static class IconStrings
        {
            /// <summary>The TestStand application icon.</summary>
            public const string TestStand = "TestStand.ico";
        }

        /// <summary>Icon read from the file of that name in the engine's Icons folder; null when there is no such file.</summary>
        public static Icon GetIconFromTSIconFile(string iconFileName, Engine engine)
        {
            string path = Path.Combine(engine.GetTestStandPath(TestStandPaths.Icons), iconFileName);
            return File.Exists(path) ? new Icon(path) : null;
        }
    }

    /// <summary>TestStand's shared 16x16 image list, by icon file name.</summary>
    public static class TSImages
    {
        // Keys the Property Loader asks for.
        private static readonly string[] mKeys =
        {
            "Error.ico", "delete.ico", "insert.ico", "statement.ico", "ni_file.ico", "NI_Differ.ico",
            "NI_SequenceEditor\\StepSettings\\ni_sort_arrow_up.ico", "NI_SequenceEditor\\StepSettings\\ni_sort_arrow_down.ico",
            "NI_SequenceEditor\\StepSettings\\ni_Browse.ico", "PropertyLoader\\NoPluginSelected.ico", "PropertyLoader\\ViewDatabase.ico"
        };
        private static ImageList mImageList;

        /// <summary>The image list: under every key, the icon of that name in the Icons folder once Initialize has run, else a
        /// placeholder (blank; the system error icon for Error.ico).</summary>
        public static ImageList ImageList
        {
            get
            {
                if (mImageList == null)
                {
                    mImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
                    foreach (string key in mKeys)
                        mImageList.Images.Add(key, key == "Error.ico" ? SystemIcons.Error.ToBitmap() : new Bitmap(16, 16));
                }
                return mImageList;
            }
        }

        /// <summary>Replaces the placeholders by the icons found in the engine's Icons folder.</summary>
        public static void Initialize(Engine engine)
        {
            string folder = engine.GetTestStandPath(TestStandPaths.Icons);
            for (int i = 0; i < mKeys.Length; i++)
            {
                string path = Path.Combine(folder, mKeys[i].Replace('\\', Path.DirectorySeparatorChar));
                if (File.Exists(path))
                {
                    ImageList.Images.RemoveByKey(mKeys[i]);
                    ImageList.Images.Add(mKeys[i], new Icon(path, 16, 16).ToBitmap());
                }
            }
        }

        /// <summary>An icon of the image.</summary>
        public static Icon ImageToIcon(Image image) => Icon.FromHandle(new Bitmap(image).GetHicon());
    }

    /// <summary>TestStand's message box.</summary>
    public static class TSMessageBox
    {
        /// <summary>Shows the message box.</summary>
        public static DialogResult Show(Engine engine, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) =>
            MessageBox.Show(text, caption, buttons, icon);

        /// <summary>Shows the message box over the owner window.</summary>
        public static DialogResult Show(Engine engine, IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) =>
            MessageBox.Show(owner, text, caption, buttons, icon);
    }

    /// <summary>Shows the wait cursor until disposed.</summary>
    public sealed class AutoWaitCursor : IDisposable
    {
        private readonly Cursor mPreviousCursor = Cursor.Current;

        /// <summary>Shows the wait cursor.</summary>
        public AutoWaitCursor()
        {
            Cursor.Current = Cursors.WaitCursor;
        }

        /// <summary>Restores the cursor shown before.</summary>
        public void Dispose() => Cursor.Current = mPreviousCursor;
    }

    /// <summary>TestStand's help.</summary>
    public static class TSHelpManager
    {
        /// <summary>Opens the help topic: the file Doc/Help/&lt;topic id&gt;.html under the stand-in root; says so when it is missing.</summary>
        public static void DisplayHelpTopic(Engine engine, int topicId)
        {
            string path = Path.Combine(Engine.RootFolder, "Doc", "Help", topicId.ToString(CultureInfo.InvariantCulture) + ".html");
            if (File.Exists(path))
                System.Diagnostics.Process.Start(path);
            else
                TSMessageBox.Show(engine, "Help topic " + topicId + " is not installed (" + path + ").", "TestStand Help", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}

namespace NationalInstruments.TestStand.TSUtils.Logging
{
    /// <summary>Marks the namespace, which the Property Loader only imports.</summary>
    internal static class NamespaceMarker { }
}

namespace Win32Interop
{
    /// <summary>TestStand framework build information.</summary>
    public static class TEFwk
    {
        /// <summary>Never a development build.</summary>
        public static bool IsDevBuild() => false;
    }

    /// <summary>Windows API functions.</summary>
    public static class WindowsFunction
    {
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr User32SendMessage(HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>Sends the message to the window and returns its result: through user32 on Windows; elsewhere (Mono) to the
        /// window procedure of the managed control owning the handle.</summary>
        public static IntPtr SendMessage(HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                return User32SendMessage(hWnd, msg, wParam, lParam);
            // A handle that no managed control owns gives zero here, and no message is sent.
            // user32's SendMessage delivers to any window the handle names.
            Control control = Control.FromHandle(hWnd.Handle);
            if (control == null)
                return IntPtr.Zero;
            Message message = Message.Create(hWnd.Handle, msg, wParam, lParam);
            typeof(Control).GetMethod("WndProc", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(control, new object[] { message });
            return message.Result;
        }
    }
}

namespace NationalInstruments.TestStand.Interop.UI
{
    /// <summary>Kinds of text in UI controls.</summary>
    public enum TextTypes { TextTypePlain = 0 }
}

namespace NationalInstruments.TestStand.Interop.UI.Ax
{
    /// <summary>Keeps the namespace, which the code only imports (DragonNet.ElementId is the element id).</summary>
    internal enum AxPlaceholder { None = 0 }
}
