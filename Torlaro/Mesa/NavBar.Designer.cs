namespace Mesa
{
	partial class NavBar 
	{
		private System.ComponentModel.Container components = null;
		private Infragistics.Win.Misc.UltraLabel ultraLblObjName;
        private Infragistics.Win.Misc.UltraButton ultraButton1;
		private System.Windows.Forms.Panel panel1;
		private Infragistics.Win.UltraWinEditors.UltraPictureBox picIcon;
		private System.Windows.Forms.Panel panel2;
		private Infragistics.Win.Misc.UltraLabel lblItemType;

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
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            this.ultraLblObjName = new Infragistics.Win.Misc.UltraLabel();
            this.ultraButton1 = new Infragistics.Win.Misc.UltraButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.picIcon = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lblItemType = new Infragistics.Win.Misc.UltraLabel();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // ultraLblObjName
            // 
            appearance1.BackColor = System.Drawing.Color.Transparent;
            appearance1.ImageVAlign = Infragistics.Win.VAlign.Middle;
            appearance1.TextVAlignAsString = "Middle";
            this.ultraLblObjName.Appearance = appearance1;
            this.ultraLblObjName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraLblObjName.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.ultraLblObjName.ImageSize = new System.Drawing.Size(24, 24);
            this.ultraLblObjName.Location = new System.Drawing.Point(99, 0);
            this.ultraLblObjName.Name = "ultraLblObjName";
            this.ultraLblObjName.Size = new System.Drawing.Size(731, 177);
            this.ultraLblObjName.TabIndex = 13;
            this.ultraLblObjName.UseMnemonic = false;
            // 
            // ultraButton1
            // 
            appearance3.TextHAlignAsString = "Center";
            appearance3.TextVAlignAsString = "Middle";
            this.ultraButton1.Appearance = appearance3;
            this.ultraButton1.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007ScrollbarButton;
            this.ultraButton1.Dock = System.Windows.Forms.DockStyle.Top;
            this.ultraButton1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ultraButton1.Location = new System.Drawing.Point(0, 0);
            this.ultraButton1.Name = "ultraButton1";
            this.ultraButton1.ShowFocusRect = false;
            this.ultraButton1.ShowOutline = false;
            this.ultraButton1.Size = new System.Drawing.Size(20, 25);
            this.ultraButton1.TabIndex = 14;
            this.ultraButton1.Text = "x";
            this.ultraButton1.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.ultraButton1.Click += new System.EventHandler(this.ultraButton1_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ultraButton1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(830, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(20, 177);
            this.panel1.TabIndex = 15;
            // 
            // picIcon
            // 
            appearance5.TextHAlignAsString = "Center";
            appearance5.TextVAlignAsString = "Middle";
            this.picIcon.Appearance = appearance5;
            this.picIcon.BorderShadowColor = System.Drawing.Color.Empty;
            this.picIcon.Location = new System.Drawing.Point(34, 8);
            this.picIcon.Name = "picIcon";
            this.picIcon.ScaleImage = Infragistics.Win.ScaleImage.Always;
            this.picIcon.Size = new System.Drawing.Size(32, 32);
            this.picIcon.TabIndex = 16;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.picIcon);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(99, 177);
            this.panel2.TabIndex = 17;
            // 
            // lblItemType
            // 
            this.lblItemType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance7.TextHAlignAsString = "Left";
            appearance7.TextVAlignAsString = "Middle";
            this.lblItemType.Appearance = appearance7;
            this.lblItemType.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblItemType.Location = new System.Drawing.Point(18, 152);
            this.lblItemType.Name = "lblItemType";
            this.lblItemType.Size = new System.Drawing.Size(832, 25);
            this.lblItemType.TabIndex = 18;
            // 
            // NavBar
            // 
            this.AllowDrop = true;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.lblItemType);
            this.Controls.Add(this.ultraLblObjName);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.Name = "NavBar";
            this.Size = new System.Drawing.Size(850, 177);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

		}
	}
}
