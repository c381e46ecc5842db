using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.C1Report;

namespace GaldaBex
{
	/// <summary>
	/// Sorting of a report: up to three sort keys, each a data column of the report's fields (the column
	/// name kept in a field's Tag) and its order. They are kept in the hidden fields __cbSort1__ to
	/// __cbSort3__ (column name in Text, 0 ascending or 1 descending in Tag), as the report run reads them.
	/// </summary>
	public class GroupEditorForm : Form
	{
		private const int SortCount = 3;
		private readonly ComboBox[] _columns = new ComboBox[SortCount];
		private readonly ComboBox[] _orders = new ComboBox[SortCount];

		public GroupEditorForm()
		{
			Text = "Sorting";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(380, 150);
			for (int i = 0; i < SortCount; i++)
			{
				Label label = new Label();
				label.Text = string.Format("Sort by &{0}:", i + 1);
				label.SetBounds(12, 15 + i * 30, 75, 20);
				_columns[i] = new ComboBox();
				_columns[i].DropDownStyle = ComboBoxStyle.DropDownList;
				_columns[i].SetBounds(90, 12 + i * 30, 170, 21);
				_orders[i] = new ComboBox();
				_orders[i].DropDownStyle = ComboBoxStyle.DropDownList;
				_orders[i].Items.AddRange(new object[] { "Ascending", "Descending" });
				_orders[i].SetBounds(268, 12 + i * 30, 100, 21);
				Controls.AddRange(new Control[] { label, _columns[i], _orders[i] });
			}
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(212, 115, 75, 23);
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(293, 115, 75, 23);
			Controls.AddRange(new Control[] { ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		private static string SortFieldName(int i)
		{
			return "__cbSort" + (i + 1) + "__";
		}

		/// <summary>Shows the report's sort keys; on OK writes the chosen ones back into the report.</summary>
		public DialogResult ShowDialog(C1Report report)
		{
			List<string> columns = new List<string>();
			columns.Add(string.Empty);
			foreach (Field field in report.Fields)
			{
				string column = field.Tag as string;
				if (!string.IsNullOrEmpty(column) && !field.Name.StartsWith("__cbSort") && !columns.Contains(column))
					columns.Add(column);
			}
			for (int i = 0; i < SortCount; i++)
			{
				Field sort = report.Fields.Contains(SortFieldName(i)) ? report.Fields[SortFieldName(i)] : null;
				string current = sort == null ? string.Empty : sort.Text ?? string.Empty;
				if (!columns.Contains(current))
					columns.Add(current);
				_columns[i].Items.AddRange(columns.ToArray());
				_columns[i].SelectedItem = current;
				_orders[i].SelectedIndex = sort != null && Convert.ToString(sort.Tag) == "1" ? 1 : 0;
			}

			DialogResult result = ShowDialog();
			if (result == DialogResult.OK)
			{
				for (int i = 0; i < SortCount; i++)
				{
					Field sort = report.Fields.Contains(SortFieldName(i)) ? report.Fields[SortFieldName(i)] : null;
					if (sort == null)
					{
						sort = new Field();
						sort.Name = SortFieldName(i);
						sort.Section = SectionTypeEnum.Footer;
						sort.Visible = false;
						report.Fields.Add(sort);
					}
					sort.Text = (string)_columns[i].SelectedItem ?? string.Empty;
					sort.Tag = _orders[i].SelectedIndex == 1 ? "1" : "0";
				}
			}
			return result;
		}
	}
}
