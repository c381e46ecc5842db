/*
 * Asks for a report name and a record type and, on OK, builds an empty C1Report from them. The
 * type list comes from the schema's plugin list, and each entry pairs a plugin's name with its
 * ObjectType id. OnOk checks the input; when it passes, it creates the report, puts the trimmed
 * name in ReportName, stores the id in Tag and sets the orientation the caller chose. The caller
 * reads Report after the dialog returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.C1Report;
using Mesa;
using MesaUtilities;

namespace GaldaBex
{
	/// <summary>
	/// Starts a new report: its name and the record type it lists (kept in the report's Tag),
	/// in the page orientation of the document.
	/// </summary>
	public class NewReport : Form
	{
		private readonly TextBox _name = new TextBox();
		private readonly ComboBox _type = new ComboBox();
		private readonly bool _landscape;
		/// <summary>
		/// Stays null until an accepted OK, so after Cancel Report returns null.
		/// </summary>
		private C1Report _report;

		public NewReport(MesaApiUi mesaApiUi, bool landscape)
		{
			_landscape = landscape;
			Text = "New Report";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(340, 110);
			Label nameLabel = new Label();
			nameLabel.Text = "&Name:";
			nameLabel.SetBounds(12, 15, 80, 20);
			_name.SetBounds(95, 12, 233, 20);
			_name.Text = "New Report";
			Label typeLabel = new Label();
			typeLabel.Text = "&Record type:";
			typeLabel.SetBounds(12, 43, 80, 20);
			_type.SetBounds(95, 40, 233, 21);
			_type.DropDownStyle = ComboBoxStyle.DropDownList;
			_type.Sorted = true;
			foreach (PluginInfo info in mesaApiUi.Schema.GetPluginList())
				_type.Items.Add(new NameIntType(info.Name, info.ObjectType));
			// With no plugins nothing is selected, and OnOk then refuses every OK.
			if (_type.Items.Count > 0) _type.SelectedIndex = 0;
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(172, 75, 75, 23);
			ok.Click += OnOk;
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(253, 75, 75, 23);
			Controls.AddRange(new Control[] { nameLabel, _name, typeLabel, _type, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>The report made on OK.</summary>
		public C1Report Report
		{
			get { return _report; }
		}

		private void OnOk(object sender, EventArgs e)
		{
			NameIntType type = _type.SelectedItem as NameIntType;
			if (_name.Text.Trim().Length == 0 || type == null)
			{
				// The OK button's DialogResult would close the dialog; setting None keeps it open,
				// for example for a name of only spaces, which trims to length 0.
				DialogResult = DialogResult.None;
				return;
			}
			_report = new C1Report();
			_report.ReportName = _name.Text.Trim();
			_report.Tag = type.Id;
			_report.Layout.Orientation = _landscape ? OrientationEnum.Landscape : OrientationEnum.Portrait;
		}

		private class NameIntType
		{
			public readonly string Name;
			public readonly int Id;

			public NameIntType(string name, int id)
			{
				Name = name;
				Id = id;
			}

			public override string ToString()
			{
				return Name;
			}
		}
	}
}
