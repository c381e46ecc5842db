/*
 * Collects a date range relative to today as three choices: a direction, an amount from 1 to 9999
 * and a unit, which start as Last, 1 and Days. Each combo box's item index is also an index into a
 * static value array, so the properties read and write enum values by position. The OK and Cancel
 * buttons carry dialog results, so ShowDialog returns OK or Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Asks for a date range relative to today: a direction (last/next, with or without today), an
	/// amount and its units. LockDirection keeps the direction as set (no future ranges).
	/// </summary>
	public class GetCustomDateForm : Form
	{
		/// <summary>
		/// Directions and DirectionTexts are parallel: the combo box shows DirectionTexts[i] for
		/// Directions[i], so both arrays must keep the same order and length.
		/// </summary>
		private static readonly CustomDateDirection[] Directions = { CustomDateDirection.Last, CustomDateDirection.Next, CustomDateDirection.LastAndToday, CustomDateDirection.NextAndToday };
		private static readonly string[] DirectionTexts = { "Last", "Next", "Last (including today)", "Next (including today)" };
		/// <summary>
		/// The unit combo box lists these by name in this order, so its selected index maps
		/// straight back into this array.
		/// </summary>
		private static readonly DateUnits[] UnitValues = { DateUnits.Minutes, DateUnits.Hours, DateUnits.Days, DateUnits.Weeks, DateUnits.Months, DateUnits.Quarters, DateUnits.Years };

		private ComboBox cboDirection = new ComboBox();
		private NumericUpDown numAmount = new NumericUpDown();
		private ComboBox cboUnits = new ComboBox();

		public GetCustomDateForm()
		{
			Text = "Custom Date";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(380, 90);

			cboDirection.DropDownStyle = ComboBoxStyle.DropDownList;
			cboDirection.Items.AddRange(DirectionTexts);
			cboDirection.SelectedIndex = 0;
			cboDirection.SetBounds(12, 14, 150, 21);

			numAmount.Minimum = 1;
			numAmount.Maximum = 9999;
			numAmount.Value = 1;
			numAmount.SetBounds(170, 14, 70, 21);

			cboUnits.DropDownStyle = ComboBoxStyle.DropDownList;
			foreach (DateUnits unit in UnitValues)
				cboUnits.Items.Add(unit.ToString());
			cboUnits.SelectedIndex = Array.IndexOf(UnitValues, DateUnits.Days);
			cboUnits.SetBounds(248, 14, 120, 21);

			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			ok.SetBounds(212, 55, 75, 23);
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			cancel.SetBounds(293, 55, 75, 23);
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] { cboDirection, numAmount, cboUnits, ok, cancel });
		}

		public CustomDateDirection Direction
		{
			// With no selection (index -1) the getter falls back to index 0, which is Last; the
			// setter ignores a value that is not in the array and keeps the current choice.
			get { return Directions[Math.Max(0, cboDirection.SelectedIndex)]; }
			set { int i = Array.IndexOf(Directions, value); if (i >= 0) cboDirection.SelectedIndex = i; }
		}

		public int Amount
		{
			get { return (int)numAmount.Value; }
			// Out-of-range amounts are clamped rather than rejected, so 0 becomes 1 and 20000
			// becomes 9999.
			set { numAmount.Value = Math.Max(numAmount.Minimum, Math.Min(numAmount.Maximum, value)); }
		}

		public DateUnits Units
		{
			get { return UnitValues[Math.Max(0, cboUnits.SelectedIndex)]; }
			set { int i = Array.IndexOf(UnitValues, value); if (i >= 0) cboUnits.SelectedIndex = i; }
		}

		public bool LockDirection
		{
			get { return !cboDirection.Enabled; }
			set { cboDirection.Enabled = !value; }
		}
	}
}
