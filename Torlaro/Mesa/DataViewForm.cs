using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MesaUtilities;
using Field = FindObject.Field;

namespace Mesa
{
	/// <summary>
	/// Edits the data views: for each object type, the fields its searches, lists and quick fields
	/// offer. The chosen fields are saved for everyone; Reset returns the type to its default view.
	/// </summary>
	public class DataViewForm : Form
	{
		private MesaApiUi mesaApiUi;
		private ComboBox cboObjectType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		private FieldListPicker picker = new FieldListPicker();
		private Button btnSave = new Button { Text = "Save" };
		private Button btnReset = new Button { Text = "Reset" };
		private Button btnClose = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
		private int objectType = -1;

		public DataViewForm(MesaApiUi mesaApiUi)
		{
			this.mesaApiUi = mesaApiUi;
			InitializeComponent();
			foreach (SchemaObject obj in mesaApiUi.Schema.ObjectListGet())
				cboObjectType.Items.Add(obj);
		}

		private void InitializeComponent()
		{
			Text = "Data Views";
			ClientSize = new Size(560, 420);
			MinimumSize = new Size(480, 300);
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			Controls.Add(new Label { Text = "Item type", AutoSize = true, Location = new Point(12, 15) });
			cboObjectType.SetBounds(80, 12, 200, 21);
			picker.SetBounds(12, 44, 536, 330);
			picker.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			btnReset.SetBounds(12, 385, 75, 25);
			btnReset.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			btnSave.SetBounds(392, 385, 75, 25);
			btnClose.SetBounds(473, 385, 75, 25);
			btnSave.Anchor = btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Controls.AddRange(new Control[] { cboObjectType, picker, btnReset, btnSave, btnClose });
			CancelButton = btnClose;

			cboObjectType.SelectedIndexChanged += new EventHandler(cboObjectType_SelectedIndexChanged);
			btnSave.Click += new EventHandler(btnSave_Click);
			btnReset.Click += new EventHandler(btnReset_Click);
			Shown += (s, e) => { if (cboObjectType.Items.Count > 0) cboObjectType.SelectedIndex = 0; };
		}

		private void cboObjectType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (objectType > 0 && picker.Modified
				&& MesaUtils.ShowMsgBoxQuestionYesNo("Save the changes to this data view?", this) == DialogResult.Yes)
			{
				Save();
			}
			objectType = ((SchemaObject)cboObjectType.SelectedItem).Id;
			LoadFields();
		}

		private void LoadFields()
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// Every field of the type itself ("[type]" is the top of the field tree) against
				// the data view it has now.
				List<Field> available = new List<Field>();
				string error = mesaApiUi.DataViewGetObjectFields(objectType, objectType, string.Format("[{0}]", objectType), ref available);
				if (!string.IsNullOrEmpty(error))
					MesaUtils.ShowErrMsg(error);
				List<Field> chosen = new FindObject.FindObject(objectType, mesaApiUi).Fields;
				picker.SetFields(available, chosen);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private void Save()
		{
			string error = mesaApiUi.DataViewSave(objectType, picker.ChosenFields);
			if (!string.IsNullOrEmpty(error))
			{
				MesaUtils.ShowErrMsg(error);
				return;
			}
			picker.Modified = false;
			mesaApiUi.FireDataViewChanged(objectType);
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			if (objectType > 0)
				Save();
		}

		private void btnReset_Click(object sender, EventArgs e)
		{
			if (objectType <= 0)
				return;
			string error = mesaApiUi.DataViewClear(objectType);
			if (!string.IsNullOrEmpty(error))
			{
				MesaUtils.ShowErrMsg(error);
				return;
			}
			mesaApiUi.FireDataViewChanged(objectType);
			LoadFields();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (objectType > 0 && picker.Modified)
			{
				DialogResult answer = MesaUtils.ShowMsgBoxQuestionYesNoCancel("Save the changes to this data view?");
				if (answer == DialogResult.Cancel)
					e.Cancel = true;
				else if (answer == DialogResult.Yes)
					Save();
			}
			base.OnFormClosing(e);
		}
	}

	/// <summary>
	/// Two lists: the fields that can be chosen and the fields chosen, in order; Add, Remove, Up and
	/// Down move them. Shared by the data view and quick field screens.
	/// </summary>
	internal class FieldListPicker : UserControl
	{
		private ListBox lstAvailable = new ListBox { Sorted = true };
		private ListBox lstChosen = new ListBox();
		private Button btnAdd = new Button { Text = "Add >" };
		private Button btnRemove = new Button { Text = "< Remove" };
		private Button btnUp = new Button { Text = "Up" };
		private Button btnDown = new Button { Text = "Down" };

		public FieldListPicker()
		{
			Controls.AddRange(new Control[] { lstAvailable, lstChosen, btnAdd, btnRemove, btnUp, btnDown });
			btnAdd.Click += (s, e) => Move(lstAvailable, lstChosen);
			btnRemove.Click += (s, e) => Move(lstChosen, lstAvailable);
			lstAvailable.DoubleClick += (s, e) => Move(lstAvailable, lstChosen);
			lstChosen.DoubleClick += (s, e) => Move(lstChosen, lstAvailable);
			btnUp.Click += (s, e) => Shift(-1);
			btnDown.Click += (s, e) => Shift(1);
		}

		/// <summary>True once the chosen list has been changed by the user.</summary>
		public bool Modified { get; set; }

		public List<Field> ChosenFields
		{
			get
			{
				List<Field> fields = new List<Field>();
				foreach (Field item in lstChosen.Items)
					fields.Add(item);
				return fields;
			}
		}

		/// <summary>The chosen fields are left out of the available list (matched by their full id).</summary>
		public void SetFields(List<Field> available, List<Field> chosen)
		{
			lstAvailable.BeginUpdate();
			lstChosen.BeginUpdate();
			lstAvailable.Items.Clear();
			lstChosen.Items.Clear();
			List<string> chosenIds = new List<string>();
			foreach (Field field in chosen)
			{
				lstChosen.Items.Add(field);
				chosenIds.Add(field.FullFieldId);
			}
			foreach (Field field in available)
			{
				if (!chosenIds.Contains(field.FullFieldId))
					lstAvailable.Items.Add(field);
			}
			lstAvailable.EndUpdate();
			lstChosen.EndUpdate();
			Modified = false;
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			int listWidth = Math.Max(100, (ClientSize.Width - 100) / 2);
			lstAvailable.SetBounds(0, 0, listWidth, ClientSize.Height);
			lstChosen.SetBounds(ClientSize.Width - listWidth, 0, listWidth, ClientSize.Height);
			int x = listWidth + 8;
			btnAdd.SetBounds(x, 20, 84, 25);
			btnRemove.SetBounds(x, 50, 84, 25);
			btnUp.SetBounds(x, 100, 84, 25);
			btnDown.SetBounds(x, 130, 84, 25);
		}

		private void Move(ListBox from, ListBox to)
		{
			Field field = from.SelectedItem as Field;
			if (field == null)
				return;
			from.Items.Remove(field);
			to.SelectedIndex = to.Items.Add(field);
			Modified = true;
		}

		private void Shift(int offset)
		{
			if (MesaUtils.MoveSelectedItem(lstChosen, offset))
				Modified = true;
		}
	}
}
