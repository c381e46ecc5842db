/*
 * Lets the user search for users and groups and pick some of them as roles, which are returned in
 * SelectedRoles. The caller sets SearchType and FindInactive before the form loads. The load
 * handler builds a shared image list, fills the type combo for that search type and copies
 * FindInactive into its checkbox. Go lists the matching roles from MesaApiUi that are not already
 * in SelectedRoles. OK, Enter or a double-click replaces SelectedRoles with the selected roles,
 * and Cancel empties it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Win.UltraWinListView;
using MesaUtilities;

namespace Mesa.Security
{
    public class AddUsersForm : Form
    {
        #region Private Variables

        private readonly MesaApiUi _mesaApiUi;
        /// <summary>
        /// Read only when the form loads, where it is copied into the checkbox, so setting it after
        /// the form is shown has no effect.
        /// </summary>
        public bool FindInactive;
        private int _searchType;

        private IContainer components;
        private Infragistics.Win.Misc.UltraButton ultraBtnCancel;
        private Infragistics.Win.Misc.UltraButton ultraBtnOK;
        private UltraListView ultraLvUserList;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkFindInactive;
        private Infragistics.Win.Misc.UltraButton ultraBtnGo;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor ultraTxtName;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor ultraCboType;
        private Infragistics.Win.Misc.UltraLabel ultraLabel1;

        #endregion Private Variables

        #region Properties

        /// <summary>
        /// Values outside 0 to 2 are ignored and the previous value is kept, starting at 0. Like
        /// FindInactive, it only shapes the combo when the form loads.
        /// </summary>
        public int SearchType
        {
            get
            {
                return _searchType;
            }
            set
            {
                if (value >= 0 && value <= 2)
                {
                    _searchType = value;
                }
            }
        }

        /// <summary>
        /// Serves as both input and output: roles placed here before a search are left out of the
        /// results, and OK replaces its contents with the selection.
        /// </summary>
        public RoleList SelectedRoles = new RoleList();
        #endregion Properties

        public AddUsersForm(MesaApiUi mesaApiUi)
        {
            InitializeComponent();
            _mesaApiUi = mesaApiUi;
        }

        #region Private Methods

        /// <summary>
        /// Replaces the three combo items added by the designer. Search type 0 offers Users, Groups
        /// and Users and Groups, 1 offers only Users, and 2 offers only Groups. The combo value is
        /// then set to the search type itself, so type 1 selects Users (value 1).
        /// </summary>
        private void LoadSearchTypes()
        {
            ultraCboType.Items.Clear();

            if (_searchType != 2)
            {
                ultraCboType.Items.Add(1, "Users").Appearance.Image = "User";
            }

            if (_searchType != 1)
            {
                ultraCboType.Items.Add(2, "Groups").Appearance.Image = "Group";
            }

            if (_searchType == 0)
            {
                ultraCboType.Items.Add(0, "Users and Groups").Appearance.Image = "Group";
            }

            ultraCboType.Value = _searchType;
        }

        /// <summary>
        /// Clears before adding, so any roles set before the dialog opened are dropped unless they
        /// are selected again. Items whose Tag is not a Role are skipped.
        /// </summary>
        private void OK()
        {
            DialogResult = DialogResult.OK;

            SelectedRoles.Clear();

            Role role;

            for (int i = 0; i < ultraLvUserList.SelectedItems.Count; i++)
            {
                role = ultraLvUserList.SelectedItems[i].Tag as Role;

                if (role != null)
                {
                    SelectedRoles.Add(role);
                }
            }

            Close();
        }

        private void FindRoles()
        {
            ultraLvUserList.BeginUpdate();

            ultraLvUserList.Items.Clear();

            // A combo value that can't be parsed falls back to 0, the Users and Groups search.
            int searchType = MesaUtilities.MesaUtilsBase.ParseInteger(ultraCboType.Value, 0);
            string searchValue = ultraTxtName.Text;
            bool findInactive = ultraChkFindInactive.Checked;

            var roles = new RoleList(_mesaApiUi.UsersGetRoles(searchType, searchValue, findInactive));

            if (roles != null && roles.Count > 0)
            {
                UltraListViewItem item = null;

                Role role = null;

                for (int i = 0; i < roles.Count; i++)
                {
                    role = roles[i];

                    // Roles that are already selected are excluded, and inactive roles are dropped
                    // when Find Inactive is unchecked. A role whose SqlId key is already in the
                    // list is not added again.
                    if (!SelectedRoles.Contains(role))
                    {
                        if (findInactive == false && role.Inactive == true)
                        {
                            continue;
                        }

                        if (!ultraLvUserList.Items.Exists(role.SqlId.ToString()))
                        {
                            item = ultraLvUserList.Items.Add(role.SqlId.ToString(), role.Name);

                            if (role.RoleType == RoleType.User)
                            {
                                item.Appearance.Image = "User";
                            }
                            else if (role.RoleType == RoleType.UserGroup)
                            {
                                item.Appearance.Image = "Group";
                            }

                            // OK reads the Role back from this Tag.
                            item.Tag = role;
                        }
                    }
                }
            }

            ultraLvUserList.EndUpdate();
        }

        #endregion Private Methods

        #region Events

        private void ultraLvUserList_Resize(object sender, EventArgs e)
        {
            // Keeps the single Name column sized to the list as it resizes. The same sizing also
            // runs once on load.
            ultraLvUserList.MainColumn.Width = ultraLvUserList.Width - 19;
        }

        private void AddUsersForm_Load(object sender, EventArgs e)
        {
            ImageList imageList = new ImageList();
            imageList.Images.Add("User", _mesaApiUi.ImageManager.GetImage(1, ImageSize.Small));
            imageList.Images.Add("Group", _mesaApiUi.ImageManager.GetImage(5, ImageSize.Small));

            // The combo and the list view share this image list, and its User and Group keys are
            // the ones LoadSearchTypes and FindRoles set on their items.
            ultraCboType.ImageList = imageList;
            ultraLvUserList.ViewSettingsDetails.ImageList = imageList;

            ultraLvUserList.MainColumn.Width = ultraLvUserList.Width - 19;

            LoadSearchTypes();

            ultraChkFindInactive.Checked = FindInactive;
        }

        private void ultraBtnOK_Click(object sender, EventArgs e)
        {
            OK();
        }

        private void ultraBtnCancel_Click(object sender, EventArgs e)
        {
            SelectedRoles.Clear();
        }

        /// <summary>
        /// Both kinds of double-click run OK, which accepts whatever is selected at the time. With
        /// nothing selected, the result is OK with an empty SelectedRoles.
        /// </summary>
        private void ultraLvUserList_DoubleClick(object sender, EventArgs e)
        {
            OK();
        }

        private void ultraLvUserList_ItemDoubleClick(object sender, ItemDoubleClickEventArgs e)
        {
            OK();
        }

        private void ultraBtnGo_Click(object sender, EventArgs e)
        {
            FindRoles();
        }

        #endregion Events

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            Infragistics.Win.ValueListItem valueListItem1 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.ValueListItem valueListItem2 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.ValueListItem valueListItem3 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AddUsersForm));
            this.ultraBtnCancel = new Infragistics.Win.Misc.UltraButton();
            this.ultraBtnOK = new Infragistics.Win.Misc.UltraButton();
            this.ultraLvUserList = new UltraListView();
            this.ultraChkFindInactive = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraBtnGo = new Infragistics.Win.Misc.UltraButton();
            this.ultraTxtName = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraCboType = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            ((ISupportInitialize)(this.ultraLvUserList)).BeginInit();
            ((ISupportInitialize)(this.ultraTxtName)).BeginInit();
            ((ISupportInitialize)(this.ultraCboType)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraBtnCancel
            // 
            this.ultraBtnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.ultraBtnCancel.DialogResult = DialogResult.Cancel;
            this.ultraBtnCancel.Location = new System.Drawing.Point(450, 265);
            this.ultraBtnCancel.Name = "ultraBtnCancel";
            this.ultraBtnCancel.Size = new System.Drawing.Size(75, 23);
            this.ultraBtnCancel.TabIndex = 0;
            this.ultraBtnCancel.Text = "Cancel";
            this.ultraBtnCancel.Click += new EventHandler(this.ultraBtnCancel_Click);
            // 
            // ultraBtnOK
            // 
            this.ultraBtnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.ultraBtnOK.DialogResult = DialogResult.OK;
            this.ultraBtnOK.Location = new System.Drawing.Point(369, 265);
            this.ultraBtnOK.Name = "ultraBtnOK";
            this.ultraBtnOK.Size = new System.Drawing.Size(75, 23);
            this.ultraBtnOK.TabIndex = 0;
            this.ultraBtnOK.Text = "OK";
            this.ultraBtnOK.Click += new EventHandler(this.ultraBtnOK_Click);
            // 
            // ultraLvUserList
            // 
            this.ultraLvUserList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.ultraLvUserList.ItemSettings.AllowEdit = Infragistics.Win.DefaultableBoolean.False;
            this.ultraLvUserList.ItemSettings.HideSelection = false;
            this.ultraLvUserList.Location = new System.Drawing.Point(12, 56);
            this.ultraLvUserList.MainColumn.AllowMoving = Infragistics.Win.DefaultableBoolean.False;
            this.ultraLvUserList.MainColumn.AllowSizing = Infragistics.Win.DefaultableBoolean.False;
            this.ultraLvUserList.MainColumn.Text = "Name";
            this.ultraLvUserList.MainColumn.Width = 288;
            this.ultraLvUserList.Name = "ultraLvUserList";
            this.ultraLvUserList.Size = new System.Drawing.Size(513, 190);
            this.ultraLvUserList.TabIndex = 2;
            this.ultraLvUserList.View = UltraListViewStyle.Details;
            this.ultraLvUserList.ViewSettingsDetails.ColumnHeaderStyle = Infragistics.Win.HeaderStyle.Standard;
            this.ultraLvUserList.ViewSettingsDetails.FullRowSelect = true;
            this.ultraLvUserList.DoubleClick += new EventHandler(this.ultraLvUserList_DoubleClick);
            this.ultraLvUserList.ItemDoubleClick += new ItemDoubleClickEventHandler(this.ultraLvUserList_ItemDoubleClick);
            this.ultraLvUserList.Resize += new EventHandler(this.ultraLvUserList_Resize);
            // 
            // ultraChkFindInactive
            // 
            this.ultraChkFindInactive.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.ultraChkFindInactive.Location = new System.Drawing.Point(12, 267);
            this.ultraChkFindInactive.Name = "ultraChkFindInactive";
            this.ultraChkFindInactive.Size = new System.Drawing.Size(179, 20);
            this.ultraChkFindInactive.TabIndex = 3;
            this.ultraChkFindInactive.Text = "Find Inactive";
            // 
            // ultraBtnGo
            // 
            this.ultraBtnGo.Location = new System.Drawing.Point(442, 11);
            this.ultraBtnGo.Name = "ultraBtnGo";
            this.ultraBtnGo.Size = new System.Drawing.Size(29, 21);
            this.ultraBtnGo.TabIndex = 7;
            this.ultraBtnGo.Text = "Go";
            this.ultraBtnGo.Click += new EventHandler(this.ultraBtnGo_Click);
            // 
            // ultraTxtName
            // 
            this.ultraTxtName.Location = new System.Drawing.Point(237, 12);
            this.ultraTxtName.Name = "ultraTxtName";
            this.ultraTxtName.Size = new System.Drawing.Size(199, 21);
            this.ultraTxtName.TabIndex = 6;
            // 
            // ultraCboType
            // 
            this.ultraCboType.DropDownStyle = Infragistics.Win.DropDownStyle.DropDown;
            appearance1.Image = Properties.Resources.user_16;
            valueListItem1.Appearance = appearance1;
            valueListItem1.DataValue = 1;
            valueListItem1.DisplayText = "Users";
            appearance2.Image = Properties.Resources.group_16;
            valueListItem2.Appearance = appearance2;
            valueListItem2.DataValue = 2;
            valueListItem2.DisplayText = "Groups";
            appearance3.Image = Properties.Resources.group_16;
            valueListItem3.Appearance = appearance3;
            valueListItem3.DataValue = 0;
            valueListItem3.DisplayText = "Users and Groups";
            this.ultraCboType.Items.AddRange(new Infragistics.Win.ValueListItem[] {
                valueListItem1,
                valueListItem2,
                valueListItem3});
            this.ultraCboType.Location = new System.Drawing.Point(63, 12);
            this.ultraCboType.Name = "ultraCboType";
            this.ultraCboType.Size = new System.Drawing.Size(168, 21);
            this.ultraCboType.TabIndex = 5;
            this.ultraCboType.Text = "Users and Groups";
            // 
            // ultraLabel1
            // 
            appearance4.TextVAlignAsString = "Middle";
            this.ultraLabel1.Appearance = appearance4;
            this.ultraLabel1.Location = new System.Drawing.Point(12, 12);
            this.ultraLabel1.Name = "ultraLabel1";
            this.ultraLabel1.Size = new System.Drawing.Size(45, 23);
            this.ultraLabel1.TabIndex = 4;
            this.ultraLabel1.Text = "Search:";
            // 
            // AddUsersForm
            // 
            this.AcceptButton = this.ultraBtnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.ultraBtnCancel;
            this.ClientSize = new System.Drawing.Size(537, 300);
            this.Controls.Add(this.ultraBtnGo);
            this.Controls.Add(this.ultraTxtName);
            this.Controls.Add(this.ultraCboType);
            this.Controls.Add(this.ultraLabel1);
            this.Controls.Add(this.ultraChkFindInactive);
            this.Controls.Add(this.ultraLvUserList);
            this.Controls.Add(this.ultraBtnOK);
            this.Controls.Add(this.ultraBtnCancel);
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.Name = "AddUsersForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Add Users Form";
            this.Load += new EventHandler(this.AddUsersForm_Load);
            ((ISupportInitialize)(this.ultraLvUserList)).EndInit();
            ((ISupportInitialize)(this.ultraTxtName)).EndInit();
            ((ISupportInitialize)(this.ultraCboType)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Windows Form Designer generated code
    }
}
