/*
 * Runs a dialog that manages user logins and groups through the MesaApiUi passed to the
 * constructor. Each row in listViewUsers holds a cached User in its Tag. Selecting a row calls
 * SaveAndLoadUser, which first saves pending permission and default-security edits for the
 * previously loaded user and then fills only the active detail tab; other tabs are filled lazily
 * when first shown. Name, email, description, admin and active edits go to the server as soon as
 * the control changes or loses focus. The Groups tab keeps its own list of groups and members. Any
 * server change sets _bTouched, and OnClosed then asks the API to reload its user cache.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Windows.Forms;
using System.Text;

using MesaUtilities;
using Mesa;
using Mesa.Security;

using UltraListViewItem = Infragistics.Win.UltraWinListView.UltraListViewItem;
using UltraCheckEditor = Infragistics.Win.UltraWinEditors.UltraCheckEditor;


namespace MesaAdmin
{
    /// <summary>
    /// Form for managing user logins and groups.
    /// </summary>
    public partial class UsersForm : Form
    {

        /// <summary>
        /// API facade for every read and write in this form. It is stored by the constructor and
        /// never replaced, though several methods still check it for null before use.
        /// </summary>
        private MesaApiUi _mesaApiUi = null;
        /// <summary>
        /// RoleId of the user whose details fill the tabs. It is set by SaveAndLoadUser and
        /// SetUserInfo, and Guid.Empty means no user is loaded, which most save and load methods
        /// check before calling the API.
        /// </summary>
        private Guid _selectedUserId = Guid.Empty;
        /// <summary>
        /// Access level last loaded from the server or picked on the security tab. It lets a
        /// cancelled custom-security dialog restore the radios and is handed to SecurityForm as its
        /// starting level.
        /// </summary>
        private AccessLevel _selectedUsersAccessLevel = AccessLevel.unassigned;
        /// <summary>
        /// Stays -1 until OnFormLoad and OnActiveCheckChanged read LicensedUserCount.
        /// UpdateControls skips all license counting while the value is still -1.
        /// </summary>
        private int _licensedUsers = -1;
        /// <summary>
        /// List index of the last user loaded, kept so OnFormActivated and a declined owner change
        /// can select the same row again.
        /// </summary>
        private int _selectedIndex = 0;
        /// <summary>
        /// These three role flags are refreshed from the API in LoadUser: whether the shown user is
        /// a system administrator, whether the shown user is an administrator, and whether the
        /// logged-in user is a system administrator.
        /// </summary>
        private bool _currentFormShowingSysAdmin = false;
        private bool _currentFormShowingAdmin = false;
        private bool _currentUserIsSysAdmin = false;
        /// <summary>
        /// True while LoadUser writes values into controls, so OnAdminCheckChanged and
        /// OnActiveCheckChanged do not send those programmatic check changes to the server as
        /// edits.
        /// </summary>
        private bool _loadingObject = false;
        /// <summary>
        /// User object taken from the selected row's Tag. It is read by LoadUser and
        /// UpdateActivateButton to show the active state.
        /// </summary>
        private User _currentUser = null;

        /// <summary>
        /// Set by GoToContacts just before the form closes with OK. The caller reads it through
        /// ShowContacts to decide whether to open contacts next.
        /// </summary>
        private bool _bShowContacts = false;
        private LookupRequest _lookupRequest = null;

        /// <summary>
        /// Lazy-load flags for the User Information and Additional Permissions tabs. LoadUser
        /// clears them, and OnSelectedTabChanged fills a tab only while its flag is still false.
        /// </summary>
        private bool _bUserInfoSet = false;
        private bool _bUserPermissionSet = false;

        /// <summary>
        /// Set by OnCheckedChanged whenever a permission box changes, and cleared after a load or a
        /// successful save. SaveUserPermissions writes nothing unless it is true.
        /// </summary>
        private bool _permissionsChanged = false;

        /// <summary>
        /// True when the loaded access level matched none of the four radios. Picking a radio then
        /// asks before overwriting the existing setting.
        /// </summary>
        private bool _customPermission = false;
        /// <summary>
        /// True when the loaded owner is Guid.Empty. Choosing an owner in the combo then asks for
        /// confirmation first.
        /// </summary>
        private bool _customOwner = false;

        /// <summary>
        /// Per-item-type security table that GetDefaultSecurity or SecurityForm supplies. It is
        /// sent back unchanged in SetSecurityForUser along with the radio level and owner.
        /// </summary>
        private DataTable dtDefaultSecurity = null;

        /// <summary>
        /// Lazy-load flag for the security tab. It is false while SetSecurity writes controls,
        /// which keeps SecurityChanged from marking those writes as edits.
        /// </summary>
        private bool _bUserSecuritySet = false;
        /// <summary>
        /// Marks an unsaved default-security edit. SaveDefaultSecurity writes only when this flag
        /// and _bUserSecuritySet are both true.
        /// </summary>
        private bool _bUserSecurityChanged = false;

        /// <summary>
        /// Set by every successful server-side change. OnClosed reloads the API user list only when
        /// it is set.
        /// </summary>
        private bool _bTouched = false;
        
        /// <summary>
        /// Becomes true when SaveUserPermissions saves rights for the logged-in user, so the caller
        /// can refresh that user's own rights after the dialog closes.
        /// </summary>
        private bool _changedCurrentUserPermissions = false;
        /// <summary>
        /// Comparer given to listViewUsers. OnColumnClick changes its column and order and then
        /// re-sorts the list.
        /// </summary>
        private StringColumnSorter lvwColumnSorter = null;

        #region Public Members

        /// <summary>
        /// Read by the owner after the dialog closes. It reports whether the logged-in user's own
        /// permissions were rewritten.
        /// </summary>
        public bool ChangedCurrentUserPermissions
        {
            get {return _changedCurrentUserPermissions; }
        }

        public bool ShowContacts
        {
            get { return _bShowContacts; }
        }

        /// <summary>
        /// Builds a new request on every read from the rows currently listed, so users hidden by
        /// the show-inactive filter are left out. Each entry uses the full-name form.
        /// </summary>
        public LookupRequest LookupRequest
        {
            get 
            {
                _lookupRequest = new LookupRequest();
                foreach (System.Windows.Forms.ListViewItem item in listViewUsers.Items)
                {
                    _lookupRequest.LookupDataRet.Add(((User)item.Tag).ToNameGuidType(UserNameType.FullName));
                }
                return _lookupRequest;
            }
        }

        /// <summary>
        /// Gives 0 when there is not exactly one selected row, which cannot be told apart from the
        /// first row being selected.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                int index = 0;
                ListViewItem item = GetSelectedItem();
                if (item != null)
                    index = item.Index;

                return index;
            }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the UsersForm class.
        /// </summary>
        public UsersForm(Mesa.MesaApiUi mesaApiUi)
        {
            // Creates every control and wires its events. It has to run before the list settings
            // below can touch listViewUsers.
            InitializeComponent();
            _mesaApiUi = mesaApiUi;

            listViewUsers.GridLines = false;
            listViewUsers.MultiSelect = false;
            listViewUsers.FullRowSelect = true;
            listViewUsers.LabelEdit = false;
            listViewUsers.CheckBoxes = false;
            listViewUsers.HideSelection = false;
        
            // Setting ListViewItemSorter makes the ListView use the comparer for ordering. Every
            // later Sort call in OnColumnClick goes through it.
            listViewUsers.Sorting = SortOrder.Ascending;
            lvwColumnSorter = new StringColumnSorter();
            lvwColumnSorter.Order = SortOrder.Ascending;
            this.listViewUsers.ListViewItemSorter = lvwColumnSorter; 
        }

        #endregion

        #region Load Information

        /// <summary>
        /// Refreshes the role flags from the server and applies the enable rules for the chosen
        /// user. It then fills only the tab now showing and clears the lazy flags so the other tabs
        /// reload when they are opened.
        /// </summary>
        private void LoadUser()
        {
            // Raised before any checkbox is written, so the admin and active CheckedChanged
            // handlers ignore the values set below.
            _loadingObject = true;
			if (this._selectedUserId == Guid.Empty) { return; }
			_currentFormShowingSysAdmin = _mesaApiUi.IsUserSysAdmin(_selectedUserId);
			_currentFormShowingAdmin = _mesaApiUi.IsUserAdmin(_selectedUserId);
			_currentUserIsSysAdmin = this._mesaApiUi.IsUserSysAdmin();

			// A system administrator's admin and active state cannot be changed here, so both
			// checkboxes and the activate button are disabled for such a row.
			this.ultraChkAdmin.Enabled = (!_currentFormShowingSysAdmin);
			this.checkboxActive.Enabled = (!_currentFormShowingSysAdmin);
            this.btnActivate.Enabled = (!_currentFormShowingSysAdmin);

			// Password boxes are emptied on every load so text typed for one user is never applied
			// to the next one.
			this.textboxPassword.Text = String.Empty;
			this.textboxConfirmPassword.Text = String.Empty;

			// Shows the box checked for system administrators as well, because they count as
			// administrators in this view.
			this.ultraChkAdmin.Checked = (_currentFormShowingAdmin || _currentFormShowingSysAdmin);
			// With no cached user the box defaults to checked, which shows the user as active.
			this.checkboxActive.Checked = (_currentUser == null || !_currentUser.Inactive);

			// A system administrator's login fields can be edited only when the logged-in user is
			// also a system administrator. For every other user the fields are always enabled.
			if (_currentFormShowingSysAdmin)
			{
				this.buttonBrowse.Enabled = _currentUserIsSysAdmin;
				this.texboxFullName.Enabled = _currentUserIsSysAdmin;
				this.textboxDescription.Enabled = _currentUserIsSysAdmin;
				this.textboxUserName.Enabled = _currentUserIsSysAdmin;
				this.textboxEmail.Enabled = _currentUserIsSysAdmin;
				this.textboxPassword.Enabled = _currentUserIsSysAdmin;
				this.textboxConfirmPassword.Enabled = _currentUserIsSysAdmin;
				this.buttonChangePassword.Enabled = _currentUserIsSysAdmin;
			}
			else
			{
				this.buttonBrowse.Enabled = true;
				this.texboxFullName.Enabled = true;
				this.textboxDescription.Enabled = true;
				this.textboxUserName.Enabled = true;
				this.textboxEmail.Enabled = true;
				this.textboxPassword.Enabled = true;
				this.textboxConfirmPassword.Enabled = true;
				this.buttonChangePassword.Enabled = true;
			}

            // Clearing all three flags makes OnSelectedTabChanged refetch the other tabs for this
            // user when they are opened.
            _bUserInfoSet = false;
            _bUserPermissionSet = false;
            _bUserSecuritySet = false;

            // These keys match the UltraTab.Key values set in InitializeComponent. Renaming a key
            // there without changing it here would leave that tab empty after a selection change.
            if (ultraTabControl.ActiveTab.Key == "UserInformation")
            {
                SetUserInfo();
            }
            else if (ultraTabControl.ActiveTab.Key == "FormSecurity")
            {
                SetSecurity();
            }
            else if (ultraTabControl.ActiveTab.Key == "AdditionalPermissions")
            {
                SetUserPermissions();
            }
            else if(ultraTabControl.ActiveTab.Key == "Groups")
            {
                SetGroups();
            }
            
            //Cannot set change for a group if this is the currently logged in user
            ultraChkManageUserRights.Enabled = !_mesaApiUi.IsLoggedInUser(this._selectedUserId);
			// The logged-in check is applied only while the box is still enabled, so the
			// system-administrator disabling above is never undone here.
			if (ultraChkAdmin.Enabled)
			{
				ultraChkAdmin.Enabled = !_mesaApiUi.IsLoggedInUser(this._selectedUserId);
			}
            // Runs after the role-based enabling, and for users who are not system administrators
            // it can re-enable or disable the Active box depending on the license count.
            UpdateControls();
            _loadingObject = false;
        }

        /// <summary>
        /// Saves pending rights for the loaded user and reports any exception. The finally block
        /// closes the form whether or not the save worked.
        /// </summary>
        private void ultraButtonClose_Click(object sender, System.EventArgs e)
        {
            try
            {
                SaveUserRights();
            }
            catch (System.Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
            }
            finally
            {
                this.Close();
            }
        }

		/// <summary>
		/// Writes default security and then permissions for the loaded user when the caller holds
		/// ManageUserRights. It runs on every selection change, but both saves do nothing unless
		/// their own changed flags are set. Any error text is collected and shown once at the end.
		/// </summary>
		private void SaveUserRights()
		{
			string errMsg = String.Empty;
			
            if (_mesaApiUi != null && _mesaApiUi.HasSecurityRights(UserPermissions.ManageUserRights) && Guid.Empty != this._selectedUserId)
			{
				try 
				{ 
					SaveDefaultSecurity();
                    SaveUserPermissions();
				}
				catch (System.Exception ex) 
				{ 
					errMsg = ex.Message;
				}
			}
			else if (!_mesaApiUi.HasSecurityRights(UserPermissions.ManageUserRights))
			{
				errMsg = "ERROR: Insufficient rights to save the security settings.";
			}
			else if (_mesaApiUi == null)
			{
				errMsg = "ERROR:  Unexpected error.  The API instance is not prepared to save the settings.";
			}

			if (!String.IsNullOrEmpty(errMsg))
			{
                MesaUtils.ShowErrMsg(errMsg);
			}
		}

        #region Security Methods
        /// <summary>
        /// Sends the level from the radios, the owner from the combo and dtDefaultSecurity in one
        /// call. A failure is reported here and not rethrown, so SaveUserRights still goes on to
        /// save permissions.
        /// </summary>
        private void SaveDefaultSecurity()
        {
            if (_bUserSecuritySet && _bUserSecurityChanged)
            {
                try
                {
                    AccessLevel access = GetDefaultAccessLevel();

                    Guid owner = MesaUtils.ParseGuid(ultraCboOwner.Value);
                    this._mesaApiUi.SetSecurityForUser(this._selectedUserId, owner, access, dtDefaultSecurity);
                }
                catch (Exception ex)
                {
                    Mesa.CustomExceptionHandler.HandleException(ex);
                    MesaUtils.ShowErrMsg(ex.Message);
                }
            }
        }
        #endregion

        #region Permissions Methods

        /// <summary>
        /// System administrators are skipped because their boxes are forced on and cannot be
        /// edited. The XML has one root element and one child per permission, named by the enum
        /// member, with the text True or False from bool.ToString. For example, a checked import
        /// box gives &lt;ImportData&gt;True&lt;/ImportData&gt;.
        /// </summary>
        private void SaveUserPermissions()
        {
            if (!_currentFormShowingSysAdmin && _bUserPermissionSet && _permissionsChanged)
            {
                try
                {
					System.IO.StringWriter sw = new System.IO.StringWriter();
					System.Xml.XmlTextWriter xtw = new System.Xml.XmlTextWriter(sw);
					// No indentation or line breaks are written between elements.
					xtw.Formatting = System.Xml.Formatting.None;
					
					// Passing true writes an XML declaration that includes standalone="yes".
					xtw.WriteStartDocument(true);
                    
					xtw.WriteStartElement("CBUserSecuritySettings");
                    xtw.WriteElementString(UserPermissions.ImportData.ToString(), this.ultraChkImportRights.Checked.ToString());
                    xtw.WriteElementString(UserPermissions.PerformMailMerge.ToString(), this.ultraChkMailMergeRights.Checked.ToString());
                    xtw.WriteElementString(UserPermissions.ExportData.ToString(), this.ultraChkExportRights.Checked.ToString());
                    xtw.WriteElementString(UserPermissions.ManageUserRights.ToString(), this.ultraChkManageUserRights.Checked.ToString());
                    xtw.WriteElementString(UserPermissions.CustomizeIxleNia.ToString(), this.ultraChkCustomizeRights.Checked.ToString());
                    xtw.WriteElementString(UserPermissions.ViewUserReports.ToString(), this.ultraChkActivityReportRights.Checked.ToString());
                    xtw.WriteElementString(UserPermissions.ViewChangeLog.ToString(), this.chkAuditLog.Checked.ToString());
                    xtw.WriteElementString(UserPermissions.ViewDatabaseStats.ToString(), this.ultraChkDBStats.Checked.ToString());
                    xtw.WriteElementString(UserPermissions.ViewServerMonitor.ToString(), this.ultraChkServerMonitor.Checked.ToString());
                    xtw.WriteElementString(UserPermissions.Print.ToString(), this.ultraChkPrintingRights.Checked.ToString());
					xtw.WriteEndElement();

					// Closing the writer flushes it into the StringWriter, so sw.ToString must
					// come after this call to hold the whole document.
					xtw.Close();

					string xmlDoc = sw.ToString();

                    // An empty return means success. Any other text is shown to the user as an
                    // error.
                    string errMsg = this._mesaApiUi.SaveUserPermissions(this._selectedUserId, xmlDoc);
                    if (String.IsNullOrEmpty(errMsg))
                    {
                        // Clearing the flag keeps the next selection change or the Close button
                        // from saving the same values again.
                        SetPermissionsChanged(false);

                        //'Refresh the rights because the user may have changed their own rights
                        if (this._mesaApiUi.IsLoggedInUser(this._selectedUserId))
                        {
                            _changedCurrentUserPermissions = true;
                        }
                    }
                    else
                    {
                        MesaUtils.ShowErrMsg(errMsg);
                    }
                }
                catch (System.Exception ex)
                {
                    CustomExceptionHandler.HandleException(ex);
                }
            }
        }
        #endregion
        #region Misc Methods

        private void btnChangePwd_Click(object sender, System.EventArgs e)
        {
            ChangePassword();
        }

        /// <summary>
        /// Checks first that both boxes match and stops with a message if they do not. The new
        /// password is then checked against the server's PasswordValidationRegex setting, but only
        /// when that setting is non-empty. Without the setting, the password is sent unchecked.
        /// </summary>
        private void ChangePassword()
        {
            if (!MesaUtils.StringsAreEqual(textboxPassword.Text, textboxConfirmPassword.Text))
            {
                MesaUtils.ShowInfoMsg("Please check that your passwords match and try again.");
                return;
            }

            try
            {
                string errMsg = String.Empty;
                // Both settings are fetched on every call. The description then has each
                // non-greedy <...> tag replaced by a newline, so "Use letters<br/>and digits" is
                // shown as "Use letters" and "and digits" on two lines.
                string passwordValidationRegEx = _mesaApiUi.GetServerSetting("PasswordValidationRegex");
                //The passwords are the same, now check to see if it matches the formatting requirements
                string passwordValidationDescription = _mesaApiUi.GetServerSetting("PasswordValidationDescription");
                //Clean out HTML tags to make these easier to read in the error message box
                passwordValidationDescription = System.Text.RegularExpressions.Regex.Replace
                                  (passwordValidationDescription, "<.*?>", "\n");

                //only do validation if the password validation regex exists in the settings (it shouldn't if empty or null)
                if (!string.IsNullOrEmpty(passwordValidationRegEx))
                {
                    //compare the new password
                    if (System.Text.RegularExpressions.Regex.IsMatch(textboxPassword.Text, passwordValidationRegEx))
                    {

                        // The API returns error text, or an empty string on success. Both outcomes
                        // are shown as information messages.
                        errMsg = _mesaApiUi.ChangePassword(_selectedUserId, textboxPassword.Text, "");
                        if (!String.IsNullOrEmpty(errMsg))
                        {
                            MesaUtils.ShowInfoMsg(errMsg);
                        }
                        else
                        {
                            MesaUtils.ShowInfoMsg("The password has been changed.");
                        }
                    }
                    else
                    {
                        //display a message back to user telling them what is wrong with their password
                        MesaUtils.ShowInfoMsg("Password does not match following requirements. " + passwordValidationDescription);
                    }
                }
                else
                {
                    // Same call and message handling as the regex branch, used when the server has
                    // no validation pattern.
                    errMsg = _mesaApiUi.ChangePassword(_selectedUserId, textboxPassword.Text, "");
                    if (!String.IsNullOrEmpty(errMsg))
                    {
                        MesaUtils.ShowInfoMsg(errMsg);
                    }
                    else
                    {
                        MesaUtils.ShowInfoMsg("The password has been changed.");
                    }
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, false, true);
            }
        }

        /// <summary>
        /// Pushes the new admin state to the server right away, unless LoadUser is the one setting
        /// the box. It then copies the state into the cached User and redraws the row's Type
        /// column.
        /// </summary>
        private void OnAdminCheckChanged(object sender, System.EventArgs e)
        {
            if (_loadingObject == false)
            {
                string errMsg = this._mesaApiUi.SetUserAsAdmin(this._selectedUserId, this.ultraChkAdmin.Checked);
                if (errMsg.Length > 0) { MesaUtils.ShowInfoMsg(errMsg); }

                //Update the selected item
                ListViewItem item = GetSelectedItem();
                ((User)item.Tag).IsAdmin = this.ultraChkAdmin.Checked;
                SetSubItemsText(item);
                _bTouched = true;
            }
        }

        private void OnDeselectAll(object sender, System.EventArgs e)
        {
            ClearAllUserObjectRights();
        }

        private void SetPermissionsChanged(bool setChanged)
        {
            _permissionsChanged = setChanged;
        }

		#endregion

        /// <summary>
        /// Rebuilds every row from a fresh GetUserList call. BeginUpdate and EndUpdate stop
        /// repainting while rows are added. Clearing the items also clears the selection, so
        /// callers choose a row again afterwards. UpdateControls then recounts the active users.
        /// </summary>
        private void LoadUserList()
        {
            listViewUsers.BeginUpdate();
            listViewUsers.Items.Clear();
            UserList userList = _mesaApiUi.GetUserList();
            User curUser = null;
            for (int i = 0; i < userList.Count; i++)
            {
                curUser = userList[i];
                AddUserToList(curUser);
            }
            listViewUsers.EndUpdate();
            UpdateControls();
        }

        /// <summary>
        /// Returns null when the user is null or is inactive while inactive users are hidden.
        /// Otherwise it returns the new row. The row gets two empty sub-items because
        /// SetSubItemsText writes to indexes 0, 1 and 2.
        /// </summary>
        private ListViewItem AddUserToList(User curUser)
        {
            if (curUser != null)
            {
                if (ultraChkShowInactive.Checked || !curUser.Inactive) 
                {
                    ListViewItem item = new ListViewItem("");
                    item.SubItems.Add("");
                    item.SubItems.Add("");
                    item.Tag = curUser;
                    SetSubItemsText(item);
                    listViewUsers.Items.Add(item);
                    return item;
                }
            }
            return null;
        }

		/// <summary>
		/// Checks the login and ManageUserRights, asks for Yes or No, and then clears every object
		/// right of the loaded user on the server. On success LoadUser refreshes all controls from
		/// the new server state.
		/// </summary>
		private void ClearAllUserObjectRights()
		{
			string errMsg = String.Empty;
			if (_mesaApiUi == null || Guid.Empty == this._selectedUserId)
			{
                MesaUtils.ShowErrMsg("ERROR:  Not logged in properly.");
				return;
			}

			if (!_mesaApiUi.HasSecurityRights(UserPermissions.ManageUserRights))
			{
                MesaUtils.ShowErrMsg("ERROR: Insufficient rights to change security settings.");
				return;
			}

            DialogResult result = MesaUtils.ShowMsgBoxQuestionYesNo("Clear all object rights for the current user?");

			if (DialogResult.Yes == result)
			{
				errMsg = _mesaApiUi.ClearAllUserObjectRights(this._selectedUserId);
				if (errMsg.Length > 0) 
				{
                    MesaUtils.ShowErrMsg(errMsg);
				}
				else
				{
					LoadUser();
				}
			}
		}

        #endregion

        #region ListView Functions

        /// <summary>
        /// Fills the three columns from the cached User. The role text takes the highest role, so a
        /// user with both IsSysAdmin and IsAdmin shows "System Administrator". Inactive users are
        /// drawn in GrayText. The "User" image key must match the key added in InitializeImages.
        /// </summary>
        private void SetSubItemsText(ListViewItem item)
        {
            User curUser = (User)item.Tag;
            item.SubItems[0].Text = curUser.FullName;
            item.SubItems[1].Text = curUser.UserName;
            
            string roleString = "User";
            if (curUser.IsSysAdmin) 
            {
                roleString = "System Administrator"; 
            }
            else if (curUser.IsAdmin)
            {
                roleString = "Administrator";
            }
            item.SubItems[2].Text = roleString;
            item.ImageKey = "User";
            item.ForeColor = SystemColors.WindowText;
            if (curUser.Inactive) item.ForeColor = SystemColors.GrayText;
        }

        /// <summary>
        /// Takes _currentUser from the selected row's Tag, not from the server, and makes its
        /// RoleId the loaded id. The full-name box can be edited only when a contact is linked, and
        /// for a system administrator only when the logged-in user is also one. The tab counts as
        /// filled only once a selected row is found.
        /// </summary>
        private void SetUserInfo()
        {
            _currentUser = GetSelectedUser();
            if(_currentUser == null)
                return;

            _selectedUserId = _currentUser.RoleId;

            this.texboxFullName.Enabled = _currentUser.ContactId != Guid.Empty;
            if (texboxFullName.Enabled && _currentFormShowingSysAdmin)
            {
                this.texboxFullName.Enabled = _currentUserIsSysAdmin;
            }

            this.texboxFullName.Text = _currentUser.FullName;
            this.textboxUserName.Text = _currentUser.UserName;
            this.textboxEmail.Text = _currentUser.Email;
            this.textboxDescription.Text = _currentUser.Description;
            this.checkboxActive.Checked = !_currentUser.Inactive;

            //Update the sub items
            ListViewItem item = GetSelectedItem();
            if(item == null)
                return;

            item.Tag = _currentUser;
            SetSubItemsText(item);

            _bUserInfoSet = true;
        }

        /// <summary>
        /// Fetches the user's default level, owner and per-type table from the server, remembers
        /// the level for later restores, and passes the values to the overload. It also clears the
        /// changed flag because the controls now match the server.
        /// </summary>
        private void SetSecurity()
        {
            _bUserSecurityChanged = false;
            AccessLevel access = AccessLevel.unassigned;
            Guid owner = Guid.Empty;

            dtDefaultSecurity = null;
            this._mesaApiUi.GetDefaultSecurity(_selectedUserId, out access, out owner, out dtDefaultSecurity);
            _selectedUsersAccessLevel = access;
            SetSecurity(access, owner);
        }

        /// <summary>
        /// Sets _bUserSecuritySet to false while writing, so the radio and owner handlers take
        /// these writes as loading, not as edits. All four radios are cleared before one is
        /// checked. A level outside the four, such as unassigned, leaves every radio empty and
        /// marks the settings as custom. An empty owner leaves the combo blank and marks the owner
        /// as custom.
        /// </summary>
        private void SetSecurity(AccessLevel access, Guid owner)
        {
            _bUserSecuritySet = false;
            _customPermission = false;
            _customOwner = false;

            optPublic.Checked = false;
            optReadOnly.Checked = false;
            optPrivate.Checked = false;
            optCustom.Checked = false;
            ultraCboOwner.Value = null;

            switch (access)
            {
                case AccessLevel.Custom:
                    optCustom.Checked = true;
                    break;
                case AccessLevel.Private:
                    optPrivate.Checked = true;
                    break;
                case AccessLevel.Public:
                    optPublic.Checked = true;
                    break;
                case AccessLevel.ReadOnly:
                    optReadOnly.Checked = true;
                    break;
                default:
                    _customPermission = true;
                    break;
            }

            if (owner != Guid.Empty)
            {
                ultraCboOwner.Value = owner;
            }
            else
            {
                _customOwner = true;
            }

            // From here on, radio and owner changes count as user edits through SecurityChanged.
            _bUserSecuritySet = true;
        }

        /// <summary>
        /// Reads the permission XML for the loaded user. For a system administrator every box is
        /// checked and the group is disabled, and the tab's flag stays false, so it reloads each
        /// time the tab is opened. For other users each box comes from MesaUtils.HasSecurityRights,
        /// which is also given whether the user is an administrator.
        /// </summary>
        private void SetUserPermissions()
        {   
            string errMsg = String.Empty;
			if (_mesaApiUi == null || Guid.Empty == this._selectedUserId)
			{
				MesaUtils.ShowErrMsg("ERROR:  Not logged in properly.");
				return;
			}

            string xmlDoc = String.Empty;
			errMsg = _mesaApiUi.GetUserPermissions(this._selectedUserId, ref xmlDoc);
            if (String.IsNullOrEmpty(errMsg))
            {
                if (_currentFormShowingSysAdmin)
                {
                    this.groupBoxPermissions.Enabled = false;
                    this.ultraChkImportRights.Checked = true;
                    this.ultraChkExportRights.Checked = true;
                    this.ultraChkMailMergeRights.Checked = true;
                    this.ultraChkActivityReportRights.Checked = true;
                    this.chkAuditLog.Checked = true;
                    this.ultraChkCustomizeRights.Checked = true;
                    this.ultraChkManageUserRights.Checked = true;
                    this.ultraChkDBStats.Checked = true;
                    this.ultraChkServerMonitor.Checked = true;
                    this.ultraChkPrintingRights.Checked = true;
                }
                else
                {
                    bool bIsAdmin = _mesaApiUi.IsUserAdmin(_selectedUserId); ;
                    this.groupBoxPermissions.Enabled = true;
                    this.ultraChkImportRights.Checked = MesaUtils.HasSecurityRights(xmlDoc, UserPermissions.ImportData, bIsAdmin);
                    this.ultraChkExportRights.Checked = MesaUtils.HasSecurityRights(xmlDoc, UserPermissions.ExportData, bIsAdmin);
                    this.ultraChkMailMergeRights.Checked = MesaUtils.HasSecurityRights(xmlDoc, UserPermissions.PerformMailMerge, bIsAdmin);
                    this.ultraChkActivityReportRights.Checked = MesaUtils.HasSecurityRights(xmlDoc, UserPermissions.ViewUserReports, bIsAdmin);

                    this.chkAuditLog.Checked = MesaUtils.HasSecurityRights(xmlDoc, UserPermissions.ViewChangeLog, bIsAdmin);
                    this.ultraChkCustomizeRights.Checked = MesaUtils.HasSecurityRights(xmlDoc, UserPermissions.CustomizeIxleNia, bIsAdmin);
                    this.ultraChkManageUserRights.Checked = MesaUtils.HasSecurityRights(xmlDoc, UserPermissions.ManageUserRights, bIsAdmin);
                    this.ultraChkDBStats.Checked = MesaUtils.HasSecurityRights(xmlDoc, UserPermissions.ViewDatabaseStats, bIsAdmin);
                    this.ultraChkServerMonitor.Checked = MesaUtils.HasSecurityRights(xmlDoc, UserPermissions.ViewServerMonitor, bIsAdmin);
                    this.ultraChkPrintingRights.Checked = MesaUtils.HasSecurityRights(xmlDoc, UserPermissions.Print, bIsAdmin);

                    _bUserPermissionSet = true;
                }
                // Setting Checked above fires OnCheckedChanged for each box and sets
                // _permissionsChanged to true. This reset stops a plain load from being saved as
                // an edit.
                SetPermissionsChanged(false);
            }
            else
            {
                MesaUtils.ShowErrMsg(errMsg);
            }
        }
        /// <summary>
        /// Has no lazy flag, so the member-of list is cleared and fetched again every time the
        /// Groups tab is selected or a group is renamed while it shows.
        /// </summary>
        private void SetGroups()
        {
            ultraLvUserGroups.BeginUpdate();
            ultraLvUserGroups.Items.Clear();

			string errMsg = String.Empty;
			if (_mesaApiUi == null || Guid.Empty == this._selectedUserId)
			{
                MesaUtils.ShowErrMsg("ERROR:  Not logged in properly.");
				return;
			}

            DataTable dt = null;
			errMsg = _mesaApiUi.UsersGetGroups(this._selectedUserId, ref dt);
            if (String.IsNullOrEmpty(errMsg))
            {
                GroupList groupList = new GroupList(dt);
                for (int i = 0; i < groupList.Count; i++)
                {
                    AddGroupToUserList(groupList[i]);
                }
            }
            else
            {
                MesaUtils.ShowErrMsg(errMsg);
            }

            ultraLvUserGroups.EndUpdate();
        }

        /// <summary>
        /// Items are keyed by group name, so a second group with the same name is skipped, as is
        /// one with no name. System groups are shown disabled. Returns null whenever nothing is
        /// added.
        /// </summary>
        private UltraListViewItem AddGroupToUserList(Group curGroup)
        {
            UltraListViewItem item = null;
            if (curGroup != null 
                && !String.IsNullOrEmpty(curGroup.Name) 
                && !ultraLvUserGroups.Items.Exists(curGroup.Name))
            {
                item = ultraLvUserGroups.Items.Add(curGroup.Name, curGroup.Name);
                item.Tag = curGroup;
                item.Appearance.Image = "Group";

                if (curGroup.IsSystemGroup)
                    item.Enabled = false;
            }

            return item;
        }

        #endregion
        #region Form Events

        /// <summary>
        /// Closes at once when the caller is not logged in or lacks ManageUserRights. Otherwise it
        /// refreshes the server's user cache, reads the license count and restores the saved
        /// show-inactive choice. It loads images before the lists because rows point to image keys.
        /// LoadSelectedGroups, run with no group selected, clears the group fields and disables the
        /// group buttons.
        /// </summary>
        private void OnFormLoad(object sender, System.EventArgs e)
        {
            if (_mesaApiUi == null || !_mesaApiUi.LoggedIn)
            {
                MesaUtils.ShowFormatedErrMsg("User not logged in.");
                this.Close();
                return;
            }

            if (!_mesaApiUi.HasSecurityRights(UserPermissions.ManageUserRights))
            {
                MesaUtils.ShowFormatedErrMsg("You do not have appropriate permissions to manage users.");
                this.Close();
                return;
            }

            _mesaApiUi.UsersReload();
            _licensedUsers = _mesaApiUi.LicensedUserCount;

            string showInactive = string.Empty;
            if (_mesaApiUi.GetUserSetting("ManageUsersViewInactive", ref showInactive))
            {
                // Setting a value that differs from the current one raises
                // ultraChkShowInactive_CheckedChanged, which loads the list and stores the setting
                // before the LoadUserList call below.
                ultraChkShowInactive.Checked = MesaUtils.ParseBoolean(showInactive, false);
            }

            // The caption uses the schema's singular name for contacts, so it follows whatever
            // that object type is called.
            gbxLinkedContact.Text = string.Format("Linked {0}", MesaSchema.Instance.ObjectSingularNameGet(ObjType.Contact));
            
            //Load 
            InitializeImages();
            LoadUserList();
            LoadGroups();
            LoadOwnerList();
            LoadSelectedGroups();
        }

        /// <summary>
        /// One ImageList serves all four lists. Its keys "User" and "Group" are the ones set on
        /// rows and items elsewhere in this form. The three large images replace the pictures
        /// loaded by InitializeComponent.
        /// </summary>
        private void InitializeImages()
        {
            ImageList imageList = new ImageList();
            imageList.Images.Add("User", _mesaApiUi.ImageManager.GetImage(ImageType.User, ImageSize.Medium));
            imageList.Images.Add("Group", _mesaApiUi.ImageManager.GetImage(ImageType.Group, ImageSize.Medium));

            this.listViewUsers.SmallImageList = imageList;
            this.ultraLvUserGroups.ViewSettingsList.ImageList = imageList;
            this.ultraLvGroupList.ViewSettingsDetails.ImageList = imageList;
            this.ultraLvGroupUsers.ViewSettingsList.ImageList = imageList;

            this.pictureGroups.Image = _mesaApiUi.ImageManager.GetImage(ImageType.Group, ImageSize.Large);
            this.pictureContact.Image = _mesaApiUi.ImageManager.GetImage(ImageType.Contact, ImageSize.Large);
            this.pictureUser.Image = _mesaApiUi.ImageManager.GetImage(ImageType.User, ImageSize.Large);
        }

        /// <summary>
        /// Returns null unless exactly one row is selected. MultiSelect is turned off in the
        /// constructor, so in practice that means the selection is empty.
        /// </summary>
        private ListViewItem GetSelectedItem()
        {
            ListView.SelectedListViewItemCollection items = this.listViewUsers.SelectedItems;
            if (items.Count != 1) { return null; }
            return items[0];
        }

        /// <summary>
        /// Returns null when no single row is selected or when the row's Tag is not a User.
        /// </summary>
        private User GetSelectedUser()
        {
            ListViewItem item = GetSelectedItem();
            return item == null ? null : item.Tag as User;
        }

        private Guid GetSelectedUserId()
        {
            User curUser = GetSelectedUser();
            return curUser == null ? Guid.Empty : curUser.RoleId;
        }

        private void OnSelectedIndexChanged(object sender, System.EventArgs e) { SaveAndLoadUser(); }

        /// <summary>
        /// SaveUserRights must run before _selectedUserId changes, because it saves for the id
        /// still stored there, which is the user being left. SelectedIndexChanged also fires when
        /// the selection is cleared, and in that case nothing happens.
        /// </summary>
        private void SaveAndLoadUser()
        {
            _currentUser = GetSelectedUser();
            if (_currentUser != null)
            {
                SaveUserRights();
                _selectedUserId = _currentUser.RoleId;
                _selectedIndex = GetSelectedItem().Index;
                LoadUser();
            }
        }

        private string GetTextFromObject(object obj)
        {
            if (!(obj is string))
                return string.Empty;
            else
                return (string)obj;
        }

        /// <summary>
        /// Selecting the new row raises SelectedIndexChanged, so the previous user is saved and the
        /// new one is loaded before the row is scrolled into view.
        /// </summary>
        private void AddNewItemToList(User curUser) 
        { 
            ListViewItem item = AddUserToList(curUser); 
            item.Selected = true;
            this.listViewUsers.EnsureVisible(item.Index);
        }

        private void OnNewUser(object sender, System.EventArgs e) 
        { 
            CreateNewUser();
        }

        /// <summary>
        /// In the default mode, opens NewUserForm to create a user and adds it to the list. With
        /// updateUser set, the same dialog fixes the selected user's credentials instead:
        /// OnActiveCheckChanged uses this mode, and only the name and email of the existing row and
        /// text boxes are updated. Cancelling the dialog changes nothing.
        /// </summary>
        private void CreateNewUser(UserCredentialsValidation validation = UserCredentialsValidation.Success, 
            string userName = "", string email = "", bool updateUser = false)
        {
            try
            {
                User newUser = null;
                using (NewUserForm newUserForm = new NewUserForm(_mesaApiUi, validation, _selectedUserId, userName, email, updateUser))
                {
                    if (newUserForm.ShowDialog(this) != DialogResult.OK)
                        return;

                    if(updateUser)
                    {
                        ListViewItem item = GetSelectedItem();
                        User curUser = ((User)item.Tag);
                        curUser.UserName = newUserForm.UserName;
                        curUser.Email = newUserForm.Email;
                        SetSubItemsText(item);
                        _bTouched = true;

                        textboxUserName.Text = newUserForm.UserName;
                        textboxEmail.Text = newUserForm.Email;
                        return;
                    }

                    newUser = newUserForm.NewUser;
                }

                _bTouched = true;

                // Adding the row selects it and runs LoadUser, which empties the password boxes.
                // The placeholder text below is therefore written only after this call.
                AddNewItemToList(newUser);
                // The new user can now be chosen as an owner on the security tab, so the owner
                // combo is refilled.
                LoadOwnerList();
                UpdateControls();

                //yes, I know this sucks...but it is quicker then having to load the user
                textboxPassword.Text = "********";
                textboxConfirmPassword.Text = "********";
            }
            catch (Exception ex)
            {
                MesaUtils.ShowErrMsg(ex.Message);
            }
        }

        private void OnChangePassword(object sender, System.EventArgs e) 
        { 
            ChangePassword(); 
        }

        #endregion
        
        #region User Delete

        /// <summary>
        /// Deletes the one selected row after a confirmation screen. System administrator rows are
        /// left alone without any message. After the server delete the row is removed and a
        /// neighbouring row is selected.
        /// </summary>
        private void DeleteSelectedUsers()
        {
            bool nonNormalUsers = false;
            ListViewItem item = this.GetSelectedItem();
            User user = (User)item.Tag;

            if (!user.IsSysAdmin)
            {
                string pluralMsgText = "this login";
                if (this.listViewUsers.SelectedItems.Count > 1) pluralMsgText = "these logins";
                using (ConfirmationScreen scrn = new ConfirmationScreen())
                {
                    scrn.Caption = "Delete Users";
                    scrn.DescriptiveText = string.Format("Are you sure you want to delete {0}?  This will delete all security, history, and creation information associated with {0} and cannot be undone. It is recommended that you simply de-activate the user by unchecking the Active box below", pluralMsgText);
                    scrn.ActionText = string.Format("delete {0}", pluralMsgText);
                    if (scrn.ShowDialog(this) != DialogResult.OK) { return; }
                }
                
                _mesaApiUi.UsersDelete(user.RoleId, nonNormalUsers);
                _bTouched = true;

                RemoveUserFromList(item);
                UpdateControls();
            }
        }

        /// <summary>
        /// Selects the row that moves into the removed row's place, limited to the last row. For
        /// example, removing index 4 of 5 rows leaves 4 rows, and Math.Min(3, 4) selects index 3.
        /// </summary>
        private void RemoveUserFromList(ListViewItem item)
        {
            int index = item.Index;

            item.Remove();

            index = Math.Max(0, Math.Min(this.listViewUsers.Items.Count - 1, index));
            this.listViewUsers.Items[index].Selected = true;
        }
        #endregion

        /// <summary>
        /// Runs when the Active box changes, except during LoadUser. It reloads the server user
        /// list and the license count. On activation it also validates the user's credentials and
        /// counts the active users on the server. With 5 licenses and 5 active users, activation
        /// stops with a message. The validation result then decides whether the change is applied,
        /// redirected to the credentials dialog, or refused.
        /// </summary>
        private void OnActiveCheckChanged(object sender, System.EventArgs e)
        {
            if (_loadingObject == true) { return; }

            _mesaApiUi.UsersReload();
            _licensedUsers = _mesaApiUi.LicensedUserCount;
            UltraCheckEditor checkbox = (UltraCheckEditor)sender;
            UserCredentialsValidation validation = UserCredentialsValidation.Success;

            try
            {
                if (checkbox.Checked)
                {
                    // Only trailing spaces are trimmed from the typed name before it is validated.
                    validation = _mesaApiUi.ValidateUserCredentials(_selectedUserId, this.textboxUserName.Text.
                    TrimEnd());

                    UserList users = _mesaApiUi.GetUserList();

                    int usersActive = 0;
                    foreach(User u in users)
                    {
                        if(u!= null && !u.Inactive)
                        {
                            usersActive += 1;
                        }
                    }

                    if (usersActive >= _licensedUsers)
                    {
                        MesaUtils.ShowInfoMsg("The number of active users cannot exceed the License count. Please reload the Manage Users!");
                        return;
                    }
                }
            }
            catch (NotSupportedException)
            {

            }

            //Deactivating a user never exceeds the maximum
            if (validation == UserCredentialsValidation.MaximumReached && !checkbox.Checked)
            {
                validation = UserCredentialsValidation.Success;
            }

            switch (validation)
            {
                case UserCredentialsValidation.Success:

                    // The server stores an inactive flag, so it receives the inverse of the box.
                    // The cached User and the row colour are then updated to match.
                    _mesaApiUi.MesaObjectSetInactive(this._selectedUserId, !checkbox.Checked);

                    //set this item's text gray if !checkbox.Checked
                    ListViewItem item = GetSelectedItem();
                    if (item == null)
                        return;

                    ((User)(item.Tag)).Inactive = !checkbox.Checked;
                    
                    if (!checkbox.Checked)
                        item.ForeColor = SystemColors.GrayText;
                    else
                        item.ForeColor = SystemColors.WindowText;

                    UpdateControls();
                    _bTouched = true;
                    break;

                //in these cases, we need the user to reactivate the user in the box, make the new credentials
                //and at the end mark the user as inactive once the user is created
                case UserCredentialsValidation.DuplicatesActive:
                // These results need new credentials, so the box is reverted and CreateNewUser
                // opens in update mode with the current name and email filled in.
                case UserCredentialsValidation.DuplicatesInactive:
                case UserCredentialsValidation.BlankEmail:
                case UserCredentialsValidation.MissingPassword:

                    //resets the checkbox state, so it is unchanged in the form
                    ToggleCheckbox(checkbox);
                    this.CreateNewUser(validation, this.textboxUserName.Text.TrimEnd(), this.
                        textboxEmail.Text.TrimEnd(), true);
                    break;

                case UserCredentialsValidation.MaximumReached:

                    //resets the checkbox state, so it is unchanged in the form
                    ToggleCheckbox(checkbox);
                    MesaUtils.ShowInfoMsg("Cannot perform action as this will set the users over maximum count");
                    break;

                case UserCredentialsValidation.UserInvalid:

                    //resets the checkbox state, so it is unchanged in the form
                    ToggleCheckbox(checkbox);
                    MesaUtils.ShowInfoMsg("Cannot perform action as this user is not valid");
                    break;
            }
        }

        /// <summary>
        /// Setting Checked here raises the checkbox's CheckedChanged handler again, this time for
        /// the reverted state.
        /// </summary>
        private void ToggleCheckbox(UltraCheckEditor checkbox)
        {
            if(checkbox.Checked)
            {
                checkbox.Checked = false;
            }
            else
            {
                checkbox.Checked = true;
            }
        }

        /// <summary>
        /// Shows "Reactivate" only when the cached user is inactive. With no user loaded it shows
        /// "Deactivate".
        /// </summary>
        private void UpdateActivateButton()
        {
            this.btnActivate.Text = "Deactivate";

            if (_currentUser != null && _currentUser.Inactive)
            {
                this.btnActivate.Text = "Reactivate";
            }
        }

        /// <summary>
        /// Closing with OK plus the flag tells the caller to open contacts once this dialog is
        /// gone.
        /// </summary>
        private void GoToContacts()
        {
            _bShowContacts = true;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Runs each time the form is activated, including after child dialogs close. It moves
        /// focus back to the list and selects the remembered row again, which reloads that user if
        /// the selection changed.
        /// </summary>
        private void OnFormActivated(object sender, System.EventArgs e)
        {
            this.listViewUsers.Focus();

            if (this.listViewUsers.Items.Count > _selectedIndex)
            {
                this.listViewUsers.Items[_selectedIndex].Selected = true;
            }
        }

        #region Create User From Contact
        /// <summary>
        /// Opens a single-selection contact lookup and creates a login linked to the chosen
        /// contact. The contact is refused if it is already linked to a user held in listViewUsers.
        /// The contact's name is split and rebuilt into a normalized full name.
        /// </summary>
        private void CreateUserFromContact()
        {
            try
            {
                using (ObjectLookupForm form = new ObjectLookupForm(_mesaApiUi, ObjType.Contact, ""))
                {
                    form.ReplaceContactWithUsers = false;
                    form.CaptionText = "Select Contact";
                    form.MultiType = false;
                    form.HideTypeIfNotMulti = true;
                    form.StartUpGo = false;
                    form.MultiSelect = false;
                    form.DefaultType = ObjType.Contact;

                    if (DialogResult.OK == form.ShowDialog(this))
                    {
                        NameGuidType contact = form.Selected;

                        if(contact == null)
                            return;

                        //Check to see if the contact has already been attached to a user login - it should not happen, but just in case
                        if(IsContactAlreadyLinked(contact.GuidId))
                        {
                            MesaUtils.ShowInfoMsg("Contact already related to a user login.");
                            return;
                        }
                        string firstName = String.Empty;
                        string middleName = String.Empty;
                        string lastName = String.Empty;
                        string fullName = String.Empty;

                        MesaUtils.ParseName(contact.Name, out firstName, out middleName, out lastName);
                        fullName = MesaUtils.ParseName(firstName, middleName, lastName, false);

                        // The normalized name is passed as both the second and third arguments.
                        // The new row is then added and selected, which loads it.
                        User newUser = _mesaApiUi.UsersCreateNew(contact.GuidId, fullName, fullName, String.Empty, "");
                        _bTouched = true;
                        AddNewItemToList(newUser);
                    }
                }
                UpdateControls();
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                MesaUtils.ShowFormatedErrMsg(ex.Message);
            }
        }
        #endregion
        #region Link To Contact
        /// <summary>
        /// Links the loaded user to a contact picked in a single-selection lookup. Nothing happens
        /// when the chosen contact is already this user's contact, and the link is refused when
        /// another listed user has it. After the server links them, the user row is fetched again
        /// so the cached User, the row text and the info tab show the new contact.
        /// </summary>
        private void OnLinkToContact(object sender, System.EventArgs e)
        {
            //Find the selected contact
            using (ObjectLookupForm form = new ObjectLookupForm(_mesaApiUi, ObjType.User, ""))
            {
                form.ReplaceContactWithUsers = false;
                form.CaptionText = "Select Contact";
                form.DefaultType = ObjType.Contact;
                form.MultiType = false;
                form.HideTypeIfNotMulti = true;
                form.StartUpGo = false;
                form.MultiSelect = false;

                if (DialogResult.OK == form.ShowDialog(this))
                {
                    NameGuidType contact = form.Selected;

                    if(contact == null)
                        return;

                    User item = GetSelectedItem().Tag as User;
                    if (item != null && item.ContactId != Guid.Empty)
                    {
                        if (item.ContactId == contact.GuidId)
                            return;        
                    }
                    
                    //Check to see if the contact has already been attached to a user login
                    if(IsContactAlreadyLinked(contact.GuidId))
                    {
                        MesaUtils.ShowInfoMsg("Contact already related to a user login.");
                        return;
                    }

                    string message = _mesaApiUi.UsersSetContact(this._selectedUserId, contact.GuidId);
                    if (!String.IsNullOrEmpty(message))
                    {
                        MesaUtils.ShowErrMsg(message);
                        return;
                    }
                    _bTouched = true;

                    //Refresh the selected user
                    DataSet dataSet = new DataSet();
                     message = _mesaApiUi.UsersGetUser(this._selectedUserId, true, ref dataSet);
                    if (!String.IsNullOrEmpty(message))
                        return;

                    // Only the first row of the first table is used to rebuild the cached User. An
                    // empty result leaves the old cache in place.
                    if (dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                    {
                        item = new User(dataSet.Tables[0].Rows[0]);

                        GetSelectedItem().Tag = item;
                        SetSubItemsText(GetSelectedItem());
                        SetUserInfo();
                    }
                }
            }
        }

        /// <summary>
        /// Scans the listed rows and stops at the first User whose ContactId equals the id.
        /// </summary>
        private bool IsContactAlreadyLinked(Guid contactId)
        {
            bool contactFound = false;
            User u = null;

            for (int i = 0; i < listViewUsers.Items.Count; i++)
            {
                u = this.listViewUsers.Items[i].Tag as User;
                contactFound = (u != null && u.ContactId == contactId);

                if (contactFound) break;
            }

            return contactFound;
        }

        #endregion

        /// <summary>
        /// Fills a tab only if it was not yet filled for the loaded user, except Groups, which
        /// reloads every time it is selected.
        /// </summary>
        private void OnSelectedTabChanged(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e)
        {
            if (e.Tab.Key == "UserInformation" && !_bUserInfoSet)
            {
                SetUserInfo();
            }
            else if (e.Tab.Key == "FormSecurity" && !_bUserSecuritySet)
            {
                SetSecurity();
            }
            else if (e.Tab.Key == "AdditionalPermissions" && !_bUserPermissionSet)
            {
                SetUserPermissions();
            }
            else if (e.Tab.Key == "Groups")
            {
                SetGroups();
            }
        }

        /// <summary>
        /// Clicking the column already used for sorting flips its order, and clicking another
        /// column sorts by it ascending. For example, two clicks on column 1 give ascending and
        /// then descending order.
        /// </summary>
        private void OnColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
        {
            // Determine if clicked column is already the column that is being sorted.
            if (e.Column == lvwColumnSorter.SortColumn)
            {
                // Reverse the current sort direction for this column.
                if (lvwColumnSorter.Order == SortOrder.Ascending)
                {
                    lvwColumnSorter.Order = SortOrder.Descending;
                }
                else
                {
                    lvwColumnSorter.Order = SortOrder.Ascending;
                }
            }
            else
            {
                    lvwColumnSorter.SortColumn = e.Column;
                    lvwColumnSorter.Order = SortOrder.Ascending;
            }

            this.listViewUsers.Sort();
        }

        /// <summary>
        /// The API's cached user list is refreshed only when this dialog changed something on the
        /// server.
        /// </summary>
        private void OnClosed(object sender, FormClosedEventArgs e)
        {
            if (_bTouched) { this._mesaApiUi.UsersReload(); }
        }

        /// <summary>
        /// Counts the active rows in the list and compares them with the license count. For
        /// example, with 10 licensed and 10 active, New User is disabled, the Active box and
        /// activate button are disabled for an inactive user, and the label reads "Active users:
        /// 10 out of 10". No count or label is shown while _licensedUsers is -1.
        /// </summary>
        private void UpdateControls()
        {
            string activeText = string.Empty;
            if (_licensedUsers != -1)
            {
                int count = GetActiveUserCount();
                bool enabled = count < _licensedUsers;
                this.ultraButtonNewUser.Enabled = enabled;
                if (!this.checkboxActive.Checked && !enabled)
                {
                    this.checkboxActive.Enabled = false;
                }
                else if (!_currentFormShowingSysAdmin)
                {
                    this.checkboxActive.Enabled = true;
                }
                btnActivate.Enabled = checkboxActive.Enabled;

                activeText = string.Format("Active users:  {0} out of {1}", count, _licensedUsers);
            }
            this.ultraLblUserCount.Text = activeText;
            UpdateActivateButton();
        }

        /// <summary>
        /// Counts only listed rows whose User is active. Hidden rows are all inactive, so the
        /// filter does not change the total.
        /// </summary>
        private int GetActiveUserCount()
        {
            int count = 0;
            User u = null;

            foreach(ListViewItem item in listViewUsers.Items)
            {
                u = item.Tag as User;
                if(u != null && !u.Inactive)
                {
                    count += 1;
                }
            }
            return count;
        }

        /// <summary>
        /// Shared by every permission box. It also fires when SetUserPermissions loads values,
        /// which is why that method resets the flag afterwards.
        /// </summary>
        private void OnCheckedChanged(object sender, EventArgs e)
        {
            SetPermissionsChanged(true);
        }

        private void ultraButton1_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Reloads the list under the new filter and selects the first row when the reload left no
        /// single selection. The choice is stored as "True" or "False", which OnFormLoad reads back
        /// with ParseBoolean.
        /// </summary>
        private void ultraChkShowInactive_CheckedChanged(object sender, EventArgs e)
        {
            LoadUserList();
            if (listViewUsers.SelectedItems.Count != 1 && listViewUsers.Items.Count > 0)
            {
                listViewUsers.Items[0].Selected = true;
            }

            this._mesaApiUi.SetUserSetting("ManageUsersViewInactive", this.ultraChkShowInactive.Checked.ToString());
        }

        /// <summary>
        /// Splits the typed name into parts with ParseName and compares each part with the cached
        /// User. Only the parts that differ are written to the linked contact. When any part
        /// changed, the full name is also set and the contact is saved in a single MesaObjectSave.
        /// For example, if only the last part differs, just LastName and FullName are written
        /// before the save.
        /// </summary>
        private void OnFullNameLeave(object sender, System.EventArgs e)
        {
            string lastName = string.Empty;
            string middleName = string.Empty;
            string firstName = string.Empty;

            string fullName = MesaUtils.ParseName(this.texboxFullName.Text, out firstName, out middleName, out lastName);

            bool updated = false;

            ListViewItem item = GetSelectedItem();
            User selectedUser = (User)item.Tag;

            // The object is built from the linked ContactId, so the edits go to the contact
            // record, not to the login.
            MesaObject objContact = new MesaObject(selectedUser.ContactId, string.Empty, ObjType.Contact, 0);
            if (firstName != selectedUser.FirstName)
            {
                _mesaApiUi.SetItem(ref objContact, DDItemType.FirstName, firstName);
                selectedUser.FirstName = firstName;
                updated = true;
            }

            if (middleName != selectedUser.MiddleName)
            {
                _mesaApiUi.SetItem(ref objContact, DDItemType.MiddleName, middleName);
                selectedUser.MiddleName = middleName;
                updated = true;
            }

            if (lastName != selectedUser.LastName)
            {
                _mesaApiUi.SetItem(ref objContact, DDItemType.LastName, lastName);
                selectedUser.LastName = lastName;
                updated = true;
            }

            if (updated)
            {
                // The cached full name keeps the raw typed text, while the contact's Name gets the
                // value that ParseName returned.
                selectedUser.FullName = this.texboxFullName.Text;
                selectedUser.Name = this.texboxFullName.Text;
                _mesaApiUi.SetItem(ref objContact, DDItemType.FullName, texboxFullName.Text);
                objContact.Name = fullName;
                _mesaApiUi.MesaObjectSave(ref objContact);
                _bTouched = true;

                SetSubItemsText(GetSelectedItem());
            }
        }

        #region Group Methods
        #region Properties

        /// <summary>
        /// Null unless exactly one group is selected. Rename, description edit and member loading
        /// all depend on this.
        /// </summary>
        private Group _selectedGroup
        {
            get
            {
                Group selectedGroup = null;
                if (this.ultraLvGroupList.SelectedItems.Count == 1)
                {
                    selectedGroup = this.ultraLvGroupList.SelectedItems[0].Tag as Group;
                }

                return selectedGroup;
            }
        }

        private Guid _selectedGroupId
        {
            get
            {
                Guid selectedGroupId = Guid.Empty;
                Group selectedGroup = _selectedGroup;
                if (selectedGroup != null)
                {
                    selectedGroupId = selectedGroup.RoleId;
                }

                return selectedGroupId;
            }
        }

        /// <summary>
        /// -1 when no single group is selected. LoadGroup and LoadGroupsUsers also reject groups
        /// with a negative SqlId.
        /// </summary>
        private int _selectedGroupSqlId
        {
            get
            {
                int sqlId = -1;
                Group selectedGroup = this._selectedGroup;
                if (selectedGroup != null)
                {
                    sqlId = selectedGroup.SqlId;
                }

                return sqlId;
            }
        }
        #endregion

        private void ultraBtnRemoveUserGroup_Click(object sender, EventArgs e)
        {
            RemoveSelectedGroups();
        }

        /// <summary>
        /// Removes every selected group in the member-of list from the selected users on the
        /// server. The list items are then removed from the end backwards, because each removal
        /// shrinks SelectedItems.
        /// </summary>
        private void RemoveSelectedGroups()
        {
            if (this._selectedUserId != Guid.Empty)
            {
                GroupList selectedGroups = GetSelectedUsersGroups();
                UserList selectedUsers = GetSelectedUsers();

                if (selectedGroups != null && selectedGroups.Count > 0 && selectedUsers != null && selectedUsers.Count > 0)
                {
                    _mesaApiUi.UsersSetMultipleGroups(selectedUsers, selectedGroups, false);

                    ultraLvUserGroups.BeginUpdate();

                    for (int i = ultraLvUserGroups.SelectedItems.Count - 1; i >= 0; i--)
                    {
                        ultraLvUserGroups.Items.Remove(ultraLvUserGroups.SelectedItems[i]);
                    }

                    ultraLvUserGroups.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when no member is selected, so callers test for
        /// null and Count together.
        /// </summary>
        private UserList GetSelectedGroupsUsers()
        {
            UserList selectedUsers = null;

            if (ultraLvGroupUsers.SelectedItems.Count > 0)
            {
                selectedUsers = new UserList();
                User selectedUser = null;

                for (int i = 0; i < this.ultraLvGroupUsers.SelectedItems.Count; i++)
                {
                    selectedUser = ultraLvGroupUsers.SelectedItems[i].Tag as User;
                    if (selectedUser != null)
                    {
                        selectedUsers.Add(selectedUser);
                    }
                }
            }

            return selectedUsers;
        }

        /// <summary>
        /// Collects the Users of the selected rows in listViewUsers, or returns null when no row is
        /// selected.
        /// </summary>
        private UserList GetSelectedUsers()
        {
            UserList selectedUsers = null;

            if (listViewUsers.SelectedItems.Count > 0)
            {
                selectedUsers = new UserList();
                User selectedUser = null;

                for (int i = 0; i < this.listViewUsers.SelectedItems.Count; i++)
                {
                    selectedUser = listViewUsers.SelectedItems[i].Tag as User;
                    if (selectedUser != null)
                    {
                        selectedUsers.Add(selectedUser);
                    }
                }
            }

            return selectedUsers;
        }


        /// <summary>
        /// Groups selected in the Groups tab list, or null when none are selected.
        /// </summary>
        private GroupList GetSelectedGroups()
        {
            GroupList selectedGroups = null;

            if (ultraLvGroupList.SelectedItems.Count > 0)
            {
                selectedGroups = new GroupList();
                Group selectedGroup = null;

                for (int i = 0; i < this.ultraLvGroupList.SelectedItems.Count; i++)
                {
                    selectedGroup = ultraLvGroupList.SelectedItems[i].Tag as Group;
                    if (selectedGroup != null)
                    {
                        selectedGroups.Add(selectedGroup);
                    }
                }
            }

            return selectedGroups;
        }

        /// <summary>
        /// Groups selected in the loaded user's member-of list, or null when none are selected.
        /// </summary>
        private GroupList GetSelectedUsersGroups()
        {
            GroupList selectedGroups = null;

            if (ultraLvUserGroups.SelectedItems.Count > 0)
            {
                selectedGroups = new GroupList();
                Group selectedGroup = null;

                for (int i = 0; i < this.ultraLvUserGroups.SelectedItems.Count; i++)
                {
                    selectedGroup = ultraLvUserGroups.SelectedItems[i].Tag as Group;
                    if (selectedGroup != null)
                    {
                        selectedGroups.Add(selectedGroup);
                    }
                }
            }
            return selectedGroups;
        }

        /// <summary>
        /// Removes the selected members from every selected group on the server, then removes their
        /// items from the end backwards.
        /// </summary>
        private void RemoveSelectedUsers()
        {
            GroupList selectedGroups = GetSelectedGroups();

            UserList selectedUsers = GetSelectedGroupsUsers();

            if (selectedGroups != null && selectedGroups.Count > 0 && selectedUsers != null && selectedUsers.Count > 0)
            {
                _mesaApiUi.UsersSetMultipleGroups(selectedUsers, selectedGroups, false);

                ultraLvGroupUsers.BeginUpdate();

                for (int i = ultraLvGroupUsers.SelectedItems.Count - 1; i >= 0; i--)
                {
                    ultraLvGroupUsers.Items.Remove(ultraLvGroupUsers.SelectedItems[i]);
                }

                ultraLvGroupUsers.EndUpdate();
            }
        }

        /// <summary>
        /// After a Yes answer, walks the selected groups backwards and queues the RoleIds of custom
        /// groups only, separated by commas. The ids are sent in batches. A batch is sent when the
        /// text reaches 7500 characters: with 36-character GUIDs and commas that happens at 204
        /// ids, since 36 + 37 × 203 = 7547. errorMsg keeps only the result of the last call.
        /// </summary>
        private void DeleteSelectedGroups()
        {
            DialogResult result = MesaUtils.ShowMsgBoxQuestionYesNo("Are you sure you want delete the selected group?");
            string errorMsg = "";

            List<int> groupsToRemove = new List<int>();

            if (result == DialogResult.Yes)
            {
                Group group = null;
                StringBuilder sb = new StringBuilder();
                //iteratively deletes the groups
                this.ultraLvGroupList.BeginUpdate();
                for (int i = this.ultraLvGroupList.SelectedItems.Count - 1; i >= 0; i--)
                {
                    group = ultraLvGroupList.SelectedItems[i].Tag as Group;
                    if (group != null && group.IsCustomGroup)
                    {
                        if (sb.Length > 0) { sb.Append(","); }
                        sb.Append(group.RoleId);

                        groupsToRemove.Add(i);
                    }

                    if (sb.Length >= 7500)
                    {
                        errorMsg = _mesaApiUi.MesaObjectDeleteMultiple(sb.ToString());
                        _bTouched = true;
                        sb.Length = 0;
                    }
                }
                if (sb.Length > 0)
                {
                    _bTouched = true;
                    errorMsg = _mesaApiUi.MesaObjectDeleteMultiple(sb.ToString());
                }

                this.ultraLvGroupList.EndUpdate();

            }

            if (errorMsg != "")
            {
                // Each br tag variant in the server message becomes a line break. When any error
                // is shown, no list items are removed.
                System.Text.RegularExpressions.Regex regExp = new System.Text.RegularExpressions.Regex(@"(<br />|<br/>|</ br>|</br>)");
                MesaUtils.ShowErrMsg(regExp.Replace(errorMsg, "\r\n"));
                return;
            }

            //Remove the items bottom up
            foreach (int gr in groupsToRemove)
            {
                ultraLvGroupList.Items.Remove(ultraLvGroupList.SelectedItems[gr]);
            }
        }

        private Group CreateNewGroup()
        {
            return this.CreateNewUserGroup();
        }

        private Group CreateNewGroup(string groupName)
        {
            Group group = _mesaApiUi.UsersCreateNewGroup(groupName);
            LoadOwnerList();
            LoadGroup(group);
            return group;
        }

        /// <summary>
        /// Returns null when the dialog is cancelled or throws. On success the owner combo is
        /// refilled and the group is added to the Groups list.
        /// </summary>
        private Group CreateNewUserGroup()
        {
            Group group = null;
            try
            {
                using (NewGroupForm newGroupForm = new NewGroupForm(_mesaApiUi))
                {
                    if (newGroupForm.ShowDialog(this) != DialogResult.OK)
                        return null;

                    group = newGroupForm.Group;
                }

                LoadOwnerList();
                LoadGroup(group);
            }
            catch (Exception ex)
            {
                MesaUtils.ShowErrMsg(ex.Message);
            }
            return group;
        }

        /// <summary>
        /// The Delete and Add Member buttons need at least one custom group selected, and name and
        /// description can be edited only when exactly one custom group is selected. A single
        /// system group therefore shows its name read-only, and several groups show "Multiple
        /// Groups". Members are listed only for exactly one group, through _selectedGroup.
        /// </summary>
        private void LoadSelectedGroups()
        {
            GroupList selectedGroups = GetSelectedGroups();
            if (selectedGroups == null)
            {
                selectedGroups = new GroupList();
            }

            bool containsCustom = selectedGroups.ContainsCustomGroup;
            this.ultraBtnDeleteGroup.Enabled = containsCustom;
            this.ultraTxtGroupDescription.Enabled = (selectedGroups.Count == 1 && containsCustom);
            this.ultraBtnAddGroupUser.Enabled = containsCustom;
            ultraTxtGroupName.Enabled = (selectedGroups.Count == 1 && containsCustom);

            LoadGroupsUsers();

            if (selectedGroups.Count == 0)
            {
                ultraTxtGroupName.Text = string.Empty;
                ultraTxtGroupDescription.Text = string.Empty;
            }
            else if (selectedGroups.Count == 1)
            {
                Group group = selectedGroups[0];
                ultraTxtGroupName.Text = group.Name;
                ultraTxtGroupDescription.Text = group.Description;
            }
            else
            {
                ultraTxtGroupName.Text = "Multiple Groups";
                ultraTxtGroupDescription.Text = string.Empty;
            }
        }

        /// <summary>
        /// Runs when the description box loses focus. It saves only for one editable custom group
        /// whose text actually changed. On a server error the box goes back to the stored
        /// description.
        /// </summary>
        private void SetGroupDescription()
        {
            if (this.ultraTxtGroupDescription.Enabled)
            {
                string newDescription = ultraTxtGroupDescription.Text;
                Group selectedGroup = _selectedGroup;
                if (selectedGroup != null && selectedGroup.IsCustomGroup && newDescription != selectedGroup.Description)
                {
                    string errorMsg = _mesaApiUi.ItemAddUpdate(DDItemType.Description, newDescription, selectedGroup.RoleId, ObjType.Group);
                    if (String.IsNullOrEmpty(errorMsg))
                    {
                        selectedGroup.Description = newDescription;
                        // "Description" is the sub-item column key set up in InitializeComponent.
                        this.ultraLvGroupList.SelectedItems[0].SubItems["Description"].Value = newDescription;
                        this.ultraLvGroupList.Refresh();
                        _bTouched = true;
                    }
                    else
                    {
                        ultraTxtGroupDescription.Text = selectedGroup.Description;
                        MesaUtils.ShowErrMsg(errorMsg);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the Groups tab list from GetGroupList. LoadGroup skips duplicates, unnamed groups
        /// and groups with a negative SqlId.
        /// </summary>
        private void LoadGroups()
        {
            this.ultraLvGroupList.BeginUpdate();
            ultraLvGroupList.Items.Clear();

            string errMsg = String.Empty;
            if (_mesaApiUi == null)
            {
                MesaUtils.ShowErrMsg("ERROR:  Not logged in properly.");
                return;
            }

            GroupList groups = _mesaApiUi.GetGroupList();
            if (String.IsNullOrEmpty(errMsg))
            {
                for (int i = 0; i < groups.Count; i++)
                {
                    LoadGroup(groups[i]);
                }
            }
            else
            {
                MesaUtils.ShowErrMsg(errMsg);
            }

            this.ultraLvGroupList.EndUpdate();
        }

        /// <summary>
        /// The API fills the combo itself. It is called again after users or groups are created or
        /// renamed so new roles can be picked as owners.
        /// </summary>
        private void LoadOwnerList()
        {
            _mesaApiUi.FillOwnerList(this.ultraCboOwner);
        }

        /// <summary>
        /// Items are keyed by group name, so a name already in the list is skipped. Returns the new
        /// item, or null when skipped.
        /// </summary>
        private UltraListViewItem LoadGroup(Group curGroup)
        {
            UltraListViewItem item = null;
            if (curGroup != null
                && !String.IsNullOrEmpty(curGroup.Name)
                && curGroup.SqlId >= 0
                && !this.ultraLvGroupList.Items.Exists(curGroup.Name))
            {
                item = ultraLvGroupList.Items.Add(curGroup.Name, curGroup.Name);
                item.SubItems["Description"].Value = curGroup.Description;
                item.Tag = curGroup;
                item.Appearance.Image = "Group";
            }

            return item;
        }

        /// <summary>
        /// Lists the members of the single selected group, keyed by RoleId text so each user
        /// appears once. Members of groups that are not custom are shown disabled. The list stays
        /// empty when zero or several groups are selected.
        /// </summary>
        private void LoadGroupsUsers()
        {
            this.ultraLvGroupUsers.BeginUpdate();

            ultraLvGroupUsers.Items.Clear();

            Group selectedGroup = this._selectedGroup;
            if (selectedGroup != null && selectedGroup.SqlId >= 0)
            {
                string errMsg = String.Empty;
                DataTable dt = null;
                errMsg = _mesaApiUi.GroupsGetUsers(selectedGroup.SqlId, ref dt);
                if (String.IsNullOrEmpty(errMsg))
                {
                    UserList users = new UserList(dt);
                    User user = null;
                    for (int i = 0; i < users.Count; i++)
                    {
                        user = users[i];
                        if (!this.ultraLvGroupUsers.Items.Exists(user.RoleId.ToString()))
                        {
                            UltraListViewItem item = ultraLvGroupUsers.Items.Add(user.RoleId.ToString(), user.Name);
                            item.Tag = user;
                            item.Enabled = selectedGroup.IsCustomGroup;
                            item.Appearance.Image = "User";
                        }
                    }
                }
                else
                {
                    MesaUtils.ShowErrMsg(errMsg);
                }
            }
            this.ultraLvGroupUsers.EndUpdate();
        }

        /// <summary>
        /// After the dialog, selects only the new group, looking up its item by name, which is the
        /// key LoadGroup gave it.
        /// </summary>
        private Group AddNewGroupToList()
        {
            Group newGroup = CreateNewGroup();
            if (newGroup != null && !String.IsNullOrEmpty(newGroup.Name))
            {
                ultraLvGroupList.SelectedItems.Clear();
                ultraLvGroupList.SelectedItems.Add(ultraLvGroupList.Items[newGroup.Name]);
                _bTouched = true;
            }
            return newGroup;
        }

        private void mnuRemoveGroup_Click(object sender, EventArgs e)
        {
            RemoveSelectedGroups();
        }

        private void ultraLvUserGroups_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                RemoveSelectedGroups();
            }
        }

        /// <summary>
        /// Remove is enabled only when something is selected, and its text is singular only for
        /// exactly one item.
        /// </summary>
        private void contextMnuUserGroups_Opening(object sender, CancelEventArgs e)
        {
            bool containsSelItems = ultraLvUserGroups.SelectedItems.Count > 0;
            this.mnuRemoveGroup.Enabled = containsSelItems;
            this.mnuRemoveGroup.Text = "Remove Groups";
            if (ultraLvUserGroups.SelectedItems.Count == 1)
            {
                this.mnuRemoveGroup.Text = "Remove Group";
            }
        }

        /// <summary>
        /// Adding and removing members needs a custom group among the selected groups, and removing
        /// also needs a selected member.
        /// </summary>
        private void contextMnuGroupUsers_Opening(object sender, CancelEventArgs e)
        {
            GroupList selectedGroups = this.GetSelectedGroups();
            if (selectedGroups == null)
            {
                selectedGroups = new GroupList();
            }

            bool containsCustom = selectedGroups.ContainsCustomGroup;
            this.mnuAddUsers.Enabled = containsCustom;
            this.mnuRemoveUsers.Enabled = containsCustom && this.ultraLvGroupUsers.SelectedItems.Count > 0;
            mnuRemoveUsers.Text = "Remove Users";
            if (ultraLvGroupUsers.SelectedItems.Count == 1)
            {
                mnuRemoveUsers.Text = "Remove User";
            }
        }

        /// <summary>
        /// Texts switch to singular for exactly one selected group. Add Users and Delete are
        /// enabled only if a custom group is selected.
        /// </summary>
        private void contextMnuGroups_Opening(object sender, CancelEventArgs e)
        {
            GroupList selectedGroups = this.GetSelectedGroups();
            if (selectedGroups == null)
            {
                selectedGroups = new GroupList();
            }

            string groupText = "Groups";
            if (selectedGroups.Count == 1)
            {
                groupText = "Group";
            }

            bool containsCustom = selectedGroups.ContainsCustomGroup;
            this.mnuAddUsersToGroups.Enabled = containsCustom;
            this.mnuAddUsersToGroups.Text = string.Format("Add Users to {0}...", groupText);
            this.mnuDeleteGroups.Enabled = containsCustom;
            this.mnuDeleteGroups.Text = string.Format("Delete {0}", groupText);

        }

        /// <summary>
        /// The group menu texts follow the number of selected users. The inactive menu text is the
        /// opposite of the checkbox state, because clicking it toggles the box.
        /// </summary>
        private void contextMnuUsers_Opening(object sender, CancelEventArgs e)
        {
            string userText = "Users";
            if (listViewUsers.SelectedItems.Count == 1)
            {
                userText = "User";
                bool isSysAdmin = ((User)listViewUsers.SelectedItems[0].Tag).IsSysAdmin;
            }

            bool enabled = listViewUsers.SelectedItems.Count > 0;
            this.mnuAddNewGroupToUsers.Enabled = enabled;
            this.mnuAddNewGroupToUsers.Text = string.Format("Add New Group to {0}", userText);
            this.mnuAddExistingGroupsToUsers.Enabled = enabled;
            this.mnuAddExistingGroupsToUsers.Text = string.Format("Add Existing Groups to {0}...", userText);

            if (this.ultraChkShowInactive.Checked)
            {
                this.mnuInactiveUsers.Text = "Hide Inactive Users";
            }
            else
            {
                this.mnuInactiveUsers.Text = "Show Inactive Users";
            }
        }

        private void mnuRemoveUsers_Click(object sender, EventArgs e)
        {
            RemoveSelectedUsers();
        }

        private void ultraLvGroupUsers_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                RemoveSelectedUsers();
            }
        }

        private void ultraBtnNewGroup_Click(object sender, EventArgs e)
        {
            AddNewGroupToList();
        }

        private void ultraBtnDeleteGroup_Click(object sender, EventArgs e)
        {
            DeleteSelectedGroups();
        }

        /// <summary>
        /// Runs when the name box loses focus. For one custom group, an empty name restores the old
        /// text. Otherwise the group is renamed on the server, which returns a new SqlId that
        /// replaces the cached one. The member-of tab is reloaded if it is showing, because its
        /// items are keyed by name, and the owner combo is refilled.
        /// </summary>
        private void ultraTxtGroupName_Leave(object sender, EventArgs e)
        {
            if (this.ultraTxtGroupName.Enabled)
            {
                string newName = ultraTxtGroupName.Text;
                Group selectedGroup = this._selectedGroup;
                if (selectedGroup != null && selectedGroup.IsCustomGroup)
                {
                    if (String.IsNullOrEmpty(newName))
                    {
                        ultraTxtGroupName.Text = selectedGroup.Name;
                        return;
                    }

                    int sqlId = -1;
                    string errMsg = _mesaApiUi.UserRenameGroup(selectedGroup.RoleId, newName, out sqlId);
                    if (String.IsNullOrEmpty(errMsg))
                    {
                        selectedGroup.SqlId = sqlId;
                        selectedGroup.Name = newName;
                        if (this.ultraTabControl.ActiveTab.Key == "Groups")
                        {
                            this.SetGroups();
                        }

                        LoadOwnerList();
                        this.ultraLvGroupList.SelectedItems[0].Value = newName;
                        _bTouched = true;
                    }
                    else
                    {
                        // On a server error the box goes back to the stored name and the message
                        // is shown.
                        ultraTxtGroupName.Text = selectedGroup.Name;
                        MesaUtils.ShowErrMsg(errMsg);
                    }
                }
            }
        }

        private void ultraBtnRemoveGroupUser_Click(object sender, EventArgs e)
        {
            RemoveSelectedUsers();
        }

        private void mnuAddNewGroup_Click(object sender, EventArgs e)
        {
            AddNewGroupToUser();
        }

        /// <summary>
        /// Creates a group through the dialog and adds the loaded user to it. Nothing is linked
        /// when the dialog is cancelled or the group has no RoleId.
        /// </summary>
        private void AddNewGroupToUser()
        {
            if (this._selectedUserId != Guid.Empty)
            {
                Group newGroup = CreateNewGroup();
                if (newGroup != null && newGroup.RoleId != Guid.Empty)
                {
                    _mesaApiUi.UsersSetGroup(this._selectedUserId, newGroup.RoleId, true);

                    ultraLvUserGroups.BeginUpdate();
                    AddGroupToUserList(newGroup);
                    ultraLvUserGroups.EndUpdate();
                }
            }
        }

        private void ultraLvGroupList_ItemSelectionChanged(object sender, Infragistics.Win.UltraWinListView.ItemSelectionChangedEventArgs e)
        {
            LoadSelectedGroups();
        }

        private void ultraTxtGroupDescription_Leave(object sender, EventArgs e)
        {
            SetGroupDescription();
        }

        /// <summary>
        /// Compares the text, with trailing spaces trimmed, to the cached description and saves
        /// only a change. The cache is updated only after the server accepts it.
        /// </summary>
        private void OnDescLeave(object sender, System.EventArgs e)
        {
            User curUser = (User)GetSelectedItem().Tag;
            string userDesc = this.textboxDescription.Text.TrimEnd();

            if (userDesc == curUser.Description)
                return;
            else
            {
                string errMsg = this._mesaApiUi.ItemAddUpdate(DDItemType.Description, userDesc, curUser.RoleId, ObjType.User);
                if (!String.IsNullOrEmpty(errMsg))
                {
                    MesaUtils.ShowErrMsg(errMsg);
                    return;
                }

                curUser.Description = userDesc;
                _bTouched = true;
            }

        }

        /// <summary>
        /// An unchanged name does nothing. After a successful server rename, the cached User and
        /// the row are updated. When the call throws, the exception is handled and the cache keeps
        /// the old name.
        /// </summary>
        private void OnUserNameLeave(object sender, System.EventArgs e)
        {
            ListViewItem item = GetSelectedItem();
            User curUser = (User)item.Tag;
            string userName = this.textboxUserName.Text.TrimEnd();
            if (userName == curUser.UserName)
                return;

            try
            {
                _mesaApiUi.MesaObjectSetName(_selectedUserId, DDItemType.UserName, userName);
                curUser.UserName = userName;
                SetSubItemsText(item);
                _bTouched = true;
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, false, true);
            }
        }

        /// <summary>
        /// An empty or badly formed address is refused, and the box is reset to the cached email.
        /// An unchanged address does nothing.
        /// </summary>
        private void OnEmailLeave(object sender, System.EventArgs e)
        {
            ListViewItem item = GetSelectedItem();
            User curUser = (User)item.Tag;
            string email = this.textboxEmail.Text.TrimEnd();
            
            if(string.IsNullOrEmpty(email))
            {
                MesaUtils.ShowInfoMsg("Email is required. Please provide an email for the user.");
                this.textboxEmail.Text = curUser.Email;
                return;
            }
            //Check if the email provided has proper format
            if(!new EmailAddressAttribute().IsValid(email))
            {
                MesaUtils.ShowInfoMsg("Please provide a valid email for the user.");
                this.textboxEmail.Text = curUser.Email;
                return;
            }
            if (email.Equals(curUser.Email))
                return;

            try
            {
                //This RPC doesn't exist until V7, so we need to handle this appropriately and display message
                _mesaApiUi.ChangeUserEmail(this._selectedUserId, email);
                curUser.Email = email;
                SetSubItemsText(item);
                this._bTouched = true;
            }
            catch(Exception ex)
            {
                // A server without this request is recognised by these two phrases in the
                // exception message and gets a short notice. Other exceptions go to the common
                // handler.
                if(ex.Message.Contains("Server request method") && ex.Message.Contains("is not supported yet!"))
                {
                    MesaUtils.ShowInfoMsg("Connected server cannot perform email updates at this time.");
                }
                else
                {
                    CustomExceptionHandler.HandleException(ex, false, true);
                }
            }
        }

        private void ultraBtnAddUserGroup_Click(object sender, EventArgs e)
        {
            AddGroupsToUser();
        }

        /// <summary>
        /// Opens the role picker preloaded with the user's current custom groups plus two built-in
        /// groups. The chosen roles are applied to the selected users on the server, and each
        /// chosen role is added to the member-of list. Roles that are not Groups become null, which
        /// AddGroupToUserList skips.
        /// </summary>
        private void AddGroupsToUser()
        {
            if (this._selectedUserId != Guid.Empty)
            {
                using (AddUsersForm form = new AddUsersForm(_mesaApiUi))
                {
                    form.SelectedRoles = GetUsersGroups();
                    form.SearchType = 2;
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        RoleList selectedRoles = form.SelectedRoles;
                        if (selectedRoles != null && selectedRoles.Count > 0)
                        {
                            UserList users = GetSelectedUsers();
                            if (users != null && users.Count > 0)
                            {
                                _mesaApiUi.UsersSetMultipleGroups(users, selectedRoles, true);
                            }

                            this.ultraLvUserGroups.BeginUpdate();
                            for (int i = 0; i < selectedRoles.Count; i++)
                            {
                                this.AddGroupToUserList(selectedRoles[i] as Group);
                            }
                            this.ultraLvUserGroups.EndUpdate();
                        }
                    }
                }
            }
        }

        private void ultraBtnAddGroupUser_Click(object sender, EventArgs e)
        {
            AddUsersToGroups();
        }

        /// <summary>
        /// Runs only if a custom group is among the selected groups. The picker is preloaded with
        /// the current members, and every chosen user is added to all selected groups. A list item
        /// is created only for ids not already listed.
        /// </summary>
        private void AddUsersToGroups()
        {
            GroupList groups = this.GetSelectedGroups();
            if (groups != null && groups.Count > 0 && groups.ContainsCustomGroup)
            {
                using (AddUsersForm form = new AddUsersForm(_mesaApiUi))
                {
                    form.SelectedRoles = GetGroupsUsers();
                    form.SearchType = ObjType.User;
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        RoleList selectedRoles = form.SelectedRoles;
                        if (selectedRoles != null && selectedRoles.Count > 0)
                        {
                            _mesaApiUi.UsersSetMultipleGroups(selectedRoles, groups, true);

                            this.ultraLvGroupUsers.BeginUpdate();
                            User user = null;
                            for (int i = 0; i < selectedRoles.Count; i++)
                            {
                                user = selectedRoles[i] as User; ;
                                if (user != null)
                                {
                                    //If the item exists, then skip, items are only allowed entry once
                                    if (!this.ultraLvGroupUsers.Items.Exists(user.RoleId.ToString()))
                                    {
                                        UltraListViewItem item = this.ultraLvGroupUsers.Items.Add(user.RoleId.ToString(), user.Name);
                                        item.Tag = user;
                                    }
                                }
                            }
                            this.ultraLvGroupUsers.EndUpdate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives the custom groups in the member-of list and then always appends the everyone and
        /// admin groups, whether or not they are listed.
        /// </summary>
        private GroupList GetUsersGroups()
        {
            GroupList groups = new GroupList();
            Group group = null;
            for (int i = 0; i < this.ultraLvUserGroups.Items.Count; i++)
            {
                group = this.ultraLvUserGroups.Items[i].Tag as Group;
                if (group != null && group.IsCustomGroup)
                {
                    groups.Add(group);
                }
            }

            groups.Add(Group.everyoneGroup);
            groups.Add(Group.adminGroup);

            return groups;
        }

        /// <summary>
        /// Members with an empty RoleId are left out.
        /// </summary>
        private UserList GetGroupsUsers()
        {
            UserList users = new UserList();
            User user = null;
            for (int i = 0; i < this.ultraLvGroupUsers.Items.Count; i++)
            {
                user = this.ultraLvGroupUsers.Items[i].Tag as User;
                if (user != null && user.RoleId != Guid.Empty)
                {
                    users.Add(user);
                }
            }

            return users;
        }
        #endregion

        /// <summary>
        /// Going back to Users saves and reloads the selected user. Going to Groups refreshes the
        /// group details panel.
        /// </summary>
        private void ultraTabControlMain_SelectedTabChanged(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e)
        {
            if (e.Tab.Key == "Users")
            {
                SaveAndLoadUser();
            }
            else if (e.Tab.Key == "Groups")
            {
                LoadSelectedGroups();
            }

        }

        /// <summary>
        /// Remove is enabled whenever at least one member is selected.
        /// </summary>
        private void ultraLvGroupUsers_ItemSelectionChanged(object sender, Infragistics.Win.UltraWinListView.ItemSelectionChangedEventArgs e)
        {
            this.ultraBtnRemoveGroupUser.Enabled = this.ultraLvGroupUsers.SelectedItems.Count > 0;
        }

        private void ultraLvUserGroups_ItemSelectionChanged(object sender, Infragistics.Win.UltraWinListView.ItemSelectionChangedEventArgs e)
        {
            this.ultraBtnRemoveUserGroup.Enabled = this.ultraLvUserGroups.SelectedItems.Count > 0;
        }

        private void mnuAddExistingGroups_Click(object sender, EventArgs e)
        {
            AddGroupsToUser();
        }

        private void mnuAddUsers_Click(object sender, EventArgs e)
        {
            AddUsersToGroups();
        }

        private void mnuNewUser_Click(object sender, EventArgs e)
        {
            CreateNewUser();
        }

        private void mnuNewUserFromContact_Click(object sender, EventArgs e)
        {
            CreateUserFromContact();
        }

        private void mnuDeleteUser_Click(object sender, EventArgs e)
        {
            DeleteSelectedUsers();
        }

        /// <summary>
        /// Toggling the checkbox runs its CheckedChanged handler, which reloads the list and stores
        /// the setting.
        /// </summary>
        private void mnuInactiveUsers_Click(object sender, EventArgs e)
        {
            this.ultraChkShowInactive.Checked = !this.ultraChkShowInactive.Checked;
        }

        private void mnuGoToContacts_Click(object sender, EventArgs e)
        {
            GoToContacts();
        }

        private void mnuNewGroup_Click(object sender, EventArgs e)
        {
            AddNewGroupToList();
        }

        private void mnuDeleteGroups_Click(object sender, EventArgs e)
        {
            DeleteSelectedGroups();
        }

        /// <summary>
        /// After the change, the Groups sub-tab is selected so the new membership is shown.
        /// </summary>
        private void mnuAddNewGroupToUsers_Click(object sender, EventArgs e)
        {
            AddNewGroupToUser();
            this.ultraTabControl.Tabs["Groups"].Selected = true;
        }

        private void mnuAddExistingGroupsToUsers_Click(object sender, EventArgs e)
        {
            AddGroupsToUser();
            this.ultraTabControl.Tabs["Groups"].Selected = true;
        }

        private void mnuAddUsersToGroups_Click(object sender, EventArgs e)
        {
            AddUsersToGroups();
        }
        #region Permissions Methods
        /// <summary>
        /// Counts an edit only once SetSecurity has finished filling the controls. Programmatic
        /// writes while the flag is false are ignored.
        /// </summary>
        private void SecurityChanged()
        {
            if (_bUserSecuritySet)
                _bUserSecurityChanged = true;
        }

        /// <summary>
        /// Shared by all four radios. It reacts only to the radio that becomes checked. A custom
        /// setting needs confirmation before it is overwritten, and declining unchecks the clicked
        /// radio. Choosing Custom opens SecurityForm, and if nothing changes there the previous
        /// level and owner are restored. Other radios simply become the remembered level.
        /// </summary>
        private void optPublic_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            if (_bUserSecuritySet && radioButton != null && radioButton.Checked)
            {
                bool result = !_customPermission;

                if (_customPermission)
                {
                    result = MesaUtils.ShowMsgBoxQuestionYesNo("This will set the access level of all new items the user creates.  Are you sure you would like to overwrite your advanced access level settings for this user?") == DialogResult.Yes;
                }

                if (result)
                {
                    _customPermission = false;
                    SecurityChanged();

                    if (sender == optCustom)
                    {
                        if (!ShowSecurityForm(true))
                        {
                            SetSecurity(_selectedUsersAccessLevel, MesaUtils.ParseGuid(ultraCboOwner.Value));
                        }
                    }
                    else
                    {
                        _selectedUsersAccessLevel = GetDefaultAccessLevel();
                    }
                }
                else
                {
                    radioButton.Checked = false;
                }
            }
        }

        /// <summary>
        /// The remembered level is updated only when the dialog reports changes.
        /// </summary>
        private void ultraBtnSetAccessList_Click(object sender, EventArgs e)
        {
            if (ShowSecurityForm(false))
            {
                _selectedUsersAccessLevel = GetDefaultAccessLevel();
            }
        }

        /// <summary>
        /// Opens SecurityForm with the current owner, the remembered level and the table. When it
        /// reports changes, those values are copied back and shown through SetSecurity. Because
        /// that overload ends with _bUserSecuritySet true, the following SecurityChanged records
        /// the edit. Returns whether anything changed.
        /// </summary>
        private bool ShowSecurityForm(bool setCustom)
        {
            bool changed = false;

            Guid owner = MesaUtils.ParseGuid(ultraCboOwner.Value);
            AccessLevel accessLevel = GetDefaultAccessLevel();

            using (SecurityForm securityForm = new SecurityForm())
            {
                securityForm.ShowApplyButton = false;
                securityForm.SetApi(_mesaApiUi, SecurityType.AllItems, setCustom);
                securityForm.OwnerId = owner;
                securityForm.AccessLevel = _selectedUsersAccessLevel;
                securityForm.SecurityTable = dtDefaultSecurity;
                securityForm.UserName = _mesaApiUi.UserObjects.GetRoleName(_selectedUserId);

                securityForm.ShowDialog(this);
                changed = securityForm.HasChanges;

                //user made changes
                if (changed)
                {
                    owner = securityForm.OwnerId;
                    accessLevel = securityForm.AccessLevel;
                    dtDefaultSecurity = securityForm.SecurityTable;

                    SetSecurity(accessLevel, owner);

                    SecurityChanged();
                }
            }

            return changed;
        }

        /// <summary>
        /// Maps the checked radio to its level, testing them in a fixed order, and gives unassigned
        /// when none is checked.
        /// </summary>
        private AccessLevel GetDefaultAccessLevel()
        {
            AccessLevel access = AccessLevel.unassigned;
            if (optCustom.Checked)
                access = AccessLevel.Custom;
            else if (optPrivate.Checked)
                access = AccessLevel.Private;
            else if (optPublic.Checked)
                access = AccessLevel.Public;
            else if (optReadOnly.Checked)
                access = AccessLevel.ReadOnly;

            return access;
        }

        /// <summary>
        /// When the dialog reports changes, the settings are fetched from the server again. That
        /// clears _bUserSecurityChanged, so earlier unsaved radio or owner choices are replaced by
        /// the server's values.
        /// </summary>
        private void ultraBtnAdvancedSecurity_Click(object sender, EventArgs e)
        {
            using (AdvancedSecurity form = new AdvancedSecurity())
            {
                form.SetApi(_mesaApiUi);
                form.UserId = this._selectedUserId;
                form.ShowDialog(this);

                if (form.SecurityChanged)
                    this.SetSecurity();
            }
        }

		/// <summary>
		/// A null value, as written by SetSecurity, is ignored. When the owner was custom, the user
		/// must confirm the overwrite, and the message includes the owner's name when it has one.
		/// Declining clears the combo and selects the remembered user row again.
		/// </summary>
		private void ultraCboOwner_SelectionChanged(object sender, EventArgs e)
		{
			if (ultraCboOwner.Value != null)
			{
				bool checkCustom = !_customOwner;
				if (_customOwner)
				{
					string owner = ultraCboOwner.Text;
					string msg = String.Empty;
					if (!String.IsNullOrEmpty(owner))
					{
						msg = string.Format("This will set {0} as the owner of all new items the user creates.  Are you sure you would like to overwrite your advanced owner settings for this user?", owner);
					}
					else
					{
						msg = "This will set the owner of all new items the user creates.  Are you sure you would like to overwrite your advanced owner settings for this user?";
					}
					checkCustom = (MesaUtils.ShowMsgBoxQuestionYesNo(msg) == DialogResult.Yes);
				}

				if (checkCustom)
				{
					_customOwner = false;
					SecurityChanged();
				}
				else
				{
					ultraCboOwner.Value = null;
					listViewUsers.Focus();
					listViewUsers.Items[_selectedIndex].Selected = true;
				}
			}
		}

        #endregion

        /// <summary>
        /// Toggling the box runs OnActiveCheckChanged, which does the server work. If the user is
        /// now inactive while inactive users are hidden, the row is removed and a neighbouring row
        /// is selected.
        /// </summary>
        private void btnActivate_Click(object sender, EventArgs e)
        {
            checkboxActive.Checked = !checkboxActive.Checked;

            if(!checkboxActive.Checked && !ultraChkShowInactive.Checked)
            {
                ListViewItem item = GetSelectedItem();
                RemoveUserFromList(item);
            }
        }
    }
}
