/*
 * Provides a WinForms panel for sub-report criteria where the user picks activity kinds
 * (appointments, tasks) and a start date. ScreenToStructure copies the panel into a SubReportInfo,
 * and StructureToScreen loads one back. While loading, StructureToScreen sets _bLoading, so the
 * CheckedChanged and DateChanged handlers, which both go through FireChangedEvent, do not raise
 * Changed for programmatic edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FindObject;
using Mesa;
using System.Diagnostics;

namespace GartaTec
{
	public class SubRepCriteriaActivities : UserControl, ISubreportCriteria
	{
		#region Private variables
		private System.ComponentModel.IContainer components;
		private DateSelectorCtrl2 dateStartRange;
		private GroupBox groupBox1;
		private CheckBox chkAppointments;
		private CheckBox chkTask;
		private Label label1;
		/// <summary>
		/// True only inside StructureToScreen; it suppresses Changed while the panel is being
		/// filled.
		/// </summary>
		private bool _bLoading = false;

		#endregion

		#region Events

		/// <summary>
		/// Raised after user edits to either checkbox or the start date, never during
		/// StructureToScreen.
		/// </summary>
		public event SubRepCriteriaDefaultChanged Changed;
		#endregion Events


		#region Constructors
		public SubRepCriteriaActivities()
		{
			this.InitializeComponent();
		}

		#endregion Constructors

		#region Public methods
		public void ScreenToStructure(ref SubReportInfo subReportInfo)
		{
			// The three checks run in order, so a later match overwrites an earlier one: Task
			// beats Appointment, and with both boxes ticked the last check sets Both. With neither
			// ticked, ActivityType keeps whatever value it already had.
			if (this.chkAppointments.Checked)
				subReportInfo.ActivityType = ReportActivityTypes.Appointment;

			if (this.chkTask.Checked)
				subReportInfo.ActivityType = ReportActivityTypes.Task;

			if ((this.chkTask.Checked) && (this.chkAppointments.Checked))
				subReportInfo.ActivityType = ReportActivityTypes.Both;

			subReportInfo.DateRangeInfo.FromDateSelector(this.dateStartRange);
		}

		public void StructureToScreen(SubReportInfo subReportInfo)
		{
			this._bLoading = true;

			// Any other ActivityType value leaves both checkboxes unchanged.
			switch (subReportInfo.ActivityType)
			{
				case ReportActivityTypes.Task:
					this.chkAppointments.Checked = false;
					this.chkTask.Checked = true;
					break;
				case ReportActivityTypes.Appointment:
					this.chkAppointments.Checked = true;
					this.chkTask.Checked = false;
					break;
				case ReportActivityTypes.Both:
					this.chkAppointments.Checked = true;
					this.chkTask.Checked = true;
					break;
			}

			// The date is loaded while _bLoading is still set, so any change it causes is not
			// reported.
			subReportInfo.DateRangeInfo.ToDateSelector(ref this.dateStartRange);

			this._bLoading = false;
		}

		/// <summary>
		/// This panel adds no conditions, so callers always get an empty list.
		/// </summary>
		public void GetConditions(out List<Condition> conditions)
		{
			conditions = new List<Condition>();
		}
		#endregion Public methods

		#region Private methods

		/// <summary>
		/// Called from both change handlers.
		/// </summary>
		private void FireChangedEvent()
		{
			// The handlers run synchronously on the thread that raised the control's change
			// event, so they may touch UI directly.
			if (!this._bLoading && Changed != null)
			{
				EventArgs e = new EventArgs();
				Changed(this, e);
			}
		}

		#endregion Private methods

		#region Events

		private void OnActivityTypeChanged(object sender, EventArgs e)
		{
			FireChangedEvent();
		}

		private void OnStartDateChanged(object sender, EventArgs e)
		{
			FireChangedEvent();
		}
		#endregion Events

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.dateStartRange = new Mesa.DateSelectorCtrl2();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkAppointments = new System.Windows.Forms.CheckBox();
            this.chkTask = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dateStartRange
            // 
            this.dateStartRange.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.dateStartRange.BackColor = System.Drawing.Color.Transparent;
            this.dateStartRange.Location = new System.Drawing.Point(11, 109);
            this.dateStartRange.Name = "dateStartRange";
            this.dateStartRange.ShowDateRange = false;
            this.dateStartRange.Size = new System.Drawing.Size(185, 21);
            this.dateStartRange.TabIndex = 2;
            this.dateStartRange.DateChanged += new Mesa.DateChangeEventHandler(this.OnStartDateChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkAppointments);
            this.groupBox1.Controls.Add(this.chkTask);
            this.groupBox1.Location = new System.Drawing.Point(7, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(200, 67);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = " Activity type ";
            // 
            // chkAppointments
            // 
            this.chkAppointments.AutoSize = true;
            this.chkAppointments.Location = new System.Drawing.Point(21, 19);
            this.chkAppointments.Name = "chkAppointments";
            this.chkAppointments.Size = new System.Drawing.Size(90, 17);
            this.chkAppointments.TabIndex = 0;
            this.chkAppointments.Text = "&Appointments";
            this.chkAppointments.UseVisualStyleBackColor = true;
            this.chkAppointments.CheckedChanged += new System.EventHandler(this.OnActivityTypeChanged);
            // 
            // chkTask
            // 
            this.chkTask.AutoSize = true;
            this.chkTask.Location = new System.Drawing.Point(21, 42);
            this.chkTask.Name = "chkTask";
            this.chkTask.Size = new System.Drawing.Size(55, 17);
            this.chkTask.TabIndex = 1;
            this.chkTask.Text = "&Tasks";
            this.chkTask.UseVisualStyleBackColor = true;
            this.chkTask.CheckedChanged += new System.EventHandler(this.OnActivityTypeChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(11, 89);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Start date:";
            // 
            // SubRepCriteriaActivities
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dateStartRange);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Name = "SubRepCriteriaActivities";
            this.Size = new System.Drawing.Size(296, 150);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
