namespace MesaAdmin
{
    partial class UsersForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UsersForm));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab3 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab4 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance19 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance20 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinListView.UltraListViewSubItemColumn ultraListViewSubItemColumn1 = new Infragistics.Win.UltraWinListView.UltraListViewSubItemColumn("Description");
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab5 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab6 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn1 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("UserID");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ContactID");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn3 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("FirstName");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn4 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("MiddleName");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn5 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("LastName");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn6 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("BulkItemID");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn7 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Description");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn8 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("SysAdmin");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn9 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Inactive");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn10 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Contact Full Name");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn11 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("User Name");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn12 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Type");
            this.ultraTabPageUserInfo = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.ultraChkAdmin = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.gbxLinkedContact = new System.Windows.Forms.GroupBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.pictureContact = new System.Windows.Forms.PictureBox();
            this.labelFullName = new Infragistics.Win.Misc.UltraLabel();
            this.texboxFullName = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.textboxDescription = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.labelDescription = new Infragistics.Win.Misc.UltraLabel();
            this.checkboxActive = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.groupBoxLogIn = new System.Windows.Forms.GroupBox();
            this.pictureUser = new System.Windows.Forms.PictureBox();
            this.buttonChangePassword = new Infragistics.Win.Misc.UltraButton();
            this.textboxUserName = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.textboxEmail = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.textboxPassword = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.labelConfirmPassword = new Infragistics.Win.Misc.UltraLabel();
            this.textboxConfirmPassword = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.labelPassword = new Infragistics.Win.Misc.UltraLabel();
            this.labelUserName = new Infragistics.Win.Misc.UltraLabel();
            this.labelEmail = new Infragistics.Win.Misc.UltraLabel();
            this.ultraTabPageControl3 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.ultraBtnRemoveUserGroup = new Infragistics.Win.Misc.UltraButton();
            this.ultraBtnAddUserGroup = new Infragistics.Win.Misc.UltraButton();
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLvUserGroups = new Infragistics.Win.UltraWinListView.UltraListView();
            this.contextMnuUserGroups = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuAddNewGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAddExistingGroups = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuRemoveGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.ultraTabPageFormSecurity = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.ultraGroupBox3 = new Infragistics.Win.Misc.UltraGroupBox();
            this.ultraLabel7 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraBtnAdvancedSecurity = new Infragistics.Win.Misc.UltraButton();
            this.ultraGroupBox2 = new Infragistics.Win.Misc.UltraGroupBox();
            this.ultraCboOwner = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            this.ultraLabel6 = new Infragistics.Win.Misc.UltraLabel();
            this.optCustom = new System.Windows.Forms.RadioButton();
            this.optPrivate = new System.Windows.Forms.RadioButton();
            this.optReadOnly = new System.Windows.Forms.RadioButton();
            this.optPublic = new System.Windows.Forms.RadioButton();
            this.ultraBtnSetAccessList = new Infragistics.Win.Misc.UltraButton();
            this.ultraTabPageControl2 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.groupBoxPermissions = new System.Windows.Forms.GroupBox();
            this.ultraChkEditSecurity = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraChkDBStats = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraChkServerMonitor = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraChkCustomizeRights = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraChkPrintingRights = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.chkAuditLog = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraChkActivityReportRights = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraChkManageUserRights = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraChkMailMergeRights = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraChkExportRights = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraChkImportRights = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraTabPageControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.ultraChkShowInactive = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraLabelSelectUser = new Infragistics.Win.Misc.UltraLabel();
            this.ultraTabControl = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this.ultraTabSharedControlsPage = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.listViewUsers = new System.Windows.Forms.ListView();
            this.colHdrFullName = new System.Windows.Forms.ColumnHeader();
            this.colhdrUserName = new System.Windows.Forms.ColumnHeader();
            this.colHdrType = new System.Windows.Forms.ColumnHeader();
            this.contextMnuUsers = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuNewUser = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuNewUserFromContact = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuAddNewGroupToUsers = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAddExistingGroupsToUsers = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuInactiveUsers = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuGoToContacts = new System.Windows.Forms.ToolStripMenuItem();
            this.btnActivate = new Infragistics.Win.Misc.UltraButton();
            this.ultraButtonNewUser = new Infragistics.Win.Misc.UltraButton();
            this.ultraLblUserCount = new Infragistics.Win.Misc.UltraLabel();
            this.ultraTabPageControl4 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.ultraBtnDeleteGroup = new Infragistics.Win.Misc.UltraButton();
            this.ultraGroupBox1 = new Infragistics.Win.Misc.UltraGroupBox();
            this.ultraBtnRemoveGroupUser = new Infragistics.Win.Misc.UltraButton();
            this.ultraBtnAddGroupUser = new Infragistics.Win.Misc.UltraButton();
            this.pictureGroups = new System.Windows.Forms.PictureBox();
            this.ultraLvGroupUsers = new Infragistics.Win.UltraWinListView.UltraListView();
            this.contextMnuGroupUsers = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuAddUsers = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuRemoveUsers = new System.Windows.Forms.ToolStripMenuItem();
            this.ultraLabel4 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraTxtGroupName = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraTxtGroupDescription = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraLabel5 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel3 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLblGroupName = new Infragistics.Win.Misc.UltraLabel();
            this.ultraBtnNewGroup = new Infragistics.Win.Misc.UltraButton();
            this.ultraLabel2 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLvGroupList = new Infragistics.Win.UltraWinListView.UltraListView();
            this.contextMnuGroups = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuNewGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDeleteGroups = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuAddUsersToGroups = new System.Windows.Forms.ToolStripMenuItem();
            this.ultraTabControlMain = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this.ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.ultraDataSource = new Infragistics.Win.UltraWinDataSource.UltraDataSource(this.components);
            this.ultraButtonClose = new Infragistics.Win.Misc.UltraButton();
            this.ultraProgressBar1 = new Infragistics.Win.UltraWinProgressBar.UltraProgressBar();
            this.ultraTabPageUserInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkAdmin)).BeginInit();
            this.gbxLinkedContact.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureContact)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.texboxFullName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textboxDescription)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkboxActive)).BeginInit();
            this.groupBoxLogIn.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureUser)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textboxUserName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textboxEmail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textboxPassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textboxConfirmPassword)).BeginInit();
            this.ultraTabPageControl3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraLvUserGroups)).BeginInit();
            this.contextMnuUserGroups.SuspendLayout();
            this.ultraTabPageFormSecurity.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox3)).BeginInit();
            this.ultraGroupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox2)).BeginInit();
            this.ultraGroupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraCboOwner)).BeginInit();
            this.ultraTabPageControl2.SuspendLayout();
            this.groupBoxPermissions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkEditSecurity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkDBStats)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkServerMonitor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkCustomizeRights)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkPrintingRights)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAuditLog)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkActivityReportRights)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkManageUserRights)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkMailMergeRights)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkExportRights)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkImportRights)).BeginInit();
            this.ultraTabPageControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkShowInactive)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTabControl)).BeginInit();
            this.ultraTabControl.SuspendLayout();
            this.contextMnuUsers.SuspendLayout();
            this.ultraTabPageControl4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).BeginInit();
            this.ultraGroupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureGroups)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraLvGroupUsers)).BeginInit();
            this.contextMnuGroupUsers.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTxtGroupName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTxtGroupDescription)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraLvGroupList)).BeginInit();
            this.contextMnuGroups.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTabControlMain)).BeginInit();
            this.ultraTabControlMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSource)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraTabPageUserInfo
            // 
            this.ultraTabPageUserInfo.Controls.Add(this.ultraChkAdmin);
            this.ultraTabPageUserInfo.Controls.Add(this.gbxLinkedContact);
            this.ultraTabPageUserInfo.Controls.Add(this.checkboxActive);
            this.ultraTabPageUserInfo.Controls.Add(this.groupBoxLogIn);
            this.ultraTabPageUserInfo.Location = new System.Drawing.Point(1, 23);
            this.ultraTabPageUserInfo.Name = "ultraTabPageUserInfo";
            this.ultraTabPageUserInfo.Size = new System.Drawing.Size(563, 341);
            // 
            // ultraChkAdmin
            // 
            this.ultraChkAdmin.BackColor = System.Drawing.Color.Transparent;
            this.ultraChkAdmin.BackColorInternal = System.Drawing.Color.Transparent;
            this.ultraChkAdmin.Enabled = false;
            this.ultraChkAdmin.Location = new System.Drawing.Point(85, 25);
            this.ultraChkAdmin.Name = "ultraChkAdmin";
            this.ultraChkAdmin.Size = new System.Drawing.Size(120, 20);
            this.ultraChkAdmin.TabIndex = 8;
            this.ultraChkAdmin.Text = "Administrator";
            this.ultraChkAdmin.CheckedChanged += new System.EventHandler(this.OnAdminCheckChanged);
            // 
            // gbxLinkedContact
            // 
            this.gbxLinkedContact.BackColor = System.Drawing.Color.Transparent;
            this.gbxLinkedContact.Controls.Add(this.buttonBrowse);
            this.gbxLinkedContact.Controls.Add(this.pictureContact);
            this.gbxLinkedContact.Controls.Add(this.labelFullName);
            this.gbxLinkedContact.Controls.Add(this.texboxFullName);
            this.gbxLinkedContact.Controls.Add(this.textboxDescription);
            this.gbxLinkedContact.Controls.Add(this.labelDescription);
            this.gbxLinkedContact.Location = new System.Drawing.Point(19, 227);
            this.gbxLinkedContact.Name = "gbxLinkedContact";
            this.gbxLinkedContact.Size = new System.Drawing.Size(527, 92);
            this.gbxLinkedContact.TabIndex = 12;
            this.gbxLinkedContact.TabStop = false;
            this.gbxLinkedContact.Text = "Linked User ";
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(172, 29);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(24, 23);
            this.buttonBrowse.TabIndex = 9;
            this.buttonBrowse.TabStop = false;
            this.buttonBrowse.Text = "...";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.OnLinkToContact);
            // 
            // pictureContact
            // 
            this.pictureContact.Image = ((System.Drawing.Image)(resources.GetObject("pictureContact.Image")));
            this.pictureContact.Location = new System.Drawing.Point(22, 30);
            this.pictureContact.Name = "pictureContact";
            this.pictureContact.Size = new System.Drawing.Size(32, 32);
            this.pictureContact.TabIndex = 9;
            this.pictureContact.TabStop = false;
            // 
            // labelFullName
            // 
            appearance1.BackColor = System.Drawing.Color.Transparent;
            appearance1.TextVAlignAsString = "Middle";
            this.labelFullName.Appearance = appearance1;
            this.labelFullName.Location = new System.Drawing.Point(73, 30);
            this.labelFullName.Name = "labelFullName";
            this.labelFullName.Size = new System.Drawing.Size(110, 23);
            this.labelFullName.TabIndex = 9;
            this.labelFullName.Text = "Contact full name:";
            // 
            // texboxFullName
            // 
            this.texboxFullName.Location = new System.Drawing.Point(219, 31);
            this.texboxFullName.Name = "texboxFullName";
            this.texboxFullName.Size = new System.Drawing.Size(218, 21);
            this.texboxFullName.TabIndex = 10;
            this.texboxFullName.Leave += new System.EventHandler(this.OnFullNameLeave);
            // 
            // textboxDescription
            // 
            this.textboxDescription.Location = new System.Drawing.Point(219, 58);
            this.textboxDescription.Name = "textboxDescription";
            this.textboxDescription.Size = new System.Drawing.Size(218, 21);
            this.textboxDescription.TabIndex = 11;
            this.textboxDescription.Leave += new System.EventHandler(this.OnDescLeave);
            // 
            // labelDescription
            // 
            appearance2.BackColor = System.Drawing.Color.Transparent;
            appearance2.TextVAlignAsString = "Middle";
            this.labelDescription.Appearance = appearance2;
            this.labelDescription.Location = new System.Drawing.Point(73, 56);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(110, 23);
            this.labelDescription.TabIndex = 11;
            this.labelDescription.Text = "Description:";
            // 
            // checkboxActive
            // 
            this.checkboxActive.BackColor = System.Drawing.Color.Transparent;
            this.checkboxActive.BackColorInternal = System.Drawing.Color.Transparent;
            this.checkboxActive.Location = new System.Drawing.Point(19, 25);
            this.checkboxActive.Name = "checkboxActive";
            this.checkboxActive.Size = new System.Drawing.Size(57, 20);
            this.checkboxActive.TabIndex = 7;
            this.checkboxActive.Text = "Active";
            this.checkboxActive.CheckedChanged += new System.EventHandler(this.OnActiveCheckChanged);
            // 
            // groupBoxLogIn
            // 
            this.groupBoxLogIn.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxLogIn.Controls.Add(this.pictureUser);
            this.groupBoxLogIn.Controls.Add(this.buttonChangePassword);
            this.groupBoxLogIn.Controls.Add(this.textboxUserName);
            this.groupBoxLogIn.Controls.Add(this.textboxEmail);
            this.groupBoxLogIn.Controls.Add(this.textboxPassword);
            this.groupBoxLogIn.Controls.Add(this.labelConfirmPassword);
            this.groupBoxLogIn.Controls.Add(this.textboxConfirmPassword);
            this.groupBoxLogIn.Controls.Add(this.labelPassword);
            this.groupBoxLogIn.Controls.Add(this.labelUserName);
            this.groupBoxLogIn.Controls.Add(this.labelEmail);
            this.groupBoxLogIn.Location = new System.Drawing.Point(19, 56);
            this.groupBoxLogIn.Name = "groupBoxLogIn";
            this.groupBoxLogIn.Size = new System.Drawing.Size(527, 188);
            this.groupBoxLogIn.TabIndex = 9;
            this.groupBoxLogIn.TabStop = false;
            this.groupBoxLogIn.Text = " Login ";
            // 
            // pictureUser
            // 
            this.pictureUser.Image = ((System.Drawing.Image)(resources.GetObject("pictureUser.Image")));
            this.pictureUser.Location = new System.Drawing.Point(22, 27);
            this.pictureUser.Name = "pictureUser";
            this.pictureUser.Size = new System.Drawing.Size(32, 32);
            this.pictureUser.TabIndex = 10;
            this.pictureUser.TabStop = false;
            // 
            // buttonChangePassword
            // 
            this.buttonChangePassword.Location = new System.Drawing.Point(280, 137);
            this.buttonChangePassword.Name = "buttonChangePassword";
            this.buttonChangePassword.Size = new System.Drawing.Size(115, 23);
            this.buttonChangePassword.TabIndex = 18;
            this.buttonChangePassword.Text = "&Change Password";
            this.buttonChangePassword.Click += new System.EventHandler(this.OnChangePassword);
            // 
            // textboxUserName
            // 
            this.textboxUserName.Location = new System.Drawing.Point(219, 28);
            this.textboxUserName.Name = "textboxUserName";
            this.textboxUserName.Size = new System.Drawing.Size(176, 21);
            this.textboxUserName.TabIndex = 11;
            this.textboxUserName.Leave += new System.EventHandler(this.OnUserNameLeave);
            // 
            // textboxEmail
            // 
            this.textboxEmail.Location = new System.Drawing.Point(219, 54);
            this.textboxEmail.Name = "textboxEmail";
            this.textboxEmail.Size = new System.Drawing.Size(176, 21);
            this.textboxEmail.TabIndex = 13;
            this.textboxEmail.Leave += new System.EventHandler(this.OnEmailLeave);
            // 
            // textboxPassword
            // 
            this.textboxPassword.Location = new System.Drawing.Point(219, 81);
            this.textboxPassword.Name = "textboxPassword";
            this.textboxPassword.PasswordChar = '*';
            this.textboxPassword.Size = new System.Drawing.Size(176, 21);
            this.textboxPassword.TabIndex = 15;
            // 
            // labelConfirmPassword
            // 
            appearance3.BackColor = System.Drawing.Color.Transparent;
            appearance3.TextVAlignAsString = "Middle";
            this.labelConfirmPassword.Appearance = appearance3;
            this.labelConfirmPassword.Location = new System.Drawing.Point(79, 106);
            this.labelConfirmPassword.Name = "labelConfirmPassword";
            this.labelConfirmPassword.Size = new System.Drawing.Size(110, 23);
            this.labelConfirmPassword.TabIndex = 16;
            this.labelConfirmPassword.Text = "Confirm password:";
            // 
            // textboxConfirmPassword
            // 
            this.textboxConfirmPassword.Location = new System.Drawing.Point(219, 108);
            this.textboxConfirmPassword.Name = "textboxConfirmPassword";
            this.textboxConfirmPassword.PasswordChar = '*';
            this.textboxConfirmPassword.Size = new System.Drawing.Size(176, 21);
            this.textboxConfirmPassword.TabIndex = 17;
            // 
            // labelPassword
            // 
            appearance4.BackColor = System.Drawing.Color.Transparent;
            appearance4.TextVAlignAsString = "Middle";
            this.labelPassword.Appearance = appearance4;
            this.labelPassword.Location = new System.Drawing.Point(79, 79);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new System.Drawing.Size(110, 23);
            this.labelPassword.TabIndex = 14;
            this.labelPassword.Text = "Password:";
            // 
            // labelUserName
            // 
            appearance5.BackColor = System.Drawing.Color.Transparent;
            appearance5.TextVAlignAsString = "Middle";
            this.labelUserName.Appearance = appearance5;
            this.labelUserName.Location = new System.Drawing.Point(79, 25);
            this.labelUserName.Name = "labelUserName";
            this.labelUserName.Size = new System.Drawing.Size(110, 23);
            this.labelUserName.TabIndex = 10;
            this.labelUserName.Text = "User name:";
            // 
            // labelEmail
            // 
            appearance6.BackColor = System.Drawing.Color.Transparent;
            appearance6.TextVAlignAsString = "Middle";
            this.labelEmail.Appearance = appearance6;
            this.labelEmail.Location = new System.Drawing.Point(79, 52);
            this.labelEmail.Name = "labelEmail";
            this.labelEmail.Size = new System.Drawing.Size(110, 23);
            this.labelEmail.TabIndex = 12;
            this.labelEmail.Text = "Email:";
            // 
            // ultraTabPageControl3
            // 
            this.ultraTabPageControl3.Controls.Add(this.ultraBtnRemoveUserGroup);
            this.ultraTabPageControl3.Controls.Add(this.ultraBtnAddUserGroup);
            this.ultraTabPageControl3.Controls.Add(this.ultraLabel1);
            this.ultraTabPageControl3.Controls.Add(this.ultraLvUserGroups);
            this.ultraTabPageControl3.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabPageControl3.Name = "ultraTabPageControl3";
            this.ultraTabPageControl3.Size = new System.Drawing.Size(563, 341);
            // 
            // ultraBtnRemoveUserGroup
            // 
            this.ultraBtnRemoveUserGroup.Enabled = false;
            this.ultraBtnRemoveUserGroup.Location = new System.Drawing.Point(93, 315);
            this.ultraBtnRemoveUserGroup.Name = "ultraBtnRemoveUserGroup";
            this.ultraBtnRemoveUserGroup.Size = new System.Drawing.Size(75, 23);
            this.ultraBtnRemoveUserGroup.TabIndex = 2;
            this.ultraBtnRemoveUserGroup.Text = "&Remove";
            this.ultraBtnRemoveUserGroup.Click += new System.EventHandler(this.ultraBtnRemoveUserGroup_Click);
            // 
            // ultraBtnAddUserGroup
            // 
            this.ultraBtnAddUserGroup.Location = new System.Drawing.Point(12, 315);
            this.ultraBtnAddUserGroup.Name = "ultraBtnAddUserGroup";
            this.ultraBtnAddUserGroup.Size = new System.Drawing.Size(75, 23);
            this.ultraBtnAddUserGroup.TabIndex = 2;
            this.ultraBtnAddUserGroup.Text = "A&dd...";
            this.ultraBtnAddUserGroup.Click += new System.EventHandler(this.ultraBtnAddUserGroup_Click);
            // 
            // ultraLabel1
            // 
            appearance7.TextVAlignAsString = "Middle";
            this.ultraLabel1.Appearance = appearance7;
            this.ultraLabel1.Location = new System.Drawing.Point(12, 12);
            this.ultraLabel1.Name = "ultraLabel1";
            this.ultraLabel1.Size = new System.Drawing.Size(100, 23);
            this.ultraLabel1.TabIndex = 1;
            this.ultraLabel1.Text = "&Member of:";
            // 
            // ultraLvUserGroups
            // 
            appearance8.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            this.ultraLvUserGroups.ContextMenuStrip = this.contextMnuUserGroups;
            this.ultraLvUserGroups.ItemSettings.DefaultImage = global::MesaAdmin.Properties.Resources.group_16;
            this.ultraLvUserGroups.ItemSettings.HideSelection = false;
            this.ultraLvUserGroups.Location = new System.Drawing.Point(12, 41);
            this.ultraLvUserGroups.MainColumn.HeaderAppearance = appearance8;
            this.ultraLvUserGroups.Name = "ultraLvUserGroups";
            this.ultraLvUserGroups.Size = new System.Drawing.Size(538, 268);
            this.ultraLvUserGroups.TabIndex = 0;
            this.ultraLvUserGroups.Text = "ultraListView1";
            this.ultraLvUserGroups.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.List;
            this.ultraLvUserGroups.ViewSettingsList.MultiColumn = false;
            this.ultraLvUserGroups.ItemSelectionChanged += new Infragistics.Win.UltraWinListView.ItemSelectionChangedEventHandler(this.ultraLvUserGroups_ItemSelectionChanged);
            this.ultraLvUserGroups.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ultraLvUserGroups_KeyUp);
            // 
            // contextMnuUserGroups
            // 
            this.contextMnuUserGroups.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuAddNewGroup,
            this.mnuAddExistingGroups,
            this.toolStripSeparator1,
            this.mnuRemoveGroup});
            this.contextMnuUserGroups.Name = "contextMnuGroups";
            this.contextMnuUserGroups.Size = new System.Drawing.Size(190, 76);
            this.contextMnuUserGroups.Opening += new System.ComponentModel.CancelEventHandler(this.contextMnuUserGroups_Opening);
            // 
            // mnuAddNewGroup
            // 
            this.mnuAddNewGroup.Name = "mnuAddNewGroup";
            this.mnuAddNewGroup.Size = new System.Drawing.Size(189, 22);
            this.mnuAddNewGroup.Text = "Add New Group";
            this.mnuAddNewGroup.Click += new System.EventHandler(this.mnuAddNewGroup_Click);
            // 
            // mnuAddExistingGroups
            // 
            this.mnuAddExistingGroups.Name = "mnuAddExistingGroups";
            this.mnuAddExistingGroups.Size = new System.Drawing.Size(189, 22);
            this.mnuAddExistingGroups.Text = "Add Existing Groups...";
            this.mnuAddExistingGroups.Click += new System.EventHandler(this.mnuAddExistingGroups_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(186, 6);
            // 
            // mnuRemoveGroup
            // 
            this.mnuRemoveGroup.Name = "mnuRemoveGroup";
            this.mnuRemoveGroup.Size = new System.Drawing.Size(189, 22);
            this.mnuRemoveGroup.Text = "Remove Group";
            this.mnuRemoveGroup.Click += new System.EventHandler(this.mnuRemoveGroup_Click);
            // 
            // ultraTabPageFormSecurity
            // 
            this.ultraTabPageFormSecurity.Controls.Add(this.ultraGroupBox3);
            this.ultraTabPageFormSecurity.Controls.Add(this.ultraGroupBox2);
            this.ultraTabPageFormSecurity.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabPageFormSecurity.Name = "ultraTabPageFormSecurity";
            this.ultraTabPageFormSecurity.Size = new System.Drawing.Size(563, 341);
            // 
            // ultraGroupBox3
            // 
            this.ultraGroupBox3.Controls.Add(this.ultraLabel7);
            this.ultraGroupBox3.Controls.Add(this.ultraBtnAdvancedSecurity);
            this.ultraGroupBox3.Location = new System.Drawing.Point(13, 238);
            this.ultraGroupBox3.Name = "ultraGroupBox3";
            this.ultraGroupBox3.Size = new System.Drawing.Size(537, 59);
            this.ultraGroupBox3.TabIndex = 23;
            this.ultraGroupBox3.Text = "Advanced Security";
            // 
            // ultraLabel7
            // 
            this.ultraLabel7.Location = new System.Drawing.Point(6, 28);
            this.ultraLabel7.Name = "ultraLabel7";
            this.ultraLabel7.Size = new System.Drawing.Size(242, 18);
            this.ultraLabel7.TabIndex = 22;
            this.ultraLabel7.Text = "Customize security settings for each item type";
            // 
            // ultraBtnAdvancedSecurity
            // 
            this.ultraBtnAdvancedSecurity.Location = new System.Drawing.Point(254, 23);
            this.ultraBtnAdvancedSecurity.Name = "ultraBtnAdvancedSecurity";
            this.ultraBtnAdvancedSecurity.Size = new System.Drawing.Size(85, 23);
            this.ultraBtnAdvancedSecurity.TabIndex = 21;
            this.ultraBtnAdvancedSecurity.Text = "Advanced...";
            this.ultraBtnAdvancedSecurity.Click += new System.EventHandler(this.ultraBtnAdvancedSecurity_Click);
            // 
            // ultraGroupBox2
            // 
            this.ultraGroupBox2.Controls.Add(this.ultraCboOwner);
            this.ultraGroupBox2.Controls.Add(this.ultraLabel6);
            this.ultraGroupBox2.Controls.Add(this.optCustom);
            this.ultraGroupBox2.Controls.Add(this.optPrivate);
            this.ultraGroupBox2.Controls.Add(this.optReadOnly);
            this.ultraGroupBox2.Controls.Add(this.optPublic);
            this.ultraGroupBox2.Controls.Add(this.ultraBtnSetAccessList);
            this.ultraGroupBox2.Location = new System.Drawing.Point(13, 13);
            this.ultraGroupBox2.Name = "ultraGroupBox2";
            this.ultraGroupBox2.Size = new System.Drawing.Size(537, 219);
            this.ultraGroupBox2.TabIndex = 20;
            this.ultraGroupBox2.Text = "Default Security on All New Items";
            // 
            // ultraCboOwner
            // 
            this.ultraCboOwner.DropDownStyle = Infragistics.Win.DropDownStyle.DropDownList;
            this.ultraCboOwner.Location = new System.Drawing.Point(83, 176);
            this.ultraCboOwner.Name = "ultraCboOwner";
            this.ultraCboOwner.Size = new System.Drawing.Size(227, 21);
            this.ultraCboOwner.TabIndex = 3;
            this.ultraCboOwner.SelectionChanged += new System.EventHandler(this.ultraCboOwner_SelectionChanged);
            // 
            // ultraLabel6
            // 
            this.ultraLabel6.Location = new System.Drawing.Point(18, 179);
            this.ultraLabel6.Name = "ultraLabel6";
            this.ultraLabel6.Size = new System.Drawing.Size(59, 17);
            this.ultraLabel6.TabIndex = 2;
            this.ultraLabel6.Text = "Owned by:";
            // 
            // optCustom
            // 
            this.optCustom.Location = new System.Drawing.Point(16, 98);
            this.optCustom.Name = "optCustom";
            this.optCustom.Size = new System.Drawing.Size(73, 22);
            this.optCustom.TabIndex = 0;
            this.optCustom.TabStop = true;
            this.optCustom.Text = "Custom";
            this.optCustom.UseVisualStyleBackColor = true;
            this.optCustom.CheckedChanged += new System.EventHandler(this.optPublic_CheckedChanged);
            // 
            // optPrivate
            // 
            this.optPrivate.Location = new System.Drawing.Point(16, 75);
            this.optPrivate.Name = "optPrivate";
            this.optPrivate.Size = new System.Drawing.Size(85, 17);
            this.optPrivate.TabIndex = 0;
            this.optPrivate.TabStop = true;
            this.optPrivate.Text = "Private";
            this.optPrivate.UseVisualStyleBackColor = true;
            this.optPrivate.CheckedChanged += new System.EventHandler(this.optPublic_CheckedChanged);
            // 
            // optReadOnly
            // 
            this.optReadOnly.Location = new System.Drawing.Point(16, 52);
            this.optReadOnly.Name = "optReadOnly";
            this.optReadOnly.Size = new System.Drawing.Size(85, 17);
            this.optReadOnly.TabIndex = 0;
            this.optReadOnly.TabStop = true;
            this.optReadOnly.Text = "Read-only";
            this.optReadOnly.UseVisualStyleBackColor = true;
            this.optReadOnly.CheckedChanged += new System.EventHandler(this.optPublic_CheckedChanged);
            // 
            // optPublic
            // 
            this.optPublic.Location = new System.Drawing.Point(16, 29);
            this.optPublic.Name = "optPublic";
            this.optPublic.Size = new System.Drawing.Size(85, 17);
            this.optPublic.TabIndex = 0;
            this.optPublic.TabStop = true;
            this.optPublic.Text = "Public";
            this.optPublic.UseVisualStyleBackColor = true;
            this.optPublic.CheckedChanged += new System.EventHandler(this.optPublic_CheckedChanged);
            // 
            // ultraBtnSetAccessList
            // 
            appearance9.Image = global::MesaAdmin.Properties.Resources.Security16;
            this.ultraBtnSetAccessList.Appearance = appearance9;
            this.ultraBtnSetAccessList.Location = new System.Drawing.Point(16, 135);
            this.ultraBtnSetAccessList.Name = "ultraBtnSetAccessList";
            this.ultraBtnSetAccessList.Size = new System.Drawing.Size(124, 25);
            this.ultraBtnSetAccessList.TabIndex = 1;
            this.ultraBtnSetAccessList.Text = "Set Access List...";
            this.ultraBtnSetAccessList.Click += new System.EventHandler(this.ultraBtnSetAccessList_Click);
            // 
            // ultraTabPageControl2
            // 
            this.ultraTabPageControl2.Controls.Add(this.groupBoxPermissions);
            this.ultraTabPageControl2.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabPageControl2.Name = "ultraTabPageControl2";
            this.ultraTabPageControl2.Size = new System.Drawing.Size(563, 341);
            // 
            // groupBoxPermissions
            // 
            this.groupBoxPermissions.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxPermissions.Controls.Add(this.ultraChkEditSecurity);
            this.groupBoxPermissions.Controls.Add(this.ultraChkDBStats);
            this.groupBoxPermissions.Controls.Add(this.ultraChkServerMonitor);
            this.groupBoxPermissions.Controls.Add(this.ultraChkCustomizeRights);
            this.groupBoxPermissions.Controls.Add(this.ultraChkPrintingRights);
            this.groupBoxPermissions.Controls.Add(this.chkAuditLog);
            this.groupBoxPermissions.Controls.Add(this.ultraChkActivityReportRights);
            this.groupBoxPermissions.Controls.Add(this.ultraChkManageUserRights);
            this.groupBoxPermissions.Controls.Add(this.ultraChkMailMergeRights);
            this.groupBoxPermissions.Controls.Add(this.ultraChkExportRights);
            this.groupBoxPermissions.Controls.Add(this.ultraChkImportRights);
            this.groupBoxPermissions.Location = new System.Drawing.Point(20, 17);
            this.groupBoxPermissions.Name = "groupBoxPermissions";
            this.groupBoxPermissions.Size = new System.Drawing.Size(527, 168);
            this.groupBoxPermissions.TabIndex = 13;
            this.groupBoxPermissions.TabStop = false;
            this.groupBoxPermissions.Text = "Permissions";
            // 
            // ultraChkEditSecurity
            // 
            this.ultraChkEditSecurity.Location = new System.Drawing.Point(219, 178);
            this.ultraChkEditSecurity.Name = "ultraChkEditSecurity";
            this.ultraChkEditSecurity.Size = new System.Drawing.Size(196, 20);
            this.ultraChkEditSecurity.TabIndex = 10;
            this.ultraChkEditSecurity.Text = "Allowed to Set Security on Items";
            this.ultraChkEditSecurity.Visible = false;
            this.ultraChkEditSecurity.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // ultraChkDBStats
            // 
            this.ultraChkDBStats.Location = new System.Drawing.Point(219, 79);
            this.ultraChkDBStats.Name = "ultraChkDBStats";
            this.ultraChkDBStats.Size = new System.Drawing.Size(152, 20);
            this.ultraChkDBStats.TabIndex = 5;
            this.ultraChkDBStats.Text = "Database statistics";
            this.ultraChkDBStats.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // ultraChkServerMonitor
            // 
            this.ultraChkServerMonitor.Location = new System.Drawing.Point(219, 105);
            this.ultraChkServerMonitor.Name = "ultraChkServerMonitor";
            this.ultraChkServerMonitor.Size = new System.Drawing.Size(152, 20);
            this.ultraChkServerMonitor.TabIndex = 7;
            this.ultraChkServerMonitor.Text = "Server monitor";
            this.ultraChkServerMonitor.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // ultraChkCustomizeRights
            // 
            this.ultraChkCustomizeRights.Location = new System.Drawing.Point(219, 27);
            this.ultraChkCustomizeRights.Name = "ultraChkCustomizeRights";
            this.ultraChkCustomizeRights.Size = new System.Drawing.Size(152, 20);
            this.ultraChkCustomizeRights.TabIndex = 1;
            this.ultraChkCustomizeRights.Text = "Customize Torlaro";
            this.ultraChkCustomizeRights.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // ultraChkPrintingRights
            // 
            this.ultraChkPrintingRights.Location = new System.Drawing.Point(17, 131);
            this.ultraChkPrintingRights.Name = "ultraChkPrintingRights";
            this.ultraChkPrintingRights.Size = new System.Drawing.Size(152, 20);
            this.ultraChkPrintingRights.TabIndex = 8;
            this.ultraChkPrintingRights.Text = "Printing & reporting";
            this.ultraChkPrintingRights.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // chkAuditLog
            // 
            this.chkAuditLog.Location = new System.Drawing.Point(219, 131);
            this.chkAuditLog.Name = "chkAuditLog";
            this.chkAuditLog.Size = new System.Drawing.Size(152, 20);
            this.chkAuditLog.TabIndex = 9;
            this.chkAuditLog.Text = "View full change log";
            this.chkAuditLog.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // ultraChkActivityReportRights
            // 
            this.ultraChkActivityReportRights.Location = new System.Drawing.Point(17, 105);
            this.ultraChkActivityReportRights.Name = "ultraChkActivityReportRights";
            this.ultraChkActivityReportRights.Size = new System.Drawing.Size(152, 20);
            this.ultraChkActivityReportRights.TabIndex = 6;
            this.ultraChkActivityReportRights.Text = "View user activity";
            this.ultraChkActivityReportRights.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // ultraChkManageUserRights
            // 
            this.ultraChkManageUserRights.Location = new System.Drawing.Point(219, 53);
            this.ultraChkManageUserRights.Name = "ultraChkManageUserRights";
            this.ultraChkManageUserRights.Size = new System.Drawing.Size(152, 20);
            this.ultraChkManageUserRights.TabIndex = 3;
            this.ultraChkManageUserRights.Text = "Manage users";
            this.ultraChkManageUserRights.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // ultraChkMailMergeRights
            // 
            this.ultraChkMailMergeRights.Location = new System.Drawing.Point(17, 79);
            this.ultraChkMailMergeRights.Name = "ultraChkMailMergeRights";
            this.ultraChkMailMergeRights.Size = new System.Drawing.Size(152, 20);
            this.ultraChkMailMergeRights.TabIndex = 4;
            this.ultraChkMailMergeRights.Text = "Perform mail merge";
            this.ultraChkMailMergeRights.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // ultraChkExportRights
            // 
            this.ultraChkExportRights.Location = new System.Drawing.Point(17, 53);
            this.ultraChkExportRights.Name = "ultraChkExportRights";
            this.ultraChkExportRights.Size = new System.Drawing.Size(152, 20);
            this.ultraChkExportRights.TabIndex = 2;
            this.ultraChkExportRights.Text = "Export data";
            this.ultraChkExportRights.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // ultraChkImportRights
            // 
            this.ultraChkImportRights.Location = new System.Drawing.Point(17, 27);
            this.ultraChkImportRights.Name = "ultraChkImportRights";
            this.ultraChkImportRights.Size = new System.Drawing.Size(152, 20);
            this.ultraChkImportRights.TabIndex = 0;
            this.ultraChkImportRights.Text = "Import data";
            this.ultraChkImportRights.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // ultraTabPageControl1
            // 
            this.ultraTabPageControl1.Controls.Add(this.ultraChkShowInactive);
            this.ultraTabPageControl1.Controls.Add(this.ultraLabelSelectUser);
            this.ultraTabPageControl1.Controls.Add(this.ultraTabControl);
            this.ultraTabPageControl1.Controls.Add(this.listViewUsers);
            this.ultraTabPageControl1.Controls.Add(this.btnActivate);
            this.ultraTabPageControl1.Controls.Add(this.ultraButtonNewUser);
            this.ultraTabPageControl1.Controls.Add(this.ultraLblUserCount);
            this.ultraTabPageControl1.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabPageControl1.Name = "ultraTabPageControl1";
            this.ultraTabPageControl1.Size = new System.Drawing.Size(587, 621);
            // 
            // ultraChkShowInactive
            // 
            this.ultraChkShowInactive.BackColor = System.Drawing.Color.Transparent;
            this.ultraChkShowInactive.BackColorInternal = System.Drawing.Color.Transparent;
            this.ultraChkShowInactive.Checked = true;
            this.ultraChkShowInactive.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ultraChkShowInactive.Location = new System.Drawing.Point(450, 188);
            this.ultraChkShowInactive.Name = "ultraChkShowInactive";
            this.ultraChkShowInactive.Size = new System.Drawing.Size(128, 20);
            this.ultraChkShowInactive.TabIndex = 33;
            this.ultraChkShowInactive.Text = "Show inactive users";
            this.ultraChkShowInactive.CheckedChanged += new System.EventHandler(this.ultraChkShowInactive_CheckedChanged);
            // 
            // ultraLabelSelectUser
            // 
            appearance10.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            this.ultraLabelSelectUser.Appearance = appearance10;
            this.ultraLabelSelectUser.Location = new System.Drawing.Point(11, 16);
            this.ultraLabelSelectUser.Name = "ultraLabelSelectUser";
            this.ultraLabelSelectUser.Size = new System.Drawing.Size(100, 14);
            this.ultraLabelSelectUser.TabIndex = 24;
            this.ultraLabelSelectUser.Text = "Select a user:";
            // 
            // ultraTabControl
            // 
            appearance11.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            this.ultraTabControl.Appearance = appearance11;
            this.ultraTabControl.Controls.Add(this.ultraTabPageUserInfo);
            this.ultraTabControl.Controls.Add(this.ultraTabSharedControlsPage);
            this.ultraTabControl.Controls.Add(this.ultraTabPageFormSecurity);
            this.ultraTabControl.Controls.Add(this.ultraTabPageControl2);
            this.ultraTabControl.Controls.Add(this.ultraTabPageControl3);
            this.ultraTabControl.Location = new System.Drawing.Point(11, 242);
            this.ultraTabControl.Name = "ultraTabControl";
            this.ultraTabControl.SharedControlsPage = this.ultraTabSharedControlsPage;
            this.ultraTabControl.Size = new System.Drawing.Size(567, 367);
            this.ultraTabControl.TabIndex = 30;
            ultraTab1.Key = "UserInformation";
            ultraTab1.TabPage = this.ultraTabPageUserInfo;
            ultraTab1.Text = "User Information";
            ultraTab2.Key = "Groups";
            ultraTab2.TabPage = this.ultraTabPageControl3;
            ultraTab2.Text = "Member Of";
            ultraTab3.Key = "FormSecurity";
            ultraTab3.TabPage = this.ultraTabPageFormSecurity;
            ultraTab3.Text = "Security Settings";
            ultraTab4.Key = "AdditionalPermissions";
            ultraTab4.TabPage = this.ultraTabPageControl2;
            ultraTab4.Text = "Additional Permissions";
            this.ultraTabControl.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab1,
            ultraTab2,
            ultraTab3,
            ultraTab4});
            this.ultraTabControl.SelectedTabChanged += new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(this.OnSelectedTabChanged);
            // 
            // ultraTabSharedControlsPage
            // 
            this.ultraTabSharedControlsPage.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabSharedControlsPage.Name = "ultraTabSharedControlsPage";
            this.ultraTabSharedControlsPage.Size = new System.Drawing.Size(563, 341);
            // 
            // listViewUsers
            // 
            this.listViewUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colHdrFullName,
            this.colhdrUserName,
            this.colHdrType});
            this.listViewUsers.ContextMenuStrip = this.contextMnuUsers;
            this.listViewUsers.Location = new System.Drawing.Point(11, 37);
            this.listViewUsers.Name = "listViewUsers";
            this.listViewUsers.Size = new System.Drawing.Size(567, 143);
            this.listViewUsers.TabIndex = 25;
            this.listViewUsers.UseCompatibleStateImageBehavior = false;
            this.listViewUsers.View = System.Windows.Forms.View.Details;
            this.listViewUsers.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.OnColumnClick);
            this.listViewUsers.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            // 
            // colHdrFullName
            // 
            this.colHdrFullName.Text = "Contact Full Name";
            this.colHdrFullName.Width = 218;
            // 
            // colhdrUserName
            // 
            this.colhdrUserName.Text = "User Name";
            this.colhdrUserName.Width = 176;
            // 
            // colHdrType
            // 
            this.colHdrType.Text = "Type";
            this.colHdrType.Width = 215;
            // 
            // contextMnuUsers
            // 
            this.contextMnuUsers.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuNewUser,
            this.mnuNewUserFromContact,
            this.toolStripSeparator5,
            this.mnuAddNewGroupToUsers,
            this.mnuAddExistingGroupsToUsers,
            this.toolStripSeparator2,
            this.mnuInactiveUsers,
            this.toolStripSeparator3,
            this.mnuGoToContacts});
            this.contextMnuUsers.Name = "contextMnuGroups";
            this.contextMnuUsers.Size = new System.Drawing.Size(235, 154);
            this.contextMnuUsers.Opening += new System.ComponentModel.CancelEventHandler(this.contextMnuUsers_Opening);
            // 
            // mnuNewUser
            // 
            this.mnuNewUser.Name = "mnuNewUser";
            this.mnuNewUser.Size = new System.Drawing.Size(234, 22);
            this.mnuNewUser.Text = "New User";
            this.mnuNewUser.Click += new System.EventHandler(this.mnuNewUser_Click);
            // 
            // mnuNewUserFromContact
            // 
            this.mnuNewUserFromContact.Name = "mnuNewUserFromContact";
            this.mnuNewUserFromContact.Size = new System.Drawing.Size(234, 22);
            this.mnuNewUserFromContact.Text = "New User From Contact...";
            this.mnuNewUserFromContact.Click += new System.EventHandler(this.mnuNewUserFromContact_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(231, 6);
            // 
            // mnuAddNewGroupToUsers
            // 
            this.mnuAddNewGroupToUsers.Name = "mnuAddNewGroupToUsers";
            this.mnuAddNewGroupToUsers.Size = new System.Drawing.Size(234, 22);
            this.mnuAddNewGroupToUsers.Text = "Add New Group to Users";
            this.mnuAddNewGroupToUsers.Click += new System.EventHandler(this.mnuAddNewGroupToUsers_Click);
            // 
            // mnuAddExistingGroupsToUsers
            // 
            this.mnuAddExistingGroupsToUsers.Name = "mnuAddExistingGroupsToUsers";
            this.mnuAddExistingGroupsToUsers.Size = new System.Drawing.Size(234, 22);
            this.mnuAddExistingGroupsToUsers.Text = "Add Existing Groups to Users...";
            this.mnuAddExistingGroupsToUsers.Click += new System.EventHandler(this.mnuAddExistingGroupsToUsers_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(231, 6);
            // 
            // mnuInactiveUsers
            // 
            this.mnuInactiveUsers.Name = "mnuInactiveUsers";
            this.mnuInactiveUsers.Size = new System.Drawing.Size(234, 22);
            this.mnuInactiveUsers.Text = "Hide Inactive Users";
            this.mnuInactiveUsers.Click += new System.EventHandler(this.mnuInactiveUsers_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(231, 6);
            // 
            // mnuGoToContacts
            // 
            this.mnuGoToContacts.Name = "mnuGoToContacts";
            this.mnuGoToContacts.Size = new System.Drawing.Size(234, 22);
            this.mnuGoToContacts.Text = "Go to Contacts...";
            this.mnuGoToContacts.Click += new System.EventHandler(this.mnuGoToContacts_Click);
            // 
            // btnActivate
            // 
            this.btnActivate.Location = new System.Drawing.Point(96, 186);
            this.btnActivate.Name = "btnActivate";
            this.btnActivate.Size = new System.Drawing.Size(79, 23);
            this.btnActivate.TabIndex = 26;
            this.btnActivate.Text = "Reactivate";
            this.btnActivate.Click += new System.EventHandler(this.btnActivate_Click);
            // 
            // ultraButtonNewUser
            // 
            this.ultraButtonNewUser.Location = new System.Drawing.Point(11, 186);
            this.ultraButtonNewUser.Name = "ultraButtonNewUser";
            this.ultraButtonNewUser.Size = new System.Drawing.Size(79, 23);
            this.ultraButtonNewUser.TabIndex = 26;
            this.ultraButtonNewUser.Text = "&New User";
            this.ultraButtonNewUser.Click += new System.EventHandler(this.OnNewUser);
            // 
            // ultraLblUserCount
            // 
            this.ultraLblUserCount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance12.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance12.TextHAlignAsString = "Right";
            this.ultraLblUserCount.Appearance = appearance12;
            this.ultraLblUserCount.Location = new System.Drawing.Point(322, 17);
            this.ultraLblUserCount.Name = "ultraLblUserCount";
            this.ultraLblUserCount.Size = new System.Drawing.Size(256, 14);
            this.ultraLblUserCount.TabIndex = 23;
            // 
            // ultraTabPageControl4
            // 
            this.ultraTabPageControl4.Controls.Add(this.ultraBtnDeleteGroup);
            this.ultraTabPageControl4.Controls.Add(this.ultraGroupBox1);
            this.ultraTabPageControl4.Controls.Add(this.ultraBtnNewGroup);
            this.ultraTabPageControl4.Controls.Add(this.ultraLabel2);
            this.ultraTabPageControl4.Controls.Add(this.ultraLvGroupList);
            this.ultraTabPageControl4.Location = new System.Drawing.Point(1, 23);
            this.ultraTabPageControl4.Name = "ultraTabPageControl4";
            this.ultraTabPageControl4.Size = new System.Drawing.Size(587, 621);
            // 
            // ultraBtnDeleteGroup
            // 
            this.ultraBtnDeleteGroup.Location = new System.Drawing.Point(96, 186);
            this.ultraBtnDeleteGroup.Name = "ultraBtnDeleteGroup";
            this.ultraBtnDeleteGroup.Size = new System.Drawing.Size(79, 23);
            this.ultraBtnDeleteGroup.TabIndex = 30;
            this.ultraBtnDeleteGroup.Text = "&Delete";
            this.ultraBtnDeleteGroup.Click += new System.EventHandler(this.ultraBtnDeleteGroup_Click);
            // 
            // ultraGroupBox1
            // 
            appearance13.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            this.ultraGroupBox1.Appearance = appearance13;
            this.ultraGroupBox1.Controls.Add(this.ultraBtnRemoveGroupUser);
            this.ultraGroupBox1.Controls.Add(this.ultraBtnAddGroupUser);
            this.ultraGroupBox1.Controls.Add(this.pictureGroups);
            this.ultraGroupBox1.Controls.Add(this.ultraLvGroupUsers);
            this.ultraGroupBox1.Controls.Add(this.ultraLabel4);
            this.ultraGroupBox1.Controls.Add(this.ultraTxtGroupName);
            this.ultraGroupBox1.Controls.Add(this.ultraTxtGroupDescription);
            this.ultraGroupBox1.Controls.Add(this.ultraLabel5);
            this.ultraGroupBox1.Controls.Add(this.ultraLabel3);
            this.ultraGroupBox1.Controls.Add(this.ultraLblGroupName);
            this.ultraGroupBox1.Location = new System.Drawing.Point(11, 215);
            this.ultraGroupBox1.Name = "ultraGroupBox1";
            this.ultraGroupBox1.Size = new System.Drawing.Size(567, 392);
            this.ultraGroupBox1.TabIndex = 29;
            this.ultraGroupBox1.Text = "Group Information";
            // 
            // ultraBtnRemoveGroupUser
            // 
            this.ultraBtnRemoveGroupUser.Enabled = false;
            this.ultraBtnRemoveGroupUser.Location = new System.Drawing.Point(99, 354);
            this.ultraBtnRemoveGroupUser.Name = "ultraBtnRemoveGroupUser";
            this.ultraBtnRemoveGroupUser.Size = new System.Drawing.Size(75, 23);
            this.ultraBtnRemoveGroupUser.TabIndex = 30;
            this.ultraBtnRemoveGroupUser.Text = "&Remove";
            this.ultraBtnRemoveGroupUser.Click += new System.EventHandler(this.ultraBtnRemoveGroupUser_Click);
            // 
            // ultraBtnAddGroupUser
            // 
            this.ultraBtnAddGroupUser.Location = new System.Drawing.Point(18, 354);
            this.ultraBtnAddGroupUser.Name = "ultraBtnAddGroupUser";
            this.ultraBtnAddGroupUser.Size = new System.Drawing.Size(75, 23);
            this.ultraBtnAddGroupUser.TabIndex = 29;
            this.ultraBtnAddGroupUser.Text = "A&dd...";
            this.ultraBtnAddGroupUser.Click += new System.EventHandler(this.ultraBtnAddGroupUser_Click);
            // 
            // pictureGroups
            // 
            this.pictureGroups.BackColor = System.Drawing.Color.Transparent;
            this.pictureGroups.Image = global::MesaAdmin.Properties.Resources.group_32;
            this.pictureGroups.Location = new System.Drawing.Point(18, 19);
            this.pictureGroups.Name = "pictureGroups";
            this.pictureGroups.Size = new System.Drawing.Size(32, 32);
            this.pictureGroups.TabIndex = 28;
            this.pictureGroups.TabStop = false;
            // 
            // ultraLvGroupUsers
            // 
            appearance14.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            this.ultraLvGroupUsers.ContextMenuStrip = this.contextMnuGroupUsers;
            this.ultraLvGroupUsers.ItemSettings.DefaultImage = global::MesaAdmin.Properties.Resources.user_16;
            this.ultraLvGroupUsers.ItemSettings.HideSelection = false;
            this.ultraLvGroupUsers.Location = new System.Drawing.Point(18, 144);
            this.ultraLvGroupUsers.MainColumn.HeaderAppearance = appearance14;
            this.ultraLvGroupUsers.Name = "ultraLvGroupUsers";
            this.ultraLvGroupUsers.Size = new System.Drawing.Size(529, 204);
            this.ultraLvGroupUsers.TabIndex = 28;
            this.ultraLvGroupUsers.Text = "ultraListView1";
            this.ultraLvGroupUsers.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.List;
            this.ultraLvGroupUsers.ViewSettingsList.MultiColumn = false;
            this.ultraLvGroupUsers.ItemSelectionChanged += new Infragistics.Win.UltraWinListView.ItemSelectionChangedEventHandler(this.ultraLvGroupUsers_ItemSelectionChanged);
            this.ultraLvGroupUsers.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ultraLvGroupUsers_KeyUp);
            // 
            // contextMnuGroupUsers
            // 
            this.contextMnuGroupUsers.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuAddUsers,
            this.mnuRemoveUsers});
            this.contextMnuGroupUsers.Name = "contextMnuUsers";
            this.contextMnuGroupUsers.Size = new System.Drawing.Size(149, 48);
            this.contextMnuGroupUsers.Opening += new System.ComponentModel.CancelEventHandler(this.contextMnuGroupUsers_Opening);
            // 
            // mnuAddUsers
            // 
            this.mnuAddUsers.Name = "mnuAddUsers";
            this.mnuAddUsers.Size = new System.Drawing.Size(148, 22);
            this.mnuAddUsers.Text = "Add Users...";
            this.mnuAddUsers.Click += new System.EventHandler(this.mnuAddUsers_Click);
            // 
            // mnuRemoveUsers
            // 
            this.mnuRemoveUsers.Name = "mnuRemoveUsers";
            this.mnuRemoveUsers.Size = new System.Drawing.Size(148, 22);
            this.mnuRemoveUsers.Text = "Remove Users";
            this.mnuRemoveUsers.Click += new System.EventHandler(this.mnuRemoveUsers_Click);
            // 
            // ultraLabel4
            // 
            appearance15.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            this.ultraLabel4.Appearance = appearance15;
            this.ultraLabel4.Location = new System.Drawing.Point(18, 124);
            this.ultraLabel4.Name = "ultraLabel4";
            this.ultraLabel4.Size = new System.Drawing.Size(100, 14);
            this.ultraLabel4.TabIndex = 27;
            this.ultraLabel4.Text = "Members:";
            // 
            // ultraTxtGroupName
            // 
            this.ultraTxtGroupName.Location = new System.Drawing.Point(106, 59);
            this.ultraTxtGroupName.Name = "ultraTxtGroupName";
            this.ultraTxtGroupName.Size = new System.Drawing.Size(441, 21);
            this.ultraTxtGroupName.TabIndex = 13;
            this.ultraTxtGroupName.Leave += new System.EventHandler(this.ultraTxtGroupName_Leave);
            // 
            // ultraTxtGroupDescription
            // 
            this.ultraTxtGroupDescription.Location = new System.Drawing.Point(106, 88);
            this.ultraTxtGroupDescription.Name = "ultraTxtGroupDescription";
            this.ultraTxtGroupDescription.Size = new System.Drawing.Size(441, 21);
            this.ultraTxtGroupDescription.TabIndex = 13;
            this.ultraTxtGroupDescription.Leave += new System.EventHandler(this.ultraTxtGroupDescription_Leave);
            // 
            // ultraLabel5
            // 
            appearance16.BackColor = System.Drawing.Color.Transparent;
            appearance16.TextVAlignAsString = "Middle";
            this.ultraLabel5.Appearance = appearance16;
            this.ultraLabel5.Location = new System.Drawing.Point(18, 57);
            this.ultraLabel5.Name = "ultraLabel5";
            this.ultraLabel5.Size = new System.Drawing.Size(82, 23);
            this.ultraLabel5.TabIndex = 12;
            this.ultraLabel5.Text = "Group name:";
            // 
            // ultraLabel3
            // 
            appearance17.BackColor = System.Drawing.Color.Transparent;
            appearance17.TextVAlignAsString = "Middle";
            this.ultraLabel3.Appearance = appearance17;
            this.ultraLabel3.Location = new System.Drawing.Point(18, 86);
            this.ultraLabel3.Name = "ultraLabel3";
            this.ultraLabel3.Size = new System.Drawing.Size(82, 23);
            this.ultraLabel3.TabIndex = 12;
            this.ultraLabel3.Text = "Description:";
            // 
            // ultraLblGroupName
            // 
            appearance18.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance18.TextVAlignAsString = "Middle";
            this.ultraLblGroupName.Appearance = appearance18;
            this.ultraLblGroupName.Location = new System.Drawing.Point(56, 19);
            this.ultraLblGroupName.Name = "ultraLblGroupName";
            this.ultraLblGroupName.Size = new System.Drawing.Size(491, 32);
            this.ultraLblGroupName.TabIndex = 25;
            this.ultraLblGroupName.Visible = false;
            // 
            // ultraBtnNewGroup
            // 
            this.ultraBtnNewGroup.Location = new System.Drawing.Point(11, 186);
            this.ultraBtnNewGroup.Name = "ultraBtnNewGroup";
            this.ultraBtnNewGroup.Size = new System.Drawing.Size(79, 23);
            this.ultraBtnNewGroup.TabIndex = 27;
            this.ultraBtnNewGroup.Text = "&New Group";
            this.ultraBtnNewGroup.Click += new System.EventHandler(this.ultraBtnNewGroup_Click);
            // 
            // ultraLabel2
            // 
            appearance19.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            this.ultraLabel2.Appearance = appearance19;
            this.ultraLabel2.Location = new System.Drawing.Point(11, 16);
            this.ultraLabel2.Name = "ultraLabel2";
            this.ultraLabel2.Size = new System.Drawing.Size(100, 14);
            this.ultraLabel2.TabIndex = 25;
            this.ultraLabel2.Text = "Select a user:";
            // 
            // ultraLvGroupList
            // 
            this.ultraLvGroupList.ContextMenuStrip = this.contextMnuGroups;
            this.ultraLvGroupList.ItemSettings.DefaultImage = global::MesaAdmin.Properties.Resources.group_16;
            this.ultraLvGroupList.ItemSettings.HideSelection = false;
            this.ultraLvGroupList.Location = new System.Drawing.Point(11, 37);
            appearance20.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            this.ultraLvGroupList.MainColumn.HeaderAppearance = appearance20;
            this.ultraLvGroupList.MainColumn.Key = "Name";
            this.ultraLvGroupList.MainColumn.Text = "Name";
            this.ultraLvGroupList.Name = "ultraLvGroupList";
            this.ultraLvGroupList.Size = new System.Drawing.Size(567, 143);
            ultraListViewSubItemColumn1.Key = "Description";
            ultraListViewSubItemColumn1.Text = "Description";
            ultraListViewSubItemColumn1.Width = 340;
            this.ultraLvGroupList.SubItemColumns.AddRange(new Infragistics.Win.UltraWinListView.UltraListViewSubItemColumn[] {
            ultraListViewSubItemColumn1});
            this.ultraLvGroupList.TabIndex = 26;
            this.ultraLvGroupList.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.Details;
            this.ultraLvGroupList.ViewSettingsDetails.ColumnHeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            this.ultraLvGroupList.ViewSettingsDetails.FullRowSelect = true;
            this.ultraLvGroupList.ViewSettingsList.MultiColumn = false;
            this.ultraLvGroupList.ItemSelectionChanged += new Infragistics.Win.UltraWinListView.ItemSelectionChangedEventHandler(this.ultraLvGroupList_ItemSelectionChanged);
            // 
            // contextMnuGroups
            // 
            this.contextMnuGroups.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuNewGroup,
            this.mnuDeleteGroups,
            this.toolStripSeparator4,
            this.mnuAddUsersToGroups});
            this.contextMnuGroups.Name = "contextMnuGroups";
            this.contextMnuGroups.Size = new System.Drawing.Size(192, 76);
            this.contextMnuGroups.Opening += new System.ComponentModel.CancelEventHandler(this.contextMnuGroups_Opening);
            // 
            // mnuNewGroup
            // 
            this.mnuNewGroup.Name = "mnuNewGroup";
            this.mnuNewGroup.Size = new System.Drawing.Size(191, 22);
            this.mnuNewGroup.Text = "New Group";
            this.mnuNewGroup.Click += new System.EventHandler(this.mnuNewGroup_Click);
            // 
            // mnuDeleteGroups
            // 
            this.mnuDeleteGroups.Name = "mnuDeleteGroups";
            this.mnuDeleteGroups.Size = new System.Drawing.Size(191, 22);
            this.mnuDeleteGroups.Text = "Delete Groups";
            this.mnuDeleteGroups.Click += new System.EventHandler(this.mnuDeleteGroups_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(188, 6);
            // 
            // mnuAddUsersToGroups
            // 
            this.mnuAddUsersToGroups.Name = "mnuAddUsersToGroups";
            this.mnuAddUsersToGroups.Size = new System.Drawing.Size(191, 22);
            this.mnuAddUsersToGroups.Text = "Add Users to Groups...";
            this.mnuAddUsersToGroups.Click += new System.EventHandler(this.mnuAddUsersToGroups_Click);
            // 
            // ultraTabControlMain
            // 
            this.ultraTabControlMain.Controls.Add(this.ultraTabSharedControlsPage1);
            this.ultraTabControlMain.Controls.Add(this.ultraTabPageControl1);
            this.ultraTabControlMain.Controls.Add(this.ultraTabPageControl4);
            this.ultraTabControlMain.Location = new System.Drawing.Point(12, 12);
            this.ultraTabControlMain.Name = "ultraTabControlMain";
            this.ultraTabControlMain.SharedControlsPage = this.ultraTabSharedControlsPage1;
            this.ultraTabControlMain.Size = new System.Drawing.Size(591, 647);
            this.ultraTabControlMain.TabIndex = 0;
            ultraTab5.Key = "Users";
            ultraTab5.TabPage = this.ultraTabPageControl1;
            ultraTab5.Text = "Users";
            ultraTab6.Key = "Groups";
            ultraTab6.TabPage = this.ultraTabPageControl4;
            ultraTab6.Text = "Groups";
            this.ultraTabControlMain.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab5,
            ultraTab6});
            this.ultraTabControlMain.SelectedTabChanged += new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(this.ultraTabControlMain_SelectedTabChanged);
            // 
            // ultraTabSharedControlsPage1
            // 
            this.ultraTabSharedControlsPage1.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
            this.ultraTabSharedControlsPage1.Size = new System.Drawing.Size(587, 621);
            // 
            // ultraDataSource
            // 
            ultraDataColumn1.DataType = typeof(System.Guid);
            ultraDataColumn2.DataType = typeof(System.Guid);
            this.ultraDataSource.Band.Columns.AddRange(new object[] {
            ultraDataColumn1,
            ultraDataColumn2,
            ultraDataColumn3,
            ultraDataColumn4,
            ultraDataColumn5,
            ultraDataColumn6,
            ultraDataColumn7,
            ultraDataColumn8,
            ultraDataColumn9,
            ultraDataColumn10,
            ultraDataColumn11,
            ultraDataColumn12});
            // 
            // ultraButtonClose
            // 
            this.ultraButtonClose.Location = new System.Drawing.Point(521, 665);
            this.ultraButtonClose.Name = "ultraButtonClose";
            this.ultraButtonClose.Size = new System.Drawing.Size(79, 23);
            this.ultraButtonClose.TabIndex = 34;
            this.ultraButtonClose.Text = "Close";
            this.ultraButtonClose.Click += new System.EventHandler(this.ultraButtonClose_Click);
            // 
            // ultraProgressBar1
            // 
            this.ultraProgressBar1.Location = new System.Drawing.Point(0, 0);
            this.ultraProgressBar1.Name = "ultraProgressBar1";
            this.ultraProgressBar1.Size = new System.Drawing.Size(0, 0);
            this.ultraProgressBar1.TabIndex = 0;
            this.ultraProgressBar1.Text = "[Formatted]";
            // 
            // UsersForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(615, 698);
            this.Controls.Add(this.ultraButtonClose);
            this.Controls.Add(this.ultraTabControlMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UsersForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Manage Users";
            this.Activated += new System.EventHandler(this.OnFormActivated);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnClosed);
            this.Load += new System.EventHandler(this.OnFormLoad);
            this.ultraTabPageUserInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkAdmin)).EndInit();
            this.gbxLinkedContact.ResumeLayout(false);
            this.gbxLinkedContact.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureContact)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.texboxFullName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textboxDescription)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkboxActive)).EndInit();
            this.groupBoxLogIn.ResumeLayout(false);
            this.groupBoxLogIn.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureUser)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textboxUserName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textboxEmail)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textboxPassword)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textboxConfirmPassword)).EndInit();
            this.ultraTabPageControl3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraLvUserGroups)).EndInit();
            this.contextMnuUserGroups.ResumeLayout(false);
            this.ultraTabPageFormSecurity.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox3)).EndInit();
            this.ultraGroupBox3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox2)).EndInit();
            this.ultraGroupBox2.ResumeLayout(false);
            this.ultraGroupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraCboOwner)).EndInit();
            this.ultraTabPageControl2.ResumeLayout(false);
            this.groupBoxPermissions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkEditSecurity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkDBStats)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkServerMonitor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkCustomizeRights)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkPrintingRights)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAuditLog)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkActivityReportRights)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkManageUserRights)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkMailMergeRights)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkExportRights)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkImportRights)).EndInit();
            this.ultraTabPageControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraChkShowInactive)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTabControl)).EndInit();
            this.ultraTabControl.ResumeLayout(false);
            this.contextMnuUsers.ResumeLayout(false);
            this.ultraTabPageControl4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).EndInit();
            this.ultraGroupBox1.ResumeLayout(false);
            this.ultraGroupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureGroups)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraLvGroupUsers)).EndInit();
            this.contextMnuGroupUsers.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraTxtGroupName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTxtGroupDescription)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraLvGroupList)).EndInit();
            this.contextMnuGroups.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraTabControlMain)).EndInit();
            this.ultraTabControlMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSource)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Infragistics.Win.UltraWinTabControl.UltraTabControl ultraTabControlMain;
        private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage1;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl1;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkShowInactive;
        private Infragistics.Win.Misc.UltraLabel ultraLabelSelectUser;
        private Infragistics.Win.UltraWinTabControl.UltraTabControl ultraTabControl;
        private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageUserInfo;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkAdmin;
        private System.Windows.Forms.GroupBox gbxLinkedContact;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.PictureBox pictureContact;
        private Infragistics.Win.Misc.UltraLabel labelFullName;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor texboxFullName;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor textboxDescription;
        private Infragistics.Win.Misc.UltraLabel labelDescription;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor checkboxActive;
        private System.Windows.Forms.GroupBox groupBoxLogIn;
        private System.Windows.Forms.PictureBox pictureUser;
        private Infragistics.Win.Misc.UltraButton buttonChangePassword;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor textboxUserName;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor textboxEmail;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor textboxPassword;
        private Infragistics.Win.Misc.UltraLabel labelConfirmPassword;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor textboxConfirmPassword;
        private Infragistics.Win.Misc.UltraLabel labelPassword;
        private Infragistics.Win.Misc.UltraLabel labelUserName;
        private Infragistics.Win.Misc.UltraLabel labelEmail;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageFormSecurity;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl2;
        private System.Windows.Forms.GroupBox groupBoxPermissions;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkEditSecurity;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkDBStats;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkServerMonitor;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkCustomizeRights;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkActivityReportRights;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkManageUserRights;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkMailMergeRights;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkExportRights;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkImportRights;
        private System.Windows.Forms.ListView listViewUsers;
        private System.Windows.Forms.ColumnHeader colHdrFullName;
        private System.Windows.Forms.ColumnHeader colhdrUserName;
        private System.Windows.Forms.ColumnHeader colHdrType;
        private Infragistics.Win.Misc.UltraButton ultraButtonNewUser;
        private Infragistics.Win.Misc.UltraLabel ultraLblUserCount;
        private Infragistics.Win.UltraWinDataSource.UltraDataSource ultraDataSource;
        private Infragistics.Win.Misc.UltraButton ultraButtonClose;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl3;
        private Infragistics.Win.Misc.UltraButton ultraBtnRemoveUserGroup;
        private Infragistics.Win.Misc.UltraButton ultraBtnAddUserGroup;
        private Infragistics.Win.Misc.UltraLabel ultraLabel1;
        private Infragistics.Win.UltraWinListView.UltraListView ultraLvUserGroups;
        private System.Windows.Forms.ContextMenuStrip contextMnuUserGroups;
        private System.Windows.Forms.ToolStripMenuItem mnuAddNewGroup;
        private System.Windows.Forms.ToolStripMenuItem mnuAddExistingGroups;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem mnuRemoveGroup;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl4;
        private Infragistics.Win.Misc.UltraButton ultraBtnNewGroup;
        private Infragistics.Win.UltraWinListView.UltraListView ultraLvGroupList;
        private Infragistics.Win.Misc.UltraLabel ultraLabel2;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox1;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor ultraTxtGroupDescription;
        private Infragistics.Win.Misc.UltraLabel ultraLabel3;
        private System.Windows.Forms.PictureBox pictureGroups;
        private Infragistics.Win.Misc.UltraLabel ultraLblGroupName;
        private Infragistics.Win.Misc.UltraButton ultraBtnRemoveGroupUser;
        private Infragistics.Win.Misc.UltraButton ultraBtnAddGroupUser;
        private Infragistics.Win.UltraWinListView.UltraListView ultraLvGroupUsers;
        private Infragistics.Win.Misc.UltraLabel ultraLabel4;
        private System.Windows.Forms.ContextMenuStrip contextMnuGroupUsers;
        private System.Windows.Forms.ToolStripMenuItem mnuAddUsers;
        private System.Windows.Forms.ToolStripMenuItem mnuRemoveUsers;
        private Infragistics.Win.Misc.UltraButton ultraBtnDeleteGroup;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor ultraTxtGroupName;
        private Infragistics.Win.Misc.UltraLabel ultraLabel5;
        private System.Windows.Forms.ContextMenuStrip contextMnuGroups;
        private System.Windows.Forms.ToolStripMenuItem mnuNewGroup;
        private System.Windows.Forms.ToolStripMenuItem mnuDeleteGroups;
        private System.Windows.Forms.ContextMenuStrip contextMnuUsers;
        private System.Windows.Forms.ToolStripMenuItem mnuNewUser;
        private System.Windows.Forms.ToolStripMenuItem mnuNewUserFromContact;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem mnuInactiveUsers;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem mnuGoToContacts;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem mnuAddUsersToGroups;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem mnuAddNewGroupToUsers;
        private System.Windows.Forms.ToolStripMenuItem mnuAddExistingGroupsToUsers;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox2;
        private Infragistics.Win.Misc.UltraButton ultraBtnSetAccessList;
        private System.Windows.Forms.RadioButton optCustom;
        private System.Windows.Forms.RadioButton optPrivate;
        private System.Windows.Forms.RadioButton optReadOnly;
        private System.Windows.Forms.RadioButton optPublic;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor ultraCboOwner;
        private Infragistics.Win.Misc.UltraLabel ultraLabel6;
        private Infragistics.Win.Misc.UltraButton ultraBtnAdvancedSecurity;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox3;
        private Infragistics.Win.Misc.UltraLabel ultraLabel7;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkPrintingRights;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor chkAuditLog;
        private Infragistics.Win.Misc.UltraButton btnActivate;
        private Infragistics.Win.UltraWinProgressBar.UltraProgressBar ultraProgressBar1;
    }
}
