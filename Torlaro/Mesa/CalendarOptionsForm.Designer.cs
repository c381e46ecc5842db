namespace Mesa
{
	partial class CalendarOptionsForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			Infragistics.Win.ValueListItem valueListItem1 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem2 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem3 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem4 = new Infragistics.Win.ValueListItem();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.gbxCalendarOptions = new System.Windows.Forms.GroupBox();
			this.cbxContact = new System.Windows.Forms.CheckBox();
			this.cbxPhoneNbr = new System.Windows.Forms.CheckBox();
			this.cbxCompanyPhoneNbr = new System.Windows.Forms.CheckBox();
			this.cbxCompanyName = new System.Windows.Forms.CheckBox();
			this.cbxActivityType = new System.Windows.Forms.CheckBox();
			this.gbxReminderOptions = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.chkEmailContacts = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.chkPopup = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.chkEmailUsers = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.chkEmail = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.chkEmailMe = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.cboApptRemind = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
			this.dteTaskRemindTime = new Infragistics.Win.UltraWinEditors.UltraDateTimeEditor();
			this.numApptRemind = new Infragistics.Win.UltraWinEditors.UltraNumericEditor();
			this.chkTaskRemind = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.chkApptRemind = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.txtFollowUpPrefix = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.gbxCalendarOptions.SuspendLayout();
			this.gbxReminderOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cboApptRemind)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dteTaskRemindTime)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numApptRemind)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(376, 393);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.Location = new System.Drawing.Point(295, 393);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 6;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.OnOK);
			// 
			// gbxCalendarOptions
			// 
			this.gbxCalendarOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.gbxCalendarOptions.Controls.Add(this.cbxContact);
			this.gbxCalendarOptions.Controls.Add(this.cbxPhoneNbr);
			this.gbxCalendarOptions.Controls.Add(this.cbxCompanyPhoneNbr);
			this.gbxCalendarOptions.Controls.Add(this.cbxCompanyName);
			this.gbxCalendarOptions.Controls.Add(this.cbxActivityType);
			this.gbxCalendarOptions.Location = new System.Drawing.Point(12, 227);
			this.gbxCalendarOptions.Name = "gbxCalendarOptions";
			this.gbxCalendarOptions.Size = new System.Drawing.Size(439, 155);
			this.gbxCalendarOptions.TabIndex = 7;
			this.gbxCalendarOptions.TabStop = false;
			this.gbxCalendarOptions.Text = "Information to display on calendar:";
			// 
			// cbxContact
			// 
			this.cbxContact.AutoSize = true;
			this.cbxContact.Location = new System.Drawing.Point(16, 27);
			this.cbxContact.Name = "cbxContact";
			this.cbxContact.Size = new System.Drawing.Size(92, 17);
			this.cbxContact.TabIndex = 9;
			this.cbxContact.Text = "Contact name";
			this.cbxContact.UseVisualStyleBackColor = true;
			// 
			// cbxPhoneNbr
			// 
			this.cbxPhoneNbr.AutoSize = true;
			this.cbxPhoneNbr.Location = new System.Drawing.Point(16, 115);
			this.cbxPhoneNbr.Name = "cbxPhoneNbr";
			this.cbxPhoneNbr.Size = new System.Drawing.Size(141, 17);
			this.cbxPhoneNbr.TabIndex = 8;
			this.cbxPhoneNbr.Text = "Contact's phone number";
			this.cbxPhoneNbr.UseVisualStyleBackColor = true;
			// 
			// cbxCompanyPhoneNbr
			// 
			this.cbxCompanyPhoneNbr.AutoSize = true;
			this.cbxCompanyPhoneNbr.Location = new System.Drawing.Point(16, 93);
			this.cbxCompanyPhoneNbr.Name = "cbxCompanyPhoneNbr";
			this.cbxCompanyPhoneNbr.Size = new System.Drawing.Size(123, 17);
			this.cbxCompanyPhoneNbr.TabIndex = 7;
			this.cbxCompanyPhoneNbr.Text = "Work phone number";
			this.cbxCompanyPhoneNbr.UseVisualStyleBackColor = true;
			// 
			// cbxCompanyName
			// 
			this.cbxCompanyName.AutoSize = true;
			this.cbxCompanyName.Location = new System.Drawing.Point(16, 71);
			this.cbxCompanyName.Name = "cbxCompanyName";
			this.cbxCompanyName.Size = new System.Drawing.Size(99, 17);
			this.cbxCompanyName.TabIndex = 6;
			this.cbxCompanyName.Text = "Company name";
			this.cbxCompanyName.UseVisualStyleBackColor = true;
			// 
			// cbxActivityType
			// 
			this.cbxActivityType.AutoSize = true;
			this.cbxActivityType.Location = new System.Drawing.Point(16, 49);
			this.cbxActivityType.Name = "cbxActivityType";
			this.cbxActivityType.Size = new System.Drawing.Size(83, 17);
			this.cbxActivityType.TabIndex = 5;
			this.cbxActivityType.Text = "Activity type";
			this.cbxActivityType.UseVisualStyleBackColor = true;
			// 
			// gbxReminderOptions
			// 
			this.gbxReminderOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.gbxReminderOptions.Controls.Add(this.label2);
			this.gbxReminderOptions.Controls.Add(this.label1);
			this.gbxReminderOptions.Controls.Add(this.chkEmailContacts);
			this.gbxReminderOptions.Controls.Add(this.chkPopup);
			this.gbxReminderOptions.Controls.Add(this.chkEmailUsers);
			this.gbxReminderOptions.Controls.Add(this.chkEmail);
			this.gbxReminderOptions.Controls.Add(this.chkEmailMe);
			this.gbxReminderOptions.Location = new System.Drawing.Point(12, 66);
			this.gbxReminderOptions.Name = "gbxReminderOptions";
			this.gbxReminderOptions.Size = new System.Drawing.Size(439, 83);
			this.gbxReminderOptions.TabIndex = 8;
			this.gbxReminderOptions.TabStop = false;
			this.gbxReminderOptions.Text = "Reminder options";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(101, 26);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(47, 13);
			this.label2.TabIndex = 14;
			this.label2.Text = "Email to:";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(14, 25);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(22, 13);
			this.label1.TabIndex = 11;
			this.label1.Text = "By:";
			// 
			// chkEmailContacts
			// 
			this.chkEmailContacts.Enabled = false;
			this.chkEmailContacts.Location = new System.Drawing.Point(155, 55);
			this.chkEmailContacts.Name = "chkEmailContacts";
			this.chkEmailContacts.Size = new System.Drawing.Size(71, 23);
			this.chkEmailContacts.TabIndex = 17;
			this.chkEmailContacts.Text = "Contacts";
			this.chkEmailContacts.UseMnemonics = true;
			this.chkEmailContacts.CheckedChanged += new System.EventHandler(this.chkEmailMe_CheckedChanged);
			// 
			// chkPopup
			// 
			this.chkPopup.Location = new System.Drawing.Point(40, 22);
			this.chkPopup.Name = "chkPopup";
			this.chkPopup.Size = new System.Drawing.Size(57, 20);
			this.chkPopup.TabIndex = 12;
			this.chkPopup.Text = "Popup";
			this.chkPopup.UseMnemonics = true;
			// 
			// chkEmailUsers
			// 
			this.chkEmailUsers.Enabled = false;
			this.chkEmailUsers.Location = new System.Drawing.Point(155, 37);
			this.chkEmailUsers.Name = "chkEmailUsers";
			this.chkEmailUsers.Size = new System.Drawing.Size(55, 23);
			this.chkEmailUsers.TabIndex = 16;
			this.chkEmailUsers.Text = "Users";
			this.chkEmailUsers.UseMnemonics = true;
			this.chkEmailUsers.CheckedChanged += new System.EventHandler(this.chkEmailMe_CheckedChanged);
			// 
			// chkEmail
			// 
			this.chkEmail.Location = new System.Drawing.Point(40, 41);
			this.chkEmail.Name = "chkEmail";
			this.chkEmail.Size = new System.Drawing.Size(56, 20);
			this.chkEmail.TabIndex = 13;
			this.chkEmail.Text = "Email";
			this.chkEmail.UseMnemonics = true;
			this.chkEmail.CheckedChanged += new System.EventHandler(this.chkEmail_CheckedChanged);
			// 
			// chkEmailMe
			// 
			this.chkEmailMe.Enabled = false;
			this.chkEmailMe.Location = new System.Drawing.Point(155, 19);
			this.chkEmailMe.Name = "chkEmailMe";
			this.chkEmailMe.Size = new System.Drawing.Size(46, 23);
			this.chkEmailMe.TabIndex = 15;
			this.chkEmailMe.Text = "Me";
			this.chkEmailMe.UseMnemonics = true;
			this.chkEmailMe.CheckedChanged += new System.EventHandler(this.chkEmailMe_CheckedChanged);
			// 
			// cboApptRemind
			// 
			this.cboApptRemind.DropDownStyle = Infragistics.Win.DropDownStyle.DropDown;
			this.cboApptRemind.Enabled = false;
			valueListItem1.DataValue = "Minutes";
			valueListItem2.DataValue = "Hours";
			valueListItem3.DataValue = "Days";
			valueListItem4.DataValue = "Weeks";
			this.cboApptRemind.Items.AddRange(new Infragistics.Win.ValueListItem[] {
			valueListItem1,
			valueListItem2,
			valueListItem3,
			valueListItem4});
			this.cboApptRemind.Location = new System.Drawing.Point(274, 12);
			this.cboApptRemind.Name = "cboApptRemind";
			this.cboApptRemind.Size = new System.Drawing.Size(96, 21);
			this.cboApptRemind.TabIndex = 11;
			// 
			// dteTaskRemindTime
			// 
			this.dteTaskRemindTime.DateTime = new System.DateTime(2010, 12, 3, 8, 0, 0, 0);
			this.dteTaskRemindTime.DropDownButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.Always;
			this.dteTaskRemindTime.Enabled = false;
			this.dteTaskRemindTime.FormatString = "t";
			this.dteTaskRemindTime.Location = new System.Drawing.Point(209, 39);
			this.dteTaskRemindTime.MaskInput = "{time}";
			this.dteTaskRemindTime.Name = "dteTaskRemindTime";
			this.dteTaskRemindTime.Nullable = false;
			this.dteTaskRemindTime.PromptChar = ' ';
			this.dteTaskRemindTime.Size = new System.Drawing.Size(161, 21);
			this.dteTaskRemindTime.SpinButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.OnMouseEnter;
			this.dteTaskRemindTime.TabIndex = 12;
			this.dteTaskRemindTime.Value = new System.DateTime(2010, 12, 3, 8, 0, 0, 0);
			this.dteTaskRemindTime.BeforeEditorButtonDropDown += new Infragistics.Win.UltraWinEditors.BeforeEditorButtonDropDownEventHandler(this.dteTaskRemindTime_BeforeEditorButtonDropDown);
			// 
			// numApptRemind
			// 
			this.numApptRemind.Enabled = false;
			this.numApptRemind.FormatString = "N0";
			this.numApptRemind.Location = new System.Drawing.Point(209, 12);
			this.numApptRemind.MaxValue = 99999;
			this.numApptRemind.MinValue = 0;
			this.numApptRemind.Name = "numApptRemind";
			this.numApptRemind.PromptChar = ' ';
			this.numApptRemind.Size = new System.Drawing.Size(59, 21);
			this.numApptRemind.TabIndex = 10;
			this.numApptRemind.Value = 15;
			this.numApptRemind.ValueChanged += new System.EventHandler(this.numApptRemind_ValueChanged);
			// 
			// chkTaskRemind
			// 
			this.chkTaskRemind.Location = new System.Drawing.Point(12, 39);
			this.chkTaskRemind.Name = "chkTaskRemind";
			this.chkTaskRemind.Size = new System.Drawing.Size(191, 21);
			this.chkTaskRemind.TabIndex = 14;
			this.chkTaskRemind.Text = "Default task reminders:";
			this.chkTaskRemind.CheckedChanged += new System.EventHandler(this.chkApptRemind_CheckedChanged);
			// 
			// chkApptRemind
			// 
			this.chkApptRemind.Location = new System.Drawing.Point(12, 12);
			this.chkApptRemind.Name = "chkApptRemind";
			this.chkApptRemind.Size = new System.Drawing.Size(191, 21);
			this.chkApptRemind.TabIndex = 14;
			this.chkApptRemind.Text = "Default appointment reminders:";
			this.chkApptRemind.CheckedChanged += new System.EventHandler(this.chkApptRemind_CheckedChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.txtFollowUpPrefix);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Location = new System.Drawing.Point(12, 155);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(439, 66);
			this.groupBox1.TabIndex = 15;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Follow-up options";
			// 
			// txtFollowUpPrefix
			// 
			this.txtFollowUpPrefix.Location = new System.Drawing.Point(112, 24);
			this.txtFollowUpPrefix.Name = "txtFollowUpPrefix";
			this.txtFollowUpPrefix.Size = new System.Drawing.Size(254, 20);
			this.txtFollowUpPrefix.TabIndex = 1;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(14, 22);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(92, 23);
			this.label3.TabIndex = 0;
			this.label3.Text = "Follow-up prefix:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// CalendarOptionsForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(463, 428);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.chkApptRemind);
			this.Controls.Add(this.chkTaskRemind);
			this.Controls.Add(this.cboApptRemind);
			this.Controls.Add(this.dteTaskRemindTime);
			this.Controls.Add(this.numApptRemind);
			this.Controls.Add(this.gbxReminderOptions);
			this.Controls.Add(this.gbxCalendarOptions);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(469, 456);
			this.Name = "CalendarOptionsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Calendar Options";
			this.Load += new System.EventHandler(this.CalendarOptionsForm_Load);
			this.gbxCalendarOptions.ResumeLayout(false);
			this.gbxCalendarOptions.PerformLayout();
			this.gbxReminderOptions.ResumeLayout(false);
			this.gbxReminderOptions.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.cboApptRemind)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dteTaskRemindTime)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numApptRemind)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.GroupBox gbxCalendarOptions;
		private System.Windows.Forms.CheckBox cbxPhoneNbr;
		private System.Windows.Forms.CheckBox cbxCompanyPhoneNbr;
		private System.Windows.Forms.CheckBox cbxCompanyName;
		private System.Windows.Forms.CheckBox cbxActivityType;
		private System.Windows.Forms.CheckBox cbxContact;
		private System.Windows.Forms.GroupBox gbxReminderOptions;
		private Infragistics.Win.UltraWinEditors.UltraComboEditor cboApptRemind;
		private Infragistics.Win.UltraWinEditors.UltraDateTimeEditor dteTaskRemindTime;
		private Infragistics.Win.UltraWinEditors.UltraNumericEditor numApptRemind;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor chkTaskRemind;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor chkApptRemind;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor chkEmailContacts;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor chkPopup;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor chkEmailUsers;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor chkEmail;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor chkEmailMe;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox txtFollowUpPrefix;
		private System.Windows.Forms.Label label3;
	}
}
