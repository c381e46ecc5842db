/*
 * An About box: a white header panel shows the logo, the product name, the executable's file
 * version and a notice. A thin group box sits under the panel as a separator, and one OK button is
 * both the accept and the cancel button, so Enter and Esc both close the dialog with
 * DialogResult.OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Printing;
using Mesa;

namespace WelnoDex
{
	internal class AboutForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button _btnOk;
        private System.Windows.Forms.PictureBox _logo;
        private System.Windows.Forms.Label _prodName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label _version;

		internal AboutForm()
		{
			InitializeComponent();
            // This reads the file version of the running executable each time the form is built.
            // It must come after InitializeComponent, because the _version label is created there.
            _version.Text = String.Format("Version: {0}", System.Diagnostics.FileVersionInfo.GetVersionInfo(Application.ExecutablePath).FileVersion);
		}

		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
            this._btnOk = new System.Windows.Forms.Button();
            this._prodName = new System.Windows.Forms.Label();
            this._logo = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this._version = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this._logo)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _btnOk
            // 
            this._btnOk.BackColor = System.Drawing.SystemColors.Control;
            this._btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._btnOk.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnOk.ForeColor = System.Drawing.Color.Black;
            this._btnOk.Location = new System.Drawing.Point(278, 155);
            this._btnOk.Name = "_btnOk";
            this._btnOk.Size = new System.Drawing.Size(80, 24);
            this._btnOk.TabIndex = 11;
            this._btnOk.Text = "OK";
            this._btnOk.UseVisualStyleBackColor = false;
            // 
            // _prodName
            // 
            this._prodName.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._prodName.ForeColor = System.Drawing.Color.Black;
            this._prodName.Location = new System.Drawing.Point(69, 52);
            this._prodName.Name = "_prodName";
            this._prodName.Size = new System.Drawing.Size(235, 18);
            this._prodName.TabIndex = 0;
            this._prodName.Text = "Form Designer";
            this._prodName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _logo
            // 
            this._logo.Image = global::WelnoDex.Properties.Resources.Logo;
            this._logo.Location = new System.Drawing.Point(57, -13);
            this._logo.Name = "_logo";
            this._logo.Size = new System.Drawing.Size(259, 65);
            this._logo.TabIndex = 4;
            this._logo.TabStop = false;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Location = new System.Drawing.Point(22, 125);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(336, 16);
            this.label1.TabIndex = 26;
            this.label1.Text = "Copyright (c) 2010 Torlaro, Inc. All rights reserved.";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this._version);
            this.panel1.Controls.Add(this._logo);
            this.panel1.Controls.Add(this._prodName);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(372, 146);
            this.panel1.TabIndex = 28;
            // 
            // _version
            // 
            this._version.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._version.ForeColor = System.Drawing.SystemColors.ControlText;
            this._version.Location = new System.Drawing.Point(57, 70);
            this._version.Name = "_version";
            this._version.Size = new System.Drawing.Size(259, 17);
            this._version.TabIndex = 30;
            this._version.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.Color.Transparent;
            this.groupBox1.ForeColor = System.Drawing.Color.Transparent;
            this.groupBox1.Location = new System.Drawing.Point(-9, 144);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(437, 3);
            this.groupBox1.TabIndex = 29;
            this.groupBox1.TabStop = false;
            // 
            // AboutForm
            // 
            this.AcceptButton = this._btnOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this._btnOk;
            this.ClientSize = new System.Drawing.Size(372, 191);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this._btnOk);
            this.ForeColor = System.Drawing.Color.Black;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "About WelnoDex";
            ((System.ComponentModel.ISupportInitialize)(this._logo)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
	}
}
