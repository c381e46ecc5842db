/*
 * A fixed-size modal dialog with two pairs of radio buttons, one pair for the sort key and one for
 * the direction. Each pair sits in its own group box, so the two choices are independent of each
 * other. A caller can preset both with SetInitialValues before showing the dialog, then read
 * SortBy and SortType once it closes. Neither choice is stored separately; both properties are
 * derived from the buttons' check state each time they are read.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Picks what a chart's groups are sorted by (group name or value) and the direction.
	/// </summary>
	public class ChartSortForm : Form
	{
		private RadioButton optByName;
		private RadioButton optByValue;
		private RadioButton optAscending;
		private RadioButton optDescending;

		public ChartSortForm()
		{
			this.Text = "Sort Chart";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(260, 150);

			GroupBox grpBy = new GroupBox { Text = "Sort by", Location = new Point(8, 8), Size = new Size(120, 90) };
			this.optByName = new RadioButton { Text = "Group name", Location = new Point(10, 22), AutoSize = true, Checked = true };
			this.optByValue = new RadioButton { Text = "Value", Location = new Point(10, 50), AutoSize = true };
			grpBy.Controls.AddRange(new Control[] { this.optByName, this.optByValue });

			GroupBox grpDirection = new GroupBox { Text = "Direction", Location = new Point(134, 8), Size = new Size(118, 90) };
			this.optAscending = new RadioButton { Text = "Ascending", Location = new Point(10, 22), AutoSize = true, Checked = true };
			this.optDescending = new RadioButton { Text = "Descending", Location = new Point(10, 50), AutoSize = true };
			grpDirection.Controls.AddRange(new Control[] { this.optAscending, this.optDescending });

			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(96, 112) };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(177, 112) };
			this.Controls.AddRange(new Control[] { grpBy, grpDirection, ok, cancel });
			this.AcceptButton = ok;
			this.CancelButton = cancel;
		}

		public ChartSortBy SortBy
		{
			// Only the Value button is tested, so any state in which it is unchecked reads as
			// GroupName.
			get { return this.optByValue.Checked ? ChartSortBy.Value : ChartSortBy.GroupName; }
		}

		public SortDirection SortType
		{
			get { return this.optDescending.Checked ? SortDirection.Descending : SortDirection.Ascending; }
		}

		public void SetInitialValues(ChartSortBy sortBy, SortDirection sortType)
		{
			// Each button of a pair is set explicitly rather than through group exclusivity, so
			// the pair is consistent even before the form is shown. Any sortBy other than Value
			// falls back to GroupName, and any direction other than Descending falls back to
			// Ascending, matching the getters.
			this.optByValue.Checked = sortBy == ChartSortBy.Value;
			this.optByName.Checked = sortBy != ChartSortBy.Value;
			this.optDescending.Checked = sortType == SortDirection.Descending;
			this.optAscending.Checked = sortType != SortDirection.Descending;
		}
	}
}
