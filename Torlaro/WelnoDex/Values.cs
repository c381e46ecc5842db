/*
 * Holds the Windows message IDs that the designers compare against in WndProc, plus edit-control
 * and list-view message IDs, as one int-backed enum.
 */
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.ComponentModel.Design;
using System.Security.Permissions;

using Mesa;
using Infragistics.Win.UltraWinListView;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinStatusBar;


namespace WelnoDex
{
    static class Values
    {
        /// <summary>
        /// The values are the standard Win32 message numbers, so they can be cast to int and
        /// compared with Message.Msg.
        /// </summary>
        public enum WindowsMessages
        {
            WM_LBUTTONDOWN              = 0x201,
            WM_LBUTTONUP                = 0x202,
            /// <summary>
            /// Used by the plug-in designer to open the design surface on a double-click.
            /// </summary>
            WM_LBUTTONDBLCLK            = 0x203,
            WM_RBUTTONDOWN              = 0x204,
            WM_RBUTTONUP                = 0x205,
            WM_RBUTTONDBLCLK            = 0x206,
            WM_KEYDOWN                  = 0x100,
            WM_KEYUP                    = 0x101,
            WM_SYSKEYDOWN               = 0x104,
            WM_SYSKEYUP                 = 0x105,
            /// <summary>
            /// WM_KEYFIRST and WM_KEYLAST bound the keyboard message range, which includes the
            /// key-down and key-up entries above.
            /// </summary>
            WM_KEYFIRST                 = 0x0100,
            WM_KEYLAST                  = 0x0108,
            EM_SETSEL                   = 0x00B1,
            /// <summary>
            /// List-view messages are numbered from the list-view base 0x1000, so 54 and 55 are
            /// offsets from that base.
            /// </summary>
            LVM_SETEXTENDEDLISTVIEWSTYLE  = 0x1000 + 54,
            LVM_GETEXTENDEDLISTVIEWSTYLE  = 0x1000 + 55,
        }
    }

}
