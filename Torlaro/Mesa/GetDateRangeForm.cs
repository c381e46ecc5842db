/*
 * A modal dialog that asks for a date range through two editor-and-calendar pairs and keeps the
 * start no later than the end. On load it positions the controls in code, then seeds both views
 * from StartDate and EndDate, replacing out-of-range values with the current time. A calendar
 * change is copied into the editors, and leaving an editor copies its value into the calendars.
 * The settingInitialDates flag stops these write-backs from re-entering the handlers. OK copies
 * the calendar selections back into the properties.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinSchedule;


namespace Mesa
{
	public class GetDateRangeForm : System.Windows.Forms.Form
	{
		private Infragistics.Win.Misc.UltraButton ultrabtnOK;
		private Infragistics.Win.Misc.UltraButton ultrabtnCancel;
		private System.Windows.Forms.MonthCalendar monthCalendarStarting;
		private System.Windows.Forms.MonthCalendar monthCalendarEnding;
		private System.ComponentModel.IContainer components;
		private Infragistics.Win.UltraWinSchedule.UltraCalendarLook ultraCalendarLook1;
		private Infragistics.Win.UltraWinEditors.UltraDateTimeEditor ultraDteStart;
		private Infragistics.Win.UltraWinEditors.UltraDateTimeEditor ultraDteEnd;
		private System.Windows.Forms.Label lblStart;
		private System.Windows.Forms.Label lblEnd;
		/// <summary>
		/// Guard flag: true while code itself writes to the controls, so DatesChanged and
		/// UpdateFromDateEditors return at once instead of feeding each other's changes back.
		/// </summary>
		private bool settingInitialDates = false;


		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.ultrabtnOK = new Infragistics.Win.Misc.UltraButton();
			this.ultrabtnCancel = new Infragistics.Win.Misc.UltraButton();
			this.monthCalendarStarting = new System.Windows.Forms.MonthCalendar();
			this.monthCalendarEnding = new System.Windows.Forms.MonthCalendar();
			this.ultraCalendarLook1 = new Infragistics.Win.UltraWinSchedule.UltraCalendarLook(this.components);
			this.ultraDteStart = new Infragistics.Win.UltraWinEditors.UltraDateTimeEditor();
			this.ultraDteEnd = new Infragistics.Win.UltraWinEditors.UltraDateTimeEditor();
			this.lblStart = new System.Windows.Forms.Label();
			this.lblEnd = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.ultraDteStart)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraDteEnd)).BeginInit();
			this.SuspendLayout();
			// 
			// ultrabtnOK
			// 
			this.ultrabtnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ultrabtnOK.Location = new System.Drawing.Point(357, 244);
			this.ultrabtnOK.Name = "ultrabtnOK";
			this.ultrabtnOK.Size = new System.Drawing.Size(75, 23);
			this.ultrabtnOK.TabIndex = 6;
			this.ultrabtnOK.Text = "OK";
			this.ultrabtnOK.Click += new System.EventHandler(this.ultrabtnOK_Click);
			// 
			// ultrabtnCancel
			// 
			this.ultrabtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ultrabtnCancel.Location = new System.Drawing.Point(438, 244);
			this.ultrabtnCancel.Name = "ultrabtnCancel";
			this.ultrabtnCancel.Size = new System.Drawing.Size(75, 23);
			this.ultrabtnCancel.TabIndex = 7;
			this.ultrabtnCancel.Text = "Cancel";
			// 
			// monthCalendarStarting
			// 
			this.monthCalendarStarting.Location = new System.Drawing.Point(18, 61);
			this.monthCalendarStarting.MaxSelectionCount = 1;
			this.monthCalendarStarting.Name = "monthCalendarStarting";
			this.monthCalendarStarting.TabIndex = 4;
			this.monthCalendarStarting.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.DatesChanged);
			// 
			// monthCalendarEnding
			// 
			this.monthCalendarEnding.Location = new System.Drawing.Point(263, 60);
			this.monthCalendarEnding.MaxSelectionCount = 1;
			this.monthCalendarEnding.Name = "monthCalendarEnding";
			this.monthCalendarEnding.TabIndex = 5;
			this.monthCalendarEnding.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.DatesChanged);
			// 
			// ultraDteStart
			// 
			this.ultraDteStart.DropDownButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.Never;
			this.ultraDteStart.FormatString = "d";
			this.ultraDteStart.Location = new System.Drawing.Point(18, 28);
			this.ultraDteStart.Name = "ultraDteStart";
			this.ultraDteStart.Nullable = false;
			this.ultraDteStart.Size = new System.Drawing.Size(227, 21);
			this.ultraDteStart.SpinWrap = true;
			this.ultraDteStart.TabIndex = 1;
			this.ultraDteStart.Leave += new System.EventHandler(this.OnDateEditorLeave);
			// 
			// ultraDteEnd
			// 
			this.ultraDteEnd.DropDownButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.Never;
			this.ultraDteEnd.FormatString = "d";
			this.ultraDteEnd.Location = new System.Drawing.Point(263, 27);
			this.ultraDteEnd.Name = "ultraDteEnd";
			this.ultraDteEnd.Nullable = false;
			this.ultraDteEnd.Size = new System.Drawing.Size(227, 21);
			this.ultraDteEnd.SpinWrap = true;
			this.ultraDteEnd.TabIndex = 3;
			this.ultraDteEnd.Leave += new System.EventHandler(this.OnDateEditorLeave);
			// 
			// lblStart
			// 
			this.lblStart.Location = new System.Drawing.Point(18, 12);
			this.lblStart.Name = "lblStart";
			this.lblStart.Size = new System.Drawing.Size(227, 16);
			this.lblStart.TabIndex = 0;
			this.lblStart.Text = "&From:";
			// 
			// lblEnd
			// 
			this.lblEnd.Location = new System.Drawing.Point(263, 9);
			this.lblEnd.Name = "lblEnd";
			this.lblEnd.Size = new System.Drawing.Size(227, 16);
			this.lblEnd.TabIndex = 2;
			this.lblEnd.Text = "&To:";
			// 
			// GetDateRangeForm
			// 
			this.AcceptButton = this.ultrabtnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ultrabtnCancel;
			this.ClientSize = new System.Drawing.Size(533, 279);
			this.Controls.Add(this.lblEnd);
			this.Controls.Add(this.lblStart);
			this.Controls.Add(this.ultraDteEnd);
			this.Controls.Add(this.ultraDteStart);
			this.Controls.Add(this.monthCalendarStarting);
			this.Controls.Add(this.ultrabtnCancel);
			this.Controls.Add(this.ultrabtnOK);
			this.Controls.Add(this.monthCalendarEnding);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GetDateRangeForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select Date Range";
			this.Load += new System.EventHandler(this.GetDateRangeForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.ultraDteStart)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraDteEnd)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Defaults to the current time, including its clock part; a caller can set it before
		/// showing the dialog and read it after OK.
		/// </summary>
		private System.DateTime? startDate = DateTime.Now;
		/// <summary>
		/// Starting Date
		/// </summary>
		public System.DateTime? StartDate
		{
			get { return this.startDate; }
			set { this.startDate = value; }
		}

		private System.DateTime? endDate = DateTime.Now;
		/// <summary>
		/// Ending Date
		/// </summary>
		public System.DateTime? EndDate
		{
			get { return this.endDate; }
			set { this.endDate = value; }
		}

		public GetDateRangeForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		}

		private void GetDateRangeForm_Load(object sender, System.EventArgs e)
		{
			// Replaces the designer positions and client size before the dates are filled in.
			this.LayoutControls();
			this.SetInitialDates();

		}

		private void SetInitialDates()
		{
			this.settingInitialDates = true;

			// A null start, one on or before 1900-01-01, or one at or past the calendar's MaxDate
			// becomes now.
			if (this.startDate == null || this.startDate <= new DateTime(1900, 1, 1) || this.startDate >= this.monthCalendarStarting.MaxDate)
				this.startDate = DateTime.Now;
			// The end gets the same fallback; afterwards, an end earlier than the start is raised
			// to it, e.g. start Mar 10 and end Mar 5 gives end Mar 10.
			if (this.endDate == null || this.endDate >= DateTime.MaxValue || this.endDate >= this.monthCalendarEnding.MaxDate)
				this.endDate = DateTime.Now;
			if (this.endDate < this.startDate)
				this.endDate = this.startDate;

			// Both values are non-null here, because the checks above replace null with now.
			this.monthCalendarStarting.SelectionStart = this.startDate.Value;
			this.monthCalendarEnding.SelectionStart = this.endDate.Value;
			this.ultraDteStart.DateTime = this.startDate.Value;
			this.ultraDteEnd.DateTime = this.endDate.Value;

			// Force the bolded dates to be correct
			this.monthCalendarStarting.UpdateBoldedDates();
			this.monthCalendarEnding.UpdateBoldedDates();


			this.settingInitialDates = false;
		}

		/// <summary>
		/// Whichever calendar moved drags the other so start stays at or before end, e.g. picking
		/// start Apr 20 while end is Apr 15 moves end to Apr 20; the editors then mirror both
		/// calendars.
		/// </summary>
		private void DatesChanged(object sender, System.Windows.Forms.DateRangeEventArgs e)
		{
			if (this.settingInitialDates)
				return;

			this.settingInitialDates = true;

			if (sender == this.monthCalendarStarting)
			{
				if (this.monthCalendarStarting.SelectionStart > this.monthCalendarEnding.SelectionStart)
					this.monthCalendarEnding.SelectionStart = this.monthCalendarStarting.SelectionStart;
			}
			else if (sender == this.monthCalendarEnding)
			{
				if (this.monthCalendarEnding.SelectionStart < this.monthCalendarStarting.SelectionStart)
					this.monthCalendarStarting.SelectionStart = this.monthCalendarEnding.SelectionStart;
			}


			this.ultraDteStart.DateTime = this.monthCalendarStarting.SelectionStart;
			this.ultraDteEnd.DateTime = this.monthCalendarEnding.SelectionStart;
			this.settingInitialDates = false;
		}


		private void OnDateEditorLeave(object sender, System.EventArgs e)
		{
			// Editors sync only on Leave, not on each keystroke.
			this.UpdateFromDateEditors(sender);
		}

		private void UpdateFromDateEditors(object sender)
		{
			if (this.settingInitialDates)
				return;

			this.settingInitialDates = true;

			if (sender == this.ultraDteStart)
			{
				if (this.ultraDteStart.DateTime > this.ultraDteEnd.DateTime)
					this.ultraDteEnd.DateTime = this.ultraDteStart.DateTime;
			}
			else if (sender == this.ultraDteEnd)
			{
				if (this.ultraDteEnd.DateTime < this.ultraDteStart.DateTime)
					this.ultraDteStart.DateTime = this.ultraDteEnd.DateTime;
			}

			this.monthCalendarStarting.SelectionStart = this.ultraDteStart.DateTime;
			this.monthCalendarEnding.SelectionStart = this.ultraDteEnd.DateTime;
			this.settingInitialDates = false;

		}


		private void ultrabtnOK_Click(object sender, System.EventArgs e)
		{
			// An editor still in edit mode has not raised Leave, so its typed value has not
			// reached the calendars yet; syncing it here keeps that value from being lost.
			if (this.ultraDteStart.IsInEditMode)
				this.UpdateFromDateEditors(this.ultraDteStart);
			else if (this.ultraDteEnd.IsInEditMode)
				this.UpdateFromDateEditors(this.ultraDteEnd);
			
			// The result is taken from the calendars, not from the editors.
			this.startDate = this.monthCalendarStarting.SelectionStart;
			this.endDate = this.monthCalendarEnding.SelectionStart;

			if (this.endDate < this.startDate)
				this.endDate = this.startDate;

			this.DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void LayoutControls()
		{
			int BigMargin = 12;
			this.lblStart.Width = this.monthCalendarStarting.Width;
			this.lblEnd.Width = this.monthCalendarEnding.Width;
			this.ultraDteStart.Width = this.monthCalendarStarting.Width;
			this.ultraDteEnd.Width = this.monthCalendarEnding.Width;

			// Width is three margins plus both calendar widths; height stacks label, editor,
			// calendar and button with four margins, e.g. two 227-wide calendars give 36 + 454 =
			// 490.
			int formWidth = BigMargin + this.monthCalendarStarting.Width + BigMargin + this.monthCalendarEnding.Width + BigMargin;
			int formHeight = BigMargin + this.lblStart.Height + this.ultraDteStart.Height + BigMargin + this.monthCalendarStarting.Height + BigMargin + this.ultrabtnOK.Height + BigMargin;
			this.ClientSize = new System.Drawing.Size(formWidth, formHeight);

			this.lblStart.Location = new System.Drawing.Point(BigMargin, BigMargin);
			this.ultraDteStart.Location = new Point(this.lblStart.Left, this.lblStart.Bottom);
			this.monthCalendarStarting.Location = new Point(ultraDteStart.Left, this.ultraDteStart.Bottom + BigMargin);

			this.lblEnd.Location = new Point(this.lblStart.Right + BigMargin, this.lblStart.Top);
			this.ultraDteEnd.Location = new Point(this.lblEnd.Left, this.lblEnd.Bottom);
			this.monthCalendarEnding.Location = new Point(this.ultraDteEnd.Left, this.ultraDteEnd.Bottom + BigMargin);


			// Cancel sits one margin from the right edge and below the end calendar; OK goes one
			// margin to its left on the same row.
			this.ultrabtnCancel.Location = new Point(formWidth - BigMargin - this.ultrabtnCancel.Width, this.monthCalendarEnding.Bottom + BigMargin);
			this.ultrabtnOK.Location = new Point(this.ultrabtnCancel.Left - BigMargin - this.ultrabtnOK.Width, this.ultrabtnCancel.Top);

		}


	}
}
