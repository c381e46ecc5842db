/*
 * Edits the default security that new items of each object type get for one user or role. The
 * caller is expected to call SetApi before the form loads, since the load handler uses the API
 * without checking it and fetches a DataSet. Its table 0 has one row per object type, bound to the
 * grid with create, hidden, access and owner columns. Its table 1 holds roleid/rolerights rows
 * keyed by objecttype. Selecting grid rows merges their values into the two checkboxes and
 * securityControl1, and edits there are written back to every selected row. ApplyChanges sends the
 * changed rows, plus role rights for Custom types, to SetSecurityForUserByType.
 */
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;
using Mesa;
using Mesa.Security;
using MesaUtilities;
using System;
using System.Data;
using System.Windows.Forms;

namespace MesaAdmin
{
    public partial class AdvancedSecurity : Form
    {
        #region Fields

        /// <summary>
        /// Empty means no user was given; Load then reports an error and loads no data.
        /// </summary>
        private Guid userId = Guid.Empty;
        /// <summary>
        /// Set once ApplyChanges sends a non-empty changeset and never cleared, so SecurityChanged
        /// reports whether anything was saved during the form's life.
        /// </summary>
        private bool securityChanged;
        /// <summary>
        /// Drives the Apply button; set by any edit and cleared at the end of ApplyChanges.
        /// </summary>
        private bool hasChanges;
        private bool userIsSysAdmin;
        /// <summary>
        /// True only while SetCheckState runs, so the CheckedChanged handlers can tell programmatic
        /// updates from user clicks.
        /// </summary>
        private bool ignoreEvent;
        /// <summary>
        /// Table 0 feeds the grid; table 1 holds the role rights rows (objecttype, roleid,
        /// rolerights) used when access is Custom.
        /// </summary>
        private DataSet dsAdvancedSecurity;
        private MesaApiUi mesaApiUi;
        /// <summary>
        /// Owner shared by all selected rows, or Guid.Empty when they differ; compared against the
        /// control's OwnerId to detect an owner change.
        /// </summary>
        private Guid currentOwnerSelection = Guid.Empty;
        /// <summary>
        /// Access shared by all selected rows, or Unknown when they differ; compared against the
        /// control's AccessLevel to detect an access change.
        /// </summary>
        private AccessLevel currentAccessSelection = AccessLevel.Unknown;

        #endregion Fields

        #region Constructor

        public AdvancedSecurity()
        {
            InitializeComponent();
        }

        #endregion Constructor

        #region Event Handlers

        private void AdvancedSecurity_Load(object sender, EventArgs e)
        {
            // Make the grid realize its new column width
            securityControl1.Size = new System.Drawing.Size(securityControl1.Width + 1,
                                                            securityControl1.Height + 1);
            // The second resize undoes the first, so the control keeps its designer size but goes
            // through layout twice.
            securityControl1.Size = new System.Drawing.Size(securityControl1.Width - 1,
                                                            securityControl1.Height - 1);

            // A system administrator gets Create forced on and Hide forced off; SetCheckState
            // keeps these from counting as edits or touching rows.
            userIsSysAdmin = mesaApiUi.IsUserSysAdmin(userId);
            if (userIsSysAdmin)
            {
                SetCheckState(ultraChkCreate, CheckState.Checked);
                SetCheckState(ultraChkHide, CheckState.Unchecked);
            }

            // Set the user/role name
            string strName = mesaApiUi.UserObjects.GetRoleName(userId);
            // Title and checkbox text fall back to generic wording when the API has no name for
            // the id.
            if (String.IsNullOrEmpty(strName))
            {
                Text = "Advanced Security Settings";
                ultraChkHide.Text = string.Format("Hide this item", strName);
            }
            else
            {
                Text = string.Format("Advanced Security Settings for {0}", strName);
                ultraChkHide.Text = string.Format("Hide this item from {0}", strName);
            }

            // Make sure user is logged in...
            string strErr = string.Empty;
            // A missing id is reported before the login check, and any error here skips fetching
            // the data.
            if (userId == Guid.Empty)
            {
                strErr = "No user ID was provided";
            }
            else if (mesaApiUi == null || !mesaApiUi.LoggedIn)
            {
                strErr = "User not logged in.";
            }

            // Get the security
            try
            {
                if (String.IsNullOrEmpty(strErr))
                {
                    // The returned DataSet is expected to have the grid rows in table 0 and role
                    // rights in table 1, as GetSecurityTable and ApplyChanges assume.
                    dsAdvancedSecurity = mesaApiUi.GetDefaultSecurityByType(userId);
                    ultraGridSecurity.DataSource = dsAdvancedSecurity;
                }
            }
            catch (Exception ex)
            {
                // A failed fetch is shown to the user instead of being thrown from Load.
                strErr = ex.Message;
            }

            // Show the error
            if (!String.IsNullOrEmpty(strErr))
            {
                // Both panels are disabled on any error; LoadSecurityControl below recomputes
                // pnlSecurityControl.Enabled from the selected row count.
                pnlSecurityControl.Enabled = false;
                pnlSecurityGrid.Enabled    = false;
                MesaUtils.ShowErrMsg(strErr);
            }

            // Load the controls
            LoadSecurityControl();
            EnableControls();
        }

        /// <summary>
        /// Stores the API and puts the security control into DefaultUserSecurity mode; needs to run
        /// before the form is shown.
        /// </summary>
        public void SetApi(MesaApiUi mesaApiUi)
        {
            this.mesaApiUi = mesaApiUi;
            securityControl1.SetApi(mesaApiUi, SecurityType.DefaultUserSecurity, false);
        }

        #region Control Events

        /// <summary>
        /// Hide checked disables Create and the security control; the security control is enabled
        /// only when Create is exactly Checked, so an Indeterminate Create (mixed selection) also
        /// disables it.
        /// </summary>
        private void EnableControls()
        {
            // Disable these guys if they're a Sys Admin
            ultraChkHide.Enabled     = !userIsSysAdmin;
            ultraChkCreate.Enabled   = (!userIsSysAdmin && ultraChkHide.CheckState != CheckState.Checked);
            securityControl1.Enabled = (ultraChkCreate.CheckState == CheckState.Checked && ultraChkHide.CheckState != CheckState.Checked);

            // Apply button
            ultraBtnApply.Enabled = hasChanges;
        }

        /// <summary>
        /// Wraps the change in ignoreEvent so the CheckedChanged handlers skip marking changes; a
        /// null editor is ignored.
        /// </summary>
        private void SetCheckState(UltraCheckEditor editor, CheckState checkState)
        {
            ignoreEvent = true;
            if (editor != null)
            {
                editor.CheckState = checkState;
            }
            ignoreEvent = false;
        }

        private void ultraGridSecurity_InitializeRow(object sender, InitializeRowEventArgs e)
        {
            // Values that do not parse, or are zero or negative, get no row selector image.
            int ot = MesaUtils.ParseInteger(e.Row.Cells["objecttype"].Value, 0);
            if(ot > 0)
            {
                e.Row.RowSelectorAppearance.Image = mesaApiUi.ImageManager.GetImage(ot, ImageSize.Small);
            }
        }

        private void ultraGridSecurity_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            // Initialize the lists
            InitializeValueLists();

            // Set the column locks
            UltraGridBand pBand = ultraGridSecurity.DisplayLayout.Bands[0];
            // Object type cells can be activated but not edited.
            pBand.Columns["objecttype"].CellActivation = Activation.ActivateOnly;
            if(userIsSysAdmin)
            {
                // Administrators cannot change Create or Hidden in the grid, matching the disabled
                // checkboxes from EnableControls.
                pBand.Columns["create"].CellActivation = Activation.NoEdit;
                pBand.Columns["hidden"].CellActivation = Activation.NoEdit;
            }
            else
            {
                pBand.Columns["create"].CellActivation = Activation.AllowEdit;
                pBand.Columns["hidden"].CellActivation = Activation.AllowEdit;
            }
        }

        /// <summary>
        /// Creates the two value lists only the first time and reuses them afterwards, so repeated
        /// layout initialisation does not add duplicate lists or items.
        /// </summary>
        private void InitializeValueLists()
        {
            ValueList valList = null;
            if(!ultraGridSecurity.DisplayLayout.ValueLists.Exists("AccessList") )
            {
                valList = ultraGridSecurity.DisplayLayout.ValueLists.Add("AccessList");
                // Stored integer values map to labels; Unknown has no entry.
                valList.ValueListItems.Add((int)AccessLevel.Public, "Public");
                valList.ValueListItems.Add((int)AccessLevel.ReadOnly, "Read Only");
                valList.ValueListItems.Add((int)AccessLevel.Private, "Private");
                valList.ValueListItems.Add((int)AccessLevel.Custom, "Custom");
            }
            else
            {
                valList = ultraGridSecurity.DisplayLayout.ValueLists["AccessList"];
            }
            ultraGridSecurity.DisplayLayout.Bands[0].Columns["access"].ValueList = valList;

            if(!ultraGridSecurity.DisplayLayout.ValueLists.Exists("OwnerList") )
            {
                valList = ultraGridSecurity.DisplayLayout.ValueLists.Add("OwnerList");
                // The owner choices come from the API, not from the grid data.
                mesaApiUi.FillOwnerList(valList);
            }
            else
            {
                valList = ultraGridSecurity.DisplayLayout.ValueLists["OwnerList"];
            }
            ultraGridSecurity.DisplayLayout.Bands[0].Columns["owner"].ValueList = valList;
        }

        private void ultraChkHide_CheckedChanged(object sender, EventArgs e)
        {
            // Indeterminate has no single bool to write, so it is not pushed to the rows, but the
            // enable state is still refreshed.
            if (!ignoreEvent && ultraChkHide.CheckState != CheckState.Indeterminate)
            {
                hasChanges = true;
                // Writes the new value into every selected row, not only the active one.
                UpdateGrid("hidden", ultraChkHide.Checked);
            }
            EnableControls();
        }

        private void ultraChkCreate_CheckedChanged(object sender, EventArgs e)
        {
            if (!ignoreEvent && ultraChkCreate.CheckState != CheckState.Indeterminate)
            {
                hasChanges = true;
                UpdateGrid("create", ultraChkCreate.Checked);
            }
            EnableControls();
        }

        /// <summary>
        /// Handles one kind of change per event, with access taking precedence over owner.
        /// </summary>
        private void securityControl1_SecurityChanged(object sender, EventArgs e)
        {
            if (securityControl1.HasChanges)
            {
                // Example: the selection showed Public and the user picks Private; AccessLevel
                // differs from currentAccessSelection, so every selected row gets the Private
                // value.
                if (securityControl1.AccessLevel != AccessLevel.Unknown && securityControl1.AccessLevel != currentAccessSelection)
                {
                    // Update access column
                    hasChanges = true;
                    currentAccessSelection = securityControl1.AccessLevel;
                    UpdateGrid("access", (int)securityControl1.AccessLevel);
                }
                else if (securityControl1.OwnerId != Guid.Empty && securityControl1.OwnerId != currentOwnerSelection)
                {
                    // Update owner column
                    hasChanges = true;
                    currentOwnerSelection = securityControl1.OwnerId;
                    UpdateGrid("owner", securityControl1.OwnerId);
                }
                else
                {
                    // Neither access nor owner moved (for example Custom role rights were edited),
                    // so the selected rows are only marked modified for ApplyChanges to pick up.
                    UpdateGrid(string.Empty, DBNull.Value);
                }
            }
            EnableControls();
        }

        /// <summary>
        /// Writes val into column key of each selected row's DataRow; an empty key instead marks
        /// the rows modified. UpdateData first commits any pending cell edit so it is not lost.
        /// </summary>
        private void UpdateGrid(string key, object val)
        {
            ultraGridSecurity.UpdateData();
            DataRow dr = null;
            for (int i = 0; i < ultraGridSecurity.Selected.Rows.Count; i++)
            {
                dr = InfragisticsWork.GetDataRow(ultraGridSecurity.Selected.Rows[i]);
                if (dr != null)
                {
                    if (String.IsNullOrEmpty(key))
                    {
                        // User clicked the Security Control
                        if (dr.RowState == DataRowState.Unchanged)
                        {
                            // Only Unchanged rows are marked; Added or already Modified rows keep
                            // their state, and GetChanges in ApplyChanges includes any of them.
                            dr.SetModified(); // Force UPDATE in database
                        }
                        continue;
                    }
                    // Assigning only when the value differs leaves untouched rows out of
                    // GetChanges.
                    if (!dr[key].Equals(val))
                    {
                        dr[key] = val;
                    }
                }
            }
        }

        private void ultraGridSecurity_CellChange(object sender, CellEventArgs e)
        {
            // Any cell edit in the grid enables Apply.
            hasChanges = true;
            EnableControls();
        }
        #endregion Control Events

        #region Selected Object Security

        private void ultraGridSecurity_BeforeSelectChange(object sender, BeforeSelectChangeEventArgs e)
        {
            // The security control doesn't have a savepending concept, i.e. if you restart a Load
            // the changes are just lost.  We need to make sure the user doesn't switch the row
            // selected in the grid as he makes changes to the form.
            SaveSecurityControlChanges();
        }

        /// <summary>
        /// Only runs when the control has pending edits, access is Custom and data is loaded. After
        /// Save, the control's role rights replace the table 1 rows of every selected object type.
        /// Example: types 3 and 5 selected and two roles in the control leave two rows for type 3
        /// and two for type 5.
        /// </summary>
        private void SaveSecurityControlChanges()
        {
            // Check to see if the control is not in sync with what's in the grid
            if (securityControl1.HasChanges && securityControl1.AccessLevel == AccessLevel.Custom && dsAdvancedSecurity != null)
            {
                // Save the control state
                securityControl1.Save();

                // Commit any changes to the control
                DataTable dt = securityControl1.SecurityTable;

                // ROLL THROUGH GRID
                int objecttype          = 0;
                DataRow[] existing      = null;
                DataRow drNew           = null;
                DataRow drCurrent       = null;
                for (int i = 0; i < ultraGridSecurity.Selected.Rows.Count; i++)
                {
                    objecttype = MesaUtils.ParseInteger(ultraGridSecurity.Selected.Rows[i].Cells["objecttype"].Value, 0);
                    // Rows whose type does not parse, or is zero or negative, are skipped.
                    if (objecttype <= 0)
                    {
                        continue; // not a valid row
                    }
                    // Look for anything in the table that matches this object
                    existing = dsAdvancedSecurity.Tables[1].Select(string.Format("objecttype = {0}", objecttype));
                    if (existing != null)
                    {
                        // Delete the rows from the table
                        for (int j = existing.Length - 1; j >= 0; j--)
                        {
                            // Remove takes the rows out of the collection rather than marking them
                            // Deleted, so later Selects no longer see them.
                            dsAdvancedSecurity.Tables[1].Rows.Remove(existing[j]);
                        }
                    }

                    if (dt != null)
                    {
                        for (int j = 0; j < dt.Rows.Count; j++)
                        {
                            // One new row per role in the control, stamped with the current object
                            // type.
                            drNew = dsAdvancedSecurity.Tables[1].NewRow();
                            dsAdvancedSecurity.Tables[1].Rows.Add(drNew);
                            drCurrent = dt.Rows[j];

                            // LoadData the new values
                            drNew["objecttype"] = objecttype;
                            drNew["roleid"]     = drCurrent["roleid"];
                            drNew["rolerights"] = drCurrent["rolerights"];
                        }
                    }
                }
                // We definitely have changes
                hasChanges = true;
                // Marks the form changed so Apply becomes enabled.
                EnableControls();
            }
        }

        private void ultraGridSecurity_AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
        {
            // Reloading after every selection change keeps the side panel matching the rows now
            // selected.
            LoadSecurityControl();
        }

        /// <summary>
        /// Merges the selected rows into one view: the first row seeds every value, and each later
        /// row either agrees or turns it mixed. The role rights table survives only while access
        /// stays Custom and every row has the same set of rights. Example: two Custom rows both
        /// granting role 1 the same rights keep the table; if the second row is Public, access
        /// becomes mixed and the table is dropped.
        /// </summary>
        private void LoadSecurityControl()
        {
            // Make sure we have rows
            pnlSecurityControl.Enabled = ultraGridSecurity.Selected.Rows.Count > 0;

            // Clear out the previous item, shouldn't leave state in unpredictable ways.
            securityControl1.Clear();

            if (pnlSecurityControl.Enabled)
            {
                // Initialize what we think the owner and access are
                CheckState create = GetCheckState(ultraGridSecurity.Selected.Rows[0].Cells["create"].Value);
                CheckState hidden = GetCheckState(ultraGridSecurity.Selected.Rows[0].Cells["hidden"].Value);
                currentOwnerSelection = MesaUtils.ParseGuid(ultraGridSecurity.Selected.Rows[0].Cells["owner"].Value);
                // -1 stands for an access value that does not parse or differs across the
                // selection.
                int curAL = MesaUtils.ParseInteger(ultraGridSecurity.Selected.Rows[0].Cells["access"].Value, -1);

                int objectId = MesaUtils.ParseInteger(ultraGridSecurity.Selected.Rows[0].Cells["objecttype"].Value, 0);
                DataTable dt = GetSecurityTable(objectId);
                UltraGridRow row = null;

                // Walk the list to find the first selected item, anything which is different from the first will require the control to be Indeterminate
                int customAL = (int)AccessLevel.Custom;
                for (int i = 1; i < ultraGridSecurity.Selected.Rows.Count; i++)
                {
                    row = ultraGridSecurity.Selected.Rows[i];
                    // Guid.Equals(object) matches only a boxed Guid of the same value, so any
                    // other cell value makes the owner mixed.
                    if (!currentOwnerSelection.Equals(row.Cells["owner"].Value))
                    {
                        currentOwnerSelection = Guid.Empty;
                    }
                    if (!curAL.Equals(row.Cells["access"].Value))
                    {
                        curAL = -1;
                    }

                    if (curAL != customAL)  // already obfuscated the security level, don't care anymore!
                    {
                        dt = null; // Since we're modifying the security empty, empty security table
                    }
                    UpdateCheckState(row.Cells["create"].Value, ref create);
                    UpdateCheckState(row.Cells["hidden"].Value, ref hidden);

                    // All values are different, break, they are all different
                    if (create == CheckState.Indeterminate && hidden == CheckState.Indeterminate && curAL == -1 && currentOwnerSelection == Guid.Empty)
                    {
                        break;
                    }

                    // Each further Custom row is compared with the table so far, and a mismatch
                    // sets dt to null.
                    if (dt != null)
                    {
                        objectId = MesaUtils.ParseInteger(row.Cells["objecttype"].Value, 0);
                        UpdateSecurityTable(objectId, ref dt);
                    }
                }

                // Now roll the owner/access up to make sure we're in sync
                if (curAL >= 0)
                {
                    // A single shared access value is kept; mixed or unparseable access becomes
                    // Unknown.
                    currentAccessSelection = (AccessLevel)curAL;
                }
                else
                {
                    currentAccessSelection = AccessLevel.Unknown;
                }

                // Initialize the controls
                SetCheckState(ultraChkCreate, create);
                SetCheckState(ultraChkHide, hidden);

                // Initialize the security control with this object's settings
                securityControl1.OwnerId       = currentOwnerSelection;
                securityControl1.AccessLevel   = currentAccessSelection;
                securityControl1.SecurityTable = dt;
                // The owner, access and role rights above are set before LoadData so the control
                // shows this selection's state.
                securityControl1.LoadData(false);
            }
            else
            {
                // No selection: everything resets and the checkboxes clear without marking
                // changes.
                currentAccessSelection = AccessLevel.Unknown;
                currentOwnerSelection = Guid.Empty;
                SetCheckState(ultraChkCreate, CheckState.Unchecked);
                SetCheckState(ultraChkHide, CheckState.Unchecked);
            }
            EnableControls();
        }

        /// <summary>
        /// Sets securityTable to null unless it holds the same rows as the type's role rights,
        /// compared as a multiset of (roleid, rolerights). Each row must find a distinct match in a
        /// detached copy from GetSecurityTable, whose matched rows are removed. Example:
        /// {(1,r),(2,w)} equals {(2,w),(1,r)}, but {(1,r),(1,r)} fails against {(1,r),(2,w)}
        /// because the second (1,r) finds no remaining match.
        /// </summary>
        private void UpdateSecurityTable(int objectType, ref DataTable securityTable)
        {
            if (securityTable != null)
            {
                // Compare securityTable with objectType Total Security Set from  dsAdvancedSecurity.Tables[1]
                bool isEqual = true;
                // An empty table is treated as unequal, so the caller drops it.
                if (securityTable.Rows.Count == 0)
                {
                    // No security set, can't be equal
                    isEqual = false;
                }
                else
                {
                    // Roll through the tables and try to find the missing values
                    DataTable tsTable = GetSecurityTable(objectType);
                    // GetSecurityTable returns null instead of an empty table, and unequal counts
                    // cannot match.
                    if (tsTable == null || tsTable.Rows.Count == 0 || tsTable.Rows.Count != securityTable.Rows.Count)
                    {
                        isEqual = false;
                    }
                    else
                    {
                        int roleId          = 0;
                        DataRow currentRow  = null;
                        DataRow matchRow    = null;
                        for (int i = 0; i < securityTable.Rows.Count; i++)
                        {
                            isEqual    = false;
                            currentRow = securityTable.Rows[i];
                            roleId     = MesaUtils.ParseInteger(currentRow["roleid"], -1);
                            for (int j = tsTable.Rows.Count - 1; j >= 0; j--)
                            {
                                matchRow = tsTable.Rows[j];
                                if (roleId.Equals(matchRow["roleid"]) && currentRow["rolerights"].Equals(matchRow["rolerights"]))
                                {
                                    // Match found, delete match row, break, next row
                                    isEqual = true;
                                    tsTable.Rows.Remove(matchRow);
                                    break;
                                }
                            }
                            if (!isEqual)
                            {
                                break; // can short circuit now...no match for an item means unequal
                            }
                        }
                    }
                }

                if (!isEqual)
                {
                    securityTable = null; // Don't bother with this
                }
            }
        }

        /// <summary>
        /// Returns a detached copy of the current table 1 rows for one type, so callers can change
        /// it without touching the dataset. Returns null for a type of zero or less, for missing
        /// data or when the type has no rows.
        /// </summary>
        private DataTable GetSecurityTable(int objectType)
        {
            DataTable dt = null;
            if (objectType > 0 && dsAdvancedSecurity != null && dsAdvancedSecurity.Tables.Count > 1)
            {
                // There should always be two tables, first is the rows, second is the security masks for each row.
                DataRow[] rows = dsAdvancedSecurity.Tables[1].Select(string.Format("objecttype = {0}", objectType).ToString(), string.Empty, DataViewRowState.CurrentRows);
                if (rows != null && rows.Length > 0)
                {
                    // Clone the structure and add our rows
                    dt = dsAdvancedSecurity.Tables[1].Clone();
                    DataRow dr = null;
                    DataRow row = null;
                    for (int i = 0; i < rows.Length; i++)
                    {
                        row = rows[i];
                        dr = dt.NewRow();
                        dt.Rows.Add(dr);
                        dr["objecttype"] = row["objecttype"];
                        dr["roleid"]     = row["roleid"];
                        dr["rolerights"] = row["rolerights"];
                    }
                }
            }
            return dt;
        }

        private CheckState GetCheckState(object boolValue)
        {
            // Values that do not parse as bool count as unchecked.
            if (MesaUtils.ParseBoolean(boolValue, false))
            {
                return CheckState.Checked;
            }
            return CheckState.Unchecked;
        }

        /// <summary>
        /// Folds one more row's bool into a running state: a value that disagrees turns it
        /// Indeterminate, and Indeterminate stays. Example: Checked meeting false becomes
        /// Indeterminate.
        /// </summary>
        private void UpdateCheckState(object boolValue, ref CheckState checkState)
        {
            if (checkState != CheckState.Indeterminate)
            {
                if (MesaUtils.ParseBoolean(boolValue, false))
                {
                    // Value is checked
                    if (checkState != CheckState.Checked)
                    {
                        // Make Indeterminate
                        checkState = CheckState.Indeterminate;
                    }
                }
                else
                {
                    // Value is unchecked
                    if (checkState != CheckState.Unchecked)
                    {
                        // Make Indeterminate
                        checkState = CheckState.Indeterminate;
                    }
                }
            }
        }
        #endregion Selected Object Security

        #region Button Events
        private void ultraBtnOK_Click(object sender, EventArgs e)
        {
            // OK also has DialogResult.OK, so the form closes after the changes are sent.
            ApplyChanges();
        }

        private void ultraBtnApply_Click(object sender, EventArgs e)
        {
            // Apply sends the same changes but leaves the form open.
            ApplyChanges();
        }

        /// <summary>
        /// Pending security control edits go into table 1 first, and pending grid edits go into
        /// table 0. Then the changed rows of table 0 are sent with the role rights of every changed
        /// Custom type. Example: changed rows for types 3 (Custom) and 4 (Public) send both rows
        /// plus the table 1 rows of type 3 only.
        /// </summary>
        private void ApplyChanges()
        {
            Cursor.Current = Cursors.WaitCursor;

            SaveSecurityControlChanges();
            ultraGridSecurity.UpdateData();

            if (userId != Guid.Empty && dsAdvancedSecurity != null )
            {
                // GetChanges returns null when table 0 has no added, modified or deleted rows, so
                // nothing is sent.
                DataTable tbl = dsAdvancedSecurity.Tables[0].GetChanges();
                if (tbl != null && tbl.Rows.Count > 0)
                {
                    securityChanged = true;

                    // Create a new changeset and send it up
                    DataSet dsChanges = new DataSet();
                    dsChanges.Tables.Add(tbl);
                    // Clone copies only the schema; rows are added below just for Custom types.
                    dsChanges.Tables.Add(dsAdvancedSecurity.Tables[1].Clone());

                    int access = -1;
                    int objectType = 0;
                    DataRow[] rows = null;
                    for(int i=0; i < tbl.Rows.Count; i++)
                    {
                        objectType = MesaUtils.ParseInteger(tbl.Rows[i]["objecttype"], 0);
                        access = MesaUtils.ParseInteger(tbl.Rows[i]["access"], -1);
                        if (objectType > 0 && access == (int)AccessLevel.Custom)
                        {
                            // Check for associated security rows
                            rows = dsAdvancedSecurity.Tables[1].Select(string.Format("objecttype = {0}", objectType));
                            if (rows != null)
                            {
                                for(int j=0; j < rows.Length; j++)
                                {
                                    // Add the rows...this can do a grid deconfig of the security by ignoring this row.
                                    dsChanges.Tables[1].Rows.Add(rows[j].ItemArray);
                                }
                            }
                        }
                    }

                    ((Mesa.MesaApi)mesaApiUi).SetSecurityForUserByType(userId, dsChanges);
                }
            }
            Cursor.Current = Cursors.Default;

            // Reset whether or not anything was sent, so Apply is disabled again.
            hasChanges = false;
            EnableControls();
        }
        #endregion Button Events

        #endregion Event Handlers

        #region Properties

        /// <summary>
        /// Sets the user or role whose defaults are edited; the administrator flag and enable state
        /// are refreshed only once the API has been set.
        /// </summary>
        public Guid UserId
        {
            get { return userId; }
            set
            {
                userId = value;
                if (mesaApiUi != null)
                {
                    userIsSysAdmin = mesaApiUi.IsUserSysAdmin(userId);
                    EnableControls();
                }
            }
        }

        /// <summary>
        /// True once any changeset has been sent, even if later edits were cancelled.
        /// </summary>
        public bool SecurityChanged
        {
            get { return securityChanged; }
        }
        #endregion Properties
    }
}
