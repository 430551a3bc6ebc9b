/*
 * Removes the check box from a single TreeView node. It sends TVM_SETITEM to the tree's window
 * with the node's state-image bits cleared. The request struct is copied into unmanaged memory for
 * the message and freed afterwards.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Win32Interop;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    internal static class NativeMethods
    {
        public const Int32 TVIF_STATE = 0x8;
        public const Int32 TVIS_STATEIMAGEMASK = 0xF000;
        public const Int32 TV_FIRST = 0x1100;
        public const Int32 TVM_SETITEM = TV_FIRST + 63;

        public struct TVITEM
        {
            public Int32 mask;
            public IntPtr hItem;
            public Int32 state;
            public Int32 stateMask;
        }

        /// <summary>
        /// The node must already have a handle and belong to a TreeView; a node outside a tree
        /// throws on node.TreeView.Handle. State 0 under the state-image mask selects no state
        /// image, which hides the box.
        /// </summary>
        public static void HideCheckBox(TreeNode node)
        {
            TVITEM tvi = new TVITEM
            {
                hItem = node.Handle,
                mask = TVIF_STATE,
                stateMask = TVIS_STATEIMAGEMASK,
                state = 0
            };

            IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(tvi));
            try
            {
                Marshal.StructureToPtr(tvi, lParam, false);
                var treeview = new HandleRef(node.TreeView, node.TreeView.Handle);
                WindowsFunction.SendMessage(treeview, TVM_SETITEM, IntPtr.Zero, lParam);
            }
            finally
            {
                Marshal.FreeHGlobal(lParam);
            }
        }
    }
}
