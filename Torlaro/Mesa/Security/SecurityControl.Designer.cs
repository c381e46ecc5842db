namespace Mesa.Security {
    partial class SecurityControl {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            this.ultraGbxAccessList = new System.Windows.Forms.GroupBox();
            this.ultraLabel7 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel6 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel5 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel4 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraBtnAdd = new Infragistics.Win.Misc.UltraButton();
            this.ultraBtnRemove = new Infragistics.Win.Misc.UltraButton();
            this.ultraLvAccessList = new Infragistics.Win.UltraWinListView.UltraListView();
            this.ultraLblPermissions = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel2 = new Infragistics.Win.Misc.UltraLabel();
            this.panelDelete = new System.Windows.Forms.Panel();
            this.deleteDeny = new System.Windows.Forms.RadioButton();
            this.deleteAllow = new System.Windows.Forms.RadioButton();
            this.panelEdit = new System.Windows.Forms.Panel();
            this.editDeny = new System.Windows.Forms.RadioButton();
            this.editAllow = new System.Windows.Forms.RadioButton();
            this.panelRelate = new System.Windows.Forms.Panel();
            this.relateDeny = new System.Windows.Forms.RadioButton();
            this.relateAllow = new System.Windows.Forms.RadioButton();
            this.panelView = new System.Windows.Forms.Panel();
            this.viewDeny = new System.Windows.Forms.RadioButton();
            this.viewAllow = new System.Windows.Forms.RadioButton();
            this.ultraListView2 = new Infragistics.Win.UltraWinListView.UltraListView();
            this.ultraGbxSetOwner = new System.Windows.Forms.GroupBox();
            this.ultraCboAccess = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            this.ultraCboOwner = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            this.ultraLabel8 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraGbxAccessList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraLvAccessList)).BeginInit();
            this.panelDelete.SuspendLayout();
            this.panelEdit.SuspendLayout();
            this.panelRelate.SuspendLayout();
            this.panelView.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraListView2)).BeginInit();
            this.ultraGbxSetOwner.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraCboAccess)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraCboOwner)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraGbxAccessList
            // 
            this.ultraGbxAccessList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraGbxAccessList.Controls.Add(this.ultraLabel7);
            this.ultraGbxAccessList.Controls.Add(this.ultraLabel6);
            this.ultraGbxAccessList.Controls.Add(this.ultraLabel5);
            this.ultraGbxAccessList.Controls.Add(this.ultraLabel4);
            this.ultraGbxAccessList.Controls.Add(this.ultraBtnAdd);
            this.ultraGbxAccessList.Controls.Add(this.ultraBtnRemove);
            this.ultraGbxAccessList.Controls.Add(this.ultraLvAccessList);
            this.ultraGbxAccessList.Controls.Add(this.ultraLblPermissions);
            this.ultraGbxAccessList.Controls.Add(this.ultraLabel2);
            this.ultraGbxAccessList.Controls.Add(this.panelDelete);
            this.ultraGbxAccessList.Controls.Add(this.panelEdit);
            this.ultraGbxAccessList.Controls.Add(this.panelRelate);
            this.ultraGbxAccessList.Controls.Add(this.panelView);
            this.ultraGbxAccessList.Controls.Add(this.ultraListView2);
            this.ultraGbxAccessList.Location = new System.Drawing.Point(0, 91);
            this.ultraGbxAccessList.Name = "ultraGbxAccessList";
            this.ultraGbxAccessList.Size = new System.Drawing.Size(439, 522);
            this.ultraGbxAccessList.TabIndex = 1;
            this.ultraGbxAccessList.TabStop = false;
            this.ultraGbxAccessList.Text = "Access List";
            // 
            // ultraLabel7
            // 
            this.ultraLabel7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            appearance1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance1.TextVAlignAsString = "Middle";
            this.ultraLabel7.Appearance = appearance1;
            this.ultraLabel7.Location = new System.Drawing.Point(20, 486);
            this.ultraLabel7.Name = "ultraLabel7";
            this.ultraLabel7.Size = new System.Drawing.Size(45, 23);
            this.ultraLabel7.TabIndex = 12;
            this.ultraLabel7.Text = "Delete";
            // 
            // ultraLabel6
            // 
            this.ultraLabel6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            appearance2.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance2.TextVAlignAsString = "Middle";
            this.ultraLabel6.Appearance = appearance2;
            this.ultraLabel6.Location = new System.Drawing.Point(20, 464);
            this.ultraLabel6.Name = "ultraLabel6";
            this.ultraLabel6.Size = new System.Drawing.Size(45, 23);
            this.ultraLabel6.TabIndex = 10;
            this.ultraLabel6.Text = "Edit";
            // 
            // ultraLabel5
            // 
            this.ultraLabel5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            appearance3.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance3.TextVAlignAsString = "Middle";
            this.ultraLabel5.Appearance = appearance3;
            this.ultraLabel5.Location = new System.Drawing.Point(20, 442);
            this.ultraLabel5.Name = "ultraLabel5";
            this.ultraLabel5.Size = new System.Drawing.Size(45, 23);
            this.ultraLabel5.TabIndex = 8;
            this.ultraLabel5.Text = "Link";
            // 
            // ultraLabel4
            // 
            this.ultraLabel4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            appearance4.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance4.TextVAlignAsString = "Middle";
            this.ultraLabel4.Appearance = appearance4;
            this.ultraLabel4.Location = new System.Drawing.Point(20, 420);
            this.ultraLabel4.Name = "ultraLabel4";
            this.ultraLabel4.Size = new System.Drawing.Size(45, 23);
            this.ultraLabel4.TabIndex = 6;
            this.ultraLabel4.Text = "View";
            // 
            // ultraBtnAdd
            // 
            this.ultraBtnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraBtnAdd.Location = new System.Drawing.Point(268, 367);
            this.ultraBtnAdd.Name = "ultraBtnAdd";
            this.ultraBtnAdd.Size = new System.Drawing.Size(75, 23);
            this.ultraBtnAdd.TabIndex = 2;
            this.ultraBtnAdd.Text = "Add";
            this.ultraBtnAdd.Click += new System.EventHandler(this.ultraBtnAdd_Click);
            // 
            // ultraBtnRemove
            // 
            this.ultraBtnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraBtnRemove.Location = new System.Drawing.Point(349, 367);
            this.ultraBtnRemove.Name = "ultraBtnRemove";
            this.ultraBtnRemove.Size = new System.Drawing.Size(75, 23);
            this.ultraBtnRemove.TabIndex = 3;
            this.ultraBtnRemove.Text = "Remove";
            this.ultraBtnRemove.Click += new System.EventHandler(this.ultraBtnRemove_Click);
            // 
            // ultraLvAccessList
            // 
            this.ultraLvAccessList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraLvAccessList.ItemSettings.AllowEdit = Infragistics.Win.DefaultableBoolean.False;
            this.ultraLvAccessList.ItemSettings.HideSelection = false;
            this.ultraLvAccessList.Location = new System.Drawing.Point(13, 41);
            this.ultraLvAccessList.MainColumn.AllowMoving = Infragistics.Win.DefaultableBoolean.False;
            this.ultraLvAccessList.MainColumn.AllowSizing = Infragistics.Win.DefaultableBoolean.False;
            this.ultraLvAccessList.MainColumn.Width = 288;
            this.ultraLvAccessList.Name = "ultraLvAccessList";
            this.ultraLvAccessList.Size = new System.Drawing.Size(411, 320);
            this.ultraLvAccessList.TabIndex = 1;
            this.ultraLvAccessList.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.Details;
            this.ultraLvAccessList.ViewSettingsDetails.ColumnHeaderStyle = Infragistics.Win.HeaderStyle.Standard;
            this.ultraLvAccessList.ViewSettingsDetails.FullRowSelect = true;
            this.ultraLvAccessList.ItemSelectionChanging += new Infragistics.Win.UltraWinListView.ItemSelectionChangingEventHandler(this.ultraLvAccessList_ItemSelectionChanging);
            this.ultraLvAccessList.ItemSelectionChanged += new Infragistics.Win.UltraWinListView.ItemSelectionChangedEventHandler(this.ultraLvAccessList_ItemSelectionChanged);
            this.ultraLvAccessList.Resize += new System.EventHandler(this.ultraLvAccessList_Resize);
            // 
            // ultraLblPermissions
            // 
            this.ultraLblPermissions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance5.TextVAlignAsString = "Middle";
            this.ultraLblPermissions.Appearance = appearance5;
            this.ultraLblPermissions.Location = new System.Drawing.Point(13, 396);
            this.ultraLblPermissions.Name = "ultraLblPermissions";
            this.ultraLblPermissions.Size = new System.Drawing.Size(411, 23);
            this.ultraLblPermissions.TabIndex = 4;
            this.ultraLblPermissions.Text = "Permissions:";
            // 
            // ultraLabel2
            // 
            this.ultraLabel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance6.TextVAlignAsString = "Middle";
            this.ultraLabel2.Appearance = appearance6;
            this.ultraLabel2.Location = new System.Drawing.Point(13, 19);
            this.ultraLabel2.Name = "ultraLabel2";
            this.ultraLabel2.Size = new System.Drawing.Size(411, 23);
            this.ultraLabel2.TabIndex = 0;
            this.ultraLabel2.Text = "Group or user names:";
            // 
            // panelDelete
            // 
            this.panelDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.panelDelete.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelDelete.Controls.Add(this.deleteDeny);
            this.panelDelete.Controls.Add(this.deleteAllow);
            this.panelDelete.Location = new System.Drawing.Point(71, 486);
            this.panelDelete.Name = "panelDelete";
            this.panelDelete.Size = new System.Drawing.Size(100, 23);
            this.panelDelete.TabIndex = 13;
            // 
            // deleteDeny
            // 
            this.deleteDeny.AutoCheck = false;
            this.deleteDeny.AutoSize = true;
            this.deleteDeny.Location = new System.Drawing.Point(50, 4);
            this.deleteDeny.Name = "deleteDeny";
            this.deleteDeny.Size = new System.Drawing.Size(50, 17);
            this.deleteDeny.TabIndex = 1;
            this.deleteDeny.Text = "Deny";
            this.deleteDeny.UseVisualStyleBackColor = true;
            this.deleteDeny.Click += new System.EventHandler(this.viewDeny_Click);
            // 
            // deleteAllow
            // 
            this.deleteAllow.AutoCheck = false;
            this.deleteAllow.AutoSize = true;
            this.deleteAllow.Checked = true;
            this.deleteAllow.Location = new System.Drawing.Point(0, 4);
            this.deleteAllow.Name = "deleteAllow";
            this.deleteAllow.Size = new System.Drawing.Size(50, 17);
            this.deleteAllow.TabIndex = 0;
            this.deleteAllow.TabStop = true;
            this.deleteAllow.Text = "Allow";
            this.deleteAllow.UseVisualStyleBackColor = true;
            this.deleteAllow.Click += new System.EventHandler(this.viewDeny_Click);
            // 
            // panelEdit
            // 
            this.panelEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.panelEdit.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelEdit.Controls.Add(this.editDeny);
            this.panelEdit.Controls.Add(this.editAllow);
            this.panelEdit.Location = new System.Drawing.Point(71, 464);
            this.panelEdit.Name = "panelEdit";
            this.panelEdit.Size = new System.Drawing.Size(100, 23);
            this.panelEdit.TabIndex = 11;
            // 
            // editDeny
            // 
            this.editDeny.AutoCheck = false;
            this.editDeny.AutoSize = true;
            this.editDeny.Location = new System.Drawing.Point(50, 4);
            this.editDeny.Name = "editDeny";
            this.editDeny.Size = new System.Drawing.Size(50, 17);
            this.editDeny.TabIndex = 1;
            this.editDeny.Text = "Deny";
            this.editDeny.UseVisualStyleBackColor = true;
            this.editDeny.Click += new System.EventHandler(this.viewDeny_Click);
            // 
            // editAllow
            // 
            this.editAllow.AutoCheck = false;
            this.editAllow.AutoSize = true;
            this.editAllow.Checked = true;
            this.editAllow.Location = new System.Drawing.Point(0, 4);
            this.editAllow.Name = "editAllow";
            this.editAllow.Size = new System.Drawing.Size(50, 17);
            this.editAllow.TabIndex = 0;
            this.editAllow.TabStop = true;
            this.editAllow.Text = "Allow";
            this.editAllow.UseVisualStyleBackColor = true;
            this.editAllow.Click += new System.EventHandler(this.viewDeny_Click);
            // 
            // panelRelate
            // 
            this.panelRelate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.panelRelate.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelRelate.Controls.Add(this.relateDeny);
            this.panelRelate.Controls.Add(this.relateAllow);
            this.panelRelate.Location = new System.Drawing.Point(71, 442);
            this.panelRelate.Name = "panelRelate";
            this.panelRelate.Size = new System.Drawing.Size(100, 23);
            this.panelRelate.TabIndex = 9;
            // 
            // relateDeny
            // 
            this.relateDeny.AutoCheck = false;
            this.relateDeny.AutoSize = true;
            this.relateDeny.Location = new System.Drawing.Point(50, 4);
            this.relateDeny.Name = "relateDeny";
            this.relateDeny.Size = new System.Drawing.Size(50, 17);
            this.relateDeny.TabIndex = 1;
            this.relateDeny.Text = "Deny";
            this.relateDeny.UseVisualStyleBackColor = true;
            this.relateDeny.Click += new System.EventHandler(this.viewDeny_Click);
            // 
            // relateAllow
            // 
            this.relateAllow.AutoCheck = false;
            this.relateAllow.AutoSize = true;
            this.relateAllow.Checked = true;
            this.relateAllow.Location = new System.Drawing.Point(0, 4);
            this.relateAllow.Name = "relateAllow";
            this.relateAllow.Size = new System.Drawing.Size(50, 17);
            this.relateAllow.TabIndex = 0;
            this.relateAllow.TabStop = true;
            this.relateAllow.Text = "Allow";
            this.relateAllow.UseVisualStyleBackColor = true;
            this.relateAllow.Click += new System.EventHandler(this.viewDeny_Click);
            // 
            // panelView
            // 
            this.panelView.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.panelView.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelView.Controls.Add(this.viewDeny);
            this.panelView.Controls.Add(this.viewAllow);
            this.panelView.Location = new System.Drawing.Point(71, 420);
            this.panelView.Name = "panelView";
            this.panelView.Size = new System.Drawing.Size(100, 23);
            this.panelView.TabIndex = 7;
            // 
            // viewDeny
            // 
            this.viewDeny.AutoCheck = false;
            this.viewDeny.AutoSize = true;
            this.viewDeny.Location = new System.Drawing.Point(50, 4);
            this.viewDeny.Name = "viewDeny";
            this.viewDeny.Size = new System.Drawing.Size(50, 17);
            this.viewDeny.TabIndex = 1;
            this.viewDeny.Text = "Deny";
            this.viewDeny.UseVisualStyleBackColor = true;
            this.viewDeny.Click += new System.EventHandler(this.viewDeny_Click);
            // 
            // viewAllow
            // 
            this.viewAllow.AutoCheck = false;
            this.viewAllow.AutoSize = true;
            this.viewAllow.Checked = true;
            this.viewAllow.Location = new System.Drawing.Point(0, 4);
            this.viewAllow.Name = "viewAllow";
            this.viewAllow.Size = new System.Drawing.Size(50, 17);
            this.viewAllow.TabIndex = 0;
            this.viewAllow.TabStop = true;
            this.viewAllow.Text = "Allow";
            this.viewAllow.UseVisualStyleBackColor = true;
            this.viewAllow.Click += new System.EventHandler(this.viewDeny_Click);
            // 
            // ultraListView2
            // 
            this.ultraListView2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraListView2.Location = new System.Drawing.Point(13, 419);
            this.ultraListView2.Name = "ultraListView2";
            this.ultraListView2.Size = new System.Drawing.Size(411, 91);
            this.ultraListView2.TabIndex = 5;
            this.ultraListView2.Text = "ultraListView1";
            // 
            // ultraGbxSetOwner
            // 
            this.ultraGbxSetOwner.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraGbxSetOwner.Controls.Add(this.ultraCboAccess);
            this.ultraGbxSetOwner.Controls.Add(this.ultraCboOwner);
            this.ultraGbxSetOwner.Controls.Add(this.ultraLabel8);
            this.ultraGbxSetOwner.Controls.Add(this.ultraLabel1);
            this.ultraGbxSetOwner.Location = new System.Drawing.Point(0, 3);
            this.ultraGbxSetOwner.Name = "ultraGbxSetOwner";
            this.ultraGbxSetOwner.Size = new System.Drawing.Size(439, 82);
            this.ultraGbxSetOwner.TabIndex = 0;
            this.ultraGbxSetOwner.TabStop = false;
            this.ultraGbxSetOwner.Text = "Set Owner";
            // 
            // ultraCboAccess
            // 
            this.ultraCboAccess.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraCboAccess.DropDownStyle = Infragistics.Win.DropDownStyle.DropDownList;
            this.ultraCboAccess.Location = new System.Drawing.Point(61, 51);
            this.ultraCboAccess.Name = "ultraCboAccess";
            this.ultraCboAccess.Size = new System.Drawing.Size(363, 21);
            this.ultraCboAccess.TabIndex = 3;
            this.ultraCboAccess.ValueChanged += new System.EventHandler(this.ultraCboAccess_ValueChanged);
            // 
            // ultraCboOwner
            // 
            this.ultraCboOwner.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraCboOwner.DropDownStyle = Infragistics.Win.DropDownStyle.DropDownList;
            this.ultraCboOwner.Location = new System.Drawing.Point(61, 22);
            this.ultraCboOwner.Name = "ultraCboOwner";
            this.ultraCboOwner.Size = new System.Drawing.Size(363, 21);
            this.ultraCboOwner.SortStyle = Infragistics.Win.ValueListSortStyle.Ascending;
            this.ultraCboOwner.TabIndex = 1;
            this.ultraCboOwner.ValueChanged += new System.EventHandler(this.ultraCboOwner_ValueChanged);
            // 
            // ultraLabel8
            // 
            appearance7.TextVAlignAsString = "Middle";
            this.ultraLabel8.Appearance = appearance7;
            this.ultraLabel8.Location = new System.Drawing.Point(7, 49);
            this.ultraLabel8.Name = "ultraLabel8";
            this.ultraLabel8.Size = new System.Drawing.Size(100, 23);
            this.ultraLabel8.TabIndex = 2;
            this.ultraLabel8.Text = "Access";
            // 
            // ultraLabel1
            // 
            appearance8.TextVAlignAsString = "Middle";
            this.ultraLabel1.Appearance = appearance8;
            this.ultraLabel1.Location = new System.Drawing.Point(7, 20);
            this.ultraLabel1.Name = "ultraLabel1";
            this.ultraLabel1.Size = new System.Drawing.Size(100, 23);
            this.ultraLabel1.TabIndex = 0;
            this.ultraLabel1.Text = "Owner";
            // 
            // SecurityControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ultraGbxAccessList);
            this.Controls.Add(this.ultraGbxSetOwner);
            this.Name = "SecurityControl";
            this.Size = new System.Drawing.Size(439, 613);
            this.ultraGbxAccessList.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraLvAccessList)).EndInit();
            this.panelDelete.ResumeLayout(false);
            this.panelDelete.PerformLayout();
            this.panelEdit.ResumeLayout(false);
            this.panelEdit.PerformLayout();
            this.panelRelate.ResumeLayout(false);
            this.panelRelate.PerformLayout();
            this.panelView.ResumeLayout(false);
            this.panelView.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraListView2)).EndInit();
            this.ultraGbxSetOwner.ResumeLayout(false);
            this.ultraGbxSetOwner.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraCboAccess)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraCboOwner)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox ultraGbxAccessList;
        private Infragistics.Win.Misc.UltraLabel ultraLabel7;
        private Infragistics.Win.Misc.UltraLabel ultraLabel6;
        private Infragistics.Win.Misc.UltraLabel ultraLabel5;
        private Infragistics.Win.Misc.UltraLabel ultraLabel4;
        private Infragistics.Win.Misc.UltraButton ultraBtnAdd;
        private Infragistics.Win.Misc.UltraButton ultraBtnRemove;
        private Infragistics.Win.UltraWinListView.UltraListView ultraLvAccessList;
        private Infragistics.Win.Misc.UltraLabel ultraLblPermissions;
        private Infragistics.Win.Misc.UltraLabel ultraLabel2;
        private System.Windows.Forms.Panel panelDelete;
        private System.Windows.Forms.RadioButton deleteDeny;
        private System.Windows.Forms.RadioButton deleteAllow;
        private System.Windows.Forms.Panel panelEdit;
        private System.Windows.Forms.RadioButton editDeny;
        private System.Windows.Forms.RadioButton editAllow;
        private System.Windows.Forms.Panel panelRelate;
        private System.Windows.Forms.RadioButton relateDeny;
        private System.Windows.Forms.RadioButton relateAllow;
        private System.Windows.Forms.Panel panelView;
        private System.Windows.Forms.RadioButton viewDeny;
        private System.Windows.Forms.RadioButton viewAllow;
        private Infragistics.Win.UltraWinListView.UltraListView ultraListView2;
        private System.Windows.Forms.GroupBox ultraGbxSetOwner;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor ultraCboOwner;
        private Infragistics.Win.Misc.UltraLabel ultraLabel1;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor ultraCboAccess;
        private Infragistics.Win.Misc.UltraLabel ultraLabel8;
    }
}
