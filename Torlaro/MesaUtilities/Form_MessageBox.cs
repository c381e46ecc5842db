/*
 * Shows a modal message dialog with an icon, a wrapping message label, up to three buttons and an
 * optional check box strip along the bottom. Callers fill it in through SetButtons, SetMessage,
 * CheckBoxText and Image32 before it is shown. Each button's click copies that button's
 * DialogResult onto the form, which ends a modal ShowDialog. On Load the form hides the check box
 * strip when its label is empty, shrinks the form to match, and applies the custom image.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;





namespace MesaUtilities
{
	public class Form_MessageBox : System.Windows.Forms.Form
	{		
		/// <summary>
		/// Copied into pictureBox1 only during Load, so it must be set before the form is shown;
		/// null keeps the designer's default icon.
		/// </summary>
		private System.Drawing.Image image32;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private Panel Form_MessageBox_Fill_Panel;
		public Button btn3;
		public Button btn2;
		public Button btn1;
		private PictureBox pictureBox1;
		public Label lblMsg;          
		private CheckBox ultraChkDoNoShow;
        private Panel pnlDoNotShow;

		// Properties.
		public System.Drawing.Image Image32
		{		// Public - formal interface for PropertyGrid component to work.
			set 
			{	image32 = value; 
			} 
			get 
			{	return image32; 
			}
		}

		public string CheckBoxText
		{
			get
			{
				return this.ultraChkDoNoShow.Text;
			}
			set
			{
				this.ultraChkDoNoShow.Text = value;
				// Re-runs the visibility rule so a label set after Load still shows or hides the
				// strip, but the form height is not adjusted then.
				this.InitializeDoNotShowBox();
			}
		}

		public bool CheckBoxValue
		{
			get
			{
				return this.ultraChkDoNoShow.Checked;
			}
			set
			{
				this.ultraChkDoNoShow.Checked = value;
			}
		}

		public Form_MessageBox()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Uses the DialogResult that SetButtons stored on the button, so the form closes with the
		/// result that matches the button's caption.
		/// </summary>
		private void btn1_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = btn1.DialogResult;
		}

		private void btn2_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = btn2.DialogResult;
		}

		private void btn3_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = btn3.DialogResult;
		}

		private void Form_MessageBox_Fill_Panel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		}

		/// <summary>
		/// Buttons fill from the right: btn3 is the rightmost (x 306), then btn2 (225) and btn1
		/// (144). Buttons a case does not touch keep their current visibility.
		/// </summary>
		public void SetButtons(System.Windows.Forms.MessageBoxButtons messageBoxButtons)
		{
			switch(messageBoxButtons)
			{
				case System.Windows.Forms.MessageBoxButtons.AbortRetryIgnore:
					btn1.Text = "Abort";
					btn1.DialogResult = System.Windows.Forms.DialogResult.Abort;
					btn1.Visible = true;

					btn2.Text = "Retry";
					btn2.DialogResult = System.Windows.Forms.DialogResult.Retry;
					btn2.Visible = true;

					btn3.Text = "Ignore";
					btn3.DialogResult = System.Windows.Forms.DialogResult.Ignore;
					btn3.Visible = true;

					// Enter chooses Ignore and Escape chooses Abort.
					this.AcceptButton = btn3;
					this.CancelButton = btn1;

					break;

				case System.Windows.Forms.MessageBoxButtons.OK:
					btn3.Text = "OK";
					btn3.DialogResult = System.Windows.Forms.DialogResult.OK;
					btn3.Visible = true;		

					this.AcceptButton = btn3;
					
					break;

				case System.Windows.Forms.MessageBoxButtons.OKCancel:
					btn2.Text = "OK";
					btn2.DialogResult = System.Windows.Forms.DialogResult.OK;				
					btn2.Visible = true;

					btn3.Text = "Cancel";
					btn3.DialogResult = System.Windows.Forms.DialogResult.Cancel;					
					btn3.Visible = true;
					
					this.AcceptButton = btn2;
					this.CancelButton = btn3;

					break;

				case System.Windows.Forms.MessageBoxButtons.RetryCancel:
					btn2.Text = "Retry";
					btn2.DialogResult = System.Windows.Forms.DialogResult.Retry;
					btn2.Visible = true;

					btn3.Text = "Cancel";
					btn3.DialogResult = System.Windows.Forms.DialogResult.Cancel;					
					btn3.Visible = true;
					
					this.AcceptButton = btn2;
					this.CancelButton = btn3;

					break;

				case System.Windows.Forms.MessageBoxButtons.YesNo:
					btn2.Text = "Yes";
					btn2.DialogResult = System.Windows.Forms.DialogResult.Yes;
					btn2.Visible = true;

					btn3.Text = "No";
					btn3.DialogResult = System.Windows.Forms.DialogResult.No;					
					btn3.Visible = true;
					
					this.AcceptButton = btn2;
					this.CancelButton = btn3;

					break;

				case System.Windows.Forms.MessageBoxButtons.YesNoCancel:
					btn1.Text = "Yes";
					btn1.DialogResult = System.Windows.Forms.DialogResult.Yes;
					btn1.Visible = true;

					btn2.Text = "No";
					btn2.DialogResult = System.Windows.Forms.DialogResult.No;					
					btn2.Visible = true;

					btn3.Text = "Cancel";
					btn3.DialogResult = System.Windows.Forms.DialogResult.Cancel;					
					btn3.Visible = true;
					
					this.AcceptButton = btn1;
					this.CancelButton = btn3;

					break;

				// Any value not listed above is rejected rather than shown with a partial set of
				// buttons.
				default:
					throw new System.Exception("Unsupported");			
			}
		}

		public void SetMessage(string msg)
		{
			lblMsg.Text = msg;
			// The label auto-sizes with a maximum width of 225 and no height limit, so long text
			// wraps. Its full new height is added to the form, not just the growth. For example, a
			// 42-pixel label makes the form 42 pixels taller. The buttons are anchored to the
			// bottom, so they move down with it.
			int newlen = lblMsg.Height;
			this.Refresh();
			this.Height += newlen;
		}

		private void Form_MessageBox_Load(object sender, System.EventArgs e)
		{
			this.InitializeDoNotShowBox();

			if(!this.pnlDoNotShow.Visible)
			{
				// The strip is docked to the bottom and is 30 pixels tall. Hiding it alone would
				// leave a blank band, so the form loses that height once here.
				this.Height -= this.pnlDoNotShow.Height;
			}		

			if(image32 != null)
			{
				pictureBox1.Image = image32;
			}
		}

		private void InitializeDoNotShowBox() 
		{
			// A null or empty label hides the strip. Any text shows it.
			this.pnlDoNotShow.Visible = !string.IsNullOrEmpty(ultraChkDoNoShow.Text);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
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
			this.Form_MessageBox_Fill_Panel = new System.Windows.Forms.Panel();
			this.lblMsg = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.btn3 = new System.Windows.Forms.Button();
			this.btn2 = new System.Windows.Forms.Button();
			this.btn1 = new System.Windows.Forms.Button();
			this.ultraChkDoNoShow = new System.Windows.Forms.CheckBox();
			this.pnlDoNotShow = new System.Windows.Forms.Panel();
			this.Form_MessageBox_Fill_Panel.SuspendLayout();
			this.pnlDoNotShow.SuspendLayout();
			this.SuspendLayout();
			// 
			// Form_MessageBox_Fill_Panel
			// 
			this.Form_MessageBox_Fill_Panel.Controls.Add(this.lblMsg);
			this.Form_MessageBox_Fill_Panel.Controls.Add(this.pictureBox1);
			this.Form_MessageBox_Fill_Panel.Controls.Add(this.btn3);
			this.Form_MessageBox_Fill_Panel.Controls.Add(this.btn2);
			this.Form_MessageBox_Fill_Panel.Controls.Add(this.btn1);
			this.Form_MessageBox_Fill_Panel.Cursor = System.Windows.Forms.Cursors.Default;
			this.Form_MessageBox_Fill_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Form_MessageBox_Fill_Panel.Location = new System.Drawing.Point(0, 0);
			this.Form_MessageBox_Fill_Panel.Name = "Form_MessageBox_Fill_Panel";
			this.Form_MessageBox_Fill_Panel.Size = new System.Drawing.Size(390, 131);
			this.Form_MessageBox_Fill_Panel.TabIndex = 0;
			this.Form_MessageBox_Fill_Panel.Paint += new System.Windows.Forms.PaintEventHandler(this.Form_MessageBox_Fill_Panel_Paint);
			// 
			// lblMsg
			// 
			this.lblMsg.AutoSize = true;
			this.lblMsg.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblMsg.Location = new System.Drawing.Point(80, 17);
			this.lblMsg.MaximumSize = new System.Drawing.Size(225, 0);
			this.lblMsg.Name = "lblMsg";
			this.lblMsg.Size = new System.Drawing.Size(141, 14);
			this.lblMsg.TabIndex = 5;
			this.lblMsg.Text = "Your Message Here...";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = global::MesaUtilities.Properties.Resources.Exclam_321;
			this.pictureBox1.Location = new System.Drawing.Point(22, 17);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox1.TabIndex = 4;
			this.pictureBox1.TabStop = false;
			// 
			// btn3
			// 
			this.btn3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btn3.Location = new System.Drawing.Point(306, 99);
			this.btn3.Name = "btn3";
			this.btn3.Size = new System.Drawing.Size(75, 23);
			this.btn3.TabIndex = 3;
			this.btn3.Text = "OK";
			this.btn3.Click += new System.EventHandler(this.btn3_Click);
			// 
			// btn2
			// 
			this.btn2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btn2.Location = new System.Drawing.Point(225, 99);
			this.btn2.Name = "btn2";
			this.btn2.Size = new System.Drawing.Size(75, 23);
			this.btn2.TabIndex = 2;
			this.btn2.Text = "btn2";
			this.btn2.Visible = false;
			this.btn2.Click += new System.EventHandler(this.btn2_Click);
			// 
			// btn1
			// 
			this.btn1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btn1.Location = new System.Drawing.Point(144, 99);
			this.btn1.Name = "btn1";
			this.btn1.Size = new System.Drawing.Size(75, 23);
			this.btn1.TabIndex = 1;
			this.btn1.Text = "btn1";
			this.btn1.Visible = false;
			this.btn1.Click += new System.EventHandler(this.btn1_Click);
			// 
			// ultraChkDoNoShow
			// 
			this.ultraChkDoNoShow.Location = new System.Drawing.Point(6, 4);
			this.ultraChkDoNoShow.Name = "ultraChkDoNoShow";
			this.ultraChkDoNoShow.Size = new System.Drawing.Size(367, 20);
			this.ultraChkDoNoShow.TabIndex = 6;
			// 
			// pnlDoNotShow
			// 
			this.pnlDoNotShow.Controls.Add(this.ultraChkDoNoShow);
			this.pnlDoNotShow.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlDoNotShow.Location = new System.Drawing.Point(0, 131);
			this.pnlDoNotShow.Name = "pnlDoNotShow";
			this.pnlDoNotShow.Size = new System.Drawing.Size(390, 30);
			this.pnlDoNotShow.TabIndex = 7;
			// 
			// Form_MessageBox
			// 
			this.AcceptButton = this.btn3;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(390, 161);
			this.Controls.Add(this.Form_MessageBox_Fill_Panel);
			this.Controls.Add(this.pnlDoNotShow);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Form_MessageBox";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Torlaro";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.Form_MessageBox_Load);
			this.Form_MessageBox_Fill_Panel.ResumeLayout(false);
			this.Form_MessageBox_Fill_Panel.PerformLayout();
			this.pnlDoNotShow.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
