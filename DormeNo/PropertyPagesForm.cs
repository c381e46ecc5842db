/*
 * Shows the add-in's tabbed properties dialog over an Outlook session and a shared
 * MesaConfiguration, and writes edits back to that configuration, to the ClientConfig singleton
 * and to server registry values. The General tab holds attachment options, logging, and login or
 * logout against a server picked from a combo. It switches between a single sign-on layout and a
 * name-and-password layout as _isSSOForm changes. Scan Folders walks Outlook stores and subfolders
 * by their MAPI ids, counts the items and hands the checked ids to the add-in's scan callback.
 * Options loads link types and billing values from the server once per login, guarded by
 * isOptionsInitialized. OK and Apply both run ApplyChanges, then SaveSettingsToConfiguration, then
 * SaveOptions, and OK closes only when every step succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MesaApi;
using MesaUtilities;
using Mesa;
using Domain;
using Mesa.Config;
using OutlookApp = Microsoft.Office.Interop.Outlook.Application;
using Microsoft.Office.Interop.Outlook;

namespace DormeNo
{
    public partial class PropertyPagesForm : System.Windows.Forms.Form
    {
        #region DATA MEMBERS

        /// <summary>
        /// Lists the direct subfolders of the highlighted store. A row's position is the key that
        /// hashedCheckListBoxSub uses to give back that folder's entry id and store id.
        /// </summary>
        private System.Windows.Forms.CheckedListBox chkLstFolders;
        /// <summary>
        /// Lists the top-level folders of the Outlook session. The MouseDown handler keeps at most
        /// one of them checked, and hashedCheckListBoxMain maps each position to its ids.
        /// </summary>
        private System.Windows.Forms.CheckedListBox chkLstMailFolders;
        /// <summary>
        /// The selection handler tells tabs apart by TabPage Name, not by index, so renaming a page
        /// changes which branch runs for it.
        /// </summary>
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBoxConfiguration;
        private System.Windows.Forms.Label lblFolderName;
        private System.Windows.Forms.Label lblMailItems;
        private System.Windows.Forms.Label lblSelectFolderToScan;
        /// <summary>
        /// Shows the checked subfolder names. It is blanked on Load and whenever the store or
        /// subfolder selection moves.
        /// </summary>
        private System.Windows.Forms.Label lblFolderNameValue;
        /// <summary>
        /// Holds the item total that ScanNow parses back to decide whether there is anything to
        /// scan. Load and selection changes set it to empty text.
        /// </summary>
        private System.Windows.Forms.Label lblMailItemsValue;
        /// <summary>
        /// Shared settings object passed in by the caller. Load reads it and Apply writes to it.
        /// The Options paths, ScanNow and the login-state checks call its CrmHelp directly, so
        /// those paths need both the object and CrmHelp to be set.
        /// </summary>
        private MesaConfiguration currentConfiguration;
        private Infragistics.Win.Misc.UltraButton ultrabtnScanNow;
        private Infragistics.Win.Misc.UltraButton ultrabtnHelp;
        private Infragistics.Win.Misc.UltraButton ultrabtnCancel;
        private System.Windows.Forms.GroupBox groupBox3;
        private Infragistics.Win.Misc.UltraButton ultrabtnLogout;
        /// <summary>
        /// Entry ids of the subfolders that were checked when SetMailItemCountToLabel last ran.
        /// ScanNow passes this list and arlstEntryStoreId unchanged to CallBackScan.
        /// </summary>
        private ArrayList arlstEntryId = new ArrayList();
        private ArrayList arlstEntryStoreId = new ArrayList();
        private System.Windows.Forms.TabPage ExcludeTab;
        /// <summary>
        /// Exclude tab contents. It receives the configuration in the constructor, and
        /// NeedToLoadList is set true after each login or logout so it reloads for the new
        /// connection.
        /// </summary>
        private MesaExcludeListCtrl mesaExcludeListCtrl1;
        private Infragistics.Win.Misc.UltraButton ultrabtnApply;
        private System.Windows.Forms.TabPage AboutTab;
        private Infragistics.Win.Misc.UltraButton ultrabtnOK;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultrachkAutoLogin;
        /// <summary>
        /// Parent of the incoming CC checkbox, which stays enabled only while this one is checked.
        /// </summary>
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultrachkAutoAttachIncoming;
        /// <summary>
        /// Parent of the outgoing CC and BCC checkboxes, which stay enabled only while this one is
        /// checked.
        /// </summary>
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultrachkAutoAttachOutgoing;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultrachkAutoAttachIncomingCC;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultrachkAutoAttachOutgoingBCC;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultrachkAutoAttachOutgoingCC;
        /// <summary>
        /// Mirrors ClientConfig.Instance.Logging rather than a field of the configuration object,
        /// and ApplyChanges saves it separately.
        /// </summary>
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultrachkEnableLogging;
        /// <summary>
        /// This placeholder is listed when no server is configured; selecting it opens the server
        /// configuration dialog.
        /// </summary>
        private const string ConfigureServers = "< Configure Servers >";
        private Infragistics.Win.Misc.UltraButton ultrabtnSetCustomFields;
        private System.Windows.Forms.TabPage GeneralTab;
        private System.Windows.Forms.TabPage ScanFoldersTab;
        private Infragistics.Win.Misc.UltraLabel lblZenreZoHeader;
        internal Infragistics.Win.UltraWinEditors.UltraTextEditor txtPassword;
        internal Infragistics.Win.UltraWinEditors.UltraTextEditor txtUserName;
        internal System.Windows.Forms.Label lblServer;
        internal System.Windows.Forms.Label lblPassword;
        internal System.Windows.Forms.Label lblUserName;
        /// <summary>
        /// MAPI namespace fetched once in the constructor. Folder listing, GetFolderFromID lookups
        /// and custom field creation all go through it.
        /// </summary>
        private Microsoft.Office.Interop.Outlook.NameSpace outlookNameSpace;
        private Infragistics.Win.Misc.UltraFlowLayoutManager ultraFlowLayoutManager1;
        private Infragistics.Win.Misc.UltraButton btnClearOffline;
        private System.Windows.Forms.PictureBox pictureBox1;
        private Infragistics.Win.Misc.UltraButton ultrabtnLogin;
        private Mesa.AboutControl aboutControl;
        /// <summary>
        /// Lists saved servers by friendly name, or only the placeholder when there are none. Login
        /// and Apply read its Text rather than SelectedItem, so a typed name is used as well.
        /// </summary>
        private System.Windows.Forms.ComboBox availableServersComboBox;
        /// <summary>
        /// Shared request manager instance. The Options tab reads and writes its server registry
        /// values under the "OLAddin" section through it.
        /// </summary>
        private CBRestRequestManager _requestManager = MesaApi.OutlookRequestManager.Instance;

        #region BILLING TAB
        private TabPage OptionsTab;
        private System.Windows.Forms.GroupBox grpRelate;
        /// <summary>
        /// Holds the SchemaObject link types read from the server. Its checked items are saved as
        /// ObjectsForLinking and make up the default-link combo's list.
        /// </summary>
        private CheckedListBox chklstObjects;
        private System.ComponentModel.IContainer components;
        private Panel pnlRelate;
        /// <summary>
        /// Checks or unchecks every link type at once. It is never set from saved values, so it
        /// starts unchecked whatever the stored selection is.
        /// </summary>
        private System.Windows.Forms.CheckBox chkAll;
        private GroupBox grpBilling;

        /// <summary>
        /// Default worked hours, saved as BillingDuration. It shows two decimal places.
        /// </summary>
        private NumericUpDown numDuration;
        private Label lblDefaultWorkedHours;
        private Label lblDefaultLinkItem;
        /// <summary>
        /// Offers only the link types checked in chklstObjects. Its DataSource is the List that
        /// chklstObjects_ItemCheck edits in place.
        /// </summary>
        private ComboBox cbDefaultLinkObject;
        private Label lblHours;
        /// <summary>
        /// Saved as DoBillingAfterSend.
        /// </summary>
        private CheckBox chkDoBilling;
        private Label lblNewEmail;
        private Panel pnlOptions;
        /// <summary>
        /// Saved as DefaultRowsToLoad. Its range is 100 to 1000, and it starts at 100.
        /// </summary>
        private NumericUpDown numOfRows;
        private Mesa.CBLabel numOfRowsLabel;
        /// <summary>
        /// These recover a folder's entry id and store id from its list position: Main for stores,
        /// Sub for subfolders.
        /// </summary>
        private HashedCheckListBox hashedCheckListBoxMain = new HashedCheckListBox();
        private HashedCheckListBox hashedCheckListBoxSub = new HashedCheckListBox();
        /// <summary>
        /// This makes Scan Folders read Outlook once per dialog instance.
        /// </summary>
        private bool loadedFoldersOnce = false;
        /// <summary>
        /// Shown while logged out, when the Options panel is disabled.
        /// </summary>
        private Label lblNotLoggedIn;
        /// <summary>
        /// This stays false until Options values are read from the server, and is reset on Load and
        /// on login.
        /// </summary>
        private bool isOptionsInitialized = false;
        /// <summary>
        /// True while the form shows the single sign-on layout, with no name or password fields.
        /// The constructor sets it from the configured server. OnLogin and server selection update
        /// it and call ChangeFormAppearance whenever it changes.
        /// </summary>
        private bool _isSSOForm = false; 
        #endregion BILLING TAB Data memebers
        #endregion DATA MEMBERS

        #region CONSTRUCTOR
        /// <summary>
        /// The SSO flag is read before InitializeComponent. ChangeFormAppearance runs after it
        /// because it moves controls that must already exist.
        /// </summary>
        public PropertyPagesForm(ThisAddIn outlookApplication, MesaConfiguration configuration)
        {
            this.outlookApplication = outlookApplication;
            // "MAPI" is the namespace type Outlook's GetNamespace accepts, and every folder lookup
            // in this form uses the result.
            this.outlookNameSpace = outlookApplication.Application.GetNamespace("MAPI");
            this.currentConfiguration = configuration;
            this._isSSOForm = currentConfiguration.CrmHelp.GetIsSSOLoginEnabled(this.currentConfiguration.ConnectionAvailableServer);
            InitializeComponent();
            this.ChangeFormAppearance();
            // The exclude list control exists only after InitializeComponent, so it receives the
            // configuration here.
            this.mesaExcludeListCtrl1.SetCurrentConfiguration(this.currentConfiguration);
        }
        #endregion

        #region WINFORMS EXTENSION
        /// <summary>
        /// This resets the folder lists, labels and the Options cache, then reads settings.
        /// EnableLoginButtons runs last so it overrides the Login enable set in GetAddInProperties.
        /// </summary>
        private void CRMMainPanelForm_Load(object sender, EventArgs e)
        {
            chkLstMailFolders.Items.Clear();
            chkLstFolders.Items.Clear();
            // The hashed id maps are cleared together with the lists, so positions and stored ids
            // start from the same empty state.
            hashedCheckListBoxMain.ClearList(chkLstMailFolders);
            hashedCheckListBoxSub.ClearList(chkLstFolders);
            lblFolderNameValue.Text = string.Empty;
            lblMailItemsValue.Text = string.Empty;
            this.isOptionsInitialized = false;
            // The dialog always opens on the General tab.
            tabControl1.SelectedIndex = 0;
            // GetAddInProperties fills the checkboxes first. LoadConfiguration then fills the
            // server combo and the credential fields.
            GetAddInProperties();
            this.LoadConfiguration();
            EnableLoginButtons();
        }
        #endregion

        #region CONTROL AND TAB EVENTS
        // General
        private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // About info is fetched each time the tab is shown. Null is passed when there is no
            // connection helper.
            if (tabControl1.SelectedTab.Name == "AboutTab")
            {
                AboutInfo ai = null;

                if (this.currentConfiguration != null
                    && this.currentConfiguration.CrmHelp != null)
                {
                    // GetAboutInfoNew is reached through the worker's UI API object cast to
                    // Mesa.MesaApi. The cast throws if that object is of another type.
                    ai =
                        ((Mesa.MesaApi)currentConfiguration.CrmHelp.Worker.MesaApiUi).
                            GetAboutInfoNew();
                }
                aboutControl.AboutInfo = ai;
            }

            //If exclude tab is selected, refresh excludeList
            if (mesaExcludeListCtrl1 != null)
            {
                if (("ExcludeTab" == tabControl1.SelectedTab.Name))
                {
                    mesaExcludeListCtrl1.FillExcludeList();
                }
                else if ("ScanFoldersTab" == tabControl1.SelectedTab.Name)
                {
                    // Outlook folders are read only on the first visit. This flag is never reset,
                    // so later visits reuse the loaded list.
                    if (!this.loadedFoldersOnce)
                    {
                        LoadFolders();
                        this.loadedFoldersOnce = true;
                    }
                }
                else
                {
                    // Moving to any tab other than Exclude or Scan Folders pushes exclude-list
                    // edits back.
                    mesaExcludeListCtrl1.UpdateExcludeList();
                }
            }

            // This test is separate from the chain above. On the Options tab, the exclude-list
            // update in the else branch therefore runs before the options are loaded.
            if(tabControl1.SelectedTab.Name == "OptionsTab")
            {
                // Options are server data, so the panel is disabled and a notice shown while
                // logged out.
                if(!this.currentConfiguration.CrmHelp.LoggedIn())
                {
                    this.pnlOptions.Enabled = false;
                    this.lblNotLoggedIn.Visible = true;
                }
                else
                {
                    // LoadOptionsDetail returns at once when the values are already loaded, so
                    // revisiting the tab keeps unsaved edits on screen.
                    this.LoadOptionsDetail();
                    this.pnlOptions.Enabled = true;
                    this.lblNotLoggedIn.Visible = false;
                }
            }
        }
        private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            MesaUtilities.MesaUtils.ShellExecProcess("http://www.torlaro.com", string.Empty);
        }

        // Scan Folders
        private void chkLstMailFolders_MouseDown(object sender, MouseEventArgs e)
        {
            // MouseDown fires before CheckOnClick toggles the item. Clearing every check here
            // leaves only the clicked store checked, so at most one store is checked at a time.
            if (chkLstMailFolders.CheckedItems.Count > 0)
            {
                UnselectMailFolders();
            }
        }
        /// <summary>
        /// Subfolders follow the highlighted store, and the labels are cleared until a subfolder is
        /// chosen.
        /// </summary>
        private void chkLstMailFolders_SelectedIndexChanged(object sender, EventArgs e)
        {
            chkLstMailFolders.Text.Trim();
            hashedCheckListBoxSub.ClearList(chkLstFolders);
            lblFolderNameValue.Text = string.Empty;
            lblMailItemsValue.Text = string.Empty;
            LoadSubFolders();
        }
        /// <summary>
        /// Moving the subfolder selection recomputes both labels from the checked subfolders. This
        /// also rebuilds the id lists that ScanNow hands to the scan callback.
        /// </summary>
        private void chkLstFolders_SelectedIndexChanged(object sender, EventArgs e)
        {
            lblFolderNameValue.Text = string.Empty;
            lblMailItemsValue.Text = string.Empty;
            SetFolderNameToLabel();
            SetMailItemCountToLabel();
        }
        private void ultrabtnScanNow_Click(object sender, System.EventArgs e)
        {
            string errMsg = string.Empty;
            // Scanning uploads mail, so it needs a live connection.
            if (!this.currentConfiguration.CrmHelp.LoggedIn())
            {
                errMsg = "The Torlaro system is offline.  Unable to upload messages.";
                ShowErrMsg(errMsg);
                return;
            }

            // The count is read back from the label text that SetMailItemCountToLabel wrote, not
            // recounted here.
            if (chkLstMailFolders.CheckedIndices.Count >= 0
                && chkLstFolders.CheckedIndices.Count >= 0
                && MesaUtilsBase.ParseInteger(lblMailItemsValue.Text) == 0)
            {
                MesaUtils.ShowInfoMsg("There are no Mail Items in the folder to scan.");
            }
            else
            {
                // A highlighted subfolder is required before the scan callback runs.
                if (chkLstFolders.Text.Length > 0)
                {
                    // These are the id lists built by SetMailItemCountToLabel, so the scan covers
                    // the same folders that were counted.
                    this.outlookApplication.CallBackScan(arlstEntryId,
                                                         arlstEntryStoreId);
                }
                else
                {
                    MesaUtils.ShowInfoMsg("There are no Mail Items in the folder to scan.");
                }
            }
        }

        // Exit
        private void ultrabtnCancel_Click(object sender, EventArgs e)
        {
            // ApplyChanges is not called on this path, so edits on the General and Options tabs
            // are not saved.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        private void ultrabtnHelp_Click(object sender, System.EventArgs e)
        {
        }
        private void ultrabtnApply_Click(object sender, EventArgs e)
        {
            // Apply saves without closing and ignores the result. Every failing path inside
            // ApplyChanges has already shown its own message.
            ApplyChanges();
        }
        private void ultrabtnOK_Click(object sender, System.EventArgs e)
        {
            // A failed apply keeps the dialog open.
            if (!ApplyChanges())
            {
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        /// <summary>
        /// Returns false only when the configuration is missing or SaveSettingsToConfiguration
        /// fails. The logging switch is saved before that call, so it stays saved either way.
        /// </summary>
        private bool ApplyChanges()
        {
            if (this.currentConfiguration == null)
            {
                AddinExceptionHandler.ShowErrMsg(MesaHelper.ErrorInvalidConfigurationObject);
                return false;
            }

            // Client config is rewritten only when the logging choice actually changed.
            if (ClientConfig.Instance.Logging != ultrachkEnableLogging.Checked)
            {
                ClientConfig.Instance.Logging = ultrachkEnableLogging.Checked;
                ClientConfig.Instance.Save();
            }

            return SaveSettingsToConfiguration();
        }

        // Login/Logout
        private void OnLogin(object sender, System.EventArgs e)
        {
            // Login is disabled at once so a second click can't start another login while this one
            // runs.
            ultrabtnLogin.Enabled = false;
            // The flag is cleared only after a successful login, where EnableLoginButtons has
            // already set the Login button. Every other exit re-enables Login in the finally
            // block.
            bool enableButtonAfterwards = true;
            try
            {
                if (currentConfiguration == null)
                {
                    AddinExceptionHandler.ShowErrMsg(MesaHelper.ErrorInvalidConfigurationObject);
                    return;
                }
                if (!currentConfiguration.EnabledAddIn)
                {
                    AddinExceptionHandler.ShowErrMsg(MesaHelper.ErrorCannotLogInAddInNotEnabled);
                    return;
                }

                if (currentConfiguration.CrmHelp != null)
                {
                    // The cursor is restored in finally on every exit, including the early returns
                    // below.
                    Cursor.Current = Cursors.WaitCursor;

                    // The typed server and credentials are stored in the client configuration. The
                    // returned entry is removed again below if the login fails.
                    CbServerInfo oldServer = ClientConfig.UpdateConfiguration(availableServersComboBox.Text, txtUserName.Text, txtPassword.Text);

                    // The connection server is read back from ClientConfig after
                    // UpdateConfiguration rather than taken straight from the combo text.
                    currentConfiguration.ConnectionAvailableServer = ClientConfig.Instance.LastOutlookServer;
                    currentConfiguration.ConnectionLoginName = txtUserName.Text;
                    currentConfiguration.ConnectionLoginPwd = txtPassword.Text;
                    // SSO is decided by the server now chosen, not by the layout currently shown.
                    bool isSSOLogin = currentConfiguration.CrmHelp.GetIsSSOLoginEnabled(currentConfiguration.ConnectionAvailableServer);
                    // When switching from an SSO server to one that is not, the form is redrawn
                    // with the name and password fields shown, and the method stops there. The
                    // user can then fill them in before logging in.
                    if (!isSSOLogin && this._isSSOForm) 
                    {
                        this._isSSOForm = false;
                        this.ChangeFormAppearance();
                        this.ultrabtnLogin.Enabled = true;
                        return;
                    }
                    else
                    {
                        // Otherwise the login runs first, and the layout is redrawn only after it
                        // succeeds.
                        bool isFormAppearanceDifferent = this._isSSOForm != isSSOLogin;
                        this._isSSOForm = isSSOLogin;
                        // Login(false) returns an error message that is empty on success. LoggedIn
                        // is checked as well, so an empty message alone does not count as a
                        // connection.
                        string loginErrMsg = currentConfiguration.CrmHelp.Login(false);

                        if (loginErrMsg.Length > 0 || !currentConfiguration.CrmHelp.LoggedIn())
                        {
                            if (oldServer != null)
                            {
                                ClientConfig.RemoveServerFromConfiguration(oldServer);
                            }

                            AddinExceptionHandler.ShowFormatedErrMsg("Unable to login", loginErrMsg);
                            return;
                        }

                        // The combo is set to the name stored as the connected server.
                        availableServersComboBox.Text = this.currentConfiguration.ConnectionAvailableServer;
                        if (isFormAppearanceDifferent) { this.ChangeFormAppearance(); }

                        if (!currentConfiguration.CrmHelp.LoggedIn() && loginErrMsg.Length > 0)
                        {
                            AddinExceptionHandler.ShowErrMsg("The Torlaro Outlook Add-in is not connected to the Torlaro Server.  You will need to reconnect to Torlaro via the Properties toolbar button."
                                + loginErrMsg);
                        }
                        else
                        {
                            EnableLoginButtons();
                            enableButtonAfterwards = false;
                            // Mail queued while offline is uploaded right after connecting.
                            this.UploadOfflineMessageNow();
                        }
                        // The exclude list and the Options tab hold data from the server just
                        // logged into, so both are marked for reload.
                        mesaExcludeListCtrl1.NeedToLoadList = true;
                        // SaveConfiguration also rebuilds the combo, and it reselects the name set
                        // above by matching the text.
                        SaveConfiguration();
                        this.isOptionsInitialized = false;
                    }
                }
            }
            catch (System.Exception ex)
            {
                ShowErrMsg("ERROR:  Unable to properly log into the Torlaro server." +
                           "\r\n\r\nReason:  " + ex.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                if (enableButtonAfterwards)
                {
                    ultrabtnLogin.Enabled = true;
                }
            }
        }
        /// <summary>
        /// The add-in counts as logged in only when it is enabled and the helper reports a
        /// connection. Server and credentials are locked while connected.
        /// </summary>
        private void EnableLoginButtons()
        {
            bool bLoggedIn = false;
            if (currentConfiguration != null
                && currentConfiguration.CrmHelp != null
                && currentConfiguration.EnabledAddIn
                && currentConfiguration.CrmHelp.LoggedIn())
            {
                bLoggedIn = true;
            }

            // Exactly one of Login and Logout is enabled after this runs.
            ultrabtnLogout.Enabled = bLoggedIn;
            ultrabtnLogin.Enabled = !bLoggedIn;

            txtUserName.Enabled = !bLoggedIn;
            txtPassword.Enabled = !bLoggedIn;
            availableServersComboBox.Enabled = !bLoggedIn;
        }
        private void ultrabtnLogout_Click(object sender, EventArgs e)
        {
            this.Logout();
        }

        // General - Attachment Options
        private void ultrachkAutoAttachIncoming_CheckedChanged(object sender, EventArgs e)
        {
            // CC (and BCC below) are editable only while their parent option is on.
            bool enable = ultrachkAutoAttachIncoming.Checked;
            this.ultrachkAutoAttachIncomingCC.Enabled = enable;
        }
        private void ultrachkAutoAttachOutgoing_CheckedChanged(object sender, EventArgs e)
        {
            bool enable = ultrachkAutoAttachOutgoing.Checked;
            this.ultrachkAutoAttachOutgoingCC.Enabled = enable;
            this.ultrachkAutoAttachOutgoingBCC.Enabled = enable;
        }

        /// <summary>
        /// Custom fields need the add-in, the MAPI namespace, the configuration and its helper. If
        /// any of them is missing, the click does nothing.
        /// </summary>
        private void ultrabtnSetCustomFields_Click(object sender, EventArgs e)
        {
            if (outlookApplication != null &&
                outlookNameSpace != null &&
                currentConfiguration != null &&
                currentConfiguration.CrmHelp != null)
            {
                currentConfiguration.CrmHelp.CreateCustomFields(outlookApplication,
                                                                outlookNameSpace);
            }
        }

        #endregion

        #region FORM EVENTS

        /// <summary>
        /// Shows the server configuration dialog modally, owned by this form. The caller reloads
        /// the server list only when this returns OK.
        /// </summary>
        private DialogResult OpenConfigurationForm()
        {
            return new ConfigurationForm().ShowDialog(this);
        }

        private void ListAvailableServers()
        {
		}
        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Copies the configuration's saved switches into the General tab and writes nothing back.
        /// A failure part way leaves the earlier checkboxes set and shows one message.
        /// </summary>
        private void GetAddInProperties()
        {
            if (currentConfiguration == null)
                return;

            try
            {
                ultrachkAutoAttachIncoming.Checked = currentConfiguration.AutoAttachIncoming;
                ultrachkAutoAttachIncomingCC.Checked = currentConfiguration.AutoAttachIncomingCC;
                ultrachkAutoAttachOutgoing.Checked = currentConfiguration.AutoAttachOutgoing;
                ultrachkAutoAttachOutgoingCC.Checked = currentConfiguration.AutoAttachOutgoingCC;
                ultrachkAutoAttachOutgoingBCC.Checked = currentConfiguration.AutoAttachOutgoingBCC;

                // Setting Checked raises CheckedChanged only when the value changes, so an
                // unchecked parent may never run its handler. The children are disabled explicitly
                // instead.
                if (!ultrachkAutoAttachIncoming.Checked)
                {
                    this.ultrachkAutoAttachIncomingCC.Enabled = false;
                }

                if (!ultrachkAutoAttachOutgoing.Checked)
                {
                    this.ultrachkAutoAttachOutgoingCC.Enabled = false;
                    this.ultrachkAutoAttachOutgoingBCC.Enabled = false;
                }

                ultrachkAutoLogin.Checked = currentConfiguration.AutoLogin;
                ultrachkEnableLogging.Checked = ClientConfig.Instance.Logging;
                ultrabtnLogin.Enabled = true;
            }
            catch (System.Exception ex)
            {
                ShowErrMsg("ERROR:  Unable to properly retrieve the Torlaro addmin properties." +
                           "\r\n\r\nReason:  " + ex.Message);
            }
        }
        /// <summary>
        /// Copies the dialog into currentConfiguration and into the connection worker, saves it,
        /// pushes exclude-list edits and then the server options. It returns false on a missing
        /// configuration or on a SaveOptions error.
        /// </summary>
        private bool SaveSettingsToConfiguration()
        {
            if (currentConfiguration == null)
            {
                AddinExceptionHandler.ShowErrMsg(MesaHelper.ErrorInvalidConfigurationObject);
                return false;
            }

            currentConfiguration.AutoLogin = ultrachkAutoLogin.Checked;
            // Applying always turns the add-in on and working offline off, whatever they were
            // before.
            currentConfiguration.WorkOffline = false;
            currentConfiguration.EnabledAddIn = true;

            //Auto incoming
            currentConfiguration.AutoAttachIncoming = ultrachkAutoAttachIncoming.Checked;
            // A child is cleared while its parent is off, before the children are copied into the
            // configuration. This way a disabled CC or BCC is never saved as on.
            if (!currentConfiguration.AutoAttachIncoming)
            {
                this.ultrachkAutoAttachIncomingCC.Checked = false;
            }

            //Auto outgoing
            currentConfiguration.AutoAttachOutgoing = ultrachkAutoAttachOutgoing.Checked;
            if (!currentConfiguration.AutoAttachOutgoing)
            {
                this.ultrachkAutoAttachOutgoingCC.Checked = false;
                this.ultrachkAutoAttachOutgoingBCC.Checked = false;
            }

            // These lines must stay after the clearing above.
            currentConfiguration.AutoAttachIncomingCC = ultrachkAutoAttachIncomingCC.Checked;
            currentConfiguration.AutoAttachOutgoingCC = ultrachkAutoAttachOutgoingCC.Checked;
            currentConfiguration.AutoAttachOutgoingBCC = ultrachkAutoAttachOutgoingBCC.Checked;

            currentConfiguration.ConnectionAvailableServer = availableServersComboBox.Text;
            currentConfiguration.ConnectionLoginName = txtUserName.Text;
            currentConfiguration.ConnectionLoginPwd = txtPassword.Text;

            // The worker gets the same credentials the dialog shows.
            if (currentConfiguration.CrmHelp != null &&
                currentConfiguration.CrmHelp.Worker != null)
            {
                currentConfiguration.CrmHelp.Worker.LoginName = txtUserName.Text;
                currentConfiguration.CrmHelp.Worker.Server = availableServersComboBox.Text;
                currentConfiguration.CrmHelp.Worker.LoginPwd = txtPassword.Text;
            }

            // Local settings are saved before the server options, so they persist even when
            // SaveOptions fails.
            currentConfiguration.SaveSettings();

            // Save Exclude List
            if (mesaExcludeListCtrl1 != null)
            {
                mesaExcludeListCtrl1.UpdateExcludeList();
            }

            // SaveOptions returns null or empty on success and a message on failure, and this
            // check treats both empty forms as success.
            string error = SaveOptions();
            if (!string.IsNullOrEmpty(error))
            {
                AddinExceptionHandler.ShowErrMsg(error);
                return false;
            }

            if (currentConfiguration.WorkOffline)
            {
                this.Logout();
            }

            // The buttons are refreshed last, so they reflect any logout above.
            EnableLoginButtons();

            return true;
        }
        /// <summary>
        /// Writes the Options tab to server registry values under "OLAddin" and then commits them
        /// with SaveAppRegistry. The key names must match those LoadOptionsDetail reads.
        /// </summary>
        private string SaveOptions()
        {
            // Options live on the server, so nothing is written while logged out or before they
            // were read from the server, and Apply still succeeds.
            if (!this.currentConfiguration.CrmHelp.LoggedIn() || !this.isOptionsInitialized)
            {
                return string.Empty;
            }

            string serverValues = string.Empty;
            List<string> ids = new List<string>();
            // The checked items are the SchemaObject instances that LoadOptionsDetail added, so
            // the foreach cast holds for each of them.
            foreach (SchemaObject so in chklstObjects.CheckedItems)
            {
                ids.Add(so.Id.ToString());
            }
            // The ids are comma-joined, e.g. "3,7,12". LoadOptionsDetail splits on the same
            // separator.
            serverValues = string.Join(",", ids.ToArray());

            this._requestManager.SetServerRegistryValue("OLAddin", "ObjectsForLinking", serverValues);
            // Invariant culture keeps '.' as the decimal separator whatever the user's locale,
            // e.g. "1.50".
            this._requestManager.SetServerRegistryValue("OLAddin", "BillingDuration", this.numDuration.Value.ToString(CultureInfo.InvariantCulture));
            this._requestManager.SetServerRegistryValue("OLAddin", "DoBillingAfterSend", this.chkDoBilling.Checked.ToString());
            SchemaObject defaultLink = this.cbDefaultLinkObject.SelectedItem as SchemaObject;
            // With no default selected, the stored DefaultLinkObject is not written.
            if (defaultLink != null)
            {
                this._requestManager.SetServerRegistryValue("OLAddin", "DefaultLinkObject", defaultLink.Id.ToString());
            }
            // Value is a whole number within 100 to 1000, written in the current culture, for
            // example "250".
            this._requestManager.SetServerRegistryValue("OLAddin", "DefaultRowsToLoad", this.numOfRows.Value.ToString());

            // A non-empty message from SaveAppRegistry is returned as the error, which is shown
            // and keeps OK from closing the dialog. An empty message leads to a null return,
            // meaning success.
            string msg = ((Mesa.MesaApi)this.currentConfiguration.CrmHelp.Worker.MesaApiUi).SaveAppRegistry();

            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }

            return null;
        }
        /// <summary>
        /// Fills the store list from the session's top-level folders, keyed by position, so
        /// LoadSubFolders can recover each folder's ids later.
        /// </summary>
        private void LoadFolders()
        {
            if (outlookApplication == null || outlookNameSpace == null)
            {
                ShowErrMsg(MesaHelper.ErrorInvalidOutlookInstance);
                return;
            }

            try
            {
                // ctr counts the folders in the order they are added and is the position key that
                // SetValues stores.
                int ctr = 0;
                foreach (MAPIFolder folder in outlookNameSpace.Folders)
                {
                    // Entry id and store id are kept together as "EntryID,StoreID", so both can be
                    // handed back to GetFolderFromID later.
                    string entryID_StoreID =
                        folder.EntryID.ToString() + "," +
                        folder.StoreID.ToString();
                    hashedCheckListBoxMain.SetValues(chkLstMailFolders, entryID_StoreID,
                                                     ctr,
                                                     folder.Name.Trim());
                    ctr++;
                }
            }
            catch (System.Exception ex)
            {
                // Folders read before a failure stay listed.
                ShowErrMsg("ERROR:  Unable to properly load email folders to select email to scan.\r\n\r\n" +
                            "Reason: " + ex.Message);
            }
        }
        /// <summary>
        /// Fills chkLstFolders from the highlighted store's direct subfolders and skips names the
        /// configuration excludes from scanning. An empty store Text means nothing is highlighted,
        /// so nothing is loaded.
        /// </summary>
        private void LoadSubFolders()
        {
            if (currentConfiguration != null
                && chkLstMailFolders.Text.Length > 0)
            {
                // This uses the highlighted store, which may differ from the checked one.
                int selectedIdx = chkLstMailFolders.SelectedIndex;
                string entryId = hashedCheckListBoxMain.GetEntryId(chkLstMailFolders, selectedIdx);
                string storeId = hashedCheckListBoxMain.GetStoreId(chkLstMailFolders, selectedIdx);
                try
                {
                    // GetFolderFromID needs both ids, because it looks up the entry inside the
                    // given store.
                    MAPIFolder mapiFolder = outlookNameSpace.Session.GetFolderFromID(entryId, storeId);
                    int ctr = 0;
                    foreach (MAPIFolder subFolder in mapiFolder.Folders)
                    {
                        // Excluded folders are skipped without taking a position, so positions
                        // stay contiguous with the list. Example: Inbox, Junk (excluded), Sent
                        // become positions 0 and 1.
                        if (!currentConfiguration.ExcludedFolderFromScan(subFolder.Name.Trim()))
                        {
                            string entryID_StoreID =
                                subFolder.EntryID.ToString() + "," +
                                subFolder.StoreID.ToString();
                            hashedCheckListBoxSub.SetValues(chkLstFolders, entryID_StoreID,
                                                            ctr,
                                                            subFolder.Name.Trim());
                            ctr++;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    ShowErrMsg("ERROR:  Unable to properly load email subfolders to select mail items to scan.\r\n\r\n" +
                                "Reason: " + ex.Message);
                }
            }
        }
        private void UnselectMailFolders()
        {
            // This always unchecks the first entry of CheckedIndices, because that collection
            // shrinks with each uncheck. Walking it by a rising index would skip items.
            while (chkLstMailFolders.CheckedIndices.Count > 0)
            {
                chkLstMailFolders.SetItemChecked(chkLstMailFolders.CheckedIndices[0], false);
            }
        }
        /// <summary>
        /// Joins the checked subfolder names with commas, for example "Inbox, Sent Items". With
        /// nothing checked the label is left empty.
        /// </summary>
        private void SetFolderNameToLabel()
        {
            StringBuilder sb = new StringBuilder(100);

            for (int i = 0; i < chkLstFolders.CheckedIndices.Count; i++)
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append(chkLstFolders.Items[chkLstFolders.CheckedIndices[i]]);
            }

            lblFolderNameValue.Text = sb.ToString();
        }
        /// <summary>
        /// Rebuilds the id lists for the checked subfolders and shows their total item count. On an
        /// error the label keeps the empty text its caller set.
        /// </summary>
        private void SetMailItemCountToLabel()
        {
            int ctr = 0;
            try
            {
                // The two id lists are rebuilt from scratch so they match the current checks
                // exactly. They are parallel: entry id i belongs with store id i.
                arlstEntryId.Clear();
                arlstEntryStoreId.Clear();

                for (int i = 0; i < chkLstFolders.Items.Count; i++)
                {
                    if (chkLstFolders.GetItemChecked(i))
                    {
                        arlstEntryId.Add(hashedCheckListBoxSub.GetEntryId(chkLstFolders, i));
                        arlstEntryStoreId.Add(hashedCheckListBoxSub.GetStoreId(chkLstFolders, i));
                    }
                }

                for (int i = 0; i < arlstEntryId.Count; i++)
                {
                    // Each folder is opened again by its ids so that Items.Count reflects its
                    // current contents.
                    MAPIFolder mapiFolder = outlookNameSpace.Session.GetFolderFromID((string)arlstEntryId[i],
                                                                                     (string)arlstEntryStoreId[i]);
                    // This is the total across all checked folders. Example: folders with 40 and
                    // 25 items show "65".
                    ctr += mapiFolder.Items.Count;
                }
                lblMailItemsValue.Text = ctr.ToString();
            }
            catch (System.Exception ex)
            {
                ShowErrMsg("ERROR:  Unable to properly count and show the mail items to be scanned.\r\n\r\n" +
                            "Reason: " + ex.Message);
            }
        }
        /// <summary>
        /// Logs out through the connection helper and marks the exclude list for reload. Any
        /// exception is shown as a message.
        /// </summary>
        private void Logout()
        {
            // The button is disabled first so a second click can't start another logout while this
            // one runs.
            this.ultrabtnLogout.Enabled = false;
            try 
            {
                if (currentConfiguration == null)
                {
                    AddinExceptionHandler.ShowErrMsg(MesaHelper.ErrorInvalidConfigurationObject);
                    return;
                }

                Cursor.Current = Cursors.WaitCursor;

                if (currentConfiguration.CrmHelp != null)
                {
                    currentConfiguration.CrmHelp.Logout();
                    this.mesaExcludeListCtrl1.NeedToLoadList = true;
				}
			}
			catch (System.Exception ex)
            {
                ShowErrMsg("ERROR:  An error occurred while logging out of the Torlaro system.\r\n\r\n" +
                            "Reason: " + ex.Message);
            }
            // This runs whether or not logout threw, so the buttons follow the reported connection
            // state.
            this.EnableLoginButtons();
            Cursor.Current = Cursors.Default;
        }
        private void ShowErrMsg(string msg)
        {
            // The configuration's error display is preferred. The add-in handler is the fallback
            // when there is no configuration.
            if (currentConfiguration != null)
            {
                currentConfiguration.ShowErrMsg(msg);
            }
            else
            {
                AddinExceptionHandler.ShowErrMsg(msg);
            }
        }

        /// <summary>
        /// The SSO layout hides name and password and moves the server row up into their place. The
        /// group shrinks from 138 to 96 pixels high, and Auto login and Clear Offline Files move up
        /// 40. The non-SSO values match the designer layout.
        /// </summary>
        private void ChangeFormAppearance()
        {
            if (this._isSSOForm)
            {
                lblServer.Location = new System.Drawing.Point(9, 27);
                availableServersComboBox.Location = new System.Drawing.Point(76, 22);
                groupBox3.Size = new System.Drawing.Size(260, 96);
                ultrabtnLogout.Location = new System.Drawing.Point(76, 60);
                ultrabtnLogin.Location = new System.Drawing.Point(157, 60);
                ultrachkAutoLogin.Location = new System.Drawing.Point(264, 218);
                btnClearOffline.Location = new System.Drawing.Point(414, 218);
            }
            else
            {
                lblServer.Location = new System.Drawing.Point(9, 79);
                availableServersComboBox.Location = new System.Drawing.Point(76, 74);
                groupBox3.Size = new System.Drawing.Size(260, 138);
                ultrabtnLogout.Location = new System.Drawing.Point(76, 102);
                ultrabtnLogin.Location = new System.Drawing.Point(157, 102);
                ultrachkAutoLogin.Location = new System.Drawing.Point(264, 258);
                btnClearOffline.Location = new System.Drawing.Point(414, 258);
            }
            this.lblPassword.Visible = !this._isSSOForm;
            this.lblUserName.Visible = !this._isSSOForm;
            this.txtPassword.Visible = !this._isSSOForm;
            // The fields are disabled as well as hidden so they can't take input.
            this.txtPassword.Enabled = !this._isSSOForm;
            this.txtUserName.Visible = !this._isSSOForm;
            this.txtUserName.Enabled = !this._isSSOForm;
        }

        #region Configuration methods

        private void SaveConfiguration()
        {
            // The list is reloaded after saving so servers added or removed by the login show up.
            ClientConfig.Instance.Save();
            this.LoadAvailableServers();
        }

        /// <summary>
        /// Fills the server combo and, when a saved entry matches, the credential fields. Any
        /// exception goes to the add-in exception handler tagged with this method's name.
        /// </summary>
        private void LoadConfiguration()
        {
            try
            {
                availableServersComboBox.Items.Clear();

                ClientConfig config = ClientConfig.Instance;

                this.LoadAvailableServers();

                // Select last logged in server.
                if (!string.IsNullOrEmpty(config.LastOutlookServer))
                {
                    availableServersComboBox.Text = config.LastOutlookServer;

                    // Find returns null when no saved server has this friendly name, and the
                    // credential fields are then left as they are.
                    CbServerInfo cbServerInfo = config.ServerList.Find(delegate(CbServerInfo s)
                    {
                        return s.FriendlyName == availableServersComboBox.Text;
                    });

                    if (cbServerInfo != null)
                    {
                        // SSO servers never prefill name or password.
                        this.txtUserName.Text = _isSSOForm ? string.Empty : (cbServerInfo.UserName ?? "");
                        this.txtPassword.Text = _isSSOForm ? string.Empty : (cbServerInfo.Password ?? "");
                    }
                }

                // Connected to server that is not in server data base.
                if (availableServersComboBox.SelectedIndex < 0
                    && this.currentConfiguration.CrmHelp.LoggedIn()
                    && this.currentConfiguration.ConnectionAvailableServer.Length > 0)
                {
                    availableServersComboBox.Text = this.currentConfiguration.ConnectionAvailableServer;
                    this.txtUserName.Text = _isSSOForm ? string.Empty : (this.currentConfiguration.ConnectionLoginName ?? "");
                    this.txtPassword.Text = _isSSOForm ? string.Empty : (this.currentConfiguration.ConnectionLoginPwd ?? "");
                }

                // The fallback order is the last server, then the live connection, then the first
                // entry.
                if (availableServersComboBox.SelectedIndex < 0
                    && availableServersComboBox.Items.Count > 0)
                {
                    availableServersComboBox.SelectedIndex = 0;
                }

                // An empty list gets only the placeholder, so the combo still offers a way to
                // configure servers.
                if (availableServersComboBox.Items.Count == 0)
                {
                    // The placeholder is added after the fallback above, so it is never selected
                    // automatically.
                    availableServersComboBox.Items.Add(ConfigureServers);
                }
            }
            catch (System.Exception ex)
            {
                string methodName = String.Format("{0} {1}", "PropertyPagesForm", "LoadConfiguration");
                AddinExceptionHandler.HandleException(ex, true, System.Guid.Empty, methodName, null);
            }
        }

        /// <summary>
        /// Rebuilds the combo from ClientConfig's server list, in list order.
        /// </summary>
        private void LoadAvailableServers()
        {
            // Save selected server name to set selected value in available list.
            string selectedServerName = availableServersComboBox.Text;

            // Clearing Items loses the selection, so the saved name is reselected by match.
            // Servers with blank friendly names are not listed.
            availableServersComboBox.Items.Clear();

            for (int i = 0; i < ClientConfig.Instance.ServerList.Count; i++)
            {
                CbServerInfo cbServerInfo = ClientConfig.Instance.ServerList[i];

                if (!string.IsNullOrEmpty(cbServerInfo.FriendlyName))
                {
                    availableServersComboBox.Items.Add(cbServerInfo.FriendlyName);

                    if (cbServerInfo.FriendlyName == selectedServerName)
                    {
                        // If two entries share a friendly name, the later one ends up selected.
                        availableServersComboBox.SelectedIndex = availableServersComboBox.Items.Count - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Queued offline mail is uploaded through the helper. Without a configuration or helper
        /// this does nothing.
        /// </summary>
        private void UploadOfflineMessageNow()
        {
            if (currentConfiguration != null && currentConfiguration.CrmHelp != null)
                currentConfiguration.CrmHelp.UploadQueuedMessages(Guid.Empty, null);
        }

        #endregion Configuration methods

        #region Billing Tab Methods

        /// <summary>
        /// Reads link types and registry values from the server into the Options tab, builds the
        /// default-link list from the checked types, and marks the tab as loaded.
        /// </summary>
        private void LoadOptionsDetail()
        {
            // Server values are read once per login. Load and a successful login reset
            // isOptionsInitialized, so the tab fetches again from the current server.
            if(!this.currentConfiguration.CrmHelp.LoggedIn() || this.isOptionsInitialized)
            {
                return;
            }

            // Load Objects for linking
            List<SchemaObject> objectTypeList = this._requestManager.GetObjectTypeList().ToList();
            this.chklstObjects.Items.Clear();
            // Adding the items this way leaves them unchecked. Only the SetItemChecked calls below
            // check them.
            this.chklstObjects.Items.AddRange(objectTypeList.ToArray());

            //Load Default linking
            int linkId = MesaUtilsBase.ParseInteger(this._requestManager.GetServerRegistryValue("OLAddin", "DefaultLinkObject"));
            List<SchemaObject> smallList = new List<SchemaObject>();
            // When the stored default is not among the checked types, or nothing is stored, index
            // 0 is selected.
            int defaultSelectedIndex = 0;
            string selected = this._requestManager.GetServerRegistryValue("OLAddin", "ObjectsForLinking");
            if (!string.IsNullOrEmpty(selected))
            {
                string[] selectedIds = selected.Split(',');
                for (int i = 0; i < this.chklstObjects.Items.Count; i++)
                {
                    var so = this.chklstObjects.Items[i] as SchemaObject;
                    // Ids are matched as strings against the comma-separated value that
                    // SaveOptions writes.
                    if (so != null && Array.IndexOf(selectedIds, so.Id.ToString()) > -1)
                    {
                        this.chklstObjects.SetItemChecked(i, true);
                        if (so.Id == linkId)
                        {
                            // Count is read before the Add, which gives the index this object is
                            // about to take. Example: with checked ids 5, 9 and 12 and
                            // DefaultLinkObject 9, the index is 1.
                            defaultSelectedIndex = smallList.Count;
                        }
                        smallList.Add(so);
                    }
                }
            }

            // The combo binds to Id and Name by property name, so SchemaObject must expose both.
            this.cbDefaultLinkObject.ValueMember = "Id";
            this.cbDefaultLinkObject.DisplayMember = "Name";
            // A new list is assigned on each load. Any items that ItemCheck added to an earlier
            // list during the checks above are dropped here.
            this.cbDefaultLinkObject.DataSource = smallList;
            if (smallList.Count > 0)
            {
                this.cbDefaultLinkObject.SelectedIndex = defaultSelectedIndex;
            }

            //Load Billing duration
            grpBilling.Visible = this.currentConfiguration.CrmHelp.BillableType != null;
            if (this.grpBilling.Visible)
            {
                string duration = this._requestManager.GetServerRegistryValue("OLAddin", "BillingDuration");
                if (!string.IsNullOrEmpty(duration))
                {
                    // NumericUpDown throws when Value is outside Minimum to Maximum. Here that
                    // range is the default 0–100, with two decimal places.
                    this.numDuration.Value = MesaUtilsBase.ParseDecimal(duration);
                }
                string doBilling = this._requestManager.GetServerRegistryValue("OLAddin", "DoBillingAfterSend");
                if (!string.IsNullOrEmpty(doBilling))
                {
                    // The value is compared in lower case because SaveOptions writes
                    // bool.ToString(), which is "True" or "False".
                    this.chkDoBilling.Checked = (doBilling.ToLower() == "true");
                }
                string rowsToLoad = this._requestManager.GetServerRegistryValue("OLAddin", "DefaultRowsToLoad");
                if (!string.IsNullOrEmpty(rowsToLoad))
                {
                    // numOfRows accepts only 100–1000, and a stored value outside that range makes
                    // the setter throw.
                    this.numOfRows.Value = MesaUtilsBase.ParseInteger(rowsToLoad);
                }
            }
            // The flag is set last, so an exception above leaves the tab to be read again on the
            // next visit.
            this.isOptionsInitialized = true;
        }

        /// <summary>
        /// Deletes every top-level file in the offline mail folder after the user answers Yes.
        /// </summary>
        private void btnClearOffline_Click(object sender, EventArgs e)
        {
            if(MessageBox.Show(this, "This will delete all offline torlaro emails, are you sure you want to do this?",
                "Delete Offline Emails", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                try
                {
                    // GetFiles lists only the top level, so subdirectories are untouched. The
                    // first failure stops the remaining deletions and shows one message.
                    DirectoryInfo info = new DirectoryInfo(this.currentConfiguration.OfflineMailPath);
                    FileInfo[] files = info.GetFiles();
                    foreach(FileInfo file in files)
                    {
                        file.Delete();
                    }
                }
                catch
                {
                    // Any exception, including a missing folder, ends up as this single message.
                    this.ShowErrMsg("Some files cannot be deleted");
                }
            }
        }

        private void chkAll_CheckedChanged(object sender, EventArgs e)
        {
            // Each SetItemChecked raises ItemCheck, which adds the type to the default-link combo
            // or removes it.
            for (int i = 0; i < this.chklstObjects.Items.Count; i++)
            {
                this.chklstObjects.SetItemChecked(i, this.chkAll.Checked);
            }
        }

        /// <summary>
        /// ItemCheck fires before the item's state changes, so e.NewValue, not CheckedItems, tells
        /// which way the item is going. The handler keeps the default-link combo's list equal to
        /// the checked link types.
        /// </summary>
        private void chklstObjects_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Items are the SchemaObjects from LoadOptionsDetail, and anything else is ignored.
            SchemaObject selectedObject = this.chklstObjects.Items[e.Index] as SchemaObject;
            if (selectedObject == null)
            {
                return;
            }

            // Until LoadOptionsDetail binds the combo there is no list. Checks made while loading
            // return here, and LoadOptionsDetail builds the list itself.
            List<SchemaObject> defaultLinkItems = cbDefaultLinkObject.DataSource as List<SchemaObject>;
            if (defaultLinkItems == null)
            {
                return;
            }

            if (e.NewValue == CheckState.Checked)
            {
                int selectedItemId = 0;
                if (this.cbDefaultLinkObject.SelectedIndex >= 0
                    && this.cbDefaultLinkObject.SelectedIndex < defaultLinkItems.Count)
                {
                    selectedItemId = defaultLinkItems[this.cbDefaultLinkObject.SelectedIndex].Id;
                }

                defaultLinkItems.Add(selectedObject);
                // Sorting by SchemaObject's default comparison reorders the list, so the old
                // SelectedIndex may no longer point at the same item. The Id saved above is used
                // to find it again.
                defaultLinkItems.Sort();
                // The same list instance is reassigned, so DataSource is cleared first to make the
                // combo rebind and show the change.
                this.cbDefaultLinkObject.DataSource = null;
                this.cbDefaultLinkObject.DataSource = defaultLinkItems;
                // An Id of 0 means nothing was selected, so the combo keeps whatever selection the
                // rebind gives it.
                if (selectedItemId > 0)
                {
                    for (int i = 0; i < defaultLinkItems.Count; i++)
                    {
                        if (defaultLinkItems[i].Id == selectedItemId)
                        {
                            this.cbDefaultLinkObject.SelectedIndex = i;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Unchecking removes the type by Id, so the combo never offers a type that is not
                // checked.
                for (int i = 0; i < defaultLinkItems.Count; i++)
                {
                    if (defaultLinkItems[i].Id == selectedObject.Id)
                    {
                        // Moves the selection to follow its item. Example: with [A, B, C] and C
                        // selected (2), removing B (1) moves the selection to 1, which is still C.
                        // If the removed item itself was selected, the first entry is selected.
                        int selectedLinkIdx = this.cbDefaultLinkObject.SelectedIndex;
                        if (selectedLinkIdx > i)
                        {
                            --selectedLinkIdx;
                        }
                        else if (selectedLinkIdx == i)
                        {
                            selectedLinkIdx = 0;
                        }
                        defaultLinkItems.RemoveAt(i);
                        this.cbDefaultLinkObject.DataSource = null;
                        this.cbDefaultLinkObject.DataSource = defaultLinkItems;
                        // Removing the only entry leaves the list empty, so no index is valid and
                        // no selection is set.
                        if (selectedLinkIdx >= 0 && selectedLinkIdx < defaultLinkItems.Count)
                        {
                            this.cbDefaultLinkObject.SelectedIndex = selectedLinkIdx;
                        }
                        break;
                    }
                }
            }
        }
        #endregion

        #endregion PRIVATE METHODS

        #region CONFIGURE SERVER METHODS

        /// <summary>
        /// Runs only on a user's choice in the server combo. The placeholder opens server
        /// configuration. A real server switches the layout when needed and fills or clears the
        /// credential fields.
        /// </summary>
        private void availableServersComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            string userName = string.Empty;
            string password = string.Empty;
            string selectedValue = this.availableServersComboBox.SelectedItem.ToString();

            // The placeholder opens the configuration dialog. OK reloads the list; cancel clears
            // the selection so the placeholder is not left chosen.
            if (selectedValue == ConfigureServers)
            {
                if (this.OpenConfigurationForm() == DialogResult.OK)
                {
                    LoadConfiguration();
                }
                else
                {
                    this.availableServersComboBox.SelectedItem = null;
                }
                return;
            }
            if(!string.IsNullOrEmpty(selectedValue))
            {
                CbServerInfo selectedServer = ClientConfig.Instance.GetServerByName(selectedValue);
                if (selectedServer != null)
                {
                    bool isSSOLogin = this.currentConfiguration.CrmHelp.GetIsSSOLoginEnabled(selectedValue);
                    // Going from SSO to a non-SSO server shows the credential fields empty.
                    if (!isSSOLogin && this._isSSOForm)
                    {
                        this._isSSOForm = false;
                        this.ChangeFormAppearance();
                    }
                    else
                    {
                        bool isFormAppearanceDifferent = this._isSSOForm != isSSOLogin;
                        this._isSSOForm = isSSOLogin;
                        // Saved credentials are filled in only for non-SSO servers. A server not
                        // found in the configuration clears both fields.
                        if (!this._isSSOForm)
                        {
                            userName = selectedServer.UserName;
                            password = selectedServer.Password;                            
                        }
                        if (isFormAppearanceDifferent) { this.ChangeFormAppearance(); }
                    }
                }
            }
            this.txtUserName.Text = userName;
            this.txtPassword.Text = password;
        }
        #endregion CONFIGURE SERVER METHODS

        #region Misc
        /// <summary>
        /// components holds the flow layout manager created in InitializeComponent, so that manager
        /// is disposed with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the five tabs in the order General, Exclude, Scan Folders, Options, About and
        /// wires every event handler used above. Its positions are the name-and-password layout
        /// that ChangeFormAppearance restores. It starts both Login and Logout disabled, and Load
        /// decides which one to enable.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyPagesForm));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.GeneralTab = new System.Windows.Forms.TabPage();
            this.btnClearOffline = new Infragistics.Win.Misc.UltraButton();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblZenreZoHeader = new Infragistics.Win.Misc.UltraLabel();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.availableServersComboBox = new System.Windows.Forms.ComboBox();
            this.txtPassword = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.txtUserName = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.lblServer = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.lblUserName = new System.Windows.Forms.Label();
            this.ultrabtnLogout = new Infragistics.Win.Misc.UltraButton();
            this.ultrabtnLogin = new Infragistics.Win.Misc.UltraButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBoxConfiguration = new System.Windows.Forms.GroupBox();
            this.ultrachkAutoAttachOutgoingBCC = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultrachkAutoAttachOutgoingCC = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultrachkAutoAttachIncomingCC = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultrachkAutoAttachIncoming = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultrachkAutoAttachOutgoing = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultrachkEnableLogging = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultrachkAutoLogin = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ExcludeTab = new System.Windows.Forms.TabPage();
            this.mesaExcludeListCtrl1 = new DormeNo.MesaExcludeListCtrl();
            this.ScanFoldersTab = new System.Windows.Forms.TabPage();
            this.ultrabtnScanNow = new Infragistics.Win.Misc.UltraButton();
            this.chkLstMailFolders = new System.Windows.Forms.CheckedListBox();
            this.lblMailItemsValue = new System.Windows.Forms.Label();
            this.lblFolderNameValue = new System.Windows.Forms.Label();
            this.lblSelectFolderToScan = new System.Windows.Forms.Label();
            this.lblMailItems = new System.Windows.Forms.Label();
            this.lblFolderName = new System.Windows.Forms.Label();
            this.chkLstFolders = new System.Windows.Forms.CheckedListBox();
            this.ultrabtnSetCustomFields = new Infragistics.Win.Misc.UltraButton();
            this.OptionsTab = new System.Windows.Forms.TabPage();
            this.lblNotLoggedIn = new System.Windows.Forms.Label();
            this.pnlOptions = new System.Windows.Forms.Panel();
            this.grpBilling = new System.Windows.Forms.GroupBox();
            this.numOfRows = new System.Windows.Forms.NumericUpDown();
            this.numOfRowsLabel = new Mesa.CBLabel();
            this.chkDoBilling = new System.Windows.Forms.CheckBox();
            this.lblNewEmail = new System.Windows.Forms.Label();
            this.lblHours = new System.Windows.Forms.Label();
            this.numDuration = new System.Windows.Forms.NumericUpDown();
            this.lblDefaultWorkedHours = new System.Windows.Forms.Label();
            this.lblDefaultLinkItem = new System.Windows.Forms.Label();
            this.cbDefaultLinkObject = new System.Windows.Forms.ComboBox();
            this.grpRelate = new System.Windows.Forms.GroupBox();
            this.pnlRelate = new System.Windows.Forms.Panel();
            this.chkAll = new System.Windows.Forms.CheckBox();
            this.chklstObjects = new System.Windows.Forms.CheckedListBox();
            this.AboutTab = new System.Windows.Forms.TabPage();
            this.aboutControl = new Mesa.AboutControl();
            this.ultrabtnApply = new Infragistics.Win.Misc.UltraButton();
            this.ultrabtnHelp = new Infragistics.Win.Misc.UltraButton();
            this.ultrabtnCancel = new Infragistics.Win.Misc.UltraButton();
            this.ultrabtnOK = new Infragistics.Win.Misc.UltraButton();
            this.ultraFlowLayoutManager1 = new Infragistics.Win.Misc.UltraFlowLayoutManager(this.components);
            this.tabControl1.SuspendLayout();
            this.GeneralTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtPassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtUserName)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBoxConfiguration.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultrachkAutoAttachOutgoingBCC)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultrachkAutoAttachOutgoingCC)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultrachkAutoAttachIncomingCC)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultrachkAutoAttachIncoming)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultrachkAutoAttachOutgoing)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultrachkAutoLogin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultrachkEnableLogging)).BeginInit();
            this.ExcludeTab.SuspendLayout();
            this.ScanFoldersTab.SuspendLayout();
            this.OptionsTab.SuspendLayout();
            this.pnlOptions.SuspendLayout();
            this.grpBilling.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numOfRows)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDuration)).BeginInit();
            this.grpRelate.SuspendLayout();
            this.pnlRelate.SuspendLayout();
            this.AboutTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraFlowLayoutManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.GeneralTab);
            this.tabControl1.Controls.Add(this.ExcludeTab);
            this.tabControl1.Controls.Add(this.ScanFoldersTab);
            this.tabControl1.Controls.Add(this.OptionsTab);
            this.tabControl1.Controls.Add(this.AboutTab);
            this.tabControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.tabControl1.Location = new System.Drawing.Point(8, 7);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(536, 368);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // GeneralTab
            // 
            this.GeneralTab.Controls.Add(this.btnClearOffline);
            this.GeneralTab.Controls.Add(this.pictureBox1);
            this.GeneralTab.Controls.Add(this.lblZenreZoHeader);
            this.GeneralTab.Controls.Add(this.groupBox3);
            this.GeneralTab.Controls.Add(this.groupBox2);
            this.GeneralTab.Controls.Add(this.groupBoxConfiguration);
            this.GeneralTab.Controls.Add(this.ultrachkAutoLogin);
            this.GeneralTab.Location = new System.Drawing.Point(4, 22);
            this.GeneralTab.Name = "GeneralTab";
            this.GeneralTab.Size = new System.Drawing.Size(528, 342);
            this.GeneralTab.TabIndex = 0;
            this.GeneralTab.Text = "General";
            this.GeneralTab.UseVisualStyleBackColor = true;
            // 
            // btnClearOffline
            // 
            this.btnClearOffline.Location = new System.Drawing.Point(414, 258);
            this.btnClearOffline.Name = "btnClearOffline";
            this.btnClearOffline.Size = new System.Drawing.Size(110, 23);
            this.btnClearOffline.TabIndex = 6;
            this.btnClearOffline.Text = "Clear Offline Files";
            this.btnClearOffline.Click += new System.EventHandler(this.btnClearOffline_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Image = global::ZenreZo.Properties.Resources.CBLogo_250;
            this.pictureBox1.Location = new System.Drawing.Point(264, 38);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(252, 70);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 7;
            this.pictureBox1.TabStop = false;
            // 
            // lblZenreZoHeader
            // 
            appearance3.TextVAlignAsString = "Middle";
            this.lblZenreZoHeader.Appearance = appearance3;
            this.lblZenreZoHeader.Font = new System.Drawing.Font("Verdana", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblZenreZoHeader.Location = new System.Drawing.Point(268, 7);
            this.lblZenreZoHeader.Name = "lblZenreZoHeader";
            this.lblZenreZoHeader.Size = new System.Drawing.Size(252, 36);
            this.lblZenreZoHeader.TabIndex = 7;
            this.lblZenreZoHeader.Text = "Torlaro Outlook Add-in";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.availableServersComboBox);
            this.groupBox3.Controls.Add(this.txtPassword);
            this.groupBox3.Controls.Add(this.txtUserName);
            this.groupBox3.Controls.Add(this.lblServer);
            this.groupBox3.Controls.Add(this.lblPassword);
            this.groupBox3.Controls.Add(this.lblUserName);
            this.groupBox3.Controls.Add(this.ultrabtnLogout);
            this.groupBox3.Controls.Add(this.ultrabtnLogin);
            this.groupBox3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.groupBox3.Location = new System.Drawing.Point(264, 114);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(260, 138);
            this.groupBox3.TabIndex = 8;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Connection";
            // 
            // availableServersComboBox
            // 
            this.availableServersComboBox.FormattingEnabled = true;
            this.availableServersComboBox.Location = new System.Drawing.Point(76, 74);
            this.availableServersComboBox.Name = "availableServersComboBox";
            this.availableServersComboBox.Size = new System.Drawing.Size(175, 21);
            this.availableServersComboBox.TabIndex = 9;
            this.availableServersComboBox.SelectionChangeCommitted += new System.EventHandler(this.availableServersComboBox_SelectionChangeCommitted);
            // 
            // txtPassword
            // 
            this.txtPassword.AccessibleDescription = "Password";
            this.txtPassword.AccessibleName = "Password";
            this.txtPassword.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.txtPassword.Location = new System.Drawing.Point(76, 48);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(175, 21);
            this.txtPassword.TabIndex = 3;
            // 
            // txtUserName
            // 
            this.txtUserName.AccessibleDescription = "User name";
            this.txtUserName.AccessibleName = "User name";
            this.txtUserName.Location = new System.Drawing.Point(76, 22);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(175, 21);
            this.txtUserName.TabIndex = 1;
            // 
            // lblServer
            // 
            this.lblServer.AccessibleDescription = "Password";
            this.lblServer.AccessibleName = "Password";
            this.lblServer.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblServer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblServer.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblServer.Location = new System.Drawing.Point(9, 79);
            this.lblServer.Name = "lblServer";
            this.lblServer.Size = new System.Drawing.Size(64, 16);
            this.lblServer.TabIndex = 4;
            this.lblServer.Text = "Server:";
            this.lblServer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblPassword
            // 
            this.lblPassword.AccessibleDescription = "Password";
            this.lblPassword.AccessibleName = "Password";
            this.lblPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblPassword.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblPassword.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblPassword.Location = new System.Drawing.Point(9, 53);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(61, 16);
            this.lblPassword.TabIndex = 2;
            this.lblPassword.Text = "Password:";
            this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblUserName
            // 
            this.lblUserName.AccessibleDescription = "User Name";
            this.lblUserName.AccessibleName = "User Name";
            this.lblUserName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblUserName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblUserName.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblUserName.Location = new System.Drawing.Point(9, 27);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(61, 16);
            this.lblUserName.TabIndex = 0;
            this.lblUserName.Text = "User name:";
            this.lblUserName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ultrabtnLogout
            // 
            this.ultrabtnLogout.Enabled = false;
            this.ultrabtnLogout.Location = new System.Drawing.Point(76, 102);
            this.ultrabtnLogout.Name = "ultrabtnLogout";
            this.ultrabtnLogout.Size = new System.Drawing.Size(75, 23);
            this.ultrabtnLogout.TabIndex = 6;
            this.ultrabtnLogout.Text = "Logout";
            this.ultrabtnLogout.Click += new System.EventHandler(this.ultrabtnLogout_Click);
            // 
            // ultrabtnLogin
            // 
            this.ultrabtnLogin.Enabled = false;
            this.ultrabtnLogin.Location = new System.Drawing.Point(157, 102);
            this.ultrabtnLogin.Name = "ultrabtnLogin";
            this.ultrabtnLogin.Size = new System.Drawing.Size(75, 23);
            this.ultrabtnLogin.TabIndex = 7;
            this.ultrabtnLogin.Text = "Login";
            this.ultrabtnLogin.Click += new System.EventHandler(this.OnLogin);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.ultrachkAutoAttachOutgoingBCC);
            this.groupBox2.Controls.Add(this.ultrachkAutoAttachOutgoingCC);
            this.groupBox2.Controls.Add(this.ultrachkAutoAttachIncomingCC);
            this.groupBox2.Controls.Add(this.ultrachkAutoAttachIncoming);
            this.groupBox2.Controls.Add(this.ultrachkAutoAttachOutgoing);
            this.groupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.groupBox2.Location = new System.Drawing.Point(4, 7);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(252, 126);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Attachment Options";
            // 
            // groupBoxConfiguration
            // 
            this.groupBoxConfiguration.Controls.Add(this.ultrachkEnableLogging);
            this.groupBoxConfiguration.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.groupBoxConfiguration.Location = new System.Drawing.Point(4, 140);
            this.groupBoxConfiguration.Name = "groupBoxConfiguration";
            this.groupBoxConfiguration.Size = new System.Drawing.Size(252, 50);
            this.groupBoxConfiguration.TabIndex = 5;
            this.groupBoxConfiguration.TabStop = false;
            this.groupBoxConfiguration.Text = "Add-in Configuration";
            // 
            // ultrachkAutoAttachOutgoingBCC
            // 
            this.ultrachkAutoAttachOutgoingBCC.Location = new System.Drawing.Point(77, 98);
            this.ultrachkAutoAttachOutgoingBCC.Name = "ultrachkAutoAttachOutgoingBCC";
            this.ultrachkAutoAttachOutgoingBCC.Size = new System.Drawing.Size(46, 20);
            this.ultrachkAutoAttachOutgoingBCC.TabIndex = 6;
            this.ultrachkAutoAttachOutgoingBCC.Text = "BCC";
            // 
            // ultrachkAutoAttachOutgoingCC
            // 
            this.ultrachkAutoAttachOutgoingCC.Location = new System.Drawing.Point(29, 97);
            this.ultrachkAutoAttachOutgoingCC.Name = "ultrachkAutoAttachOutgoingCC";
            this.ultrachkAutoAttachOutgoingCC.Size = new System.Drawing.Size(42, 20);
            this.ultrachkAutoAttachOutgoingCC.TabIndex = 5;
            this.ultrachkAutoAttachOutgoingCC.Text = "CC";
            // 
            // ultrachkAutoAttachIncomingCC
            // 
            this.ultrachkAutoAttachIncomingCC.Location = new System.Drawing.Point(29, 45);
            this.ultrachkAutoAttachIncomingCC.Name = "ultrachkAutoAttachIncomingCC";
            this.ultrachkAutoAttachIncomingCC.Size = new System.Drawing.Size(42, 20);
            this.ultrachkAutoAttachIncomingCC.TabIndex = 2;
            this.ultrachkAutoAttachIncomingCC.Text = "CC";
            // 
            // ultrachkAutoAttachIncoming
            // 
            this.ultrachkAutoAttachIncoming.Location = new System.Drawing.Point(15, 19);
            this.ultrachkAutoAttachIncoming.Name = "ultrachkAutoAttachIncoming";
            this.ultrachkAutoAttachIncoming.Size = new System.Drawing.Size(224, 20);
            this.ultrachkAutoAttachIncoming.TabIndex = 1;
            this.ultrachkAutoAttachIncoming.Text = "Auto attach incoming";
            this.ultrachkAutoAttachIncoming.CheckedChanged += new System.EventHandler(this.ultrachkAutoAttachIncoming_CheckedChanged);
            // 
            // ultrachkAutoAttachOutgoing
            // 
            this.ultrachkAutoAttachOutgoing.Location = new System.Drawing.Point(15, 71);
            this.ultrachkAutoAttachOutgoing.Name = "ultrachkAutoAttachOutgoing";
            this.ultrachkAutoAttachOutgoing.Size = new System.Drawing.Size(224, 20);
            this.ultrachkAutoAttachOutgoing.TabIndex = 4;
            this.ultrachkAutoAttachOutgoing.Text = "Auto attach outgoing";
            this.ultrachkAutoAttachOutgoing.CheckedChanged += new System.EventHandler(this.ultrachkAutoAttachOutgoing_CheckedChanged);
            // 
            // ultrachkEnableLogging
            // 
            this.ultrachkEnableLogging.Location = new System.Drawing.Point(15, 19);
            this.ultrachkEnableLogging.Name = "ultrachkEnableLogging";
            this.ultrachkEnableLogging.Size = new System.Drawing.Size(224, 20);
            this.ultrachkEnableLogging.TabIndex = 6;
            this.ultrachkEnableLogging.Text = "Enable logging";
            // 
            // ultrachkAutoLogin
            // 
            this.ultrachkAutoLogin.Location = new System.Drawing.Point(264, 258);
            this.ultrachkAutoLogin.Name = "ultrachkAutoLogin";
            this.ultrachkAutoLogin.Size = new System.Drawing.Size(128, 20);
            this.ultrachkAutoLogin.TabIndex = 2;
            this.ultrachkAutoLogin.Text = "Auto login";
            // 
            // ExcludeTab
            // 
            this.ExcludeTab.Controls.Add(this.mesaExcludeListCtrl1);
            this.ExcludeTab.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.ExcludeTab.Location = new System.Drawing.Point(4, 22);
            this.ExcludeTab.Name = "ExcludeTab";
            this.ExcludeTab.Size = new System.Drawing.Size(528, 342);
            this.ExcludeTab.TabIndex = 6;
            this.ExcludeTab.Text = "Exclude";
            this.ExcludeTab.UseVisualStyleBackColor = true;
            // 
            // mesaExcludeListCtrl1
            // 
            this.mesaExcludeListCtrl1.Cursor = System.Windows.Forms.Cursors.Default;
            this.mesaExcludeListCtrl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mesaExcludeListCtrl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.mesaExcludeListCtrl1.Location = new System.Drawing.Point(0, 0);
            this.mesaExcludeListCtrl1.Name = "mesaExcludeListCtrl1";
            this.mesaExcludeListCtrl1.NeedToLoadList = true;
            this.mesaExcludeListCtrl1.Size = new System.Drawing.Size(528, 342);
            this.mesaExcludeListCtrl1.TabIndex = 0;
            // 
            // ScanFoldersTab
            // 
            this.ScanFoldersTab.Controls.Add(this.ultrabtnScanNow);
            this.ScanFoldersTab.Controls.Add(this.chkLstMailFolders);
            this.ScanFoldersTab.Controls.Add(this.lblMailItemsValue);
            this.ScanFoldersTab.Controls.Add(this.lblFolderNameValue);
            this.ScanFoldersTab.Controls.Add(this.lblSelectFolderToScan);
            this.ScanFoldersTab.Controls.Add(this.lblMailItems);
            this.ScanFoldersTab.Controls.Add(this.lblFolderName);
            this.ScanFoldersTab.Controls.Add(this.chkLstFolders);
            this.ScanFoldersTab.Controls.Add(this.ultrabtnSetCustomFields);
            this.ScanFoldersTab.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.ScanFoldersTab.Location = new System.Drawing.Point(4, 22);
            this.ScanFoldersTab.Name = "ScanFoldersTab";
            this.ScanFoldersTab.Size = new System.Drawing.Size(528, 342);
            this.ScanFoldersTab.TabIndex = 1;
            this.ScanFoldersTab.Text = "Scan Folders";
            this.ScanFoldersTab.UseVisualStyleBackColor = true;
            // 
            // ultrabtnScanNow
            // 
            this.ultrabtnScanNow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.ultrabtnScanNow.Location = new System.Drawing.Point(11, 311);
            this.ultrabtnScanNow.Name = "ultrabtnScanNow";
            this.ultrabtnScanNow.Size = new System.Drawing.Size(110, 23);
            this.ultrabtnScanNow.TabIndex = 7;
            this.ultrabtnScanNow.Text = "Scan Now";
            this.ultrabtnScanNow.Click += new System.EventHandler(this.ultrabtnScanNow_Click);
            // 
            // chkLstMailFolders
            // 
            this.chkLstMailFolders.CheckOnClick = true;
            this.chkLstMailFolders.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.chkLstMailFolders.Location = new System.Drawing.Point(10, 28);
            this.chkLstMailFolders.Name = "chkLstMailFolders";
            this.chkLstMailFolders.Size = new System.Drawing.Size(238, 214);
            this.chkLstMailFolders.TabIndex = 1;
            this.chkLstMailFolders.SelectedIndexChanged += new System.EventHandler(this.chkLstMailFolders_SelectedIndexChanged);
            this.chkLstMailFolders.MouseDown += new System.Windows.Forms.MouseEventHandler(this.chkLstMailFolders_MouseDown);
            // 
            // lblMailItemsValue
            // 
            this.lblMailItemsValue.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblMailItemsValue.Location = new System.Drawing.Point(96, 288);
            this.lblMailItemsValue.Name = "lblMailItems";
            this.lblMailItemsValue.Size = new System.Drawing.Size(64, 16);
            this.lblMailItemsValue.TabIndex = 6;
            this.lblMailItemsValue.Text = "0";
            // 
            // lblFolderNameValue
            // 
            this.lblFolderNameValue.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblFolderNameValue.Location = new System.Drawing.Point(96, 264);
            this.lblFolderNameValue.Name = "lblFolderNameValue";
            this.lblFolderNameValue.Size = new System.Drawing.Size(424, 16);
            this.lblFolderNameValue.TabIndex = 4;
            // 
            // lblSelectFolderToScan
            // 
            this.lblSelectFolderToScan.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblSelectFolderToScan.Location = new System.Drawing.Point(8, 8);
            this.lblSelectFolderToScan.Name = "lblSelectFolderToScan";
            this.lblSelectFolderToScan.Size = new System.Drawing.Size(184, 16);
            this.lblSelectFolderToScan.TabIndex = 0;
            this.lblSelectFolderToScan.Text = "Select a folder to scan.";
            // 
            // lblMailItems
            // 
            this.lblMailItems.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblMailItems.Location = new System.Drawing.Point(8, 288);
            this.lblMailItems.Name = "lblMailItems";
            this.lblMailItems.Size = new System.Drawing.Size(80, 16);
            this.lblMailItems.TabIndex = 5;
            this.lblMailItems.Text = "Mail Item(s):";
            // 
            // lblFolderName
            // 
            this.lblFolderName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblFolderName.Location = new System.Drawing.Point(8, 264);
            this.lblFolderName.Name = "lblFolderName";
            this.lblFolderName.Size = new System.Drawing.Size(74, 16);
            this.lblFolderName.TabIndex = 3;
            this.lblFolderName.Text = "Folder Name:";
            // 
            // chkLstFolders
            // 
            this.chkLstFolders.CheckOnClick = true;
            this.chkLstFolders.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.chkLstFolders.Location = new System.Drawing.Point(277, 28);
            this.chkLstFolders.Name = "chkLstFolders";
            this.chkLstFolders.Size = new System.Drawing.Size(238, 214);
            this.chkLstFolders.TabIndex = 2;
            this.chkLstFolders.SelectedIndexChanged += new System.EventHandler(this.chkLstFolders_SelectedIndexChanged);
            // 
            // ultrabtnSetCustomFields
            // 
            this.ultrabtnSetCustomFields.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.ultrabtnSetCustomFields.Location = new System.Drawing.Point(127, 311);
            this.ultrabtnSetCustomFields.Name = "ultrabtnSetCustomFields";
            this.ultrabtnSetCustomFields.Size = new System.Drawing.Size(110, 23);
            this.ultrabtnSetCustomFields.TabIndex = 8;
            this.ultrabtnSetCustomFields.Text = "Set Custom Fields";
            this.ultrabtnSetCustomFields.Click += new System.EventHandler(this.ultrabtnSetCustomFields_Click);
            // 
            // OptionsTab
            // 
            this.OptionsTab.Controls.Add(this.lblNotLoggedIn);
            this.OptionsTab.Controls.Add(this.pnlOptions);
            this.OptionsTab.Location = new System.Drawing.Point(4, 22);
            this.OptionsTab.Name = "OptionsTab";
            this.OptionsTab.Size = new System.Drawing.Size(528, 342);
            this.OptionsTab.TabIndex = 7;
            this.OptionsTab.Text = "Options";
            this.OptionsTab.UseVisualStyleBackColor = true;
            // 
            // lblNotLoggedIn
            // 
            this.lblNotLoggedIn.AutoSize = true;
            this.lblNotLoggedIn.ForeColor = System.Drawing.Color.Red;
            this.lblNotLoggedIn.Location = new System.Drawing.Point(154, 320);
            this.lblNotLoggedIn.Name = "lblNotLoggedIn";
            this.lblNotLoggedIn.Size = new System.Drawing.Size(186, 13);
            this.lblNotLoggedIn.TabIndex = 3;
            this.lblNotLoggedIn.Text = "You must be logged in to edit Options.";
            // 
            // pnlOptions
            // 
            this.pnlOptions.Controls.Add(this.grpBilling);
            this.pnlOptions.Controls.Add(this.grpRelate);
            this.pnlOptions.Location = new System.Drawing.Point(0, 0);
            this.pnlOptions.Name = "pnlOptions";
            this.pnlOptions.Size = new System.Drawing.Size(532, 317);
            this.pnlOptions.TabIndex = 2;
            // 
            // grpBilling
            // 
            this.grpBilling.Controls.Add(this.numOfRows);
            this.grpBilling.Controls.Add(this.numOfRowsLabel);
            this.grpBilling.Controls.Add(this.chkDoBilling);
            this.grpBilling.Controls.Add(this.lblNewEmail);
            this.grpBilling.Controls.Add(this.lblHours);
            this.grpBilling.Controls.Add(this.numDuration);
            this.grpBilling.Controls.Add(this.lblDefaultWorkedHours);
            this.grpBilling.Controls.Add(this.lblDefaultLinkItem);
            this.grpBilling.Controls.Add(this.cbDefaultLinkObject);
            this.grpBilling.Location = new System.Drawing.Point(266, 3);
            this.grpBilling.Name = "grpBilling";
            this.grpBilling.Size = new System.Drawing.Size(257, 311);
            this.grpBilling.TabIndex = 1;
            this.grpBilling.TabStop = false;
            this.grpBilling.Text = "Link Options";
            // 
            // numOfRows
            // 
            this.numOfRows.Location = new System.Drawing.Point(132, 157);
            this.numOfRows.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numOfRows.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numOfRows.Name = "numOfRows";
            this.numOfRows.Size = new System.Drawing.Size(55, 20);
            this.numOfRows.TabIndex = 10;
            this.numOfRows.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // numOfRowsLabel
            // 
            this.numOfRowsLabel.Location = new System.Drawing.Point(8, 154);
            this.numOfRowsLabel.Name = "numOfRowsLabel";
            this.numOfRowsLabel.ShowTooltip = false;
            this.numOfRowsLabel.Size = new System.Drawing.Size(125, 23);
            this.numOfRowsLabel.TabIndex = 9;
            this.numOfRowsLabel.Text = "Number of rows to load:";
            this.numOfRowsLabel.ToolTipText = null;
            // 
            // chkDoBilling
            // 
            this.chkDoBilling.AutoSize = true;
            this.chkDoBilling.Location = new System.Drawing.Point(8, 131);
            this.chkDoBilling.Name = "chkDoBilling";
            this.chkDoBilling.Size = new System.Drawing.Size(210, 17);
            this.chkDoBilling.TabIndex = 8;
            this.chkDoBilling.Text = "Open attach dialog upon sending email";
            this.chkDoBilling.UseVisualStyleBackColor = true;
            // 
            // lblNewEmail
            // 
            this.lblNewEmail.AutoSize = true;
            this.lblNewEmail.Location = new System.Drawing.Point(4, 115);
            this.lblNewEmail.Name = "lblNewEmail";
            this.lblNewEmail.Size = new System.Drawing.Size(60, 13);
            this.lblNewEmail.TabIndex = 7;
            this.lblNewEmail.Text = "New Email:";
            // 
            // lblHours
            // 
            this.lblHours.AutoSize = true;
            this.lblHours.Location = new System.Drawing.Point(91, 90);
            this.lblHours.Margin = new System.Windows.Forms.Padding(0);
            this.lblHours.Name = "lblHours";
            this.lblHours.Size = new System.Drawing.Size(33, 13);
            this.lblHours.TabIndex = 5;
            this.lblHours.Text = "hours";
            // 
            // numDuration
            // 
            this.numDuration.DecimalPlaces = 2;
            this.numDuration.Location = new System.Drawing.Point(8, 86);
            this.numDuration.Name = "numDuration";
            this.numDuration.Size = new System.Drawing.Size(81, 20);
            this.numDuration.TabIndex = 3;
            // 
            // lblDefaultWorkedHours
            // 
            this.lblDefaultWorkedHours.AutoSize = true;
            this.lblDefaultWorkedHours.Location = new System.Drawing.Point(4, 69);
            this.lblDefaultWorkedHours.Name = "lblDefaultWorkedHours";
            this.lblDefaultWorkedHours.Size = new System.Drawing.Size(111, 13);
            this.lblDefaultWorkedHours.TabIndex = 2;
            this.lblDefaultWorkedHours.Text = "Default worked hours:";
            // 
            // lblDefaultLinkItem
            // 
            this.lblDefaultLinkItem.AutoSize = true;
            this.lblDefaultLinkItem.Location = new System.Drawing.Point(4, 21);
            this.lblDefaultLinkItem.Name = "lblDefaultLinkItem";
            this.lblDefaultLinkItem.Size = new System.Drawing.Size(85, 13);
            this.lblDefaultLinkItem.TabIndex = 1;
            this.lblDefaultLinkItem.Text = "Default link item:";
            // 
            // cbDefaultLinkObject
            // 
            this.cbDefaultLinkObject.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDefaultLinkObject.FormattingEnabled = true;
            this.cbDefaultLinkObject.Location = new System.Drawing.Point(8, 38);
            this.cbDefaultLinkObject.Name = "cbDefaultLinkObject";
            this.cbDefaultLinkObject.Size = new System.Drawing.Size(240, 21);
            this.cbDefaultLinkObject.TabIndex = 0;
            // 
            // grpRelate
            // 
            this.grpRelate.Controls.Add(this.pnlRelate);
            this.grpRelate.Location = new System.Drawing.Point(3, 3);
            this.grpRelate.Name = "grpRelate";
            this.grpRelate.Size = new System.Drawing.Size(257, 311);
            this.grpRelate.TabIndex = 0;
            this.grpRelate.TabStop = false;
            this.grpRelate.Text = "Available Link Items";
            // 
            // pnlRelate
            // 
            this.pnlRelate.Controls.Add(this.chkAll);
            this.pnlRelate.Controls.Add(this.chklstObjects);
            this.pnlRelate.Location = new System.Drawing.Point(3, 16);
            this.pnlRelate.Margin = new System.Windows.Forms.Padding(0);
            this.pnlRelate.Name = "pnlRelate";
            this.pnlRelate.Size = new System.Drawing.Size(249, 292);
            this.pnlRelate.TabIndex = 1;
            // 
            // chkAll
            // 
            this.chkAll.AutoSize = true;
            this.chkAll.Location = new System.Drawing.Point(4, 3);
            this.chkAll.Name = "chkAll";
            this.chkAll.Size = new System.Drawing.Size(120, 17);
            this.chkAll.TabIndex = 2;
            this.chkAll.Text = "Check/Uncheck All";
            this.chkAll.UseVisualStyleBackColor = true;
            this.chkAll.CheckedChanged += new System.EventHandler(this.chkAll_CheckedChanged);
            // 
            // chklstObjects
            // 
            this.chklstObjects.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.chklstObjects.CheckOnClick = true;
            this.chklstObjects.FormattingEnabled = true;
            this.chklstObjects.Location = new System.Drawing.Point(3, 26);
            this.chklstObjects.MultiColumn = true;
            this.chklstObjects.Name = "chklstObjects";
            this.chklstObjects.Size = new System.Drawing.Size(244, 120);
            this.chklstObjects.TabIndex = 1;
            this.chklstObjects.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.chklstObjects_ItemCheck);
            // 
            // AboutTab
            // 
            this.AboutTab.Controls.Add(this.aboutControl);
            this.AboutTab.Location = new System.Drawing.Point(4, 22);
            this.AboutTab.Name = "AboutTab";
            this.AboutTab.Size = new System.Drawing.Size(528, 342);
            this.AboutTab.TabIndex = 5;
            this.AboutTab.Text = "About";
            this.AboutTab.UseVisualStyleBackColor = true;
            // 
            // aboutControl
            // 
            this.aboutControl.BackColor = System.Drawing.SystemColors.Control;
            this.aboutControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.aboutControl.Location = new System.Drawing.Point(0, 0);
            this.aboutControl.MinimumSize = new System.Drawing.Size(228, 188);
            this.aboutControl.Name = "aboutControl";
            this.aboutControl.Padding = new System.Windows.Forms.Padding(12, 0, 12, 12);
            this.aboutControl.ShowLink = false;
            this.aboutControl.Size = new System.Drawing.Size(528, 342);
            this.aboutControl.TabIndex = 0;
            // 
            // ultrabtnApply
            // 
            this.ultrabtnApply.Location = new System.Drawing.Point(313, 380);
            this.ultrabtnApply.Name = "ultrabtnApply";
            this.ultrabtnApply.Size = new System.Drawing.Size(75, 23);
            this.ultrabtnApply.TabIndex = 1;
            this.ultrabtnApply.Text = "&Apply";
            this.ultrabtnApply.Click += new System.EventHandler(this.ultrabtnApply_Click);
            // 
            // ultrabtnHelp
            // 
            this.ultrabtnHelp.Location = new System.Drawing.Point(467, 380);
            this.ultrabtnHelp.Name = "ultrabtnHelp";
            this.ultrabtnHelp.Size = new System.Drawing.Size(75, 23);
            this.ultrabtnHelp.TabIndex = 3;
            this.ultrabtnHelp.Text = "&Help";
            this.ultrabtnHelp.Click += new System.EventHandler(this.ultrabtnHelp_Click);
            // 
            // ultrabtnCancel
            // 
            this.ultrabtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ultrabtnCancel.Location = new System.Drawing.Point(390, 380);
            this.ultrabtnCancel.Name = "ultrabtnCancel";
            this.ultrabtnCancel.Size = new System.Drawing.Size(75, 23);
            this.ultrabtnCancel.TabIndex = 2;
            this.ultrabtnCancel.Text = "&Cancel";
            this.ultrabtnCancel.Click += new System.EventHandler(this.ultrabtnCancel_Click);
            // 
            // ultrabtnOK
            // 
            this.ultrabtnOK.Location = new System.Drawing.Point(236, 380);
            this.ultrabtnOK.Name = "ultrabtnOK";
            this.ultrabtnOK.Size = new System.Drawing.Size(75, 23);
            this.ultrabtnOK.TabIndex = 0;
            this.ultrabtnOK.Text = "&OK";
            this.ultrabtnOK.Click += new System.EventHandler(this.ultrabtnOK_Click);
            // 
            // PropertyPagesForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(550, 412);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.ultrabtnHelp);
            this.Controls.Add(this.ultrabtnCancel);
            this.Controls.Add(this.ultrabtnApply);
            this.Controls.Add(this.ultrabtnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PropertyPagesForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Torlaro Outlook Add-in Properties";
            this.Load += new System.EventHandler(this.CRMMainPanelForm_Load);
            this.tabControl1.ResumeLayout(false);
            this.GeneralTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtPassword)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtUserName)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBoxConfiguration.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultrachkAutoAttachOutgoingBCC)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultrachkAutoAttachOutgoingCC)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultrachkAutoAttachIncomingCC)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultrachkAutoAttachIncoming)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultrachkEnableLogging)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultrachkAutoAttachOutgoing)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultrachkAutoLogin)).EndInit();
            this.ExcludeTab.ResumeLayout(false);
            this.ScanFoldersTab.ResumeLayout(false);
            this.OptionsTab.ResumeLayout(false);
            this.OptionsTab.PerformLayout();
            this.pnlOptions.ResumeLayout(false);
            this.grpBilling.ResumeLayout(false);
            this.grpBilling.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numOfRows)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDuration)).EndInit();
            this.grpRelate.ResumeLayout(false);
            this.pnlRelate.ResumeLayout(false);
            this.pnlRelate.PerformLayout();
            this.AboutTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraFlowLayoutManager1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion Misc
    }
}
