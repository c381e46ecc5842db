namespace Mesa
{
  partial class CustomActionForm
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
      Infragistics.Win.ValueListItem valueListItem1 = new Infragistics.Win.ValueListItem();
      Infragistics.Win.ValueListItem valueListItem2 = new Infragistics.Win.ValueListItem();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomActionForm));
      this.ultraCboObjectType = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
      this.label1 = new System.Windows.Forms.Label();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.pnlClose = new System.Windows.Forms.Panel();
      this.ultraChkCloseSetInactive = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
      this.pnlAccept = new System.Windows.Forms.Panel();
      this.ultraCboStatus = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
      this.ultraChkGenerateHistory = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
      this.ultraChkSetStatus = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
      this.ultraChkSetAssigned = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
      this.ultraChkTakeOwner = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
      this.ultraBtnCancel = new Infragistics.Win.Misc.UltraButton();
      this.ultraBtnOK = new Infragistics.Win.Misc.UltraButton();
      this.lblAction = new System.Windows.Forms.Label();
      this.ultraCboAction = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
      ((System.ComponentModel.ISupportInitialize)(this.ultraCboObjectType)).BeginInit();
      this.groupBox1.SuspendLayout();
      this.pnlClose.SuspendLayout();
      this.pnlAccept.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.ultraCboStatus)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ultraCboAction)).BeginInit();
      this.SuspendLayout();
      // 
      // ultraCboObjectType
      // 
      this.ultraCboObjectType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
      this.ultraCboObjectType.DropDownStyle = Infragistics.Win.DropDownStyle.DropDownList;
      this.ultraCboObjectType.Location = new System.Drawing.Point(72, 12);
      this.ultraCboObjectType.Name = "ultraCboObjectType";
      this.ultraCboObjectType.Size = new System.Drawing.Size(188, 21);
      this.ultraCboObjectType.TabIndex = 1;
      this.ultraCboObjectType.ValueChanged += new System.EventHandler(this.ultraCboObjectType_ValueChanged);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(12, 16);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(53, 13);
      this.label1.TabIndex = 0;
      this.label1.Text = "Item type:";
      // 
      // groupBox1
      // 
      this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.groupBox1.Controls.Add(this.pnlClose);
      this.groupBox1.Controls.Add(this.pnlAccept);
      this.groupBox1.Location = new System.Drawing.Point(11, 66);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(350, 141);
      this.groupBox1.TabIndex = 4;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "When I accept a lead I would like to...";
      // 
      // pnlClose
      // 
      this.pnlClose.Controls.Add(this.ultraChkCloseSetInactive);
      this.pnlClose.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnlClose.Location = new System.Drawing.Point(3, 16);
      this.pnlClose.Name = "pnlClose";
      this.pnlClose.Size = new System.Drawing.Size(344, 122);
      this.pnlClose.TabIndex = 1;
      // 
      // ultraChkCloseSetInactive
      // 
      this.ultraChkCloseSetInactive.Location = new System.Drawing.Point(13, 12);
      this.ultraChkCloseSetInactive.Name = "ultraChkCloseSetInactive";
      this.ultraChkCloseSetInactive.Size = new System.Drawing.Size(120, 20);
      this.ultraChkCloseSetInactive.TabIndex = 0;
      this.ultraChkCloseSetInactive.Text = "Set it inactive";
      // 
      // pnlAccept
      // 
      this.pnlAccept.Controls.Add(this.ultraCboStatus);
      this.pnlAccept.Controls.Add(this.ultraChkGenerateHistory);
      this.pnlAccept.Controls.Add(this.ultraChkSetStatus);
      this.pnlAccept.Controls.Add(this.ultraChkSetAssigned);
      this.pnlAccept.Controls.Add(this.ultraChkTakeOwner);
      this.pnlAccept.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnlAccept.Location = new System.Drawing.Point(3, 16);
      this.pnlAccept.Name = "pnlAccept";
      this.pnlAccept.Size = new System.Drawing.Size(344, 122);
      this.pnlAccept.TabIndex = 0;
      // 
      // ultraCboStatus
      // 
      this.ultraCboStatus.Enabled = false;
      this.ultraCboStatus.Location = new System.Drawing.Point(97, 63);
      this.ultraCboStatus.Name = "ultraCboStatus";
      this.ultraCboStatus.Size = new System.Drawing.Size(146, 21);
      this.ultraCboStatus.TabIndex = 3;
      this.ultraCboStatus.Text = "Working";
      // 
      // ultraChkGenerateHistory
      // 
      this.ultraChkGenerateHistory.Location = new System.Drawing.Point(13, 90);
      this.ultraChkGenerateHistory.Name = "ultraChkGenerateHistory";
      this.ultraChkGenerateHistory.Size = new System.Drawing.Size(206, 20);
      this.ultraChkGenerateHistory.TabIndex = 4;
      this.ultraChkGenerateHistory.Text = "Generate a history";
      // 
      // ultraChkSetStatus
      // 
      this.ultraChkSetStatus.Location = new System.Drawing.Point(13, 64);
      this.ultraChkSetStatus.Name = "ultraChkSetStatus";
      this.ultraChkSetStatus.Size = new System.Drawing.Size(206, 20);
      this.ultraChkSetStatus.TabIndex = 2;
      this.ultraChkSetStatus.Text = "Set status to ";
      this.ultraChkSetStatus.CheckedChanged += new System.EventHandler(this.ultraChkSetStatus_CheckedChanged);
      // 
      // ultraChkSetAssigned
      // 
      this.ultraChkSetAssigned.Location = new System.Drawing.Point(13, 38);
      this.ultraChkSetAssigned.Name = "ultraChkSetAssigned";
      this.ultraChkSetAssigned.Size = new System.Drawing.Size(206, 20);
      this.ultraChkSetAssigned.TabIndex = 1;
      this.ultraChkSetAssigned.Text = "Set assigned to field to current user";
      // 
      // ultraChkTakeOwner
      // 
      this.ultraChkTakeOwner.Location = new System.Drawing.Point(13, 12);
      this.ultraChkTakeOwner.Name = "ultraChkTakeOwner";
      this.ultraChkTakeOwner.Size = new System.Drawing.Size(206, 20);
      this.ultraChkTakeOwner.TabIndex = 0;
      this.ultraChkTakeOwner.Text = "Take ownership";
      // 
      // ultraBtnCancel
      // 
      this.ultraBtnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.ultraBtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.ultraBtnCancel.Location = new System.Drawing.Point(286, 221);
      this.ultraBtnCancel.Name = "ultraBtnCancel";
      this.ultraBtnCancel.Size = new System.Drawing.Size(75, 23);
      this.ultraBtnCancel.TabIndex = 6;
      this.ultraBtnCancel.Text = "Cancel";
      this.ultraBtnCancel.Click += new System.EventHandler(this.ultraBtnCancel_Click);
      // 
      // ultraBtnOK
      // 
      this.ultraBtnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.ultraBtnOK.Location = new System.Drawing.Point(205, 221);
      this.ultraBtnOK.Name = "ultraBtnOK";
      this.ultraBtnOK.Size = new System.Drawing.Size(75, 23);
      this.ultraBtnOK.TabIndex = 5;
      this.ultraBtnOK.Text = "OK";
      this.ultraBtnOK.Click += new System.EventHandler(this.ultraBtnOK_Click);
      // 
      // lblAction
      // 
      this.lblAction.AutoSize = true;
      this.lblAction.Location = new System.Drawing.Point(12, 43);
      this.lblAction.Name = "lblAction";
      this.lblAction.Size = new System.Drawing.Size(37, 13);
      this.lblAction.TabIndex = 2;
      this.lblAction.Text = "Action";
      // 
      // ultraCboAction
      // 
      this.ultraCboAction.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
      this.ultraCboAction.DropDownStyle = Infragistics.Win.DropDownStyle.DropDownList;
      valueListItem1.DataValue = 0;
      valueListItem1.DisplayText = "Accept";
      valueListItem2.DataValue = 3;
      valueListItem2.DisplayText = "Complete";
      this.ultraCboAction.Items.AddRange(new Infragistics.Win.ValueListItem[] {
            valueListItem1,
            valueListItem2});
      this.ultraCboAction.Location = new System.Drawing.Point(72, 39);
      this.ultraCboAction.Name = "ultraCboAction";
      this.ultraCboAction.Size = new System.Drawing.Size(188, 21);
      this.ultraCboAction.TabIndex = 3;
      this.ultraCboAction.Text = "Accept";
      this.ultraCboAction.ValueChanged += new System.EventHandler(this.ultraCboAction_ValueChanged);
      // 
      // CustomActionForm
      // 
      this.AcceptButton = this.ultraBtnOK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Control;
      this.CancelButton = this.ultraBtnCancel;
      this.ClientSize = new System.Drawing.Size(373, 256);
      this.Controls.Add(this.ultraBtnOK);
      this.Controls.Add(this.ultraBtnCancel);
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.ultraCboAction);
      this.Controls.Add(this.ultraCboObjectType);
      this.Controls.Add(this.lblAction);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "CustomActionForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Customize Action Buttons";
      this.Load += new System.EventHandler(this.CustomActionForm_Load);
      ((System.ComponentModel.ISupportInitialize)(this.ultraCboObjectType)).EndInit();
      this.groupBox1.ResumeLayout(false);
      this.pnlClose.ResumeLayout(false);
      this.pnlAccept.ResumeLayout(false);
      this.pnlAccept.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.ultraCboStatus)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ultraCboAction)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private Infragistics.Win.UltraWinEditors.UltraComboEditor ultraCboObjectType;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.GroupBox groupBox1;
    private Infragistics.Win.Misc.UltraButton ultraBtnCancel;
    private Infragistics.Win.Misc.UltraButton ultraBtnOK;
    private System.Windows.Forms.Label lblAction;
    private Infragistics.Win.UltraWinEditors.UltraComboEditor ultraCboAction;
    private System.Windows.Forms.Panel pnlAccept;
    private Infragistics.Win.UltraWinEditors.UltraComboEditor ultraCboStatus;
    private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkGenerateHistory;
    private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkSetStatus;
    private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkSetAssigned;
    private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkTakeOwner;
    private System.Windows.Forms.Panel pnlClose;
    private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkCloseSetInactive;
  }
}
