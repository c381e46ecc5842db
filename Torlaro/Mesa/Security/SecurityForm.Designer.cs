namespace Mesa.Security
{
  partial class SecurityForm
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SecurityForm));
      this.ultraBtnOK = new Infragistics.Win.Misc.UltraButton();
      this.ultraBtnCancel = new Infragistics.Win.Misc.UltraButton();
      this.ultraBtnApply = new Infragistics.Win.Misc.UltraButton();
      this.securityControl1 = new Mesa.Security.SecurityControl();
      this.pnlButtonHolder = new System.Windows.Forms.Panel();
      this.pnlOkCancel = new System.Windows.Forms.Panel();
      this.pnlApplyButton = new System.Windows.Forms.Panel();
      this.pnlButtonHolder.SuspendLayout();
      this.pnlOkCancel.SuspendLayout();
      this.pnlApplyButton.SuspendLayout();
      this.SuspendLayout();
      // 
      // ultraBtnOK
      // 
      this.ultraBtnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.ultraBtnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.ultraBtnOK.Location = new System.Drawing.Point(0, 0);
      this.ultraBtnOK.Name = "ultraBtnOK";
      this.ultraBtnOK.Size = new System.Drawing.Size(75, 23);
      this.ultraBtnOK.TabIndex = 0;
      this.ultraBtnOK.Text = "OK";
      this.ultraBtnOK.Click += new System.EventHandler(this.ultraBtnOK_Click);
      // 
      // ultraBtnCancel
      // 
      this.ultraBtnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.ultraBtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.ultraBtnCancel.Location = new System.Drawing.Point(81, 0);
      this.ultraBtnCancel.Name = "ultraBtnCancel";
      this.ultraBtnCancel.Size = new System.Drawing.Size(75, 23);
      this.ultraBtnCancel.TabIndex = 1;
      this.ultraBtnCancel.Text = "Cancel";
      this.ultraBtnCancel.Click += new System.EventHandler(this.ultraBtnCancel_Click);
      // 
      // ultraBtnApply
      // 
      this.ultraBtnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.ultraBtnApply.Location = new System.Drawing.Point(0, 0);
      this.ultraBtnApply.Name = "ultraBtnApply";
      this.ultraBtnApply.Size = new System.Drawing.Size(75, 23);
      this.ultraBtnApply.TabIndex = 0;
      this.ultraBtnApply.Text = "Apply";
      this.ultraBtnApply.Click += new System.EventHandler(this.ultraBtnApply_Click);
      // 
      // securityControl1
      // 
      this.securityControl1.AccessLevel = MesaUtilities.AccessLevel.None;
      this.securityControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.securityControl1.Location = new System.Drawing.Point(12, 12);
      this.securityControl1.Name = "securityControl1";
      this.securityControl1.ObjectId = new System.Guid("00000000-0000-0000-0000-000000000000");
      this.securityControl1.ObjectList = null;
      this.securityControl1.OwnerId = new System.Guid("00000000-0000-0000-0000-000000000000");
      this.securityControl1.SecurityTable = null;
      this.securityControl1.SecurityType = Mesa.Security.SecurityType.ObjectSecurity;
      this.securityControl1.Size = new System.Drawing.Size(373, 566);
      this.securityControl1.TabIndex = 0;
      this.securityControl1.SecurityChanged += new System.EventHandler(this.securityControl1_SecurityChanged);
      // 
      // pnlButtonHolder
      // 
      this.pnlButtonHolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.pnlButtonHolder.Controls.Add(this.pnlOkCancel);
      this.pnlButtonHolder.Controls.Add(this.pnlApplyButton);
      this.pnlButtonHolder.Location = new System.Drawing.Point(148, 591);
      this.pnlButtonHolder.Name = "pnlButtonHolder";
      this.pnlButtonHolder.Size = new System.Drawing.Size(237, 23);
      this.pnlButtonHolder.TabIndex = 1;
      // 
      // pnlOkCancel
      // 
      this.pnlOkCancel.Controls.Add(this.ultraBtnOK);
      this.pnlOkCancel.Controls.Add(this.ultraBtnCancel);
      this.pnlOkCancel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnlOkCancel.Location = new System.Drawing.Point(0, 0);
      this.pnlOkCancel.Name = "pnlOkCancel";
      this.pnlOkCancel.Size = new System.Drawing.Size(162, 23);
      this.pnlOkCancel.TabIndex = 0;
      // 
      // pnlApplyButton
      // 
      this.pnlApplyButton.Controls.Add(this.ultraBtnApply);
      this.pnlApplyButton.Dock = System.Windows.Forms.DockStyle.Right;
      this.pnlApplyButton.Location = new System.Drawing.Point(162, 0);
      this.pnlApplyButton.Name = "pnlApplyButton";
      this.pnlApplyButton.Size = new System.Drawing.Size(75, 23);
      this.pnlApplyButton.TabIndex = 1;
      // 
      // SecurityForm
      // 
      this.AcceptButton = this.ultraBtnOK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.ultraBtnCancel;
      this.ClientSize = new System.Drawing.Size(400, 626);
      this.Controls.Add(this.securityControl1);
      this.Controls.Add(this.pnlButtonHolder);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MinimumSize = new System.Drawing.Size(272, 448);
      this.Name = "SecurityForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Security Settings";
      this.Load += new System.EventHandler(this.SecurityForm_Load);
      this.pnlButtonHolder.ResumeLayout(false);
      this.pnlOkCancel.ResumeLayout(false);
      this.pnlApplyButton.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    private SecurityControl securityControl1;
    private Infragistics.Win.Misc.UltraButton ultraBtnOK;
    private Infragistics.Win.Misc.UltraButton ultraBtnCancel;
    private Infragistics.Win.Misc.UltraButton ultraBtnApply;
    private System.Windows.Forms.Panel pnlButtonHolder;
    private System.Windows.Forms.Panel pnlOkCancel;
    private System.Windows.Forms.Panel pnlApplyButton;
  }
}
