using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Finds records by name in one object type (or any of several) and returns the ones the user picks.
	/// </summary>
	public class ObjectLookupForm : Form
	{
		private readonly MesaApiUi _mesaApiUi;
		private readonly ComboBox _cboType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
		private readonly TextBox _txtFind = new TextBox { Width = 200 };
		private readonly ListView _lvResults = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, Dock = DockStyle.Fill };
		private readonly List<int> _types = new List<int>();

		public ObjectLookupForm(MesaApiUi mesaApiUi, int objectType, string findText)
		{
			_mesaApiUi = mesaApiUi;
			DefaultType = objectType;
			Text = "Find";
			Size = new Size(520, 420);
			_txtFind.Text = findText ?? string.Empty;
			_lvResults.Columns.Add("Name", 300);
			_lvResults.Columns.Add("Type", 160);
			_lvResults.DoubleClick += (s, e) => { if (_lvResults.SelectedItems.Count > 0) DialogResult = DialogResult.OK; };
			Button btnFind = new Button { Text = "Find", Width = 70 };
			btnFind.Click += (s, e) => Find();
			AcceptButton = btnFind;
			FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
			top.Controls.AddRange(new Control[] { _cboType, _txtFind, btnFind });
			Button btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Width = 70 };
			Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Width = 70 };
			CancelButton = btnCancel;
			FlowLayoutPanel bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
			bottom.Controls.AddRange(new Control[] { btnCancel, btnOk });
			Controls.Add(_lvResults);
			Controls.Add(top);
			Controls.Add(bottom);
		}

		public bool MultiSelect { get; set; }
		/// <summary>Whether more than one object type can be chosen from the type list.</summary>
		public bool MultiType { get; set; }
		public bool HideTypeIfNotMulti { get; set; }
		public int DefaultType { get; set; }
		/// <summary>Runs the find as soon as the form opens.</summary>
		public bool StartUpGo { get; set; }
		public string CaptionText { get; set; }
		public bool ReplaceContactWithUsers { get; set; }
		/// <summary>Object types offered when MultiType is set; empty offers every type of the schema.</summary>
		public List<int> AvailableTypes { get; } = new List<int>();

		/// <summary>The first record chosen, or null.</summary>
		public NameGuidType Selected
		{
			get { return SelectedItems.Count > 0 ? SelectedItems[0] : null; }
		}

		/// <summary>The records chosen.</summary>
		public LookupData SelectedItems { get; private set; } = new LookupData();

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!string.IsNullOrEmpty(CaptionText))
				Text = CaptionText;
			_lvResults.MultiSelect = MultiSelect;
			List<int> types = MultiType && AvailableTypes.Count > 0 ? AvailableTypes
				: MultiType ? MesaSchema.Instance.ObjectListGet().Select(so => so.Id).ToList() : new List<int> { DefaultType };
			foreach (int type in types)
			{
				_types.Add(type);
				_cboType.Items.Add(MesaSchema.Instance.ObjectSingularNameGet(type));
			}
			_cboType.SelectedIndex = Math.Max(0, _types.IndexOf(DefaultType));
			_cboType.Visible = MultiType || !HideTypeIfNotMulti;
			if (StartUpGo)
				Find();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			SelectedItems = new LookupData();
			if (DialogResult == DialogResult.OK)
			{
				foreach (ListViewItem item in _lvResults.SelectedItems)
					SelectedItems.Add((NameGuidType)item.Tag);
			}
			base.OnFormClosing(e);
		}

		private void Find()
		{
			if (_types.Count == 0)
				return;
			int type = _types[Math.Max(0, _cboType.SelectedIndex)];
			if (ReplaceContactWithUsers && type == MesaTypesBase.Contact)
				type = (int)ObjectTypes.User;
			LookupRequest request = new LookupRequest();
			request.LookupObjectType(type);
			DataSet ds = new DataSet("objects");
			string err = _mesaApiUi.GetObjectFind(ref request, 0, _txtFind.Text, 0, _mesaApiUi.MaxToList, false, ref ds);
			_lvResults.Items.Clear();
			if (err.Length > 0)
			{
				MessageBox.Show(this, err, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if (!MesaUtilsBase.DSHasTableAndRowCount(ds, "objects", 3))
				return;
			foreach (DataRow row in ds.Tables["objects"].Rows)
			{
				NameGuidType found = new NameGuidType { GuidId = (Guid)row[0], Type = (int)row[1], Name = row[2].ToString() };
				ListViewItem item = new ListViewItem(new[] { found.Name, MesaSchema.Instance.ObjectSingularNameGet(found.Type) }) { Tag = found };
				_lvResults.Items.Add(item);
			}
		}
	}
}
