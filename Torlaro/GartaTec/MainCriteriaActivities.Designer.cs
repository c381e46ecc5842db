namespace GartaTec
{
    partial class MainCriteriaActivities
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.radioAllUsers = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkAppointments = new System.Windows.Forms.CheckBox();
            this.chkTask = new System.Windows.Forms.CheckBox();
            this.gbxScheduledFor = new System.Windows.Forms.GroupBox();
            this.lbxUsers = new System.Windows.Forms.ListBox();
            this.radioSelectedUsers = new System.Windows.Forms.RadioButton();
            this.radioJustMe = new System.Windows.Forms.RadioButton();
            this.dateStartRange = new Mesa.DateSelectorCtrl2();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.chkInactive = new System.Windows.Forms.CheckBox();
            this.chkCompleted = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.chkLow = new System.Windows.Forms.CheckBox();
            this.chkHigh = new System.Windows.Forms.CheckBox();
            this.chkMedium = new System.Windows.Forms.CheckBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.gbxScheduledFor.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioAllUsers
            // 
            this.radioAllUsers.AutoSize = true;
            this.radioAllUsers.Location = new System.Drawing.Point(21, 50);
            this.radioAllUsers.Name = "radioAllUsers";
            this.radioAllUsers.Size = new System.Drawing.Size(64, 17);
            this.radioAllUsers.TabIndex = 1;
            this.radioAllUsers.TabStop = true;
            this.radioAllUsers.Text = "&All users";
            this.radioAllUsers.UseVisualStyleBackColor = true;
            this.radioAllUsers.CheckedChanged += new System.EventHandler(this.OnScheduledForChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkAppointments);
            this.groupBox1.Controls.Add(this.chkTask);
            this.groupBox1.Location = new System.Drawing.Point(8, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(250, 67);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = " Activity type ";
            // 
            // chkAppointments
            // 
            this.chkAppointments.AutoSize = true;
            this.chkAppointments.Location = new System.Drawing.Point(19, 19);
            this.chkAppointments.Name = "chkAppointments";
            this.chkAppointments.Size = new System.Drawing.Size(90, 17);
            this.chkAppointments.TabIndex = 0;
            this.chkAppointments.Text = "&Appointments";
            this.chkAppointments.UseVisualStyleBackColor = true;
            this.chkAppointments.CheckedChanged += new System.EventHandler(this.OnActivityChanged);
            // 
            // chkTask
            // 
            this.chkTask.AutoSize = true;
            this.chkTask.Location = new System.Drawing.Point(19, 42);
            this.chkTask.Name = "chkTask";
            this.chkTask.Size = new System.Drawing.Size(55, 17);
            this.chkTask.TabIndex = 1;
            this.chkTask.Text = "&Tasks";
            this.chkTask.UseVisualStyleBackColor = true;
            this.chkTask.CheckedChanged += new System.EventHandler(this.OnActivityChanged);
            // 
            // gbxScheduledFor
            // 
            this.gbxScheduledFor.Controls.Add(this.lbxUsers);
            this.gbxScheduledFor.Controls.Add(this.radioSelectedUsers);
            this.gbxScheduledFor.Controls.Add(this.radioJustMe);
            this.gbxScheduledFor.Controls.Add(this.radioAllUsers);
            this.gbxScheduledFor.Location = new System.Drawing.Point(268, 3);
            this.gbxScheduledFor.Name = "gbxScheduledFor";
            this.gbxScheduledFor.Size = new System.Drawing.Size(309, 213);
            this.gbxScheduledFor.TabIndex = 4;
            this.gbxScheduledFor.TabStop = false;
            this.gbxScheduledFor.Text = "Scheduled for ";
            // 
            // lbxUsers
            // 
            this.lbxUsers.FormattingEnabled = true;
            this.lbxUsers.Location = new System.Drawing.Point(41, 106);
            this.lbxUsers.Name = "lbxUsers";
            this.lbxUsers.ScrollAlwaysVisible = true;
            this.lbxUsers.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.lbxUsers.Size = new System.Drawing.Size(254, 95);
            this.lbxUsers.Sorted = true;
            this.lbxUsers.TabIndex = 3;
            this.lbxUsers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnSelectedUsersKeyDown);
            // 
            // radioSelectedUsers
            // 
            this.radioSelectedUsers.AutoSize = true;
            this.radioSelectedUsers.Location = new System.Drawing.Point(21, 73);
            this.radioSelectedUsers.Name = "radioSelectedUsers";
            this.radioSelectedUsers.Size = new System.Drawing.Size(98, 17);
            this.radioSelectedUsers.TabIndex = 2;
            this.radioSelectedUsers.TabStop = true;
            this.radioSelectedUsers.Text = "&Selected users:";
            this.radioSelectedUsers.UseVisualStyleBackColor = true;
            this.radioSelectedUsers.Click += new System.EventHandler(this.OnScheduledUsersClicked);
            this.radioSelectedUsers.CheckedChanged += new System.EventHandler(this.OnScheduledForChanged);
            // 
            // radioJustMe
            // 
            this.radioJustMe.AutoSize = true;
            this.radioJustMe.Location = new System.Drawing.Point(21, 27);
            this.radioJustMe.Name = "radioJustMe";
            this.radioJustMe.Size = new System.Drawing.Size(61, 17);
            this.radioJustMe.TabIndex = 0;
            this.radioJustMe.TabStop = true;
            this.radioJustMe.Text = "&Just me";
            this.radioJustMe.UseVisualStyleBackColor = true;
            this.radioJustMe.CheckedChanged += new System.EventHandler(this.OnScheduledForChanged);
            // 
            // dateStartRange
            // 
            this.dateStartRange.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.dateStartRange.BackColor = System.Drawing.Color.Transparent;
            this.dateStartRange.Location = new System.Drawing.Point(21, 183);
            this.dateStartRange.Name = "dateStartRange";
            this.dateStartRange.ShowDateRange = false;
            this.dateStartRange.Size = new System.Drawing.Size(185, 21);
            this.dateStartRange.TabIndex = 3;
            this.dateStartRange.DateChanged += new Mesa.DateChangeEventHandler(this.OnStartDateChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.chkInactive);
            this.groupBox2.Controls.Add(this.chkCompleted);
            this.groupBox2.Location = new System.Drawing.Point(137, 74);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(121, 84);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Show ";
            // 
            // chkInactive
            // 
            this.chkInactive.AutoSize = true;
            this.chkInactive.Location = new System.Drawing.Point(19, 19);
            this.chkInactive.Name = "chkInactive";
            this.chkInactive.Size = new System.Drawing.Size(64, 17);
            this.chkInactive.TabIndex = 0;
            this.chkInactive.Text = "&Inactive";
            this.chkInactive.UseVisualStyleBackColor = true;
            this.chkInactive.CheckedChanged += new System.EventHandler(this.OnStatusChanged);
            // 
            // chkCompleted
            // 
            this.chkCompleted.AutoSize = true;
            this.chkCompleted.Location = new System.Drawing.Point(19, 42);
            this.chkCompleted.Name = "chkCompleted";
            this.chkCompleted.Size = new System.Drawing.Size(76, 17);
            this.chkCompleted.TabIndex = 1;
            this.chkCompleted.Text = "&Completed";
            this.chkCompleted.UseVisualStyleBackColor = true;
            this.chkCompleted.CheckedChanged += new System.EventHandler(this.OnStatusChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.chkLow);
            this.groupBox3.Controls.Add(this.chkHigh);
            this.groupBox3.Controls.Add(this.chkMedium);
            this.groupBox3.Location = new System.Drawing.Point(8, 74);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(123, 84);
            this.groupBox3.TabIndex = 1;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Priority";
            // 
            // chkLow
            // 
            this.chkLow.AutoSize = true;
            this.chkLow.Location = new System.Drawing.Point(19, 63);
            this.chkLow.Name = "chkLow";
            this.chkLow.Size = new System.Drawing.Size(46, 17);
            this.chkLow.TabIndex = 2;
            this.chkLow.Text = "&Low";
            this.chkLow.UseVisualStyleBackColor = true;
            this.chkLow.CheckedChanged += new System.EventHandler(this.OnPrioritiesChanged);
            // 
            // chkHigh
            // 
            this.chkHigh.AutoSize = true;
            this.chkHigh.Location = new System.Drawing.Point(19, 19);
            this.chkHigh.Name = "chkHigh";
            this.chkHigh.Size = new System.Drawing.Size(48, 17);
            this.chkHigh.TabIndex = 0;
            this.chkHigh.Text = "&High";
            this.chkHigh.UseVisualStyleBackColor = true;
            this.chkHigh.CheckedChanged += new System.EventHandler(this.OnPrioritiesChanged);
            // 
            // chkMedium
            // 
            this.chkMedium.AutoSize = true;
            this.chkMedium.Location = new System.Drawing.Point(19, 42);
            this.chkMedium.Name = "chkMedium";
            this.chkMedium.Size = new System.Drawing.Size(63, 17);
            this.chkMedium.TabIndex = 1;
            this.chkMedium.Text = "&Medium";
            this.chkMedium.UseVisualStyleBackColor = true;
            this.chkMedium.CheckedChanged += new System.EventHandler(this.OnPrioritiesChanged);
            // 
            // groupBox4
            // 
            this.groupBox4.Location = new System.Drawing.Point(8, 162);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(250, 54);
            this.groupBox4.TabIndex = 2;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = " Date range";
            // 
            // MainCriteriaActivities
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dateStartRange);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.gbxScheduledFor);
            this.Controls.Add(this.groupBox1);
            this.Name = "MainCriteriaActivities";
            this.Size = new System.Drawing.Size(589, 232);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.gbxScheduledFor.ResumeLayout(false);
            this.gbxScheduledFor.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.RadioButton radioAllUsers;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox gbxScheduledFor;
        private System.Windows.Forms.RadioButton radioSelectedUsers;
        private System.Windows.Forms.RadioButton radioJustMe;
        private System.Windows.Forms.ListBox lbxUsers;
        private Mesa.DateSelectorCtrl2 dateStartRange;
        private System.Windows.Forms.CheckBox chkAppointments;
        private System.Windows.Forms.CheckBox chkTask;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox chkInactive;
        private System.Windows.Forms.CheckBox chkCompleted;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox chkLow;
        private System.Windows.Forms.CheckBox chkHigh;
        private System.Windows.Forms.CheckBox chkMedium;
        private System.Windows.Forms.GroupBox groupBox4;
    }
}
