/*
 * A tabbed MDI form designer. The left pane holds a property grid, with the toolbox below it. Each
 * opened form or sub-form gets its own DesignerTabPage tab. The flow runs constructor, then
 * Shell_Load, then FileOpen: FileOpen closes every tab, checks the edit lock, builds a fresh
 * PlugInDesigner and opens the root page, and DesignPlugIn adds sub-form tabs beside it. Toolbar
 * clicks reach ToolClick, which runs file actions or designer commands on the active surface,
 * which tab activation keeps current. The save and close paths share _bTouched, _bOnClosingAllTabs
 * and each page's IsClosing flag to decide when to prompt.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Infragistics.Win;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Mesa;
using Host;
using MesaUtilities;
using ToolboxLibrary;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTabbedMdi;

namespace WelnoDex
{	
	public class Shell : System.Windows.Forms.Form
	{
		#region Private Members

        /// <summary>
        /// Small images for the toolbar tools. The Appearance.Image numbers set in
        /// InitializeComponent are indexes into this list.
        /// </summary>
        private System.Windows.Forms.ImageList mainToolBarImages;
        private Mesa.MRUFormPosition mruFormPosition;
        private System.Windows.Forms.Splitter splitter1;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager ultraToolbarsManager1;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _Shell_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _Shell_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _Shell_Toolbars_Dock_Area_Top;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _Shell_Toolbars_Dock_Area_Bottom;
        /// <summary>
        /// Every tab's Form is cast directly to DesignerTabPage throughout this class, so any other
        /// kind of MDI child would raise an InvalidCastException.
        /// </summary>
        private Infragistics.Win.UltraWinTabbedMdi.UltraTabbedMdiManager ultraTabbedMdiManager1;
        private ToolboxLibrary.ToolboxFields _toolbox;
        /// <summary>
        /// The toolbox is built once, with the SurfaceManager of the instance made in
        /// CustomInitialize. FileOpen later replaces this field and attaches the property grid and
        /// toolbox to the new instance.
        /// </summary>
        private PlugInDesigner _plugInDesigner;
        private Mesa.MesaApiUi _mesaApiUi;
        private System.Windows.Forms.PropertyGrid _propertyGrid;
        private Infragistics.Win.Misc.UltraLabel labelProperties;
        private System.Windows.Forms.Splitter splitter2;
        /// <summary>
        /// True only while CloseAllTabs is closing its collected tabs. It makes OnTabClosing return
        /// before any prompt or root-page handling.
        /// </summary>
        private bool _bOnClosingAllTabs = false;
        /// <summary>
        /// Set by FileSave, FileSaveAll, FileReset, OnTabClosing and SaveChanges, and never cleared
        /// in this class.
        /// </summary>
        private bool _bTouched = false;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.ComponentModel.IContainer components;
        private Infragistics.Win.UltraWinStatusBar.UltraStatusBar ultraStatusBar;
        /// <summary>
        /// Filled by SetObjectType or by the open dialog in Shell_Load. Null when Shell_Load runs
        /// means the user must still pick a form.
        /// </summary>
        private PlugInOpenListItem _initialObjectType = null;
        #endregion

        #region Public Members

        /// <summary>
        /// True once any save or reset has run in this shell.
        /// </summary>
        public bool Touched => _bTouched;

        /// <summary>
        /// CustomInitialize must run after InitializeComponent, because it parents the toolbox into
        /// splitContainer1 and uses _propertyGrid, both created there.
        /// </summary>
        public Shell(Mesa.MesaApiUi mesaApiUi)
        {
            this.mruFormPosition = new MRUFormPosition(this, "FormDesignerShell");
            _mesaApiUi = mesaApiUi;
            // Singleton is reached through the type, so the value is shared. The last Shell
            // constructed decides which MesaApi PlugInPool holds.
            PlugInPool.Singleton.MesaApi = mesaApiUi;
            InitializeComponent();
            CustomInitialize(mesaApiUi);
        }

        /// <summary>
        /// The full setup from the base constructor runs first. If SetObjectType rejects the id,
        /// this behaves exactly like the one-argument constructor.
        /// </summary>
        public Shell(Mesa.MesaApiUi mesaApiUi, int objectType) : this(mesaApiUi)
        {
            SetObjectType(objectType);
        }

        /// <summary>
        /// Only records the form to open. Shell_Load opens it. If objectType is not positive,
        /// cannot be designed, has no plugin info, or its class is not found in the MesaUI
        /// assembly, nothing is set and Shell_Load shows the open dialog instead.
        /// </summary>
        private void SetObjectType(int objectType)
        {
            // A null API, zero or negative id, or a type CanDesign refuses all fall through with
            // _initialObjectType still null. The cast to Mesa.MesaApi throws if the object is only
            // a MesaApiUi.
            if (_mesaApiUi != null && objectType > 0 && OpenDialog.CanDesign(objectType))
            {
                MesaUtilities.PluginInfo info = ((Mesa.MesaApi) _mesaApiUi).Schema.GetPluginInfoById(objectType);
                if (info != null)
                {
					// Type.GetType with this one-argument form returns null, rather than throwing,
					// when the name cannot be resolved. The null check below depends on that.
					System.Type type = System.Type.GetType(info.ClassName + ", Torlaro");
					if (type != null)
					{
						// The item carries the display name, the resolved class and the numeric
						// id. FileOpen later passes that id to CheckCustomPlugInLock.
						_initialObjectType = new PlugInOpenListItem(info.SingularName, type, objectType);
					}
                }
            }
        }

        #endregion

        #region Custom Initialize
        
        /// <summary>
        /// The toolbox has no DesignerHost until a form is opened. Open sets the DesignerHost.
        /// </summary>
        private void CustomInitialize(Mesa.MesaApiUi mesaApiUi)
        {
            // This first designer exists so the toolbox can be built with its SurfaceManager.
            // FileOpen replaces it before any form is shown.
            _plugInDesigner = new PlugInDesigner(this, mesaApiUi, new CustomPlugInList(mesaApiUi));
            _toolbox = new ToolboxLibrary.ToolboxFields(_plugInDesigner.SurfaceManager, mesaApiUi);
            _toolbox.DesignerHost = null;
            _toolbox.Dock = System.Windows.Forms.DockStyle.Fill;
            _toolbox.FilePath = null;
            _toolbox.Name = "Toolbox";
            _toolbox.SelectedCategory = null;
            _toolbox.TabIndex = 0;
            // splitContainer1 is split horizontally with the label and property grid in Panel1, so
            // the toolbox fills the lower pane.
            _toolbox.Parent = splitContainer1.Panel2;
            _plugInDesigner.PropertyGrid = _propertyGrid;
            _plugInDesigner.Toolbox = _toolbox;
            // TabActivated and TabClosing use _plugInDesigner, which exists only from this point.
            // That is why they are wired here and not in InitializeComponent.
            ultraTabbedMdiManager1.TabActivated += new MdiTabEventHandler(OnMdiTabActivated);
            ultraTabbedMdiManager1.InitializeTab += new MdiTabEventHandler(OnInitializeTab);
            ultraTabbedMdiManager1.TabClosing += new CancelableMdiTabEventHandler(OnTabClosing);
        }

        /// <summary>
        /// Casts the active surface. Callers need an open form, since there is no active surface
        /// otherwise.
        /// </summary>
        private Host.HostSurface hostSurface
        {
            get { return (Host.HostSurface) _plugInDesigner.SurfaceManager.ActiveDesignSurface; }
        }

        #endregion

        #region File Menu Implementation
        /// <summary>
        /// Clears IsClosing on every open page. GetTabPage can then find those pages again, and
        /// OnTabClosing prompts for them again.
        /// </summary>
        private void ResetClosingFlags()
        {
            foreach (MdiTabGroup group in ultraTabbedMdiManager1.TabGroups)
            {
                foreach (MdiTab mdiTab in group.Tabs)
                {
                    ((DesignerTabPage)mdiTab.Form).IsClosing = false;
                }
            }
        }
        
        /// <summary>
        /// If the user cancels the save prompt, the window stays open and every page's IsClosing
        /// flag is cleared, so closing a single tab later prompts again instead of being skipped by
        /// OnTabClosing.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (CloseAllTabs() == DialogResult.Cancel)
            {
                ResetClosingFlags();
                e.Cancel = true;
            }
            // Runs even when the close was cancelled, so handlers of Closing still see e.Cancel
            // set to true.
            base.OnClosing(e);
        }

        /// <summary>
        /// Returns false when the user declines at the lock warning or the save fails. The
        /// ToolClick handler ignores the result.
        /// </summary>
        private bool FileSave()
        {
            // RootPlugIn is passed as the object type for the lock check.
            if (!CheckCustomPlugInLock(_plugInDesigner.RootPlugIn))
                return false;

            // Only the first selected tab is saved. Returns true when no tab is selected.
            foreach (MdiTabGroup group in ultraTabbedMdiManager1.TabGroups)
            {
                foreach (MdiTab mdiTab in group.Tabs)
                {
                    if (mdiTab.IsSelected)
                    {
                        DesignerTabPage dtp = (DesignerTabPage) mdiTab.Form;
                        if (_plugInDesigner.Save(dtp.HostControl) == false)
                        {
                            return false;
                        }
                        // Here the flag is set only after a successful save. FileSaveAll sets it
                        // even when a save fails.
                        _bTouched = true;
                        return true;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// bSave starts true, so with no dirty tabs the method returns true after the lock check.
        /// </summary>
        private bool FileSaveAll()
        {
            bool bSave = true;
            if (!CheckCustomPlugInLock(_plugInDesigner.RootPlugIn))
                return false;

            // Keeps saving the other dirty tabs after one fails. Returns false if any save failed.
            foreach (MdiTabGroup group in ultraTabbedMdiManager1.TabGroups)
            {
                foreach (MdiTab mdiTab in group.Tabs)
                {
                    DesignerTabPage dtp = (DesignerTabPage) mdiTab.Form;
                    if (dtp.Dirty)
                    {
                        if (_plugInDesigner.Save(dtp.HostControl) == false)
                        {
                            bSave = false;
                        }
                        // Set whether or not this tab's save succeeded.
                        _bTouched = true;
                    }
                }
            }
            return bSave;
        }

        /// <summary>
        /// Resets only the active tab, after the user confirms. Listeners are then told that the
        /// sub-form changed.
        /// </summary>
        private void FileReset()
        {
            // ActiveTab is null when no tab is open, and the method then does nothing.
            MdiTab tab = ultraTabbedMdiManager1.ActiveTab;
            if (tab == null)
                return;
            DesignerTabPage dtp = (DesignerTabPage) tab.Form;
            if (dtp == null)
                return;
            if (MesaUtils.ShowMsgBoxQuestionYesNo("This will remove any customizations made to this form.\n\nAre you sure you want to continue?") == DialogResult.Yes)
            {
                dtp.Reset();
                _bTouched = true;
                // The page's surface and PlugInName are passed so listeners can tell which
                // sub-form was reset.
                _plugInDesigner.SurfaceManager.FirePlugInChanged(dtp.HostControl.HostSurface, dtp.PlugInName);
            }
        }

        /// <summary>
        /// File | Exit
        /// </summary>
        private void FileExit()
        {
            // CloseAllTabs saves or discards and closes every tab first. Close then raises
            // OnClosing, which calls CloseAllTabs again; with no tabs left, SaveChanges finds
            // nothing dirty and returns OK, so the user is asked only once.
            if (CloseAllTabs() == DialogResult.Cancel)
            {
                return;
            }
            this.Close();
        }

        #endregion

        #region Edit Menu Implementation

        /// <summary>
        /// Runs a standard designer command on the active surface. Errors thrown by the command are
        /// shown as a message rather than propagated.
        /// </summary>
        private void ExecuteCommand(CommandID command)
        {
            // If the surface has no IMenuCommandService, commandSvc is null. The call below then
            // throws inside the try and is reported like any other error.
            IMenuCommandService commandSvc = hostSurface.GetService(typeof (IMenuCommandService)) as IMenuCommandService;
            try
            {
                commandSvc.GlobalInvoke(command);
            }
            catch (Exception ex)
            {
                MesaUtilities.MesaUtils.ShowErrMsg(ex.Message);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// On startup, uses the form chosen in the constructor, or asks for one, then opens it,
        /// restores the property sort and initialises the toolbox.
        /// </summary>
        private void Shell_Load(object sender, System.EventArgs e)
        {
            // If the user cancels the dialog, or the open is refused at the save prompt or the
            // lock warning, the shell closes.
            if(_initialObjectType == null)
            {
                // Shown only when the constructor did not supply a designable form.
                OpenDialog dialog = new OpenDialog(_mesaApiUi);
                if (DialogResult.OK == dialog.ShowDialog())
                {
                    _initialObjectType = dialog.GetSelItem();
                }
            }
            if (_initialObjectType != null)
            {
            	if (FileOpen(_initialObjectType) == false)
            	{
            		Close();
            	}
            }
            else
            {
            	Close();
            }
			   
			// Restores the sort order that Shell_FormClosing saved the last time the shell closed.
			if (_mesaApiUi != null)
			{
				string strPropertySort = string.Empty;
				if (_mesaApiUi.RegistryGetKeyValue("FormDesigner", "PropertySort", ref strPropertySort))
				{
					// The value is written by Shell_FormClosing as the integer of the enum.
					// int.Parse throws if the stored text is not a number.
					_propertyGrid.PropertySort = (PropertySort) int.Parse(strPropertySort);
				}
			}
            _toolbox.InitializeToolbox();
        }

        /// <summary>
        /// Opens the root form into a new page. The page order is fixed: assign the container,
        /// open, take the toolbox host from the new host control, then flag and lock the page.
        /// </summary>
        public void Open(PlugInOpenListItem listItem)
        {
            DesignerTabPage dtp = new DesignerTabPage(this, _mesaApiUi, listItem.ObjectType, "");

            // The container is assigned before Open so the designer opens into this new page.
            _plugInDesigner.DesignContainer = dtp;

            _plugInDesigner.Open(listItem);
            // CurrentHostControl is the one _plugInDesigner.Open has just created. Reading it
            // before Open would give the toolbox the wrong host, or none.
            _toolbox.DesignerHost = _plugInDesigner.CurrentHostControl.DesignerHost;
            _toolbox.UpdateToolboxFields();

            dtp.Text = listItem.Description;

            // The root page is flagged so that closing it closes every sub-form tab as well.
            dtp.RootPlugIn = true;
            dtp.Lock(true);
        }

        /// <summary>
        /// Sub-form pages are not flagged RootPlugIn and not locked, and the toolbox is not updated
        /// here. The page is returned so DesignPlugIn can attach the component.
        /// </summary>
        public DesignerTabPage Open(WinViewBase plugIn)
        {
            DesignerTabPage dtp = new DesignerTabPage(this, _mesaApiUi, plugIn.DesignedForObjectType,  "");
            _plugInDesigner.DesignContainer = dtp;
            _plugInDesigner.Open(plugIn);
            dtp.Text = _plugInDesigner.DesignerName;
            return dtp;
        }

        /// <summary>
        /// Activates the first tab whose PlugInName matches, which raises TabActivated and so
        /// switches the current surface. Returns false when nothing matches.
        /// </summary>
        private bool SelectTabPage(string plugInName)
        {
            foreach (MdiTabGroup group in ultraTabbedMdiManager1.TabGroups)
            {
                foreach (MdiTab mdiTab in group.Tabs)
                {
                    string key = mdiTab.Key;
                    DesignerTabPage dtp = (DesignerTabPage) mdiTab.Form;
                    // String == compares by value, ordinal and case-sensitive.
                    if (dtp.PlugInName == plugInName)
                    {
                        mdiTab.Activate();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Pages being closed are ignored, so in-memory XML and DesignPlugIn never reuse a page on
        /// its way out. SelectTabPage and CloseTabPage do not apply this filter.
        /// </summary>
        private DesignerTabPage GetTabPage(string plugInName)
        {
            foreach (MdiTabGroup group in ultraTabbedMdiManager1.TabGroups)
            {
                foreach (MdiTab mdiTab in group.Tabs)
                {
                    string key = mdiTab.Key;
                    DesignerTabPage dtp = (DesignerTabPage) mdiTab.Form;
                    if (dtp.PlugInName == plugInName && dtp.IsClosing == false)
                    {
                        return dtp;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false with empty xml when no page for the name is open, so callers can use the
        /// unsaved design of an open page.
        /// </summary>
        public bool GetInMemoryPlugInXml(string plugInName, out string xml)
        {
            // Assigned first so the out value is empty on the false path.
            xml = string.Empty;

            DesignerTabPage dtp = GetTabPage(plugInName);

            if (dtp == null)
                return false;

            xml = dtp.GetPlugInXml();

            return true;
        }

        /// <summary>
        /// An already-open page for this sub-form is activated rather than opened twice.
        /// </summary>
        public void DesignPlugIn(PlugInBase plugIn)
        {
            // Lookup uses the component's DesignerName, which is the same value copied onto the
            // new view below.
            DesignerTabPage dtp = GetTabPage(plugIn.DesignerName);
            if (dtp != null)
            {
                SelectTabPage(plugIn.DesignerName);
            }
            else
            {
                // The view is created through its parameterless constructor. DesignerName is
                // copied so that GetTabPage can find this page later.
                WinViewBase plugInView = (WinViewBase) Activator.CreateInstance(plugIn.GetPlugInType());
                plugInView.Name = plugIn.Name;
                plugInView.DesignerName = plugIn.DesignerName;
                dtp = Open(plugInView);
                if (dtp != null)
                {
                    // The page keeps the PlugInBase component it designs. LockSize also runs again
                    // on every activation in OnMdiTabActivated.
                    dtp.PlugIn = plugIn;
                    dtp.LockSize();
                }
            }
        }

        /// <summary>
        /// Forwards to whichever PlugInDesigner is current, passing the shared toolbox.
        /// </summary>
        public void AddControlLabel(Control control)
        {
            _plugInDesigner.AddControlLabel(control, _toolbox);
        }

        /// <summary>
        /// Both lookups below go to the current _plugInDesigner, which FileOpen replaces on each
        /// open.
        /// </summary>
        public string GetItemType(int objectType, int itemType)
        {
            return _plugInDesigner.GetItemType(objectType, itemType);
        }

        public string GetItemName(int objectType, int itemType)
        {
            return _plugInDesigner.GetItemName(objectType, itemType);
        }
        #endregion

        #region MDI Events/Helpers

        private void OnInitializeTab(object sender, MdiTabEventArgs e)
        {
            // Runs for each new tab, giving it a FloralWhite background.
            e.Tab.Settings.TabAppearance.BackColor = Color.FloralWhite;
        }

        /// <summary>
        /// Yes/No/Cancel prompt shared by OnTabClosing and SaveChanges.
        /// </summary>
        private DialogResult ConfirmSaveChanges()
        {
            return MesaUtilities.MesaUtils.ShowMsgBoxQuestionYesNoCancel("Do you want to save the changes you made to the form?");
        }
        
        /// <summary>
        /// Handles a tab being closed by the user or by CloseTabPage, deciding whether to prompt,
        /// save, cancel or hand off to CloseAllTabs.
        /// </summary>
        private void OnTabClosing(object sender, CancelableMdiTabEventArgs e)
        {
            // CloseAllTabs sets this flag while it closes each tab itself. It has already asked
            // about saving, so the per-tab prompt below is skipped to avoid asking once per tab.
            if (_bOnClosingAllTabs)
                return;

            // A page with IsClosing set closes without a prompt. ResetClosingFlags is what clears
            // that flag.
            DesignerTabPage dtp = (DesignerTabPage) e.Tab.Form;

            if (dtp.IsClosing)
                return;

            // Closing the root form's tab closes every tab through CloseAllTabs, which asks once
            // and closes them, root included. This event is always cancelled, either because
            // CloseAllTabs already closed the tab or because the user chose Cancel.
            if (dtp.RootPlugIn)
            {
                CloseAllTabs();
                e.Cancel = true;
            }
            else if (dtp.Dirty)
            {
                // For a non-root dirty page, No lets the tab close and drops its changes. Yes must
                // pass both the lock check and the save, or the close is cancelled.
                DialogResult res = ConfirmSaveChanges();
                if (res == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
                else if (res == DialogResult.Yes)
                {
                    if (!CheckCustomPlugInLock(_plugInDesigner.RootPlugIn) || _plugInDesigner.Save(dtp.HostControl) == false)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        _bTouched = true;
                    }
                }
                // Runs for every dirty non-root page, whatever the answer, Cancel included.
                _plugInDesigner.FirePlugInChanged(dtp.HostControl);
            }
        }

        /// <summary>
        /// Makes the shown tab's host control and design surface current, so menu commands, the
        /// toolbox and the property grid act on that tab.
        /// </summary>
        private void OnMdiTabActivated(object sender, MdiTabEventArgs e)
        {
            // The sender is the tabbed MDI manager, and its ActiveTab is the tab just shown.
            UltraTabbedMdiManager mgr = sender as UltraTabbedMdiManager;

            DesignerTabPage dtp = (DesignerTabPage) mgr.ActiveTab.Form;

            if (dtp == null)
                return;

            // A page without a host control leaves the previous surface current.
            if (dtp.HostControl != null)
            {
                _plugInDesigner.CurrentHostControl = dtp.HostControl;
                dtp.LockSize();
                dtp.InMemoryCustomize();
                // Setting ActiveDesignSurface makes the hostSurface property, and so
                // ExecuteCommand and SetTabOrder, act on this tab.
                _plugInDesigner.SurfaceManager.ActiveDesignSurface = (DesignSurface) dtp.HostControl.HostSurface;
            }
        }

        /// <summary>
        /// Asks once, on the first dirty tab found. Yes saves every dirty tab without asking again.
        /// No and Cancel return at once and nothing is saved. Returns OK when no tab is dirty. Save
        /// results are not checked here.
        /// </summary>
        private DialogResult SaveChanges(bool bConfirm)
        {
            // bSave records that the user has already answered Yes. For example, with dirty tabs
            // A, B and C, the prompt appears at A; Yes saves A, B and C, while No returns before A
            // is saved.
            bool bSave = false;
            foreach (MdiTabGroup group in ultraTabbedMdiManager1.TabGroups)
            {
                foreach (MdiTab mdiTab in group.Tabs)
                {
                    DesignerTabPage dtp = (DesignerTabPage) mdiTab.Form;
                    if (dtp.Dirty)
                    {
                        // With bConfirm false every dirty tab would be saved without a prompt.
                        // Every call in this class passes true.
                        if (bConfirm && !bSave)
                        {
                            DialogResult res = ConfirmSaveChanges();
                            if (res == DialogResult.Cancel || res == DialogResult.No)
                                return res;
                            bSave = true;
                        }
                        // The result of Save is discarded, so a failed save still returns OK and
                        // the tabs are then closed.
                        _plugInDesigner.Save(dtp.HostControl);
                        _bTouched = true;
                    }
                }
            }
            return DialogResult.OK;
        }

        private DialogResult CloseAllTabs()
        {
            // Only Cancel stops the close. No closes all tabs and discards their changes.
            if (SaveChanges(true) == DialogResult.Cancel)
                return DialogResult.Cancel;

            UltraTabbedMdiManager mdiMgr = this.ultraTabbedMdiManager1;

            // Tabs are collected first because closing a tab removes it from group.Tabs, which
            // would break the enumeration below.
            ArrayList closingTabs = new ArrayList();
            foreach (MdiTabGroup group in mdiMgr.TabGroups)
            {
                foreach (MdiTab mdiTab in group.Tabs)
                {
                    DesignerTabPage dtp = (DesignerTabPage) mdiTab.Form;

                    closingTabs.Add(mdiTab);
                }
            }

            _bOnClosingAllTabs = true;
            try
            {
                foreach (MdiTab mdiTab in closingTabs)
                {
                    // Each Close raises TabClosing, which returns at once because of the flag.
                    // Without it, closing the root tab would call CloseAllTabs again and cancel
                    // its own close.
                    mdiTab.Close();
                }
            }
            finally
            {
                // Cleared in finally so a failing Close cannot leave every later tab close
                // skipping its save prompt.
                _bOnClosingAllTabs = false;
            }

            return DialogResult.OK;
        }

        /// <summary>
        /// Closes the first tab with a matching PlugInName, even one already marked IsClosing.
        /// OnTabClosing still runs normally, so a dirty sub-form is prompted for. Returns false
        /// when no tab matches.
        /// </summary>
        private bool CloseTabPage(string plugInName)
        {
            foreach (MdiTabGroup group in ultraTabbedMdiManager1.TabGroups)
            {
                foreach (MdiTab mdiTab in group.Tabs)
                {
                    string key = mdiTab.Key;
                    DesignerTabPage dtp = (DesignerTabPage) mdiTab.Form;
                    if (dtp.PlugInName == plugInName)
                    {
                        mdiTab.Close();
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Refreshes the shared toolbox against its current designer host.
        /// </summary>
        public void UpdateToolboxFields()
        {
            _toolbox.UpdateToolboxFields();
        }

        /// <summary>
        /// Deleting a sub-form component from the surface also closes its designer tab.
        /// </summary>
        public void OnDeleteComponents(DesignSurface sender)
        {
            try
            {
                // The components still selected on the surface are taken to be the ones being
                // deleted.
                ISelectionService selSvc = sender.GetService(typeof (ISelectionService)) as ISelectionService;
                ICollection col = selSvc.GetSelectedComponents();
                foreach (IComponent comp in col)
                {
                    // Only sub-form components have their own tabs. These are closed by
                    // DesignerName, which is the name their pages carry.
                    if (comp is PlugInBase)
                    {
                        CloseTabPage(((PlugInBase) comp).DesignerName);
                    }
                }
            }
            catch (System.Exception ex)
            {
                MesaUtilities.MesaUtils.ShowErrMsg(ex.Message);
            }
        }

        /// <summary>
        /// Menu-driven open. If the dialog is cancelled or nothing is chosen, the current tabs stay
        /// open. The result of FileOpen(sel) is ignored, unlike in Shell_Load.
        /// </summary>
        private void FileOpen()
        {
            OpenDialog dialog = new OpenDialog(_mesaApiUi);
            if (DialogResult.OK == dialog.ShowDialog())
            {
                PlugInOpenListItem sel = dialog.GetSelItem();
                if (sel != null)
                {
                    FileOpen(sel);
                }
            }
        }

        /// <summary>
        /// Returns true when the selected custom plug-in for this object type is unlocked, locked
        /// by the logged-in user, or the user answers Yes to the warning. A No answer returns
        /// false.
        /// </summary>
        private bool CheckCustomPlugInLock(int objectType)
        {
            CustomPlugInList customPlugIns = new CustomPlugInList(_mesaApiUi);
            // Maps the object type to the id of its selected custom plug-in. That id is what the
            // lock query is made against.
            int iPlugInId = customPlugIns.GetSelected(objectType);
            System.Guid lockedByGuid;
            DateTime lockedOn;
            _mesaApiUi.IsCustomPlugInLocked(iPlugInId, out lockedByGuid, out lockedOn);
            // An empty Guid means no lock. A lock held by the logged-in user is ignored. Only
            // another user's lock asks the user whether to go on.
            if (lockedByGuid != System.Guid.Empty && !_mesaApiUi.IsLoggedInUser(lockedByGuid))
            {
                //ask if sure to open
                string strObjectName = _mesaApiUi.Schema.ObjectNameGet(objectType, true);
                // If no user is found for the Guid, the message shows an empty name.
                NameGuidType userName = _mesaApiUi.GetUserNameType(lockedByGuid);
                string strUserName = string.Empty;
                if (userName != null)
                    strUserName = userName.Name;

                // lockedOn is converted with ToLocalTime, so it is taken to be UTC.
                string strMsg = string.Format("The {0} form is currently open by user: {1}, since {2}.\n\nAny changes saved may override someone else's work.\n\nDo you want to continue?", strObjectName, strUserName, lockedOn.ToLocalTime());
                if (DialogResult.No == MesaUtilities.MesaUtils.ShowMsgBoxQuestionYesNo(strMsg))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// All tabs are closed first, which may prompt to save. The lock is checked only after
        /// that. A fresh PlugInDesigner is built for each open so that no surfaces from the
        /// previous form carry over. The property grid and toolbox are attached to it again.
        /// </summary>
        private bool FileOpen(PlugInOpenListItem sel)
        {
            // The tabs are closed before the lock check. If the user then answers No, the old form
            // is already gone and false is returned; Shell_Load then closes the shell.
            if (DialogResult.Cancel == CloseAllTabs())
                return false;

            if (!CheckCustomPlugInLock(sel.ObjectType))
                return false;

            // Built before Open(sel), which assigns DesignContainer on this new instance.
            _plugInDesigner = new PlugInDesigner(this, _mesaApiUi, new CustomPlugInList(_mesaApiUi));
            _plugInDesigner.PropertyGrid = _propertyGrid;
            _plugInDesigner.Toolbox = _toolbox;
            Open(sel);
            return true;
        }

		/// <summary>
		/// Keys must match the tool keys set in InitializeComponent. Keys with no case, such as
		/// mnuOnlineHelp, do nothing.
		/// </summary>
		private void ultraToolbarsManager1_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
		{
            // Menu items and toolbar buttons for the same action share a key, so both arrive at
            // the same case.
            string strCommand = e.Tool.Key;
            switch (strCommand)
            {
                case "mnuOpen":
                    FileOpen();
                    break;
                case "mnuSave":
                    FileSave();
                    break;
                case "mnuSaveAll":
                    FileSaveAll();
                    break;
                case "mnuReset":
                    FileReset();
                    break;
                case "mnuExit":
                    FileExit();
                    break;
                case "mnuAlignLefts":
                    // StandardCommands ids are handled by the active surface's IMenuCommandService
                    // through ExecuteCommand.
                    ExecuteCommand(StandardCommands.AlignLeft);
                    break;
                case "mnuAlignRights":
                    ExecuteCommand(StandardCommands.AlignRight);
                    break;
                case "mnuAlignTops":
                    ExecuteCommand(StandardCommands.AlignTop);
                    break;
                case "mnuAlignBottoms":
                    ExecuteCommand(StandardCommands.AlignBottom);
                    break;
                case "mnuSameWidth":
                    ExecuteCommand(StandardCommands.SizeToControlWidth);
                    break;
                case "mnuSameHeight":
                    ExecuteCommand(StandardCommands.SizeToControlHeight);
                    break;
                case "mnuSameBoth":
                    ExecuteCommand(StandardCommands.SizeToControl);
                    break;
                case "mnuUndo":
                    ExecuteCommand(StandardCommands.Undo);
                    break;
                case "mnuRedo":
                    ExecuteCommand(StandardCommands.Redo);
                    break;
                case "mnuTabOrder":
                    ExecuteCommand(StandardCommands.TabOrder);
                    break;
                case "mnuBringToFront":
                    ExecuteCommand(StandardCommands.BringToFront);
                    break;
                case "mnuSendToBack":
                    ExecuteCommand(StandardCommands.SendToBack);
                    break;
                case "mnuLeftToRight":
                    // AcrossFirst orders tab stops row by row; DownFirst orders them column by
                    // column.
                    SetTabOrder(TabOrderManager.TabScheme.AcrossFirst);
                    break;
                case "mnuTopToBottom":
                    SetTabOrder(TabOrderManager.TabScheme.DownFirst);
                    break;
                case "mnuAbout":
                    // The about dialog is modal to this shell and disposed when the using block
                    // ends.
                    using (AboutForm dlg = new AboutForm())
                    {
                        dlg.ShowDialog(this);
                    }
                    break;                              
            }
		}

		/// <summary>
		/// Saves the property grid sort order as an integer, for Shell_Load to restore it next
		/// time.
		/// </summary>
		private void Shell_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if (_mesaApiUi != null)
			{
				// Stored as the enum's integer text. For example, PropertySort.Alphabetical is 1
				// and is written as "1", which Shell_Load reads back with int.Parse.
				string strPropertySort = ((int) _propertyGrid.PropertySort).ToString();
				_mesaApiUi.RegistrySetKeyValue("FormDesigner", "PropertySort", strPropertySort);

			}
		}

        /// <summary>
        /// The page is marked dirty here so the new tab order is prompted for and saved like other
        /// edits.
        /// </summary>
        private void SetTabOrder(TabOrderManager.TabScheme tabOrderScheme)
        {
            // Reorders tab stops for every component in the active surface's container, so an open
            // form is required.
            TabOrderManager tom = new TabOrderManager(this.hostSurface.ComponentContainer.Components);
            tom.SetTabOrder(tabOrderScheme);
            // ActiveMdiChild is null, or not a DesignerTabPage, when no designer page is active,
            // and the dirty flag is then skipped.
            DesignerTabPage dtp = ActiveMdiChild as DesignerTabPage;
            if (dtp != null)
            {
                dtp.Dirty = true;
            }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are disposed only on an explicit Dispose call, when disposing is
			// true.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region WinForms Designer Generated Code
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Shell));
			Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar15 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("MainMenu");
			Infragistics.Win.UltraWinToolbars.PopupMenuTool mnuScreen = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("mnuScreen");
			Infragistics.Win.UltraWinToolbars.PopupMenuTool mnuEdit = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("mnuEdit");
			Infragistics.Win.UltraWinToolbars.PopupMenuTool Help = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("Help");
			Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar21 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("AlignToolbar");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuAlignLefts = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuAlignLefts");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuAlignRights = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuAlignRights");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuAlignTops = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuAlignTops");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuAlignBottoms = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuAlignBottoms");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuSameWidth = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuSameWidth");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuSameHeight = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuSameHeight");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuSameBoth = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuSameBoth");
			Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar22 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("FileToolbar");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuOpen1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuOpen");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuSave1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuSave");
			Infragistics.Win.UltraWinToolbars.PopupMenuTool mnuScreen11 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("mnuScreen");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuOpen11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuOpen");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuSave11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuSave");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuReset1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuReset");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuExit1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuExit");
			Infragistics.Win.UltraWinToolbars.PopupMenuTool mnuEdit1 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("mnuEdit");
			Infragistics.Win.UltraWinToolbars.PopupMenuTool mnuAlign1 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("Align");
			Infragistics.Win.UltraWinToolbars.PopupMenuTool mnuMakeSameSize11 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("Make Same Size");
			Infragistics.Win.UltraWinToolbars.PopupMenuTool mnuOrder1 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("Order");
			Infragistics.Win.UltraWinToolbars.PopupMenuTool mnuTab_Order1 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("Tab Order");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuUndo11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuUndo");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuRedo11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuRedo");
			Infragistics.Win.UltraWinToolbars.PopupMenuTool View = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("&View");
			Infragistics.Win.UltraWinToolbars.PopupMenuTool Help2 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("Help");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuAbout11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuAbout");
			Infragistics.Win.UltraWinToolbars.PopupMenuTool Align = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("Align");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuAlignLefts1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuAlignLefts");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuAlignRights1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuAlignRights");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuAlignTops1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuAlignTops");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuAlignBottoms1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuAlignBottoms");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuExit11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuExit");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuReset11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuReset");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuSave111 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuSave");
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.PopupMenuTool mnuMakeSameSize1 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("Make Same Size");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuSameWidth1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuSameWidth");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuSameHeight1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuSameHeight");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuSameBoth1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuSameBoth");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuSameWidth11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuSameWidth");
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuSameHeight11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuSameHeight");
			Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuSameBoth11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuSameBoth");
			Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuAlignLefts11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuAlignLefts");
			Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuAlignRights11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuAlignRights");
			Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuAlignTops11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuAlignTops");
			Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuAlignBottoms11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuAlignBottoms");
			Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuAbout1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuAbout");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuUndo0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuUndo");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuRedo0 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuRedo");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuTabOrder = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuTabOrder");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuOnlineHelp = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuOnlineHelp");
			Infragistics.Win.UltraWinToolbars.ListTool Forms = new Infragistics.Win.UltraWinToolbars.ListTool("Forms");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuOpenCompany = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuOpenCompany");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuOpenContact = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuOpenContact");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuOpenLead = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuOpenLead");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuOpenOpportunity = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuOpenOpportunity");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuOpenAsset = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuOpenAsset");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuOpenCases = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuOpenCases");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuOpenContracts = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuOpenContracts");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuOpen10 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuOpen");
			Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuSaveAll11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuSaveAll");
			Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ButtonTool1");
			Infragistics.Win.UltraWinToolbars.PopupMenuTool Order1 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("Order");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuBringToFront1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuBringToFront");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuSendToBack1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuSendToBack");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuBringToFront11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuBringToFront");
			Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuSendToBack11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuSendToBack");
			Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.PopupMenuTool mnuTab_Order11 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("Tab Order");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuTabOrder1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuTabOrder");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuLeftToRight1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuLeftToRight");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuTopToBottom1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuTopToBottom");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuTopToBottom11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuTopToBottom");
			Infragistics.Win.UltraWinToolbars.ButtonTool mnuLeftToRight11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuLeftToRight");
			Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
			this.mainToolBarImages = new System.Windows.Forms.ImageList(this.components);
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.ultraToolbarsManager1 = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
			this._Shell_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._Shell_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._Shell_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._Shell_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this.ultraTabbedMdiManager1 = new Infragistics.Win.UltraWinTabbedMdi.UltraTabbedMdiManager(this.components);
			this._propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.labelProperties = new Infragistics.Win.Misc.UltraLabel();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.ultraStatusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
			((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraTabbedMdiManager1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainToolBarImages
			// 
			this.mainToolBarImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mainToolBarImages.ImageStream")));
			this.mainToolBarImages.TransparentColor = System.Drawing.Color.Magenta;
			this.mainToolBarImages.Images.SetKeyName(0, "");
			this.mainToolBarImages.Images.SetKeyName(1, "");
			this.mainToolBarImages.Images.SetKeyName(2, "");
			this.mainToolBarImages.Images.SetKeyName(3, "");
			this.mainToolBarImages.Images.SetKeyName(4, "");
			this.mainToolBarImages.Images.SetKeyName(5, "");
			this.mainToolBarImages.Images.SetKeyName(6, "");
			this.mainToolBarImages.Images.SetKeyName(7, "");
			this.mainToolBarImages.Images.SetKeyName(8, "");
			this.mainToolBarImages.Images.SetKeyName(9, "");
			this.mainToolBarImages.Images.SetKeyName(10, "SaveAll.bmp");
			this.mainToolBarImages.Images.SetKeyName(11, "BringToFrontButn.gif");
			this.mainToolBarImages.Images.SetKeyName(12, "SendToBackButn.gif");
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(0, 50);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 542);
			this.splitter1.TabIndex = 3;
			this.splitter1.TabStop = false;
			// 
			// ultraToolbarsManager1
			// 
			this.ultraToolbarsManager1.DesignerFlags = 1;
			this.ultraToolbarsManager1.DockWithinContainer = this;
			this.ultraToolbarsManager1.DockWithinContainerBaseType = typeof(System.Windows.Forms.Form);
			this.ultraToolbarsManager1.ImageListSmall = this.mainToolBarImages;
			this.ultraToolbarsManager1.ShowFullMenusDelay = 500;
			this.ultraToolbarsManager1.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.Office2003;
			ultraToolbar15.DockedColumn = 0;
			ultraToolbar15.DockedRow = 0;
			ultraToolbar15.FloatingLocation = new System.Drawing.Point(554, 382);
			ultraToolbar15.FloatingSize = new System.Drawing.Size(211, 21);
			ultraToolbar15.IsMainMenuBar = true;
			ultraToolbar15.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            mnuScreen,
            mnuEdit,
            Help});
			ultraToolbar15.Text = "MainMenu";
			ultraToolbar21.DockedColumn = 1;
			ultraToolbar21.DockedRow = 1;
			ultraToolbar21.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            mnuAlignLefts,
            mnuAlignRights,
            mnuAlignTops,
            mnuAlignBottoms,
            mnuSameWidth,
            mnuSameHeight,
            mnuSameBoth});
			ultraToolbar21.Settings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
			ultraToolbar21.Text = "AlignToolbar";
			ultraToolbar22.DockedColumn = 0;
			ultraToolbar22.DockedRow = 1;
			ultraToolbar22.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            mnuOpen1,
            mnuSave1});
			ultraToolbar22.Settings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
			ultraToolbar22.Text = "FileToolbar";
			this.ultraToolbarsManager1.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            ultraToolbar15,
            ultraToolbar21,
            ultraToolbar22});
			mnuScreen11.SharedProps.Caption = "&File";
			mnuExit1.InstanceProps.IsFirstInGroup = true;
			mnuScreen11.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            mnuOpen11,
            mnuSave11,
            mnuReset1,
            mnuExit1});
			mnuEdit1.SharedProps.Caption = "&Edit";
			mnuEdit1.SharedProps.Category = "Edit";
			mnuAlign1.InstanceProps.IsFirstInGroup = true;
			mnuOrder1.InstanceProps.IsFirstInGroup = true;
			mnuUndo11.InstanceProps.IsFirstInGroup = true;
			mnuEdit1.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            mnuAlign1,
            mnuMakeSameSize11,
            mnuOrder1,
            mnuTab_Order1,
            mnuUndo11,
            mnuRedo11});
			View.SharedProps.Caption = "View";
			View.SharedProps.Category = "View";
			Help2.SharedProps.Caption = "&Help";
			Help2.SharedProps.Category = "Help";
			Help2.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            mnuAbout11});
			Align.SharedProps.Caption = "&Align";
			Align.SharedProps.Category = "Edit";
			Align.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            mnuAlignLefts1,
            mnuAlignRights1,
            mnuAlignTops1,
            mnuAlignBottoms1});
			mnuExit11.SharedProps.Caption = "&Exit          ";
			mnuExit11.SharedProps.Category = "Screen";
			mnuReset11.SharedProps.Caption = "&Reset Design";
			mnuReset11.SharedProps.Category = "Screen";
			appearance1.Image = 2;
			mnuSave111.SharedProps.AppearancesSmall.Appearance = appearance1;
			mnuSave111.SharedProps.Caption = "&Save";
			mnuSave111.SharedProps.Category = "Screen";
			mnuSave111.SharedProps.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			mnuMakeSameSize1.SharedProps.Caption = "&Make Same Size";
			mnuMakeSameSize1.SharedProps.Category = "Edit";
			mnuMakeSameSize1.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            mnuSameWidth1,
            mnuSameHeight1,
            mnuSameBoth1});
			appearance2.Image = 8;
			mnuSameWidth11.SharedProps.AppearancesSmall.Appearance = appearance2;
			mnuSameWidth11.SharedProps.Caption = "&Width";
			mnuSameWidth11.SharedProps.Category = "MakeSameSize";
			appearance3.Image = 7;
			mnuSameHeight11.SharedProps.AppearancesSmall.Appearance = appearance3;
			mnuSameHeight11.SharedProps.Caption = "&Height";
			mnuSameHeight11.SharedProps.Category = "MakeSameSize";
			appearance4.Image = 9;
			mnuSameBoth11.SharedProps.AppearancesSmall.Appearance = appearance4;
			mnuSameBoth11.SharedProps.Caption = "&Both";
			mnuSameBoth11.SharedProps.Category = "MakeSameSize";
			appearance5.Image = 3;
			mnuAlignLefts11.SharedProps.AppearancesSmall.Appearance = appearance5;
			mnuAlignLefts11.SharedProps.Caption = "&Lefts";
			mnuAlignLefts11.SharedProps.Category = "Align";
			appearance6.Image = 4;
			mnuAlignRights11.SharedProps.AppearancesSmall.Appearance = appearance6;
			mnuAlignRights11.SharedProps.Caption = "&Rights";
			mnuAlignRights11.SharedProps.Category = "Align";
			appearance7.Image = 5;
			mnuAlignTops11.SharedProps.AppearancesSmall.Appearance = appearance7;
			mnuAlignTops11.SharedProps.Caption = "&Tops";
			mnuAlignTops11.SharedProps.Category = "Align";
			appearance8.Image = 6;
			mnuAlignBottoms11.SharedProps.AppearancesSmall.Appearance = appearance8;
			mnuAlignBottoms11.SharedProps.Caption = "&Bottoms";
			mnuAlignBottoms11.SharedProps.Category = "Align";
			mnuAbout1.SharedProps.Caption = "&About WelnoDex";
			mnuAbout1.SharedProps.Category = "Help";
			mnuUndo0.SharedProps.Caption = "&Undo";
			mnuUndo0.SharedProps.Category = "Edit";
			mnuUndo0.SharedProps.Shortcut = System.Windows.Forms.Shortcut.CtrlZ;
			mnuRedo0.SharedProps.Caption = "&Redo";
			mnuRedo0.SharedProps.Category = "Edit";
			mnuRedo0.SharedProps.Shortcut = System.Windows.Forms.Shortcut.CtrlY;
			mnuTabOrder.SharedProps.Caption = "Set &Tab Order";
			mnuTabOrder.SharedProps.Category = "Tab Order";
			mnuTabOrder.SharedProps.Shortcut = System.Windows.Forms.Shortcut.CtrlD;
			mnuOnlineHelp.SharedProps.Caption = "&Torlaro Online Help";
			mnuOnlineHelp.SharedProps.Category = "Help";
			mnuOnlineHelp.SharedProps.Enabled = false;
			Forms.SharedProps.Caption = "Forms";
			Forms.SharedProps.Category = "Screen";
			mnuOpenCompany.SharedProps.Caption = "&Company";
			mnuOpenCompany.SharedProps.Category = "Open";
			mnuOpenContact.SharedProps.Caption = "Con&tact";
			mnuOpenContact.SharedProps.Category = "Open";
			mnuOpenLead.SharedProps.Caption = "&Lead";
			mnuOpenLead.SharedProps.Category = "Open";
			mnuOpenOpportunity.SharedProps.Caption = "&Oportunity";
			mnuOpenOpportunity.SharedProps.Category = "Open";
			mnuOpenAsset.SharedProps.Caption = "&Asset";
			mnuOpenAsset.SharedProps.Category = "Open";
			mnuOpenCases.SharedProps.Caption = "Ca&se";
			mnuOpenCases.SharedProps.Category = "Open";
			mnuOpenContracts.SharedProps.Caption = "Co&ntract";
			mnuOpenContracts.SharedProps.Category = "Open";
			appearance9.Image = 1;
			mnuOpen10.SharedProps.AppearancesSmall.Appearance = appearance9;
			mnuOpen10.SharedProps.Caption = "&Open";
			mnuOpen10.SharedProps.Category = "Screen";
			appearance10.Image = 10;
			mnuSaveAll11.SharedProps.AppearancesSmall.Appearance = appearance10;
			mnuSaveAll11.SharedProps.Caption = "Save &All";
			mnuSaveAll11.SharedProps.Category = "Screen";
			mnuSaveAll11.SharedProps.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftS;
			buttonTool1.SharedProps.Caption = "ButtonTool1";
			buttonTool1.SharedProps.Category = "Screen";
			Order1.SharedProps.Caption = "Order";
			Order1.SharedProps.Category = "Edit";
			Order1.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            mnuBringToFront1,
            mnuSendToBack1});
			appearance11.Image = 11;
			mnuBringToFront11.SharedProps.AppearancesSmall.Appearance = appearance11;
			mnuBringToFront11.SharedProps.Caption = "Bring to &Front";
			mnuBringToFront11.SharedProps.Category = "Order";
			mnuBringToFront11.SharedProps.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
			appearance12.Image = 12;
			mnuSendToBack11.SharedProps.AppearancesSmall.Appearance = appearance12;
			mnuSendToBack11.SharedProps.Caption = "Send to &Back";
			mnuSendToBack11.SharedProps.Category = "Order";
			mnuSendToBack11.SharedProps.Shortcut = System.Windows.Forms.Shortcut.CtrlB;
			mnuTab_Order11.SharedProps.Caption = "Tab Order";
			mnuTab_Order11.SharedProps.Category = "Edit";
			mnuLeftToRight1.InstanceProps.IsFirstInGroup = true;
			mnuTab_Order11.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            mnuTabOrder1,
            mnuLeftToRight1,
            mnuTopToBottom1});
			mnuTopToBottom11.SharedProps.Caption = "Top to Bottom";
			mnuTopToBottom11.SharedProps.Category = "Tab Order";
			mnuLeftToRight11.SharedProps.Caption = "Left to Right";
			mnuLeftToRight11.SharedProps.Category = "Tab Order";
			this.ultraToolbarsManager1.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            mnuScreen11,
            mnuEdit1,
            View,
            Help2,
            Align,
            mnuExit11,
            mnuReset11,
            mnuSave111,
            mnuMakeSameSize1,
            mnuSameWidth11,
            mnuSameHeight11,
            mnuSameBoth11,
            mnuAlignLefts11,
            mnuAlignRights11,
            mnuAlignTops11,
            mnuAlignBottoms11,
            mnuAbout1,
            mnuUndo0,
            mnuRedo0,
            mnuTabOrder,
            mnuOnlineHelp,
            Forms,
            mnuOpenCompany,
            mnuOpenContact,
            mnuOpenLead,
            mnuOpenOpportunity,
            mnuOpenAsset,
            mnuOpenCases,
            mnuOpenContracts,
            mnuOpen10,
            mnuSaveAll11,
            buttonTool1,
            Order1,
            mnuBringToFront11,
            mnuSendToBack11,
            mnuTab_Order11,
            mnuTopToBottom11,
            mnuLeftToRight11});
			this.ultraToolbarsManager1.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.ultraToolbarsManager1_ToolClick);
			// 
			// _Shell_Toolbars_Dock_Area_Left
			// 
			this._Shell_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._Shell_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(190)))), ((int)(((byte)(245)))));
			this._Shell_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
			this._Shell_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
			this._Shell_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 50);
			this._Shell_Toolbars_Dock_Area_Left.Name = "_Shell_Toolbars_Dock_Area_Left";
			this._Shell_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 542);
			this._Shell_Toolbars_Dock_Area_Left.ToolbarsManager = this.ultraToolbarsManager1;
			// 
			// _Shell_Toolbars_Dock_Area_Right
			// 
			this._Shell_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._Shell_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(190)))), ((int)(((byte)(245)))));
			this._Shell_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
			this._Shell_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
			this._Shell_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(1059, 50);
			this._Shell_Toolbars_Dock_Area_Right.Name = "_Shell_Toolbars_Dock_Area_Right";
			this._Shell_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 542);
			this._Shell_Toolbars_Dock_Area_Right.ToolbarsManager = this.ultraToolbarsManager1;
			// 
			// _Shell_Toolbars_Dock_Area_Top
			// 
			this._Shell_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._Shell_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(190)))), ((int)(((byte)(245)))));
			this._Shell_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
			this._Shell_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
			this._Shell_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
			this._Shell_Toolbars_Dock_Area_Top.Name = "_Shell_Toolbars_Dock_Area_Top";
			this._Shell_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(1059, 50);
			this._Shell_Toolbars_Dock_Area_Top.ToolbarsManager = this.ultraToolbarsManager1;
			// 
			// _Shell_Toolbars_Dock_Area_Bottom
			// 
			this._Shell_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._Shell_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(190)))), ((int)(((byte)(245)))));
			this._Shell_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
			this._Shell_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
			this._Shell_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 592);
			this._Shell_Toolbars_Dock_Area_Bottom.Name = "_Shell_Toolbars_Dock_Area_Bottom";
			this._Shell_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(1059, 0);
			this._Shell_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.ultraToolbarsManager1;
			// 
			// ultraTabbedMdiManager1
			// 
			this.ultraTabbedMdiManager1.MdiParent = this;
			this.ultraTabbedMdiManager1.ViewStyle = Infragistics.Win.UltraWinTabbedMdi.ViewStyle.VisualStudio2005;
			// 
			// _propertyGrid
			// 
			this._propertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._propertyGrid.Location = new System.Drawing.Point(3, 26);
			this._propertyGrid.Name = "_propertyGrid";
			this._propertyGrid.Size = new System.Drawing.Size(306, 275);
			this._propertyGrid.TabIndex = 0;
			// 
			// labelProperties
			// 
			this.labelProperties.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			appearance13.BackColor = System.Drawing.SystemColors.ActiveCaption;
			appearance13.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(122)))), ((int)(((byte)(150)))), ((int)(((byte)(223)))));
			appearance13.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
			appearance13.ForeColor = System.Drawing.Color.White;
			appearance13.TextVAlignAsString = "Middle";
			this.labelProperties.Appearance = appearance13;
			this.labelProperties.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelProperties.Location = new System.Drawing.Point(3, 3);
			this.labelProperties.Name = "labelProperties";
			this.labelProperties.Padding = new System.Drawing.Size(10, 0);
			this.labelProperties.Size = new System.Drawing.Size(306, 23);
			this.labelProperties.TabIndex = 1;
			this.labelProperties.Text = "Properties";
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Left;
			this.splitContainer1.Location = new System.Drawing.Point(3, 50);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.labelProperties);
			this.splitContainer1.Panel1.Controls.Add(this._propertyGrid);
			this.splitContainer1.Size = new System.Drawing.Size(309, 542);
			this.splitContainer1.SplitterDistance = 304;
			this.splitContainer1.TabIndex = 9;
			// 
			// splitter2
			// 
			this.splitter2.Location = new System.Drawing.Point(312, 50);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(2, 542);
			this.splitter2.TabIndex = 11;
			this.splitter2.TabStop = false;
			// 
			// ultraStatusBar
			// 
			this.ultraStatusBar.Location = new System.Drawing.Point(0, 592);
			this.ultraStatusBar.Name = "ultraStatusBar";
			this.ultraStatusBar.Size = new System.Drawing.Size(1059, 23);
			this.ultraStatusBar.TabIndex = 17;
			this.ultraStatusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2007;
			// 
			// Shell
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1059, 615);
			this.Controls.Add(this.splitter2);
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this._Shell_Toolbars_Dock_Area_Left);
			this.Controls.Add(this._Shell_Toolbars_Dock_Area_Right);
			this.Controls.Add(this._Shell_Toolbars_Dock_Area_Top);
			this.Controls.Add(this._Shell_Toolbars_Dock_Area_Bottom);
			this.Controls.Add(this.ultraStatusBar);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.IsMdiContainer = true;
			this.MinimizeBox = false;
			this.Name = "Shell";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "WelnoDex";
			this.Load += new System.EventHandler(this.Shell_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Shell_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraTabbedMdiManager1)).EndInit();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
