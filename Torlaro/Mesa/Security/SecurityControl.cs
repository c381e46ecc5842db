/*
 * Hosts a user control for editing who owns an object, its access level (Public, Read Only,
 * Private, Custom) and, for Custom, a per-role list of allow/deny rights for view, link, edit and
 * delete. A caller sets ObjectId, calls SetApi and then LoadData; LoadObject fetches the stored
 * level, owner and rights table, and the combos and list view are filled from them. The private
 * fields accessLevel and ownerId keep the loaded values, so AccessChanged and OwnerChanged can
 * compare them with what the combos now show. Each rights row is stored in its list item's Tag.
 * Radio edits are written back into the selected rows when the selection changes and again at
 * Save, which sends only the changed parts through SetSecurityOnObject.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinListView;
using MesaUtilities;

#endregion

namespace Mesa.Security {
    [DefaultEvent("SecurityChanged")]
    public partial class SecurityControl : UserControl {
        #region Private Fields
        /// <summary>
        /// Holds the level as loaded or last saved, not the combo's current value; AccessChanged
        /// compares against it and Save updates it after a successful call.
        /// </summary>
        private AccessLevel accessLevel = AccessLevel.NotSet;
        /// <summary>
        /// Holds the owner as loaded or last saved; OwnerChanged compares against it.
        /// </summary>
        private Guid ownerId = Guid.Empty;
        private Guid objectId = Guid.Empty;
        /// <summary>
        /// When true, LoadData forces the combo to Custom and LoadObject drops a rights table that
        /// was stored under a non-Custom level.
        /// </summary>
        public bool SetCustom = false;
        private List<Guid> objectList = null;
        private DataTable dtSecurity = null;
        /// <summary>
        /// Set by FireSecurityChanged and cleared by LoadData, Clear and a successful Save; Save
        /// only sends the rights table when this is true.
        /// </summary>
        private bool hasChanges = false;
        private SecurityType securityType = SecurityType.ActivitySecurity;
        private MesaApiUi mesaApiUi = null;
        /// <summary>
        /// Computed once in SetApi; while false, most loaders, setters and Save do nothing.
        /// </summary>
        private bool valid = false;
        /// <summary>
        /// Raised while code sets the access combo, so its ValueChanged handler does not treat a
        /// programmatic change as a user edit.
        /// </summary>
        private bool ignoreAccessChanges = false;
        private bool ignoreOwnerChanges = false;
        /// <summary>
        /// Records whether the user clicked a permission radio since the last selection load;
        /// SavePermission needs it to decide whether a multi-selection should be overwritten.
        /// </summary>
        private bool permissionsEdited = false;
        #endregion
        #region Public Properties
        /// <summary>
        /// Reading returns the live combo value through GetAccessLevel, while writing stores the
        /// baseline and pushes it into the combo, so a read right after a write can differ if the
        /// combo is empty or invalid.
        /// </summary>
        public AccessLevel AccessLevel {
            get { return GetAccessLevel(); }
            set { accessLevel = value; SetAccessLevel(); }
        }

        /// <summary>
        /// True only when the combo shows a real level that differs from the baseline; for example,
        /// loaded Public and combo now Private gives true, while a blank combo (NotSet) gives
        /// false.
        /// </summary>
        public bool AccessChanged {
            get {
                bool changed = false;
                AccessLevel access = AccessLevel;

                if (access != AccessLevel.NotSet) {
                    if (access != accessLevel) {
                        changed = true;
                    }
                }

                return changed;
            }
        }

        /// <summary>
        /// Reading parses the combo value through GetOwner; writing stores the baseline and selects
        /// it in the combo.
        /// </summary>
        public Guid OwnerId {
            get { return GetOwner(); }
            set { ownerId = value; SetOwner(); }
        }

        /// <summary>
        /// True only when the combo yields a non-empty owner different from the baseline; an empty
        /// or unparsable selection counts as unchanged.
        /// </summary>
        public bool OwnerChanged {
            get {
                bool changed = false;
                Guid owner = OwnerId;

                if (owner != Guid.Empty) {
                    if (owner != ownerId) {
                        changed = true;
                    }
                }

                return changed;
            }
        }

        public Guid ObjectId {
            get { return objectId; }
            set { objectId = value; }
        }

        public List<Guid> ObjectList {
            get { return objectList; }
            set { objectList = value; }
        }

        public DataTable SecurityTable {
            get { return dtSecurity; }
            set { dtSecurity = value; }
        }

        public bool HasChanges {
            get { return hasChanges; }
        }

        public SecurityType SecurityType {
            get { return securityType; }
            set { securityType = value; }
        }

        [Description("Raised when any changes are made to the security on the control.")]
        public event System.EventHandler SecurityChanged;
        #endregion
        #region Constructor
        public SecurityControl() {
            InitializeComponent();
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Must be called before LoadData, because it sets valid and fills the combos and image
        /// list that everything else relies on.
        /// </summary>
        public void SetApi(MesaApiUi mesaApiUi, SecurityType securityType, bool setCustom) {
            this.mesaApiUi = mesaApiUi;
            this.securityType = securityType;
            this.SetCustom = setCustom;

            valid = mesaApiUi != null && mesaApiUi.LoggedIn;

            InitializeForm();
        }

        /// <summary>
        /// Resets every baseline and the rights table, then blanks both combos and empties the list
        /// view without raising SecurityChanged.
        /// </summary>
        public void Clear() {
            hasChanges = false;

            accessLevel = AccessLevel.NotSet;
            ownerId = Guid.Empty;
            objectId = Guid.Empty;
            objectList = null;
            dtSecurity = null;

            SetOwner();
            SetAccessLevel();
            FillUserAccessList();
            EnableControls();
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Sets hasChanges before raising the event so that handlers already see HasChanges as
        /// true.
        /// </summary>
        private void FireSecurityChanged() {
            hasChanges = true;

            if (SecurityChanged != null) {
                SecurityChanged.Invoke(this, new EventArgs());
            }
        }
        #endregion
        #region Initialize
        /// <summary>
        /// Disables the whole control when there is no logged-in API. The image keys "Group" and
        /// "User" are the keys AddRoleToAccessList assigns to each item.
        /// </summary>
        private void InitializeForm() {
            if (mesaApiUi == null || mesaApiUi.LoggedIn == false) {
                this.Enabled = false;
                return;
            }

            ImageList imageList = new ImageList();
            imageList.Images.Add("Group", mesaApiUi.ImageManager.GetImage(5, ImageSize.Size16));
            imageList.Images.Add("User", mesaApiUi.ImageManager.GetImage(1, ImageSize.Size16));
            this.ultraLvAccessList.ViewSettingsDetails.ImageList = imageList;

            FillAccessList();
            FillOwnerList();
            EnableControls();
        }
        #endregion
        #region Owner
        /// <summary>
        /// SetOwner runs only once the API has filled the combo, because SetOwner blanks the text
        /// when the combo has no items.
        /// </summary>
        private void FillOwnerList() {
            if (valid) {
                mesaApiUi.FillOwnerList(ultraCboOwner);
            }

            if (ultraCboOwner.Items.Count > 0) {
                SetOwner();
            }
        }

        private void SetOwner() {
            SetOwner(ownerId);
        }

        /// <summary>
        /// The ignore flag keeps ultraCboOwner_ValueChanged from firing SecurityChanged; an empty
        /// Guid or an empty combo blanks the text instead of selecting an item. Exceptions go to
        /// CustomExceptionHandler and the flag is still reset.
        /// </summary>
        private void SetOwner(Guid owner) {
            ignoreOwnerChanges = true;
            try {
                if (valid) {
                    if (ultraCboOwner.Items.Count > 0 && owner != Guid.Empty) {
                        ultraCboOwner.Value = owner;
                    }
                    else {
                        ultraCboOwner.Text = string.Empty;
                    }
                }
            }
            catch(Exception ex) {
                CustomExceptionHandler.HandleException(ex);
            }
            ignoreOwnerChanges = false;
        }

        /// <summary>
        /// With items present, the result comes from parsing the combo Value; with no items, or if
        /// parsing throws, Guid.Empty is returned.
        /// </summary>
        private Guid GetOwner() {
            Guid owner = Guid.Empty;

            try {
                if (string.IsNullOrEmpty(ultraCboOwner.Text)) {
                    owner = Guid.Empty;
                }

                if (ultraCboOwner.Items.Count > 0) {
                    owner = MesaUtilsBase.ParseGuid(ultraCboOwner.Value);
                }
            }
            catch {
                owner = Guid.Empty;
            }

            return owner;
        }
        #endregion
        #region AccessLevel
        /// <summary>
        /// The combo items carry AccessLevel values, so GetAccessLevel can cast Value straight
        /// back. BeginUpdate/EndUpdate wrap the refill.
        /// </summary>
        private void FillAccessList() {
            ultraCboAccess.BeginUpdate();
            ultraCboAccess.Items.Clear();

            if (valid) {
                ultraCboAccess.Items.Add(AccessLevel.Public, "Public");
                ultraCboAccess.Items.Add(AccessLevel.ReadOnly, "Read Only");
                ultraCboAccess.Items.Add(AccessLevel.Private, "Private");
                ultraCboAccess.Items.Add(AccessLevel.Custom, "Custom");

                SetAccessLevel();
            }

            ultraCboAccess.EndUpdate();
        }
        private void SetAccessLevel() {
            SetAccessLevel(accessLevel);
        }

        /// <summary>
        /// Converts a raw integer into an AccessLevel and passes it on to the enum overload.
        /// </summary>
        private void SetAccessLevel(int access) {
            AccessLevel acc = AccessLevel.Public;

            try {
                acc = (AccessLevel)access;
            }
            catch {
                acc = AccessLevel.Public;
            }

            SetAccessLevel(acc);
        }

        /// <summary>
        /// NotSet, or an empty item list, blanks the combo text, which GetAccessLevel later reads
        /// as NotSet. The ignore flag keeps this from counting as a user edit.
        /// </summary>
        private void SetAccessLevel(AccessLevel access) {
            ignoreAccessChanges = true;
            try {
                if (valid) {
                    if (ultraCboAccess.Items.Count > 0 && access != AccessLevel.NotSet) {
                        ultraCboAccess.Value = access;
                    }
                    else {
                        ultraCboAccess.Text = string.Empty;
                    }
                }
            }
            catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex);
            }
            ignoreAccessChanges = false;
        }

        /// <summary>
        /// Blank text maps to NotSet; any failure while casting Value also yields NotSet instead of
        /// throwing.
        /// </summary>
        private AccessLevel GetAccessLevel() {
            AccessLevel access = AccessLevel.NotSet;

            try {
                if (string.IsNullOrEmpty(ultraCboAccess.Text)) {
                    access = AccessLevel.NotSet;
                }
                else if (ultraCboAccess.Items.Count > 0) {
                    access = (AccessLevel)ultraCboAccess.Value;
                }
            }
            catch {
                access = AccessLevel.NotSet;
            }

            return access;
        }
        #endregion
        #region Data
        /// <summary>
        /// The call order matters: LoadObject first sets the baselines and table, then the combos
        /// are pushed without raising events, and then hasChanges is reset. When SetCustom forces
        /// Custom over a stored non-Custom level, hasChanges is set back to true so that Save will
        /// persist the switch.
        /// </summary>
        public void LoadData(bool itemSecurityDialog = false) {
            LoadObject();

            if (SetCustom) {
                SetAccessLevel(AccessLevel.Custom);
            }
            else {
                SetAccessLevel();
            }

            SetOwner();
            hasChanges = false;

            if (accessLevel != AccessLevel.Custom && SetCustom == true) {
                hasChanges = true;
            }

            // The dialog flag always shows the rows; otherwise they are shown only for Custom or
            // NotSet, and any other level is handed to SetSecurityBasedOnAccessAndOwner.
            if (itemSecurityDialog) {
                FillUserAccessList();
            }
            else if ((accessLevel == AccessLevel.Custom) || (accessLevel == AccessLevel.NotSet)) {
                FillUserAccessList();
            }
            else {
                SetSecurityBasedOnAccessAndOwner();
            }

            EnableControls();
        }

        /// <summary>
        /// Only activity security is loaded. An existing object reads access and "ownerid" from the
        /// first row of table 0 and the rights from table 3. A new object (ObjectId empty) reads
        /// the type defaults, with owner in an "owner" column and rights in table 1. When no
        /// defaults come back, it falls back to Public, owned by the current user, with no rights
        /// table.
        /// </summary>
        private void LoadObject() {
            if (this.SecurityType == Security.SecurityType.ActivitySecurity && valid) {
                DataSet ds = null;
                if (objectId != Guid.Empty) {
                    ds = mesaApiUi.GetFullObjectWithSecurity(objectId);

                    // Fewer than four tables leaves the previous baselines and table untouched.
                    if (ds != null && ds.Tables.Count >= 4) {
                        accessLevel = (AccessLevel)ds.Tables[0].Rows[0]["access"];
                        ownerId = MesaUtilsBase.ParseGuid(ds.Tables[0].Rows[0]["ownerid"]);

                        if (accessLevel != AccessLevel.Custom && SetCustom == true) {
                            // Clear out security table since it's not set for custom
                            dtSecurity = null;
                        }
                        else
                        {
                            dtSecurity = ds.Tables[3];
                        }
                    }
                }
                else if (this.SecurityType == SecurityType.ActivitySecurity) {
                    // Load the default security for activities
                    ds = mesaApiUi.GetDefaultSecurityByType(2); // 2 = Activity

                    if (ds != null && ds.Tables.Count >= 2 && ds.Tables[0].Rows.Count > 0) {
                        accessLevel = (AccessLevel)ds.Tables[0].Rows[0]["access"];
                        ownerId = MesaUtilsBase.ParseGuid(ds.Tables[0].Rows[0]["owner"]);

                        if (accessLevel != AccessLevel.Custom && SetCustom == true) {
                            // Clear out security table since it's not set for custom
                            dtSecurity = null;
                        }
                        else {
                            dtSecurity = ds.Tables[1];
                        }
                    }
                    else {
                        accessLevel = AccessLevel.Public;
                        ownerId = mesaApiUi.MyInformation.UserId;
                        dtSecurity = null;
                    }
                }
            }
        }
        #endregion
        #region Access List
        /// <summary>
        /// Rebuilds the list view from dtSecurity, one item per row that resolves to a known role;
        /// a null or empty table just leaves the list empty.
        /// </summary>
        private void FillUserAccessList() {
            ultraLvAccessList.BeginUpdate();
            ultraLvAccessList.Items.Clear();

            if (dtSecurity != null && dtSecurity.Rows.Count > 0) {
                DataRow dr = null;
                Role curRole = null;

                for (int i = 0; i < dtSecurity.Rows.Count; i++) {
                    dr = dtSecurity.Rows[i];
                    curRole = GetRoleFromDataRow(dr);
                    AddRoleToAccessList(curRole, dr);

                }
            }

            ultraLvAccessList.EndUpdate();
        }

        /// <summary>
        /// Items are keyed by the role's SqlId string, so a role that is already listed is skipped
        /// and its row is not attached. The Tag keeps the DataRow, which is how the permission
        /// methods later find the row to read or write.
        /// </summary>
        private void AddRoleToAccessList(Role curRole, DataRow dr) {
            UltraListViewItem item = null;

            if (curRole != null && dr != null)
            {
                if (!ultraLvAccessList.Items.Exists(curRole.SqlId.ToString()))
                {
                    item = ultraLvAccessList.Items.Add(curRole.SqlId.ToString(), curRole.Name);
                    item.Tag = dr;

                    if (curRole.RoleType == RoleType.Group)
                    {
                        item.Appearance.Image = "Group";
                    }
                    else
                    {
                        item.Appearance.Image = "User";
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the row has no "roleid" column; an unparsable id is looked up as -1.
        /// </summary>
        private Role GetRoleFromDataRow(DataRow dr) {
            Role role = null;

            if (dr != null && dr.Table.Columns.Contains("roleid")) {
                int roleId = MesaUtilsBase.ParseInteger(dr["roleid"], -1);
                role = mesaApiUi.UserObjects.GetRoleInfoWithSqlId(roleId);
            }

            return role;
        }
        #endregion
        #region Access Control
        /// <summary>
        /// Remove and View follow the selection. Link, Edit and Delete also stay disabled while
        /// View is denied, because SavePermission then writes deny for all four regardless of those
        /// radios.
        /// </summary>
        private void EnableControls() {
            if (!this.DesignMode && valid) {
                bool enable = ultraLvAccessList.SelectedItems.Count > 0;
                ultraBtnRemove.Enabled = enable;

                panelView.Enabled = enable;
                panelRelate.Enabled = enable && !viewDeny.Checked;
                panelEdit.Enabled = enable && !viewDeny.Checked;
                panelDelete.Enabled = enable && !viewDeny.Checked;
            }
        }
        #endregion
        #region Permissions
        /// <summary>
        /// Names the role only for a single selection; zero or several selected items show the
        /// plain label.
        /// </summary>
        private void SetPermissionsLabel() {
            if (valid) {
                if (ultraLvAccessList.SelectedItems.Count == 1) {
                    ultraLblPermissions.Text = string.Format("Permissions for {0}:", ultraLvAccessList.SelectedItems[0].Text);
                }
                else {
                    ultraLblPermissions.Text = "Permissions:";
                }
            }
        }
        #endregion
        #region Save
        /// <summary>
        /// Saves the security for the object.
        /// Only call this if there are any changes.
        /// </summary>
        public void Save() {
            // Flushes the radio state into the selected rows first, so the table sent below
            // includes edits made since the last selection change.
            SavePermission();
            if ((this.securityType == Security.SecurityType.ActivitySecurity) && valid) {
                // A single ObjectId is used as the target list only when no list was supplied or
                // the supplied list is empty.
                if (objectId != Guid.Empty) {
                    if (objectList == null) {
                        objectList = new List<Guid>(1);
                    }

                    if (objectList.Count == 0) {
                        objectList.Add(objectId);
                    }
                }

                if (objectList != null && objectList.Count > 0) {
                    // NotSet and Guid.Empty are passed to mean "leave unchanged", so only edited
                    // parts are sent. For example, changing just the owner sends NotSet access and
                    // no table.
                    AccessLevel access = AccessLevel.NotSet;
                    if (AccessChanged) {
                        access = AccessLevel;
                    }


                    Guid owner = Guid.Empty;
                    if (OwnerChanged) {
                        owner = OwnerId;
                    }

                    DataTable dtSecurity = null;
                    // The rights table is sent, and Custom forced, only when the combo is Custom
                    // and something changed. The local variable shadows the field, so
                    // this.dtSecurity is needed here.
                    if (AccessLevel == AccessLevel.Custom && hasChanges) {
                        dtSecurity = this.dtSecurity;
                        access = AccessLevel.Custom;
                    }

                    string err = mesaApiUi.SetSecurityOnObject(objectList, owner, access, dtSecurity);

                    if (!string.IsNullOrEmpty(err)) {
                        // Show Error Message
                        MesaUtils.ShowErrMsg(err);
                    }
                    else {
                        // On success the sent values become the new baselines, so AccessChanged
                        // and OwnerChanged read false afterwards. On error the message is shown,
                        // and hasChanges stays true.
                        if (access != AccessLevel.NotSet) {
                            accessLevel = access;
                        }

                        if (owner != Guid.Empty) {
                            ownerId = owner;
                        }

                        hasChanges = false;
                    }
                }
            }
        }

        /// <summary>
        /// Converts the four radio pairs into right values and writes the sum into every selected
        /// row. When nothing is selected, nothing is written.
        /// </summary>
        private void SavePermission() {
            // Cleared radios of a multiple selection do not reflect the rows, so they are written
            // only after the user edits them.
            if (ultraLvAccessList.SelectedItems.Count > 1 && !permissionsEdited) {
                return;
            }

            int viewPermission = 0;
            int relatePermission = 0;
            int editPermission = 0;
            int deletePermission = 0;

            // Deny on View overrides the other panels and writes deny for all four rights,
            // matching EnableControls, which disables those panels in that state.
            if (viewDeny.Checked) {
                viewPermission = (int)SecurityRights.DenyView;
                relatePermission = (int)SecurityRights.DenyRelate;
                editPermission = (int)SecurityRights.DenyEdit;
                deletePermission = (int)SecurityRights.DenyDelete;
            }
            else {
                // A pair with neither radio checked contributes 0. For example, View allowed, Link
                // cleared, Edit denied and Delete allowed gives View + 0 + DenyEdit + Delete.
                if (viewAllow.Checked) {
                    viewPermission = (int)SecurityRights.View;
                }

                if (relateAllow.Checked) {
                    relatePermission = (int)SecurityRights.Relate;
                }
                else if (relateDeny.Checked) {
                    relatePermission = (int)SecurityRights.DenyRelate;
                }

                if (editAllow.Checked) {
                    editPermission = (int)SecurityRights.Edit;
                }
                else if (editDeny.Checked) {
                    editPermission = (int)SecurityRights.DenyEdit;
                }

                if (deleteAllow.Checked) {
                    deletePermission = (int)SecurityRights.Delete;
                }
                else if (deleteDeny.Checked) {
                    deletePermission = (int)SecurityRights.DenyDelete;
                }
            }

            DataRow dr = null;
            for (int i = 0; i < ultraLvAccessList.SelectedItems.Count; i++) {
                 dr = ultraLvAccessList.SelectedItems[i].Tag as DataRow;
                SavePermission(dr, viewPermission, relatePermission, editPermission, deletePermission);
            }
        }

        /// <summary>
        /// Rows already removed from the table (Detached) are skipped. The four values are added,
        /// not OR-ed, so together they form one "rolerights" value.
        /// </summary>
        private void SavePermission(DataRow dr, int viewPermission, int relatePermission,
                                    int editPermission, int deletePermission) {
            if (dr != null) {
                if (dr.RowState != DataRowState.Detached) {
                    int permission = 0;
                    permission += viewPermission;
                    permission += relatePermission;
                    permission += editPermission;
                    permission += deletePermission;

                    dr["rolerights"] = permission;
                }
            }
        }
        #endregion
        #region Load
        /// <summary>
        /// Resets the edited flag for the new selection. Several selected items show all radios
        /// cleared, because their rights may differ; one item loads its "rolerights", with 0 when
        /// it cannot be parsed. Zero items leave the radios as they were.
        /// </summary>
        private void LoadPermission() {
            permissionsEdited = false;
            if (valid) {
                EnableControls();

                if (ultraLvAccessList.SelectedItems.Count > 1) {
                    ClearPermissions();
                }
                else if (ultraLvAccessList.SelectedItems.Count > 0) {
                    DataRow dr = ultraLvAccessList.SelectedItems[0].Tag as DataRow;
                    if (dr != null) {
                        int permission = MesaUtilsBase.ParseInteger(dr["rolerights"], 0);
                        SetPermission(permission);
                    }
                }
            }
        }

        private void ClearPermissions() {
            SetPermission(0);
        }

        /// <summary>
        /// All eight radios are cleared first. Then each pair is set from the value, with deny
        /// tested before allow, so a value holding both bits for a right shows Deny. A value of 0
        /// or less leaves everything cleared.
        /// </summary>
        private void SetPermission(int permission) {
            SetChecked(viewAllow, false);
            SetChecked(viewDeny, false);
            SetChecked(relateAllow, false);
            SetChecked(relateDeny, false);
            SetChecked(editAllow, false);
            SetChecked(editDeny, false);
            SetChecked(deleteAllow, false);
            SetChecked(deleteDeny, false);

            if (permission > 0) {
                if (SecurityProcessor.DeniedView(permission)) {
                    SetChecked(viewDeny, true);
                }
                else if (SecurityProcessor.AllowedToView(permission)) {
                    SetChecked(viewAllow, true);
                }

                if (SecurityProcessor.DeniedRelate(permission)) {
                    SetChecked(relateDeny, true);
                }
                else if (SecurityProcessor.AllowedToRelate(permission)) {
                    SetChecked(relateAllow, true);
                }

                if (SecurityProcessor.DeniedEdit(permission)) {
                    SetChecked(editDeny, true);
                }
                else if (SecurityProcessor.AllowedToEdit(permission)) {
                    SetChecked(editAllow, true);
                }

                if (SecurityProcessor.DeniedDelete(permission)) {
                    SetChecked(deleteDeny, true);
                }
                else if (SecurityProcessor.AllowedToDelete(permission)) {
                    SetChecked(deleteAllow, true);
                }
            }
        }
        #endregion
        #region RoleList
        /// <summary>
        /// Used to preselect roles in AddUsersForm; the admin group is always added, whether or not
        /// it has a row.
        /// </summary>
        private RoleList GetAccessRoleList() {
            RoleList roleList = new RoleList();
            DataRow dr = null;
            Role role = null;

            for (int i = 0; i < ultraLvAccessList.Items.Count; i++) {
                dr = ultraLvAccessList.Items[i].Tag as DataRow;
                role = GetRoleFromDataRow(dr);
                if (role != null) {
                    roleList.Add(role);
                }
            }

            // Make sure admin group is listed in exceptions list
            roleList.Add(Group.adminGroup);

            return roleList;
        }
        #endregion
        #region Add Roles
        /// <summary>
        /// Only roles that are not already listed get a new row and item. Roles deselected in the
        /// dialog are not removed here. Any non-empty result switches the level to Custom and
        /// raises SecurityChanged, even when every returned role was already present.
        /// </summary>
        private void AddRoles() {
            RoleList roleList = GetAccessRoleList();
            AddUsersForm addUsers = new AddUsersForm(this.mesaApiUi);
            addUsers.SelectedRoles = roleList;

            if (addUsers.ShowDialog(this) == DialogResult.OK) {
                roleList = addUsers.SelectedRoles;

                Role curRole = null;
                DataRow dr = null;
                InitializeSecurityTable();

                ultraLvAccessList.BeginUpdate();
                for (int i = 0; i < roleList.Count; i++) {
                    curRole = roleList[i];

                    if (!ultraLvAccessList.Items.Exists(curRole.SqlId.ToString())) {
                        dr = dtSecurity.NewRow();
                        // Each newly added role starts with the fixed rights value 85, which
                        // LoadPermission later decodes into the radio buttons.
                        dr["rolerights"] = 85;
                        dr["roleid"] = curRole.SqlId;
                        dtSecurity.Rows.Add(dr);

                        AddRoleToAccessList(curRole, dr);
                    }
                }

                if (roleList.Count > 0) {
                    // We must be custom now
                    SetAccessLevel(AccessLevel.Custom);
                    FireSecurityChanged();
                }

                ultraLvAccessList.EndUpdate();
            }
        }

        /// <summary>
        /// Creates a two-column table only when none was loaded, so added rows join an existing
        /// rights table when there is one.
        /// </summary>
        private void InitializeSecurityTable() {
            if (dtSecurity == null) {
                dtSecurity = new DataTable();
                dtSecurity.Columns.Add("roleid", typeof(int));
                dtSecurity.Columns.Add("rolerights", typeof(int));
            }
        }
        #endregion
        #region Radio Button Control
        /// <summary>
        /// Ignores null or disposed radios, so SetPermission can run while the control is being
        /// torn down.
        /// </summary>
        private void SetChecked(RadioButton radio, bool check) {
            if (radio != null && radio.IsDisposed == false) {
                radio.Checked = check;
            }
        }
        #endregion
        #region Event Handling
        #region Resize
        private void ultraLvAccessList_Resize(object sender, EventArgs e) {
            // Keeps the main column 19 pixels narrower than the list; for example, a width of 411
            // gives a column of 392.
            ultraLvAccessList.MainColumn.Width = ultraLvAccessList.Width - 19;
        }
        #endregion
        #region Selection
        /// <summary>
        /// Runs before the selection moves, so the radios are still written into the rows of the
        /// outgoing selection rather than the new one.
        /// </summary>
        private void ultraLvAccessList_ItemSelectionChanging(object sender, ItemSelectionChangingEventArgs e) {
            SavePermission();
        }

        /// <summary>
        /// The label and radios are refreshed only after the new selection is in place.
        /// </summary>
        private void ultraLvAccessList_ItemSelectionChanged(object sender, ItemSelectionChangedEventArgs e) {
            SetPermissionsLabel();
            LoadPermission();
        }
        #endregion
        #region ComboBox
        /// <summary>
        /// Skipped while code sets the combo, so only user picks re-derive the security and mark
        /// the control changed.
        /// </summary>
        private void ultraCboAccess_ValueChanged(object sender, EventArgs e) {
            if (!ignoreAccessChanges) {
                SetSecurityBasedOnAccessAndOwner();

                FireSecurityChanged();
            }
        }

        private void ultraCboOwner_ValueChanged(object sender, EventArgs e) {
            if (!ignoreOwnerChanges) {
                SetSecurityBasedOnAccessAndOwner();

                FireSecurityChanged();
            }
        }
        #endregion
        #region Remove
        /// <summary>
        /// Walks the selection backwards because removing an item shrinks SelectedItems. Each
        /// item's row is taken out of dtSecurity as well as the list. Any removal switches the
        /// level to Custom.
        /// </summary>
        private void ultraBtnRemove_Click(object sender, EventArgs e) {
            ultraLvAccessList.BeginUpdate();

            DataRow dr = null;
            bool changed = false;

            for (int i = ultraLvAccessList.SelectedItems.Count - 1; i >= 0; i--) {
                dr = ultraLvAccessList.SelectedItems[i].Tag as DataRow;
                if (dr != null) {
                    dtSecurity.Rows.Remove(dr);
                }

                ultraLvAccessList.Items.Remove(ultraLvAccessList.SelectedItems[i]);
                changed = true;
            }

            if (changed) {
                SetAccessLevel(AccessLevel.Custom);
                FireSecurityChanged();
            };

            ultraLvAccessList.EndUpdate();
        }
        #endregion
        #region Add
        private void ultraBtnAdd_Click(object sender, EventArgs e) {
            AddRoles();
        }
        #endregion
        #region Permissions
        /// <summary>
        /// Handles all eight radios. AutoCheck is off, so the click logic is done here: clicking an
        /// unchecked radio selects it and clears its partner, while clicking a checked one clears
        /// the whole pair, which SavePermission then writes as 0 for that right. Any click switches
        /// the level to Custom and re-evaluates the dependent panels.
        /// </summary>
        private void viewDeny_Click(object sender, EventArgs e) {
            RadioButton sourceRB = sender as RadioButton;
            if (sourceRB != null) {
                bool check = sourceRB.Checked;

                UncheckRadioButtons(sourceRB.Parent);
                permissionsEdited = true;

                if (!check) {
                    sourceRB.Checked = true;
                }

                SetAccessLevel(AccessLevel.Custom);
                FireSecurityChanged();
                EnableControls();
            }
        }

        /// <summary>
        /// Clears only the radios directly inside the given panel, so the other permission pairs
        /// keep their state.
        /// </summary>
        private void UncheckRadioButtons(Control container) {
            if (container != null && container.Controls.Count > 0) {
                RadioButton radio = null;

                for (int i = 0; i < container.Controls.Count; i++) {
                    radio = container.Controls[i] as RadioButton;
                    if (radio != null) {
                        radio.Checked = false;
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
