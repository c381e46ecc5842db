using System;
using System.Windows.Forms;
using C1.C1Report;
using C1.Win.C1ReportDesigner;

namespace GaldaBex
{
	/// <summary>
	/// Drop-down of the field names of the report in the designer; picking one selects that field
	/// in the designer. Refresh reloads the names (after a field is renamed).
	/// </summary>
	public class FieldPicker : ComboBox
	{
		private C1ReportDesigner _designer;
		private bool _filling;

		public FieldPicker()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
			Sorted = true;
		}

		public C1ReportDesigner Designer
		{
			get { return _designer; }
			set
			{
				if (_designer != null) _designer.SelectionChanged -= OnDesignerSelectionChanged;
				_designer = value;
				if (_designer != null) _designer.SelectionChanged += OnDesignerSelectionChanged;
				Refresh();
			}
		}

		public override void Refresh()
		{
			// the combo box refreshes itself while its items change: that refresh only repaints
			if (_filling)
			{
				base.Refresh();
				return;
			}
			_filling = true;
			try
			{
				BeginUpdate();
				Items.Clear();
				if (_designer != null && _designer.Report != null)
				{
					foreach (Field field in _designer.Report.Fields)
						Items.Add(field.Name);
				}
				EndUpdate();
				ShowSelection();
			}
			finally
			{
				_filling = false;
			}
			base.Refresh();
		}

		private void ShowSelection()
		{
			Field[] selected = _designer == null ? null : _designer.SelectedFields;
			SelectedIndex = (selected != null && selected.Length == 1) ? Items.IndexOf(selected[0].Name) : -1;
		}

		private void OnDesignerSelectionChanged(object sender, EventArgs e)
		{
			_filling = true;
			try { ShowSelection(); }
			finally { _filling = false; }
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			if (_filling || _designer == null || _designer.Report == null || SelectedItem == null) return;
			string name = (string)SelectedItem;
			foreach (Field field in _designer.Report.Fields)
			{
				if (field.Name == name)
				{
					_designer.SelectedFields = new Field[] { field };
					break;
				}
			}
		}
	}
}
