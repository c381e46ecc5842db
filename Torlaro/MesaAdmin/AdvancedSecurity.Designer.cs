namespace MesaAdmin
{
    partial class AdvancedSecurity
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn1 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("objecttype");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn2 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("create");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn3 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("hidden");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn4 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("access");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn5 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("owner");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn1 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("objecttype");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("create");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn3 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("hidden");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn4 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("access");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn5 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("owner");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedSecurity));
            this.ultraChkHide = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.pnlSecurityGrid = new System.Windows.Forms.Panel();
            this.ultraGroupBox1 = new Infragistics.Win.Misc.UltraGroupBox();
            this.ultraGridSecurity = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.ultraDataSource1 = new Infragistics.Win.UltraWinDataSource.UltraDataSource(this.components);
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.pnlSecurityControl = new System.Windows.Forms.Panel();
            this.securityControl1 = new Mesa.Security.SecurityControl();
            this.ultraChkCreate = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraBtnApply = new Infragistics.Win.Misc.UltraButton();
            this.ultraBtnCancel = new Infragistics.Win.Misc.UltraButton();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.ultraBtnOK = new Infragistics.Win.Misc.UltraButton();
            this.pnlSecurityGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).BeginInit();
            this.ultraGroupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridSecurity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSource1)).BeginInit();
            this.pnlSecurityControl.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // ultraChkHide
            // 
            this.ultraChkHide.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraChkHide.Location = new System.Drawing.Point(6, 12);
            this.ultraChkHide.Name = "ultraChkHide";
            this.ultraChkHide.Size = new System.Drawing.Size(312, 20);
            this.ultraChkHide.TabIndex = 7;
            this.ultraChkHide.Text = "Hide this item";
            this.ultraChkHide.CheckedChanged += new System.EventHandler(this.ultraChkHide_CheckedChanged);
            // 
            // pnlSecurityGrid
            // 
            this.pnlSecurityGrid.Controls.Add(this.ultraGroupBox1);
            this.pnlSecurityGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlSecurityGrid.Location = new System.Drawing.Point(0, 0);
            this.pnlSecurityGrid.Name = "pnlSecurityGrid";
            this.pnlSecurityGrid.Size = new System.Drawing.Size(322, 539);
            this.pnlSecurityGrid.TabIndex = 14;
            // 
            // ultraGroupBox1
            // 
            this.ultraGroupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraGroupBox1.Controls.Add(this.ultraGridSecurity);
            this.ultraGroupBox1.Location = new System.Drawing.Point(8, 10);
            this.ultraGroupBox1.Name = "ultraGroupBox1";
            this.ultraGroupBox1.Size = new System.Drawing.Size(308, 521);
            this.ultraGroupBox1.TabIndex = 3;
            this.ultraGroupBox1.Text = "Default Security Settings on New Items";
            // 
            // ultraGridSecurity
            // 
            this.ultraGridSecurity.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraGridSecurity.DataSource = this.ultraDataSource1;
            this.ultraGridSecurity.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            ultraGridColumn1.Header.Caption = "Item Type";
            ultraGridColumn1.Header.VisiblePosition = 0;
            ultraGridColumn1.Hidden = true;
            ultraGridColumn1.Width = 48;
            ultraGridColumn2.Header.Caption = "Allowed to Create";
            ultraGridColumn2.Header.VisiblePosition = 2;
            ultraGridColumn2.Width = 116;
            ultraGridColumn3.Header.Caption = "Hidden";
            ultraGridColumn3.Header.VisiblePosition = 1;
            ultraGridColumn3.Width = 64;
            ultraGridColumn4.Header.Caption = "Access";
            ultraGridColumn4.Header.VisiblePosition = 4;
            ultraGridColumn4.Style = Infragistics.Win.UltraWinGrid.ColumnStyle.DropDownList;
            ultraGridColumn4.Width = 43;
            ultraGridColumn5.Header.Caption = "Owner";
            ultraGridColumn5.Header.VisiblePosition = 3;
            ultraGridColumn5.Style = Infragistics.Win.UltraWinGrid.ColumnStyle.DropDownList;
            ultraGridColumn5.Width = 52;
            ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn1,
            ultraGridColumn2,
            ultraGridColumn3,
            ultraGridColumn4,
            ultraGridColumn5});
            this.ultraGridSecurity.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.ultraGridSecurity.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
            this.ultraGridSecurity.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGridSecurity.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.ultraGridSecurity.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToLastItem;
            this.ultraGridSecurity.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.ultraGridSecurity.Location = new System.Drawing.Point(6, 19);
            this.ultraGridSecurity.Name = "ultraGridSecurity";
            this.ultraGridSecurity.Size = new System.Drawing.Size(296, 496);
            this.ultraGridSecurity.TabIndex = 2;
            this.ultraGridSecurity.InitializeRow += new Infragistics.Win.UltraWinGrid.InitializeRowEventHandler(this.ultraGridSecurity_InitializeRow);
            this.ultraGridSecurity.BeforeSelectChange += new Infragistics.Win.UltraWinGrid.BeforeSelectChangeEventHandler(this.ultraGridSecurity_BeforeSelectChange);
            this.ultraGridSecurity.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ultraGridSecurity_InitializeLayout);
            this.ultraGridSecurity.CellChange += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.ultraGridSecurity_CellChange);
            this.ultraGridSecurity.AfterSelectChange += new Infragistics.Win.UltraWinGrid.AfterSelectChangeEventHandler(this.ultraGridSecurity_AfterSelectChange);
            // 
            // ultraDataSource1
            // 
            ultraDataColumn2.DataType = typeof(bool);
            ultraDataColumn2.DefaultValue = true;
            ultraDataColumn3.DataType = typeof(bool);
            ultraDataColumn3.DefaultValue = false;
            this.ultraDataSource1.Band.Columns.AddRange(new object[] {
            ultraDataColumn1,
            ultraDataColumn2,
            ultraDataColumn3,
            ultraDataColumn4,
            ultraDataColumn5});
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Location = new System.Drawing.Point(322, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(10, 539);
            this.splitter1.TabIndex = 13;
            this.splitter1.TabStop = false;
            // 
            // pnlSecurityControl
            // 
            this.pnlSecurityControl.Controls.Add(this.securityControl1);
            this.pnlSecurityControl.Controls.Add(this.ultraChkHide);
            this.pnlSecurityControl.Controls.Add(this.ultraChkCreate);
            this.pnlSecurityControl.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlSecurityControl.Location = new System.Drawing.Point(332, 0);
            this.pnlSecurityControl.MinimumSize = new System.Drawing.Size(203, 418);
            this.pnlSecurityControl.Name = "pnlSecurityControl";
            this.pnlSecurityControl.Size = new System.Drawing.Size(326, 539);
            this.pnlSecurityControl.TabIndex = 12;
            // 
            // securityControl1
            // 
            this.securityControl1.AccessLevel = MesaUtilities.AccessLevel.Unknown;
            this.securityControl1.Location = new System.Drawing.Point(6, 64);
            this.securityControl1.Name = "securityControl1";
            this.securityControl1.ObjectId = new System.Guid("00000000-0000-0000-0000-000000000000");
            this.securityControl1.ObjectList = null;
            this.securityControl1.OwnerId = new System.Guid("00000000-0000-0000-0000-000000000000");
            this.securityControl1.SecurityTable = null;
            this.securityControl1.SecurityType = Mesa.Security.SecurityType.ObjectSecurity;
            this.securityControl1.Size = new System.Drawing.Size(312, 467);
            this.securityControl1.TabIndex = 8;
            this.securityControl1.SecurityChanged += new System.EventHandler(this.securityControl1_SecurityChanged);
            // 
            // ultraChkCreate
            // 
            this.ultraChkCreate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraChkCreate.Location = new System.Drawing.Point(6, 38);
            this.ultraChkCreate.Name = "ultraChkCreate";
            this.ultraChkCreate.Size = new System.Drawing.Size(312, 20);
            this.ultraChkCreate.TabIndex = 7;
            this.ultraChkCreate.Text = "Allowed to Create";
            this.ultraChkCreate.CheckedChanged += new System.EventHandler(this.ultraChkCreate_CheckedChanged);
            // 
            // ultraBtnApply
            // 
            this.ultraBtnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraBtnApply.Location = new System.Drawing.Point(570, 6);
            this.ultraBtnApply.Name = "ultraBtnApply";
            this.ultraBtnApply.Size = new System.Drawing.Size(75, 23);
            this.ultraBtnApply.TabIndex = 1;
            this.ultraBtnApply.Text = "Apply";
            this.ultraBtnApply.Click += new System.EventHandler(this.ultraBtnApply_Click);
            // 
            // ultraBtnCancel
            // 
            this.ultraBtnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraBtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ultraBtnCancel.Location = new System.Drawing.Point(489, 6);
            this.ultraBtnCancel.Name = "ultraBtnCancel";
            this.ultraBtnCancel.Size = new System.Drawing.Size(75, 23);
            this.ultraBtnCancel.TabIndex = 1;
            this.ultraBtnCancel.Text = "Cancel";
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.ultraBtnApply);
            this.pnlButtons.Controls.Add(this.ultraBtnCancel);
            this.pnlButtons.Controls.Add(this.ultraBtnOK);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Location = new System.Drawing.Point(0, 539);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(658, 41);
            this.pnlButtons.TabIndex = 11;
            // 
            // ultraBtnOK
            // 
            this.ultraBtnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraBtnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ultraBtnOK.Location = new System.Drawing.Point(408, 6);
            this.ultraBtnOK.Name = "ultraBtnOK";
            this.ultraBtnOK.Size = new System.Drawing.Size(75, 23);
            this.ultraBtnOK.TabIndex = 1;
            this.ultraBtnOK.Text = "OK";
            this.ultraBtnOK.Click += new System.EventHandler(this.ultraBtnOK_Click);
            // 
            // AdvancedSecurity
            // 
            this.AcceptButton = this.ultraBtnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ultraBtnCancel;
            this.ClientSize = new System.Drawing.Size(658, 580);
            this.Controls.Add(this.pnlSecurityGrid);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.pnlSecurityControl);
            this.Controls.Add(this.pnlButtons);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(294, 493);
            this.Name = "AdvancedSecurity";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "AdvancedSecurity";
            this.Load += new System.EventHandler(this.AdvancedSecurity_Load);
            this.pnlSecurityGrid.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).EndInit();
            this.ultraGroupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridSecurity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSource1)).EndInit();
            this.pnlSecurityControl.ResumeLayout(false);
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkHide;
        private System.Windows.Forms.Panel pnlSecurityGrid;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox1;
        private Infragistics.Win.UltraWinGrid.UltraGrid ultraGridSecurity;
        private Infragistics.Win.UltraWinDataSource.UltraDataSource ultraDataSource1;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel pnlSecurityControl;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkCreate;
        private Infragistics.Win.Misc.UltraButton ultraBtnApply;
        private Infragistics.Win.Misc.UltraButton ultraBtnCancel;
        private System.Windows.Forms.Panel pnlButtons;
        private Infragistics.Win.Misc.UltraButton ultraBtnOK;
        private Mesa.Security.SecurityControl securityControl1;
    }
}
