/*
 * A borderless MDI child form that acts as one designer tab for a plug-in. It keeps the tab label
 * in sync with a dirty marker. It forwards customization and XML queries to the host surface's
 * loader. It can lock the root control to the plug-in's size, or reset the customization back to
 * the pooled prototype. On construction it looks up the selected custom plug-in for the object
 * type, and on closing it releases that plug-in's lock.
 */
using System.Windows.Forms;
using Mesa;

namespace WelnoDex
{
    public class DesignerTabPage : System.Windows.Forms.Form
    {
        private string _strLabel;
        private bool _bDirty;
        private Host.HostControl _hostControl;
        private PlugInBase _plugIn;
        private bool _bClosing;
        private bool _bRootPlugIn;
        private MesaApiUi _mesaApiUi;
        private int _objectType;
        /// <summary>
        /// -1 means no custom plug-in is selected; Lock then reports false without calling the API.
        /// </summary>
        private int _customPlugInId = -1;
        
        public DesignerTabPage(System.Windows.Forms.Form parent, MesaApiUi mesaApiUi, int objectType, string text)
        {
            _strLabel = text;
            FormBorderStyle = FormBorderStyle.None;
            MdiParent = parent;
            Visible = true;
            _mesaApiUi = mesaApiUi;
            _objectType = objectType;
            CustomPlugInList plugInList = new CustomPlugInList(_mesaApiUi);
            // The id is read once at construction, so a later change of selection is not seen by
            // this tab.
            _customPlugInId = plugInList.GetSelected(objectType);
        }

        //
        // Properties
        //
        public bool Dirty
        {
            get { return _bDirty; }
            set
            {
                _bDirty = value;
                // The asterisk is added to the stored label rather than the current text, so
                // toggling Dirty never stacks asterisks.
                if (_bDirty)
                {
                    base.Text = _strLabel + "*";
                }
                else
                {
                    base.Text = _strLabel;
                }
            }
        }
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // The label is kept separately so Dirty can rebuild the title with or without the
                // asterisk.
                _strLabel = value;
                base.Text = value;
            }
        }
        public Host.HostControl HostControl
        {
            get { return _hostControl; }
            set { _hostControl = value; }
        }
        public string PlugInName
        {
            get { return _hostControl.HostSurface.Loader.PlugInName; }
        }
        public PlugInBase PlugIn
        {
            set { _plugIn = value; ; }
        }
        public bool IsClosing
        {
            get { return _bClosing; }
            set { _bClosing = value; }
        }
        public bool RootPlugIn
        {
            get { return _bRootPlugIn; }
            set { _bRootPlugIn = value; }
        }

        //
        // Lock root plugIn to its design size
        //
        public bool LockSize()
        {
            // Each guard returns false when there is no plug-in to take a size from or no root
            // component to lock.
            if (_plugIn == null)
            {
                return false;
            }
            if (HostControl == null)
            {
                return false;
            }
            if (HostControl.DesignerHost.RootComponent == null)
            {
                return false;
            }
            // The size lock runs with IsLoading raised, and the flag is lowered again straight
            // after.
            HostControl.HostSurface.IsLoading = true;
            ((RootControl)HostControl.DesignerHost.RootComponent).LockSize(_plugIn.Size);
            HostControl.HostSurface.IsLoading = false;
            return true;
        }
        public bool InMemoryCustomize()
        {
            return HostControl.HostSurface.Loader.InMemoryCustomize();
        }
        public string GetPlugInXml()
        {
            return HostControl.HostSurface.Loader.Xml;
        }
        public void Reset()
        {
            _hostControl.SuspendLayout();
            // Preserve size
            int iHeight = ((RootControl)HostControl.DesignerHost.RootComponent).Size.Height;
            int iWidth = ((RootControl)HostControl.DesignerHost.RootComponent).Size.Width;

            // Restore from base loader.  This wipes the style and appearance.
            _hostControl.HostSurface.ResetCustomization();

            // Restore modeler size to the model size
            // Reseed the plugIn with the original sample.
            WinViewBase plugIn = (WinViewBase)PlugInPool.Singleton.GetPlugIn(HostControl.HostSurface.Loader.PlugIn.GetType());
            RootControl root = ((RootControl)HostControl.DesignerHost.RootComponent);
            // Non-root plug-ins are unlocked so they can take the prototype size during the
            // reload; the root plug-in stays locked.
            if (!_bRootPlugIn)
            {
                root.UnlockSize();
            }
            if (plugIn != null)
            {
                // For example, if the user had sized the tab to 400x300 and the prototype is
                // 350x200, the reload happens at 350x200 and the block below puts back 400x300 and
                // locks it.
                root.Size = new System.Drawing.Size(plugIn.Size.Width, plugIn.Height);
            }

            _hostControl.HostSurface.Reload();

            // Set the modeler size to the earlier saved userSize
            if (!_bRootPlugIn)
            {
                root.Size = new System.Drawing.Size(iWidth, iHeight);
                root.LockSize(root.Size);
            }

            _hostControl.ResumeLayout();

            // The reload leaves the tab matching its base state, so the dirty marker is cleared.
            Dirty = false;
        }

        public bool Lock(bool bTrueFalse)
        {
            if (_customPlugInId == -1)
            {
                return false;
            }
            // The API result is treated as an error text: any non-empty result counts as failure.
            if (_mesaApiUi.LockCustomPlugIn(_customPlugInId, bTrueFalse).Length != 0)
            {
                return false;
            }
            return true;
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The closing flag is set before unlocking; the unlock result is ignored, so a failed
            // unlock does not stop the close.
            _bClosing = true;
            Lock(false);
            base.OnClosing(e);
        }
    }
}
