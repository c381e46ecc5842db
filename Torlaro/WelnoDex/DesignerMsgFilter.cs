/*
 * Watches application messages for a plain Delete key press while the current design surface's
 * view has focus. It then tells the shell, invokes the standard Delete command and refreshes the
 * toolbox fields. The filter never consumes a message.
 */
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace WelnoDex
{
    class DesignerMsgFilter : IMessageFilter
    {
        private IDesignerHost _host;
        private DesignSurface _DesignSurface;
        private Shell _shell;
        public DesignerMsgFilter(Shell shell)
        {
            _shell = shell;
        }
        public DesignSurface CurrentSurface
        {
            set
            {
                _DesignSurface = value;
                // Setting the surface also caches its IDesignerHost, which PreFilterMessage needs;
                // until a surface is set, the filter ignores everything.
                _host = (IDesignerHost)_DesignSurface.GetService(typeof(IDesignerHost));
            }
        }
        public bool PreFilterMessage(ref Message m)
        {
            if (_DesignSurface == null || _host == null)
                return false;

            if (m.Msg == 256 /*WM_KEYDOWN*/)
            {
                if (((Control)_DesignSurface.View).Focused)
                {
                    IMenuCommandService mcs = _host.GetService(typeof(IMenuCommandService)) as IMenuCommandService;
                    // ORing in ModifierKeys makes the test match only when no modifier is held.
                    // For example, Ctrl+Delete gives Keys.Delete|Keys.Control, which is not equal
                    // to Keys.Delete.
                    if (((int)m.WParam.ToInt32() | (int)Control.ModifierKeys) == (int)Keys.Delete)
                    {
                        // The shell is notified before the delete command runs, while the selected
                        // components still exist; the toolbox is refreshed afterwards, once they
                        // are gone.
                        _shell.OnDeleteComponents(_DesignSurface);
                        mcs.GlobalInvoke(StandardCommands.Delete);
                        _shell.UpdateToolboxFields();
                    }
                }
            }
            // Returning false lets every key reach its normal handler, including the Delete that
            // was just acted on.
            return false;
        }
    }
}
