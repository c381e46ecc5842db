/*
 * Collects a date pattern whose month, day and year are each 0 when any value matches. The month
 * combo box holds Any at index 0 and the months at 1 to 12, so its selected index is the month
 * number itself. Each setter clamps its value into its control's range, and the three parts are
 * not checked against each other.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Mesa
{
	/// <summary>
	/// Asks for a wildcard date: month, day and year, each 0 when any value matches
	/// (e.g. month 12, day 25, year 0 is every Christmas day).
	/// </summary>
	public class GetWildCardDateForm : Form
	{
		private ComboBox cboMonth = new ComboBox();
		private NumericUpDown numDay = new NumericUpDown();
		private NumericUpDown numYear = new NumericUpDown();

		public GetWildCardDateForm()
		{
			Text = "Wildcard Date";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(330, 110);

			Label lblMonth = new Label { Text = "Month", AutoSize = true, Location = new Point(12, 12) };
			Label lblDay = new Label { Text = "Day", AutoSize = true, Location = new Point(150, 12) };
			Label lblYear = new Label { Text = "Year", AutoSize = true, Location = new Point(220, 12) };
			Label lblHint = new Label { Text = "Leave a part at Any (0) to match every value.", AutoSize = true, Location = new Point(12, 58) };

			cboMonth.DropDownStyle = ComboBoxStyle.DropDownList;
			cboMonth.Items.Add("Any");
			// Names come from the current culture, so they follow the user's language, while the
			// stored value stays the index 1 to 12.
			for (int m = 1; m <= 12; m++)
				cboMonth.Items.Add(CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(m));
			cboMonth.SelectedIndex = 0;
			cboMonth.SetBounds(12, 30, 130, 21);

			numDay.Minimum = 0;
			numDay.Maximum = 31;
			numDay.SetBounds(150, 30, 60, 21);

			numYear.Minimum = 0;
			numYear.Maximum = 9999;
			numYear.SetBounds(220, 30, 98, 21);

			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			ok.SetBounds(162, 80, 75, 23);
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			cancel.SetBounds(243, 80, 75, 23);
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] { lblMonth, lblDay, lblYear, lblHint, cboMonth, numDay, numYear, ok, cancel });
		}

		public int Month
		{
			// An unset selection reads as 0 (Any), and the setter clamps, so 13 selects December
			// and -1 selects Any.
			get { return cboMonth.SelectedIndex < 0 ? 0 : cboMonth.SelectedIndex; }
			set { cboMonth.SelectedIndex = Math.Max(0, Math.Min(12, value)); }
		}

		public int Day
		{
			get { return (int)numDay.Value; }
			set { numDay.Value = Math.Max(0, Math.Min(31, value)); }
		}

		public int Year
		{
			get { return (int)numYear.Value; }
			set { numYear.Value = Math.Max(0, Math.Min(9999, value)); }
		}
	}
}
