/*
 * Runs the main window's session lifecycle and its MDI child windows. ConnectToServer closes the
 * open windows, saves settings while still logged in, logs out, retries the login prompt and then
 * hands off to PostLoginSetup. PostLoginSetup branches to the connected or disconnected setup, and
 * the disconnected branch ends in Logout. _suspendItemExplorerSynch is shared across these methods
 * and is raised while windows close or the session ends. Most window helpers scan MdiChildren to
 * reuse a single open instance of a form type before creating one. Bulk edits send selected GUIDs
 * to the API as comma-joined batches.
 */
#region Using statements for FenriNor
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Data;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Forms;
using Mesa.Config;
using Microsoft.Win32;
using Microsoft.VisualBasic;
using MesaUtilities;
using MesaUIMgr;
using MesaAdmin;
using CBViews;
using MesaUI;
using CBPresenter;
using Mesa.CBImportWizard;
using GartaTec;
using Infragistics.Win.UltraWinToolbars;
using Infralution.Controls.VirtualTree;
#endregion

namespace Mesa
{
    public partial class FenriNor : Form_Treeview, IMainForm
    {
        #region Methods

        #region Open Close Windows

        /// <summary>
        /// Closes every MDI child and every cached non-modal form, then refreshes which features
        /// the UI allows. Logout, InitScreen, ConnectToServer and CloseAllDocuments all call it,
        /// and some of those calls are nested.
        /// </summary>
        internal void CloseAllMdiWindows()
        {
            // The current flag is saved and put back in the finally block so a caller that had
            // already suspended synchronization, such as Logout, still sees it suspended
            // afterwards.
            bool tempSynch = _suspendItemExplorerSynch;
            try
            {
                _suspendItemExplorerSynch = true;
                if (itemExplorer!=null)
                {
                    itemExplorer.Collapse();
                }
                // MdiChildren is read again on each pass and shrinks as forms close. Counting down
                // keeps the remaining indexes valid; counting up would skip every other form.
                for (int mdiChildIndex = MdiChildren.Length - 1; mdiChildIndex >= 0; mdiChildIndex--)
                {
                    MdiChildren[mdiChildIndex].Close();
                }
                MesaUIFormCache.Singleton.CloseAllNonModalForms();
                UpdateUIWithAllowedFeatures();
            }
            catch (Exception exc)
            {
                // Errors are reported here and not rethrown, so callers carry on with login or
                // logout even if a form fails to close.
                CustomExceptionHandler.HandleException(exc);
            }
            finally
            {
                _suspendItemExplorerSynch = tempSynch;
            }
        }

        /// <summary>
        /// This method toggles the related tabs in the active MesaUIForm
        /// </summary>
        internal void ToggleViewRelatedTabs()
        {
            // The checked state of the ribbon tool is passed straight through as the show
            // argument.
            bool hideRelatedTabs = ToolBaseIsChecked("mnuViewRelatedTabs");
            ShowRelatedTabs(hideRelatedTabs);
        }

        /// <summary>
        /// This method shows or hides the related tabs in the active MesaUIForm
        /// </summary>
        internal void ShowRelatedTabs(bool show)
        {
            MesaUIForm openUiWindow = null;
            if (ActiveMesaUIForm(ref openUiWindow))
            {
                // Only plugins whose RelatedListsMode is above NotSupported are affected. For
                // those, the mode on the shared PluginInfo is overwritten to record the user's
                // choice along with the form's visibility.
                PluginInfo pInfo = mesaApiUi.Schema.GetPluginInfoById(openUiWindow.PluginType);
                if (pInfo != null && pInfo.RelatedListsMode > (int)RelatedListsType.NotSupported)
                {
                    openUiWindow.RelatedTabsVisible = show;
                    if (show == false)
                    {
                        //remember hidden state
                        pInfo.RelatedListsMode = (int)RelatedListsType.HiddenByUserPref;
                    }
                    else
                    {
                        pInfo.RelatedListsMode = (int)RelatedListsType.Supported;
                    }
                }
            }
        }

        public void OpenMesaObjectWithNameType(MesaUtilities.NameGuidType nameType)
        {
            // Control.Invoke runs the open on the UI thread and blocks until it finishes, so
            // background threads can call this public method.
            Invoke(new DelegateToOpenObjectOnMainThread4(this.OpenMesaObjectWithNameTypeOnMainThread), new object[1] { nameType });
        }

        #endregion

        #region Connection Menu

        /// <summary>
        /// Rebuilds the Connect submenu from ClientConfig's server list. The tool is shown and
        /// enabled only when the configuration reports valid servers. Load failures show a message
        /// and do not propagate.
        /// </summary>
        internal void LoadConnectionMenu_RB()
        {
            string key = string.Empty;
            string text = string.Empty;
            try
            {
                PopupMenuTool popupMenuTool;
                if (GetToolPopupMenu("mnuFileConnectRB", out popupMenuTool))
                {
                    popupMenuTool.ResetTools();
                    // The option set is created only once because it persists in the toolbars
                    // manager across reloads.
                    if (!ultraToolbarsManager.OptionSets.Exists("optionConnectedSvr"))
                    {
                        ultraToolbarsManager.OptionSets.Add(true, "optionConnectedSvr");
                    }
                    CbServerInfo serverInfo = null;
                    // Keys use the 1-based list position, so skipped servers leave gaps. For
                    // example, named servers at indexes 0 and 2 get keys mnuFileConnect_1 and
                    // mnuFileConnect_3.
                    for (int i = 0; i < ClientConfig.Instance.ServerList.Count; i++)
                    {
                        serverInfo = ClientConfig.Instance.ServerList[i];
                        if (!string.IsNullOrEmpty(serverInfo.FriendlyName))
                        {
                            // Overwritten on every named server, so after the loop this holds the
                            // friendly name of the last named server in the list.
                            singleServerFriendlyName = serverInfo.FriendlyName;
                            key = string.Format("mnuFileConnect_{0}", i + 1);
                            text = serverInfo.FriendlyName;

                            AddSubMenuOption(popupMenuTool, key, text);
                        }
                    }
                    bool shouldHide = !ClientConfig.Instance.HasValidServers();
                    ToolBaseEnable("mnuFileConnectRB", !shouldHide);
                    ToolBaseHide("mnuFileConnectRB", shouldHide);
                }
            }
            catch (Exception exc)
            {
                MesaUtils.ShowErrMsg("ERROR:  An error occurred while loading a Torlaro service list.\r\n\r\n" + exc.Message);
            }
        }

        #endregion

        #region Set Server Preferences
        /// <summary>
        /// This method updates the view for all forms that can change their own appearance.  If  
        /// modifications are added to views (MesaUI or other MDIView)
        /// to the straight form management, the UpdateView method should be called for 
        /// each of the applicable forms.
        /// </summary>
        internal void UpdateWindowViews()
        {
            // tempVal is passed by ref and reused for every setting read below.
            string tempVal = string.Empty;
            bool tempBool = false;

            if (mesaApiUi.GetUserSetting("ViewGenericForm", ref tempVal))
            {
                // The setting enables the tool only when it is exactly "1". Any other stored value
                // disables it.
                ToolBaseEnable("mnuToolsObjectListFormOnly", tempVal == "1" ? true : false);
            }

            if (mesaApiUi.GetUserSetting("HideRelatedList", ref tempVal))
            {
                // The stored flag means "hide", so it is inverted to get the checked state. A
                // missing setting leaves the item checked, and an unparsable value parses as false
                // and also leaves it checked.
                tempBool = !MesaUtilsBase.ParseBoolean(tempVal, false);
            }
            else
            {
                tempBool = true;
            }

            //showing or hiding the related list for all forms is complicated, so for now, just check it
            ToolBaseCheck("mnuViewRelatedList", tempBool);

            // The object browser setting is read only while logged in. Otherwise tempBool keeps
            // the value computed for the related list.
            if (mesaApiUi.LoggedIn)
            {
                if (mesaApiUi.GetUserSetting("HideObjectBrowser", ref tempVal))
                {
                    tempBool = !MesaUtilities.MesaUtilsBase.ParseBoolean(tempVal, false);
                }
                else
                {
                    tempBool = true;
                }
            }
            ToolBaseCheck("mnuViewObjectBrowser", tempBool);

            if (mesaApiUi.GetUserSetting("HideToTrayIcon", ref tempVal))
            {
                // Inverted like the others, but with a default of true. An unparsable
                // HideToTrayIcon value therefore sets avoidCloseForTray to false.
                avoidCloseForTray = !MesaUtilities.MesaUtilsBase.ParseBoolean(tempVal, true);
            }

            if (mesaApiUi.LoggedIn)
            {
                ToolBaseCheck("mnuViewInactiveObjects", mesaApiUi.ShowInactiveObjects);
            }
        }
        #endregion

        #region Saving Settings and Other Misc
        internal void SetToolbarSettings()
        {
            string tempSysSaveStr = string.Empty;
            UTF8Encoding textConverter = new UTF8Encoding(false);
            MemoryStream ms = new MemoryStream();
        }

        /// <summary>
        /// Saves the user settings and the MRU list when logged in.
        /// </summary>
        internal void SaveUserSettings()
        {
            // Saving needs a live session, so callers must run this before mesaApiUi.Logout.
            // Logout and ConnectToServer both do.
            if (mesaApiUi != null && mesaApiUi.LoggedIn)
            {
                mesaApiUi.SaveUserSettings(SettingsType.UserSetting);
                SaveMruIfChanged();
            }
        }
        /// <summary>
        /// Skipped when not logged in, for the same ordering reason as SaveUserSettings.
        /// </summary>
        internal void SaveAppRegistry()
        {
            if (mesaApiUi != null && mesaApiUi.LoggedIn)
            {
                mesaApiUi.SaveAppRegistry();
            }
        }

        #endregion

        #region Get server information and login from login window
        /// <summary>
        /// This method is called when the "Connect" menu item is clicked... this method
        /// will attempt to connect to the specified server using the last user and password.
        /// It will prompt the user in the event that the login credentials are wrong.
        /// </summary>
        /// <param name="availableServer">the name of the server to connect to</param>
        /// <returns>true for success, false for failure</returns>
        internal bool ConnectToServer(string availableServer, bool silent)
        {
            Cursor.Current = Cursors.WaitCursor;

            // Returns false before anything is closed or saved when there is no API object.
            if (mesaApiUi == null)
            {
                return false;
            }

            //close all the open windows
            CloseAllMdiWindows();
            SaveUserSettings();
            SaveAppRegistry();

            // An empty argument falls back to the last server connected. If that is empty too, no
            // login is attempted and PostLoginSetup runs with the session already in place.
            if (string.IsNullOrEmpty(availableServer))
            {
                availableServer = ClientConfig.Instance.LastServerConnected;
            }
            if (!string.IsNullOrEmpty(availableServer))
            {
                CbServerInfo serverInfo = ClientConfig.Instance.GetServerByName(availableServer);
                // An unknown server name falls back to the first entry in the server list, but
                // only when the configuration reports valid servers.
                if (serverInfo == null && ClientConfig.Instance.HasValidServers())
                {
                    serverInfo = ClientConfig.Instance.ServerList[0];
                }
                if (serverInfo != null)
                {
                    bool connectToServer = false;
                    bool canceled = false;
                    // Results are dropped and the session is logged out before InitScreen and
                    // SetCaption, so the caption reads "Ready to Connect" while the prompt is
                    // shown.
                    mesaApiUi.DropUserResults();
                    mesaApiUi.Logout();

                    InitScreen();

                    SetCaption();

                    Cursor.Current = Cursors.Default;
                    // The loop repeats only after a failed login whose message contains "invalid
                    // login" in any case. Any other error, an empty message or a cancel ends it
                    // after a single attempt.
                    while (!connectToServer == true)
                    {
                        string errorMessage = mesaApiUi.Login(ref availableServer, silent, false, ref canceled, false);

                        if (!canceled && errorMessage.Length > 0)
                        {
                            // A message starting with "UserCancel" is treated the same as the
                            // canceled flag coming back from Login.
                            if (errorMessage.StartsWith("UserCancel"))
                            {
                                canceled = true;
                                connectToServer = true;
                            }
                            else
                            {
                                MesaUtils.ShowFormatedErrMsg("Unable to login.", errorMessage);
                                connectToServer = errorMessage.ToLower().IndexOf("invalid login") == -1;
                            }
                        }
                        else
                        {
                            connectToServer = true;
                        }
                        if (canceled)
                        {
                            // Clearing the server name on cancel means PostLoginSetup and the
                            // connection menu item receive an empty name.
                            availableServer = string.Empty;
                        }
                    }
                }
            }

            // The return value and the trial notice are based on the API's logged-in state after
            // the loop, not on the loop's local flags.
            bool connected = mesaApiUi.LoggedIn;

            Cursor.Current = Cursors.WaitCursor;
            PostLoginSetup(availableServer);

            Cursor.Current = Cursors.Default;
            SplashManager.Splash_Stop();

            if (connected && mesaApiUi.ExpirationDate != DateTime.MinValue)
            {
                // TimeSpan.Days drops the partial day. An expiry 1 day and 20 hours away shows "1
                // day", and one 20 hours away shows "0 days".
                int noDays = (mesaApiUi.ExpirationDate - DateTime.Now).Days;
                string days = "days";
                if (noDays == 1)
                {
                    days = "day";
                }
                MesaUtilities.MesaUtils.ShowInfoMsg($"Your trial of Torlaro will expire in {noDays} {days} on {mesaApiUi.ExpirationDate.ToLongDateString()}.  You can purchase a license at http://www.crm-vendor.example.  If you have already purchased a license, you can apply your serial number to your server using the Torlaro Server Configurator tool.  If you have purchased a hosting subscription, you will receive an e-mail telling you when your license has been applied to your server.");
            }

            return connected;
        }
        #endregion
        #region Login Post Connection Menu
        /// <summary>
        /// These two set the flag the item explorer synchronization checks. Resume always clears it
        /// and does not restore an earlier value.
        /// </summary>
        public void SuspendItemExplorerSynch()
        {
            this._suspendItemExplorerSynch = true;
        }
        public void ResumeItemExplorerSynch()
        {
            this._suspendItemExplorerSynch = false;
        }

        /// <summary>
        /// Tears the session down in a fixed order: windows close and settings save while still
        /// logged in, then the API logs out and the ribbon, clipboard UI, item explorer and caption
        /// are reset.
        /// </summary>
        public void Logout()
        {
            
            this.SuspendItemExplorerSynch();
            try
            {
                this.CloseAllMdiWindows();
                this.SaveUserSettings();
                this.SaveAppRegistry();
                itemExplorer.CloseAllTabs();
                if (this.mesaApiUi != null)
                {
                    this.mesaApiUi.Logout();
                }
                this.ribbonBarMgr.DisableAllTabs();
                this.clipboardMgr.ClipboardUI_Close();
                this.ItemExplorerShow(visible:false);
                this.SetCaption();
            }
            finally
            {
                // Synchronization is turned back on even if a step above throws. No catch is
                // present, so the exception still reaches the caller.
                this.ResumeItemExplorerSynch();
            }
        }

        /// <summary>
        /// The caption comes from the API only while logged in. With no API object, or when logged
        /// out, a fixed "Ready to Connect" caption is shown.
        /// </summary>
        internal void SetCaption()
        {
            if (mesaApiUi == null || mesaApiUi.LoggedIn == false)
            {
                this.Text = "Torlaro - (Ready to Connect)";
            }
            else
            {
                this.Text = this.mesaApiUi.GetCaption();
            }
        }

        /// <summary>
        /// post login setup
        /// </summary>
        /// <param name="availableServer"></param>
        internal void PostLoginSetup(string availableServer)
        {
            // connected is worked out once, so the later branches all follow the state at entry
            // even though PostLoginSetUp_NotConnected logs out again.
            bool connected = mesaApiUi!=null && mesaApiUi.LoggedIn;
            this.ClearAllLists();
            if (connected==true)
            {
                // Search results are cleared with Guid.Empty only when connected. The lists and
                // clipboard are cleared in both cases.
                this.mesaApiUi.FindClearResults(Guid.Empty);
            }
            this.itemExplorer.UpdateSelectedPane();
            if (this.clipboardMgr != null) 
                this.clipboardMgr.Clipboard_Clear();

            if (connected==true)
            {
                this.PostLoginSetUp_Connected(availableServer);
            }
            else
            {
                this.PostLoginSetUp_NotConnected();
            }
            
            if (connected)
            {
                // The stored ItemExplorer/Visible registry value decides visibility. A missing or
                // unparsable value shows the explorer.
                this.ItemExplorerShow(MesaUtilsBase.ParseBoolean(mesaApiUi.RegistryGetKeyValue("ItemExplorer", "Visible"), true));
            }
            else
            {
                this.ItemExplorerShow(false);
            }
        }

        /// <summary>
        /// Clears the connection menu item with an empty server name and then runs the full Logout
        /// sequence.
        /// </summary>
        internal void PostLoginSetUp_NotConnected()
        {
            this.UpdateConnectionMenuItem(String.Empty);
            this.Logout();
        }

        internal void PostLoginSetUp_Connected(string availableServer)
        {
            // ExitingApp is checked between the longer steps so setup stops early once the tray
            // Exit command has started closing the application.
            if (ExitingApp) return;
            // The MRU history, with the argument 20, is created and its SelectedObject handler
            // attached only on the first login. Later logins just clear it, so the handler is
            // never attached twice.
            if (this.mesaMruHistory == null)
            {
                this.mesaMruHistory = new MesaMruHistory(20);
                this.mesaMruHistory.SelectedObject += new SelectedObjectEventHandler(mesaMruHistory_SelectedObject);
                this.itemExplorer.MruHistory = mesaMruHistory;
            }
            else
            {
                this.mesaMruHistory.Clear();
            }


            // The Quick toolbar is emptied only if it exists in the toolbars manager.
            if (this.ultraToolbarsManager.Toolbars.Exists("Quick"))
            {
                this.ultraToolbarsManager.Toolbars["Quick"].Tools.Clear();
            }
            if (ExitingApp) return;
            this.ribbonBarMgr.EnableAllTabs();
            this.LoadLastMruList();

            this.UpdateConnectionMenuItem(availableServer);

            // A new error handler is built for each login, with automatic re-login switched off.
            mesaErrorHandler = new MesaErrorHandler(ref mesaApiUi);
            mesaErrorHandler.AttemptAutoLogin = false;

            // The alerts timer starts only when ShouldAvoidAlerts returns false.
            // timerGetAlerts_Tick checks the same condition again.
            this.timerGetAlerts.Enabled = !this.ShouldAvoidAlerts();

            this.ribbonBarMgr.FillRibbonOwnerList();
            if (ExitingApp) return;
            // InitScreen also closes all MDI windows, so nothing opened earlier in this method
            // survives. The ribbon and form cache are rebuilt after it.
            InitScreen();
            RebuildPluginInfo();
            if (ExitingApp) return;
            MesaUIFormCache.Singleton.Load(this);
            this.mesaApiUi.UsersReload();

            this.RepaintMainWindow();

            // Menu enablement, security hiding and view settings are applied after the plugin info
            // and user list reload, followed by the caption and the optional home page.
            this.EnableConnectedMenuItems(mesaApiUi.LoggedIn);
            this.HideBasedOnSecurity();
            this.UpdateWindowViews();

            this.SetCaption();
            if (ExitingApp) return;
            ShowHomePageAtStartUp();
        }

        internal void InitScreen()
        {
            // Resets the home page flag and pending alerts, drops ribbon security to
            // AccessLevel.None for Guid.Empty, and closes all MDI windows. The ribbon step is
            // skipped when the manager is not yet created.
            HomePageForm.NotShownBefore = true;
            _alertsList.Clear();            
            if (this.ribbonBarMgr != null)
            {
                this.ribbonBarMgr.UpdateRibbonSecurity(AccessLevel.None, Guid.Empty);
            }

            this.CloseAllMdiWindows();
        }
        #endregion   
               
           
        #region Plugin Handling
        /// <summary>
        /// Applies the ribbon toolbar style and rebuilds the ribbon bar when the API is valid.
        /// </summary>
        internal void RebuildPluginInfo()
        {
            if (ExitingApp) return;
            try
            {
                if (ValidAPI)
                {
                    // The Office2007 style is set on the toolbars manager before RibbonBar_Init
                    // rebuilds the ribbon. Nothing happens unless ValidAPI is true, and errors go
                    // to the exception handler.
                    ultraToolbarsManager.Style = ToolbarStyle.Office2007;

                    this.ribbonBarMgr.RibbonBar_Init();
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
            }
        }   
        #endregion

        #region Drawing and Docking
        /// <summary>
        /// Returns the client size with 10 pixels taken off the width and the height left as is. A
        /// client width of 800 gives 790, while a width of 4 would give -6 and is replaced by 100.
        /// </summary>
        public Size GetIntialMdiChildSize()
        {
            Size mdiSize = this.ClientSize;
            mdiSize.Width -= 10;            
            if (mdiSize.Width < 0) 
                mdiSize.Width = 100;
            return mdiSize;
        }
        #endregion
        #region Smart Client Help Methods                
        /// <summary>
        /// Looks up whether the contact id belongs to a system user. If it does, that user's task
        /// list is fetched, and it is appended to ld with duplicates removed only when the
        /// related-list call returns an empty string.
        /// </summary>
        internal void GetTasksIfSystemUser(Guid objectid, ref MesaUtilities.LookupData ld)
        {
            //if its a contact, see if its a system user                                    
            Guid userId = this.mesaApiUi.GetUserFromContactId(objectid);
            if (userId != Guid.Empty)
            {
                MesaUtilities.LookupData userTasksLd = new MesaUtilities.LookupData();
                if (this.mesaApiUi.MesaObjectGetRelatedList(ref userTasksLd, (int)MesaPlugInType.Task, userId).Length == 0)
                {
                    ld.Append(userTasksLd);
                    ld.RemoveDuplicates();
                }
            }
        }
        #endregion
              

        #region Set or Get Id or Type
        /// <summary>
        /// Returns Guid.Empty when there is no active MesaUIForm.
        /// </summary>
        public Guid GetActiveFormMesaObjId()
        {
            Guid mesaObjId = Guid.Empty;
            MesaUIForm mIf = null;
            if (ActiveMesaUIForm(ref mIf))
            {
                mesaObjId = mIf.ShowingObjectId;
            }

            return mesaObjId;
        }

       /// <summary>
       /// Reapplies ribbon security for the form that just opened. A null form is ignored.
       /// </summary>
       internal void AfterObjectOpened(MesaUIForm fromUIForm)
        {
            if (fromUIForm != null)
            {
                this.ribbonBarMgr.UpdateRibbonSecurity(fromUIForm);
            }
        }
       
        /// <summary>
        /// Wrap up the merge of selected objects to the winner or the newest that are in the object list.
        /// </summary>
        /// <param name="merge"></param>
        internal void MergeObjects(bool merge)
        {
            // The selection is taken from the item explorer, but the deletes below go to the
            // active tabular view's result set.
            MesaUtilities.LookupData ld = itemExplorer.GetSelectedItemsAsLookupData();
            if (ld != null && ValidAPI && ld.Count > 0)
            {
                MesaUI.TabularVirtualTree tabView = ActiveTabularVirtualTree;
                // ld is passed by ref and is used afterwards as the list of objects removed by the
                // merge.
                MesaUtilities.NameGuidType winnerObject = mesaApiUi.MergeObjects(merge, ref ld);     
                if (winnerObject != null && winnerObject.IsValid())
                {
                    if (merge == true && ld != null)
                    {
                        bool deleted;
                        StringBuilder buffer = new StringBuilder();
                        // Each removed object is dropped from the open views. Its GUID is also
                        // queued in a comma-joined string sent to the result-set delete in
                        // batches. A GUID string is 36 characters, so n GUIDs take 37n-1
                        // characters, and the 7900 threshold is first reached after 214 GUIDs, at
                        // 7917 characters.
                        for (int i = 0; i < ld.Count; i++)
                        {
                            this.DeletedObject(ld[i].GuidId);
                            if (buffer.Length > 0)
                            {
                                buffer.Append(",");
                            }
                            buffer.Append(ld[i].GuidId);
                            if (buffer.Length >= 7900)
                            {
                                this.mesaApiUi.ReportingDeleteFromResults(tabView.ResultsetID, buffer.ToString(), out deleted);
                                buffer.Length = 0;
                            }
                        }
                        // Any remaining partial batch is sent before the view is soft-refreshed.
                        if (buffer.Length > 0)
                        {
                            this.mesaApiUi.ReportingDeleteFromResults(tabView.ResultsetID, buffer.ToString(), out deleted);
                        }
                        tabView.SoftRefresh();
                    }

                    if (winnerObject != null && winnerObject.IsValid())
                    {
                        // The flag is set before the winner is opened through the UI-thread Invoke
                        // path. The winner opens for both merge and non-merge calls.
                        _viewSychGotoHistory = true;
                        this.OpenMesaObjectWithNameType(winnerObject);
                    }
                }
            }
        }
        #endregion

        #region Set, Inactivate, and Reports
        /// <summary>
        /// This method shows the activity report window, activating the one
        /// already open if there is one.
        /// </summary>
        internal void UserObjectReport()
        {
            // Users without the Reporting permission get a message and no window.
            if (!this.mesaApiUi.VerifyUserPermission(UserPermissions.Reporting))
            {
                MesaUtils.ShowErrMsg("You do not have rights to view activity reports.");
                return;
            }

            ObjectReportForm objReportForm = null;
            // Only one activity report window is kept. An existing one is activated and reused.
            for (int i = 0; i < MdiChildren.Length; i++)
            {
                objReportForm = MdiChildren[i] as ObjectReportForm;
                if (objReportForm != null)
                {
                    objReportForm.Activate();
                    return;
                }
            }

            //no ObjectReportForm was found
            objReportForm = new ObjectReportForm(mesaApiUi, this);
            objReportForm.MdiParent = this;

            objReportForm.Show();
        }

        /// <summary>
        /// Set Active and Set Inactive both route to SetSelectedActiveSetting with the inactive
        /// flag.
        /// </summary>
        internal void mnuSetActive_Click(object sender, EventArgs e)
        {
            this.SetSelectedActiveSetting(false);
        }

        internal void mnuSetInactive_Click(object sender, EventArgs e)
        {
            this.SetSelectedActiveSetting(true);
        }
        /// <summary>
        /// This method is used to set the selected items of a list active or inactive... 
        /// </summary>
        internal void SetSelectedActiveSetting(bool setInactive)
        {
            MesaUI.TabularVirtualTree tabularVirtualTree = this.ActiveTabularVirtualTree;
            // Works on the active tabular view. The status panel is sized from SelectedItems,
            // while the loop walks SelectedRows.
            if (ValidAPI && tabularVirtualTree.SelectedItems.Count > 0)
            {
                this.InitStatusPanel(0, tabularVirtualTree.SelectedItems.Count, 0);
                if (tabularVirtualTree.SelectedRows.Count > 0)
                {                    
                    StringBuilder buffer = new StringBuilder(8000);

                    MesaUtilities.NameGuidType nameGuidType = null;
                    Row tempRow = null;
                    for (int i = 0; i < tabularVirtualTree.SelectedRows.Count; i++)
                    {
                        tempRow = tabularVirtualTree.SelectedRows[i];
                        nameGuidType = ItemExplorerGetNameGuidType(tempRow);
                        // Rows that do not map to a NameGuidType are skipped, without adding a
                        // comma or counting toward a batch.
                        if (nameGuidType == null) continue;

                        // The in-memory item is flagged right away. The server update for it is
                        // sent when its batch flushes.
                        nameGuidType.Inactive = setInactive;            
                        if (buffer.Length > 0)
                        {
                            buffer.Append(",");
                        }
                        buffer.Append(nameGuidType.GuidId);
                        // Uses the same 7900-character batching as MergeObjects, reaching the
                        // limit after 214 GUIDs. The status panel is moved to the current row
                        // index only when a batch is sent.
                        if (buffer.Length >= 7900)
                        {
                            this.SetStatusPanelValue(i, true);
                            this.mesaApiUi.MesaObjectSetMultipleInactive(buffer.ToString(), setInactive);
                            buffer.Length = 0;
                        }              
                    }
                    if (buffer.Length > 0)
                    {
                        this.mesaApiUi.MesaObjectSetMultipleInactive(buffer.ToString(), setInactive);
                    }
                    this.HideStatusPanel();
                }
            }
        }
        #endregion

        #region Document Management
        /// <summary>
        /// Public entry point for closing every document window, including cached non-modal forms.
        /// </summary>
        public void CloseAllDocuments()
        {
            this.CloseAllMdiWindows();
        }

        /// <summary>
        /// This method is used to replace one object with another object.  Allow the user to select the
        /// two objects to swap.  Deletes the selected object.
        /// </summary>
        internal void ModifyObjectsFromObjectList()
        {
            try
            {
                MesaUI.TabularVirtualTree tabView = this.ActiveTabularVirtualTree;
                if (ValidAPI && tabView.SelectedItem != null)
                {
                    string replaceSelectionText = string.Empty;
                    MesaUtilities.LookupData tempData = new MesaUtilities.LookupData();

                    // Keep the ordering or items intact for the mass replace function.
                    tempData = this.itemExplorer.GetSelectedItemsAsLookupData();
                    // ObjectType must be nonzero. The error message below treats zero as a
                    // selection of mixed types such as contacts and companies.
                    if (tempData.Count > 0 && tempData.ObjectType != 0)
                    {
                        // The using block disposes the replace dialog. The view is refreshed only
                        // when the dialog returns OK.
                        using (GlobalReplace replaceTool = new GlobalReplace(this.mesaApiUi))
                        {
                            replaceTool.SelectedObjects = tempData;
                            replaceTool.ObjectType = tempData.ObjectType;
                            if (replaceTool.ShowDialog(this) == DialogResult.OK)
                            {
                                tabView.SoftRefresh();
                            }
                        }
                    }
                    else
                    {
                        MesaUtils.ShowErrMsg("You can only do a replace on items of the same type.  Example you can not do a replace on contact and company at the same time.  Make correction to your selection and try again.");
                    }
                    // Returns here after either the dialog or the mixed-type message, so the
                    // "select the items" message appears only when no item is selected or ValidAPI
                    // is false.
                    return;
                }
                MesaUtils.ShowErrMsg("Select the items you want to do a global replace before calling this function.");
            }
            catch (Exception e)
            {
                // Errors are logged through the handler and also shown to the user with the
                // exception text.
                CustomExceptionHandler.HandleException(e);

                MesaUtils.ShowErrMsg("Modify Item fails because of the following reason: " + e.Message);
            }
        }

        /// <summary>
        /// this method grabs all the guids off the selected rows and sends it into the MesaObjectSetMultipleSubType
        /// for each subtype seleceted that is sent in.  Even if the Objects selected are not from the same 
        /// associated TabularView.
        /// </summary>
        /// <param name="subType">1=Customer, 2=Prospect, 3=Influencer, etc...</param>
        internal void SetSelectedSubType(int subType)
        {
            if (ValidAPI)
            {

                MesaUtilities.LookupData ld = new MesaUtilities.LookupData();
                MesaUI.TabularVirtualTree tabularVirtualTree = this.ActiveTabularVirtualTree;

                this.InitStatusPanel(0, tabularVirtualTree.SelectedItems.Count, 0);

                ld = this.itemExplorer.GetSelectedItemsAsLookupData();
                if (ld.Count > 0)
                {
                    int currentIndex = 0;
                    string currentList = string.Empty;
                    MesaUtilities.MesaWorkEventArgs workEventArgs = new MesaWorkEventArgs(MesaWorkType.WorkComplete, null);
                    NameGuidTypeChange ngtChange = new NameGuidTypeChange(null);
                    ngtChange.SetChanged(NameGuidTypeChanges.SubType);
                    List<MesaUI.TabularView> viewsToRefresh = new List<TabularView>();
                    // GetDelimitedGuids hands back successive comma-delimited chunks, with 210 as
                    // its size argument. It advances currentIndex and returns false once the list
                    // is used up. Each chunk is sent to the API and the progress panel moves to
                    // currentIndex.
                    while (ld.GetDelimitedGuids(ref currentIndex, 210, ",", ref currentList) == true)
                    {
                        this.mesaApiUi.MesaObjectSetSubTypeMultiple(currentList, subType);
                        SetStatusPanelValue(currentIndex, true);
                        // Affected views are collected across all chunks and refreshed after the
                        // last one, not once per chunk.
                        BuildListToRefresh(ld.ObjectType, currentList, ref viewsToRefresh);
                    }
                    foreach (TabularView viewToRefresh in viewsToRefresh)
                    {
                        viewToRefresh.SoftRefresh();
                    }
                    HideStatusPanel();
                }
            }
        }
        #endregion

        #region Contact Company Phones and Tasks
        /// <summary>
        /// Returns the first MDI child, in MdiChildren order, whose plugin type matches. Returns
        /// null when none matches. GetMesaUiFormById works the same way on the shown object id.
        /// </summary>
        internal MesaUIForm GetMesaUiFormByType(int type)
        {
            MesaUIForm mesaForm = null;
            MesaUIForm tempMesaForm = null;
            for (int i = 0; i < MdiChildren.Length; i++)
            {
                tempMesaForm = MdiChildren[i] as MesaUIForm;
                if (tempMesaForm != null)
                {
                    if (tempMesaForm.PluginType == type)
                    {
                        mesaForm = tempMesaForm;
                        break;
                    }
                }
            }
            return mesaForm;
        }
        internal MesaUIForm GetMesaUiFormById(Guid mesaObjId)
        {
            MesaUIForm mesaForm = null;
            MesaUIForm tempMesaForm = null;
            for (int i = 0; i < MdiChildren.Length; i++)
            {
                tempMesaForm = MdiChildren[i] as MesaUIForm;
                if (tempMesaForm != null)
                {
                    if (tempMesaForm.ShowingObjectId == mesaObjId)
                    {
                        mesaForm = tempMesaForm;
                        break;
                    }
                }
            }
            return mesaForm;
        }
        /// <summary>
        /// Returns the first open DashboardForm child, or null.
        /// </summary>
        internal DashboardForm GetDashboardForm()
        {
            DashboardForm dashboard = null;
            for (int i = 0; i < MdiChildren.Length; i++)
            {
                dashboard = MdiChildren[i] as DashboardForm;
                if (dashboard != null)
                {
                    return dashboard;
                }
            }

            return null;
        }
 
        #endregion

        #region New Activity
        /// <summary>
        /// Add the submenu to the activity type.
        /// </summary>
        /// <param name="submenu"></param>
        /// <param name="plugInfo"></param>
        internal void AddSubTypeMenu(PopupMenuTool submenu, MesaUtilities.PluginInfo plugInfo)
        {
            // Does nothing without a submenu or a logged-in API.
            if (submenu == null || mesaApiUi == null || !mesaApiUi.LoggedIn) return;
            // The key joins the parent menu key and plugin id. Tools are registered in the manager
            // once and reused by key, since the Tools collection already holds it after the first
            // call.
            string key = string.Format("{0}_{1}", submenu.Key, plugInfo.Id);            
            PopupMenuTool tool = null;
            if (ultraToolbarsManager.Tools.Exists(key))
            {
                tool = ultraToolbarsManager.Tools[key] as PopupMenuTool;
            }
            else
            {
                tool = new PopupMenuTool(key);
                ultraToolbarsManager.Tools.Add(tool);
            }
            // Caption and small image are refreshed on every call, even when the tool is reused.
            tool.SharedProps.Caption = plugInfo.SingularName;
            tool.SharedProps.AppearancesSmall.Appearance.Image = this.mesaApiUi.ImageManager.GetImage(plugInfo.Id, ImageSize.Small);
            submenu.Tools.AddTool(key);
        }
        
        /// <summary>
        /// This is the code stub for the NewActivity form
        /// </summary>
        /// <param name="subType"></param>        
        internal string NewActivity(int subType)
        {
            DataRow newRow = null;
            DialogResult dlgRet = DialogResult.Cancel;
            MesaActivityWorker mAClass = new MesaActivityWorker();
            // The dialog result and new row come back by ref but are dropped. Only the worker's
            // string result is returned.
            return mAClass.NewActivity(this, this.mesaApiUi, subType, null, null, ref dlgRet, ref newRow);
        }
        #endregion

        #region Tasks
        /// <summary>
        /// Returns the first open TaskListForm child, or null.
        /// </summary>
        private TaskListForm GetTaskListForm()
        {
            TaskListForm taskListForm = null;
            for (int i = 0; i < MdiChildren.Length; i++)
            {
                taskListForm = MdiChildren[i] as TaskListForm;
                if (taskListForm != null)
                {
                    return taskListForm;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Keeps a single task list window. A new one is subscribed to MesaApiWork, when the API
        /// exists, so it receives API events; UnhookFormEvents removes that subscription.
        /// </summary>
        internal void ShowTaskList()
        {
            TaskListForm taskListForm = null;
            for (int i = 0; i < MdiChildren.Length; i++)
            {
                taskListForm = MdiChildren[i] as TaskListForm;
                if (taskListForm != null)
                {
                    taskListForm.Activate();
                    return;
                }
            }

            if (taskListForm == null)
            {
                taskListForm = new TaskListForm(mesaApiUi, this, null);
                taskListForm.MdiParent = this;
                if (mesaApiUi != null)
                {
                    mesaApiUi.MesaApiWork += new MesaApiEventHandler(taskListForm.APIToMesa);
                }
                taskListForm.Show();
            }
        }

        public void TaskListCustomizeColumns()
        {
            TaskListForm tForm = null;
            if (ActiveTaskListForm(ref tForm))
            {
                tForm.CustomizeColumns();
            }
        }
        #endregion Tasks

        #region Calendar
        public void ShowCalendar()
        {
            // Invalid means keep the existing view. For a new form it becomes the initial view
            // style.
            ShowCalendar(CalendarForm.ViewStyle.Invalid, false);
        }
        /// <summary>
        /// Previews printing only when a calendar window is already open. Otherwise nothing
        /// happens.
        /// </summary>
        public void PrintCalendar()
        {
            CalendarForm calForm = null;
            for (int i = 0; i < MdiChildren.Length; i++)
            {
                calForm = MdiChildren[i] as CalendarForm;
                if (calForm != null)
                {
                    calForm.ShowPrintPreview();
                    return;
                }
            }

        }
        /// <summary>
        /// Reuses an open calendar, switching its view unless Invalid is passed and jumping to
        /// today when asked. Otherwise a new calendar is created and subscribed to MesaApiWork.
        /// </summary>
        public void ShowCalendar(CalendarForm.ViewStyle viewStyle, bool forceToday)
        {            
            CalendarForm calForm = null;
            for (int i = 0; i < MdiChildren.Length; i++)
            {
                calForm = MdiChildren[i] as CalendarForm;
                if (calForm != null)
                {
                    if (viewStyle != CalendarForm.ViewStyle.Invalid)
                    {
                        calForm.ChangeView(viewStyle);
                    }
                    if (forceToday == true)
                    {
                        calForm.ShowToday();
                    }
                    calForm.Activate();
                    break;
                }
            }

            if (calForm == null)
            {
                calForm = new CalendarForm(this, mesaApiUi);
                calForm.MdiParent = this;
                calForm.InitialViewStyle = viewStyle;
                mesaApiUi.MesaApiWork += new MesaApiEventHandler(calForm.APIToMesa);

                calForm.Show();
            }
        }
        /// <summary>
        /// Removes the MesaApiWork subscription added when a calendar or task list form was opened.
        /// A new delegate for the same target and method compares equal to the added one, so -=
        /// detaches it.
        /// </summary>
        public void UnhookFormEvents(Form childFrm)
        {
            if (childFrm is CalendarForm)
            {
                this.mesaApiUi.MesaApiWork -= new MesaApiEventHandler(((CalendarForm)childFrm).APIToMesa);
            }
            else if (childFrm is TaskListForm)
            {
                this.mesaApiUi.MesaApiWork -= new MesaApiEventHandler(((TaskListForm)childFrm).APIToMesa);
            }
        }

        #endregion Calendar
               
        #region System
        /// <summary>
        /// Passing 0 sends the call to the ItemManager branch, which takes no tab or object type.
        /// </summary>
        internal void OpenAdminObjectManager()
        {
            OpenAdminObjectManager(0, string.Empty);
        }

        /// <summary>
        /// Open the admin / system edit panel
        /// 
        /// Open a specific tab by objectType and tabName, where tabName is bv_{pluginName}.  
        /// Examples are bv_System, bv_Task, bv_Behavior, bv_Tag.
        /// Provide an unknown name and System will be the panel displayed.
        /// See MesaSystemManager.InitialObjectType and MesaSystemManager.InitialTabKey.
        /// </summary>
        internal void OpenAdminObjectManager(int objectType, string initialTabKey)
        {
            if (mesaApiUi == null || mesaApiUi.LoggedIn == false)
            {
                MesaUtils.ShowErrMsg("ERROR:  The current API instance is invalid or not logged in.  Unable to edit the system.");
                return;
            }
            if (mesaApiUi.HasSecurityRights(UserPermissions.SystemEdit) == false)
            {
                MesaUtils.ShowErrMsg("ERROR:  You do not have appropriate permissions to customize Torlaro.");
                return;
            }

            // A positive objectType opens MesaSystemManager at the requested tab. An unknown tab
            // name shows the System panel.
            if (objectType > 0)
            {
                using (MesaSystemManager oManager = new MesaSystemManager(ref this.mesaApiUi))
                {
                    oManager.InitialTabKey = initialTabKey;
                    oManager.InitialObjectType = objectType;
                    if (oManager.ShowDialog(this) == DialogResult.OK)
                    {
                        this.RefreshSystem();
                    }
                }
            }
            else
            {
                //Of note is that the ItemManager does not support passing in tabName and objectType.
                using (MesaAdmin.ItemManager oManager = new MesaAdmin.ItemManager(mesaApiUi))
                {
                    // The ItemManager path refreshes only when the dialog returns OK and reports
                    // changes. The system manager path refreshes on any OK.
                    if (oManager.ShowDialog(this) == DialogResult.OK)
                    {
                        if (oManager.HasChanges == true)
                        {
                            this.RefreshSystem();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the cached UI forms, repopulates the schema's plugin map and rebuilds the ribbon,
        /// in that order. It shows a wait cursor, which the finally block resets even on error.
        /// </summary>
        private void RefreshSystem()
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                MesaUIFormCache.Singleton.ClearAll(this);
                this.mesaApiUi.Schema.PopulatePluginMap();
                this.RebuildPluginInfo();                
            }
            catch (Exception e)
            {
                CustomExceptionHandler.HandleException(e);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
        #endregion

        #region Notify Icon / Tray
        /// <summary>
        /// This method displays the About window that has product information
        /// and the current version information.
        /// </summary>
        internal void mnuTrayAbout_Click(object sender, EventArgs e)
        {
            if (this.mesaApiUi != null)
            {
                this.mesaApiUi.ShowAboutInformation();
            }
        }

        /// <summary>
        /// The app window is brought forward only when ShowFindWindow returns true. The company and
        /// phone handlers below follow the same rule.
        /// </summary>
        internal void mnuTrayFindContact_Click(object sender, EventArgs e)
        {
            if (ShowFindWindow((int)MesaPlugInType.Contact))
            {
                this.ShowTorlaro();
            }
        }

        internal void mnuTrayFindCompany_Click(object sender, EventArgs e)
        {
            if (ShowFindWindow((int)MesaPlugInType.Company))
            {
                this.ShowTorlaro();
            }
        }
        internal void mnuTrayFindPhone_Click(object sender, EventArgs e)
        {
            if (ShowFindWindow((int)MesaPlugInType.Phone))
            {
                this.ShowTorlaro();
            }
        }

        internal void mnuTrayShowTaskList_Click(object sender, EventArgs e)
        {
            this.ShowTorlaro();
            this.ShowTaskList();
        }

        internal void mnuTrayShowCalendar_Click(object sender, EventArgs e)
        {
            this.ShowTorlaro();
            this.ShowCalendar();
        }

        internal void mnuTrayExit_Click(object sender, EventArgs e)
        {
            // The static flag is set before Close so the post-login steps, which check ExitingApp,
            // stop early.
            FenriNor.ExitingApp = true;
            this.Close();
        }

        /// <summary>
        /// A double click cancels the pending single-click timer and clears the waiting flag, so
        /// the context menu does not also appear.
        /// </summary>
        internal void NotifyIcon1_DoubleClick(object sender, EventArgs e)
        {
            this.timerDoubleClickNotifyIcon.Enabled = false;
            waitingOnDoubleClickTrayIcon = false;
            this.ShowTorlaro();
        }

        /// <summary>
        /// Compares the current millisecond-of-second value against the value stored on the last
        /// right-button mouse-up plus the system double-click time. Inside that window the click is
        /// ignored and the stored value is reset.
        /// </summary>
        internal void NotifyIcon1_Click(object sender, EventArgs e)
        {
            int millis = System.DateTime.Now.Millisecond;
            int dblClickMills = SystemInformation.DoubleClickTime;
            if (lastRMouseDownMilSec > 0 && millis <= (lastRMouseDownMilSec + dblClickMills))
            {
                lastRMouseDownMilSec = 0;
                return;
            }

            waitingOnDoubleClickTrayIcon = true;
            // The timer waits 100 ms longer than the double-click time. With a 500 ms system
            // setting it fires after 600 ms unless a double click cancels it first.
            timerDoubleClickNotifyIcon.Interval = dblClickMills + 100;
            timerDoubleClickNotifyIcon.Enabled = true;
        }

        internal void mnuTrayShowApp_Click(object sender, EventArgs e)
        {
            this.ShowTorlaro();
        }

        /// <summary>
        /// A single click that was not followed by a double click shows the tray context menu.
        /// NotifyIcon's non-public ShowContextMenu method is invoked through reflection, and any
        /// failure is ignored.
        /// </summary>
        internal void timerDoubleClickNotifyIcon_Tick(object sender, EventArgs e)
        {
            timerDoubleClickNotifyIcon.Enabled = false;
            if (waitingOnDoubleClickTrayIcon == true)
            {
                waitingOnDoubleClickTrayIcon = false;
                try 
                {
                    NotifyIcon1.GetType().InvokeMember("ShowContextMenu", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null,
                        NotifyIcon1, null);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Records the right-button time for NotifyIcon1_Click. Any other button resets it to 0,
        /// which switches off the ignore check.
        /// </summary>
        internal void NotifyIcon1_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                lastRMouseDownMilSec = System.DateTime.Now.Millisecond;
            }
            else
                lastRMouseDownMilSec = 0;
        }

        /// <summary>
        /// DebuggerStepThrough makes the debugger step over this method. It shows the form only
        /// when it is hidden.
        /// </summary>
        [DebuggerStepThrough()]
        internal void VerifyAppIsVisible()
        {
            if (this.Visible == false)
            {
                this.Show();
            }
        }
        #endregion
        #region Alerts
        /// <summary>
        /// Refresh the alerts... Assumes you are on the main thread.
        /// </summary>
        internal void mnuMesaCurrentAlerts_Click(object sender, EventArgs e)
        {
            // The menu command requests alerts with true. The timer path passes false.
            GetAlertsAsync(true);
        }

        /// <summary>
        /// When logged out the tick returns without touching the timer. Otherwise the timer is
        /// disabled before the request, so each tick starts at most one alerts fetch.
        /// </summary>
        internal void timerGetAlerts_Tick(object sender, EventArgs e)
        {
            try
            {
                if (mesaApiUi.LoggedIn == false) return;
                this.timerGetAlerts.Enabled = false;
                if (!ShouldAvoidAlerts())
                {
                    this.GetAlertsAsync(false);
                }
            }
            catch (Exception exc)
            {
                // Errors from the alerts request are reported with a fixed context message and do
                // not escape the timer event.
                CustomExceptionHandler.HandleException("Error on get alerts", exc);
            }
        }
        #endregion
        #endregion
    }
}
