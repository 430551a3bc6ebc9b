// Stand-in for the TestStand engine's modal dialog calls (NationalInstruments.TestStand.Interop.API.Engine): the file
// dialog (a Windows Forms open file dialog) and the notifications a tool gives the engine around its modal dialogs
// (counted, nothing else: the stand-in has no UI to disable).
using System.Linq;
using System.Windows.Forms;

namespace NationalInstruments.TestStand.Interop.API
{
    public partial class Engine
    {
        private int mModalDialogs;

        /// <summary>Tells the engine a modal dialog opens; returns its id.</summary>
        public int NotifyStartOfModalDialogEx(SequenceContext context, out bool shouldAbort)
        {
            shouldAbort = false;
            return ++mModalDialogs;
        }

        /// <summary>Tells the engine the modal dialog with the id has closed.</summary>
        public void NotifyEndOfModalDialog(int dialogId) => mModalDialogs--;

        /// <summary>Shows an open file dialog with the filter ("Text |*.csv|All|*.*||") in the initial folder; false when cancelled.
        /// The selected paths are returned in both selectedPaths and absolutePaths.</summary>
        public bool DisplayFileDialog(string title, string okButtonText, string initialPath, out string[] selectedPaths, out string[] absolutePaths,
            int options, string defaultExtension, int win32Flags, string fileFilter, object sequenceFile, ref object filterIndex, ref object filterDescription)
        {
            using (var dialog = new OpenFileDialog { Title = title, InitialDirectory = initialPath, CheckFileExists = false })
            {
                dialog.Filter = string.Join("|", (fileFilter ?? "").Split('|').Select(part => part.Trim()).Where(part => part.Length > 0));
                bool ok = dialog.ShowDialog() == DialogResult.OK;
                selectedPaths = ok ? dialog.FileNames : new string[0];
                absolutePaths = selectedPaths;
                return ok;
            }
        }
    }
}
