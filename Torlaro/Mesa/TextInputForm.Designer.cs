namespace Mesa
{
    partial class TextInputForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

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
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextInputForm));
            this.ultrabtnCancel = new Infragistics.Win.Misc.UltraButton();
            this.ultrabtnOK = new Infragistics.Win.Misc.UltraButton();
            this.label1 = new Infragistics.Win.Misc.UltraLabel();
            this.lblDirections = new Infragistics.Win.Misc.UltraLabel();
            this.numValue = new Infragistics.Win.UltraWinEditors.UltraNumericEditor();
            this.dteValue = new Infragistics.Win.UltraWinEditors.UltraDateTimeEditor();
            this.cboValue = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            this.txtValue = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.chkValue = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.numValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dteValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtValue)).BeginInit();
            this.SuspendLayout();
            // 
            // ultrabtnCancel
            // 
            this.ultrabtnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ultrabtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ultrabtnCancel.ImageSize = new System.Drawing.Size(75, 16);
            this.ultrabtnCancel.Location = new System.Drawing.Point(304, 93);
            this.ultrabtnCancel.Name = "ultrabtnCancel";
            this.ultrabtnCancel.Size = new System.Drawing.Size(75, 23);
            this.ultrabtnCancel.TabIndex = 4;
            this.ultrabtnCancel.Text = "&Cancel";
            // 
            // ultrabtnOK
            // 
            this.ultrabtnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ultrabtnOK.ImageSize = new System.Drawing.Size(75, 16);
            this.ultrabtnOK.Location = new System.Drawing.Point(223, 93);
            this.ultrabtnOK.Name = "ultrabtnOK";
            this.ultrabtnOK.Size = new System.Drawing.Size(75, 23);
            this.ultrabtnOK.TabIndex = 3;
            this.ultrabtnOK.Text = "&OK";
            this.ultrabtnOK.Click += new System.EventHandler(this.ultrabtnOK_Click);
            // 
            // label1
            // 
            appearance1.AlphaLevel = ((short)(60));
            appearance1.BackColor = System.Drawing.SystemColors.Control;
            appearance1.BackColorAlpha = Infragistics.Win.Alpha.Opaque;
            appearance1.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            appearance1.ForegroundAlpha = Infragistics.Win.Alpha.Transparent;
            appearance1.TextHAlignAsString = "Left";
            appearance1.TextVAlignAsString = "Top";
            this.label1.Appearance = appearance1;
            this.label1.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.Etched;
            this.label1.Location = new System.Drawing.Point(12, 43);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(90, 32);
            this.label1.TabIndex = 1;
            this.label1.Text = "New name:";
            // 
            // lblDirections
            // 
            this.lblDirections.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance2.TextHAlignAsString = "Left";
            appearance2.TextVAlignAsString = "Middle";
            this.lblDirections.Appearance = appearance2;
            this.lblDirections.Location = new System.Drawing.Point(12, 12);
            this.lblDirections.Name = "lblDirections";
            this.lblDirections.Size = new System.Drawing.Size(367, 22);
            this.lblDirections.TabIndex = 0;
            this.lblDirections.Text = "Enter the name of the new item.";
            // 
            // numValue
            // 
            this.numValue.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.numValue.Location = new System.Drawing.Point(108, 41);
            this.numValue.Name = "numValue";
            this.numValue.PromptChar = ' ';
            this.numValue.Size = new System.Drawing.Size(271, 21);
            this.numValue.TabIndex = 2;
            this.numValue.ValueChanged += new System.EventHandler(this.txtNewName_TextChanged);
            // 
            // dteValue
            // 
            this.dteValue.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dteValue.Location = new System.Drawing.Point(108, 41);
            this.dteValue.Name = "dteValue";
            this.dteValue.Size = new System.Drawing.Size(271, 21);
            this.dteValue.TabIndex = 2;
            this.dteValue.Value = null;
            this.dteValue.ValueChanged += new System.EventHandler(this.txtNewName_TextChanged);
            // 
            // cboValue
            // 
            this.cboValue.AlwaysInEditMode = true;
            this.cboValue.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cboValue.Location = new System.Drawing.Point(108, 41);
            this.cboValue.Name = "cboValue";
            this.cboValue.Size = new System.Drawing.Size(271, 21);
            this.cboValue.TabIndex = 2;
            this.cboValue.ValueChanged += new System.EventHandler(this.txtNewName_TextChanged);
            // 
            // txtValue
            // 
            this.txtValue.AlwaysInEditMode = true;
            this.txtValue.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtValue.Location = new System.Drawing.Point(108, 41);
            this.txtValue.Name = "txtValue";
            this.txtValue.Size = new System.Drawing.Size(271, 21);
            this.txtValue.TabIndex = 2;
            this.txtValue.ValueChanged += new System.EventHandler(this.txtNewName_TextChanged);
            // 
            // chkValue
            // 
            this.chkValue.AutoSize = true;
            this.chkValue.Location = new System.Drawing.Point(108, 45);
            this.chkValue.Name = "chkValue";
            this.chkValue.Size = new System.Drawing.Size(15, 14);
            this.chkValue.TabIndex = 5;
            this.chkValue.UseVisualStyleBackColor = true;
            // 
            // TextInputForm
            // 
            this.AcceptButton = this.ultrabtnOK;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.ultrabtnCancel;
            this.ClientSize = new System.Drawing.Size(391, 128);
            this.Controls.Add(this.chkValue);
            this.Controls.Add(this.txtValue);
            this.Controls.Add(this.cboValue);
            this.Controls.Add(this.dteValue);
            this.Controls.Add(this.numValue);
            this.Controls.Add(this.lblDirections);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ultrabtnCancel);
            this.Controls.Add(this.ultrabtnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(255, 134);
            this.Name = "TextInputForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "New Item Name";
            this.Load += new System.EventHandler(this.NewObjNameForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dteValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtValue)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Infragistics.Win.UltraWinEditors.UltraTextEditor txtValue;
        private Infragistics.Win.Misc.UltraButton ultrabtnCancel;
        private Infragistics.Win.Misc.UltraLabel label1;
        private Infragistics.Win.Misc.UltraLabel lblDirections;
        private Infragistics.Win.UltraWinEditors.UltraNumericEditor numValue;
        private Infragistics.Win.UltraWinEditors.UltraDateTimeEditor dteValue;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor cboValue;
        private Infragistics.Win.Misc.UltraButton ultrabtnOK;
        private System.Windows.Forms.CheckBox chkValue;
    }
}
