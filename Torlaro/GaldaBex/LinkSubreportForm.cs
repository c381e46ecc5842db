/*
 * Lets the user link the one selected designer field to another report of the same file, or unlink
 * it. The constructor fills the list with "(none)" and the name of each non-null report in the
 * current report's ReportList other than the current one. It then preselects the field's present
 * subreport. OnOk reads the selection again, finds the report with the chosen name, saves an undo
 * state, sets the field's Subreport and refreshes the designer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.C1Report;
using C1.Win.C1ReportDesigner;

namespace GaldaBex
{
	/// <summary>
	/// Links the selected field of the designer to a subreport: one of the other reports of the file
	/// (the report's ReportList), or none.
	/// </summary>
	public class LinkSubreportForm : Form
	{
		private const string NoSubreport = "(none)";
		private readonly C1ReportDesigner _designer;
		private readonly ComboBox _reports = new ComboBox();

		public LinkSubreportForm(C1ReportDesigner designer)
		{
			_designer = designer;
			Text = "Link Subreport";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(340, 90);
			Label label = new Label();
			label.Text = "&Subreport:";
			label.SetBounds(12, 15, 70, 20);
			_reports.DropDownStyle = ComboBoxStyle.DropDownList;
			_reports.SetBounds(85, 12, 243, 21);
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(172, 55, 75, 23);
			ok.Click += OnOk;
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(253, 55, 75, 23);
			Controls.AddRange(new Control[] { label, _reports, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;

			Field field = SelectedField;
			C1Report report = _designer.Report;
			_reports.Items.Add(NoSubreport);
			if (report != null && report.ReportList != null)
			{
				foreach (C1Report other in report.ReportList)
				{
					if (other != null && other != report)
						_reports.Items.Add(other.ReportName);
				}
			}
			// A linked subreport whose name is not in the list leaves nothing selected, and the
			// next lines fall back to "(none)".
			_reports.SelectedItem = field != null && field.Subreport != null ? field.Subreport.ReportName : NoSubreport;
			if (_reports.SelectedIndex < 0)
				_reports.SelectedIndex = 0;
			// SelectedField is null when zero or several fields are selected, so OK is enabled
			// only for exactly one.
			ok.Enabled = field != null;
		}

		private Field SelectedField
		{
			get
			{
				Field[] fields = _designer.SelectedFields;
				return fields != null && fields.Length == 1 ? fields[0] : null;
			}
		}

		private void OnOk(object sender, EventArgs e)
		{
			Field field = SelectedField;
			if (field == null)
				return;
			C1Report subreport = null;
			if (_designer.Report.ReportList != null)
			{
				foreach (C1Report other in _designer.Report.ReportList)
				{
					if (other != null && other.ReportName == (string)_reports.SelectedItem)
						subreport = other;
				}
			}
			// The state is saved before the change so that undo brings back the previous link. A
			// name with no match leaves subreport null, which unlinks the field.
			_designer.UndoStack.SaveState();
			field.Subreport = subreport;
			_designer.Refresh();
		}
	}
}
