/*
 * Two small windows for the letter editor. HTMLEditorFields fills a list from the fields
 * FindObject finds for one object type, and raises Selected for each field the user picks, so one
 * open window can insert many fields. HtmlEditorObjectType lists the object types mail merge
 * returns and turns the chosen one into its id through ObjectType.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FindObject;
using MesaUtilities;

namespace Mesa
{
	public delegate void HTMLEditorFieldSelected(Field field);

	/// <summary>
	/// The field list the editor shows at the caret: the fields of the template's object type; a
	/// double click or Insert raises Selected with the field. It stays open for more fields.
	/// </summary>
	public class HTMLEditorFields : Form
	{
		/// <summary>
		/// Sorted, so fields appear in order of their display text, whatever order FindObject
		/// returns them in.
		/// </summary>
		private ListBox lstFields = new ListBox { Sorted = true };
		private Button btnInsert = new Button { Text = "Insert" };

		public event HTMLEditorFieldSelected Selected;

		public HTMLEditorFields(MesaApiUi mesaApiUi, int objectType)
		{
			Text = string.Format("Fields - {0}", mesaApiUi.Schema.ObjectNameGet(objectType));
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			ShowInTaskbar = false;
			ClientSize = new Size(240, 320);

			lstFields.SetBounds(0, 0, 240, 288);
			lstFields.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			btnInsert.SetBounds(160, 292, 75, 25);
			btnInsert.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Controls.AddRange(new Control[] { lstFields, btnInsert });
			// With AcceptButton set, Enter acts like Insert and a field can be chosen from the
			// keyboard.
			AcceptButton = btnInsert;

			foreach (Field field in new FindObject.FindObject(objectType, mesaApiUi).Fields)
				lstFields.Items.Add(field);

			lstFields.DoubleClick += (s, e) => OnSelected();
			btnInsert.Click += (s, e) => OnSelected();
		}

		private void OnSelected()
		{
			// The as cast gives null when nothing is selected, so Insert with no selection does
			// nothing; so does any pick while Selected has no subscriber.
			Field field = lstFields.SelectedItem as Field;
			if (field != null && Selected != null)
				Selected(field);
		}
	}

	/// <summary>Asks which object type the template merges, from the types mail merge offers.</summary>
	public class HtmlEditorObjectType : Form
	{
		/// <summary>
		/// DropDownList stops free typing, so ObjectType can only give the id of a listed type or
		/// -1.
		/// </summary>
		private ComboBox cboObjectType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };

		public HtmlEditorObjectType(MesaApiUi mesaApiUi)
		{
			Text = "Select Item Type";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(280, 90);

			Controls.Add(new Label { Text = "Item type", AutoSize = true, Location = new Point(12, 15) });
			cboObjectType.SetBounds(80, 12, 188, 21);
			// Because the buttons carry a DialogResult, clicking one closes the modal dialog with
			// that result and needs no click handler.
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			ok.SetBounds(112, 55, 75, 25);
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			cancel.SetBounds(193, 55, 75, 25);
			Controls.AddRange(new Control[] { cboObjectType, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;

			foreach (SchemaObject obj in mesaApiUi.MailMergeGetObjectTypes())
				cboObjectType.Items.Add(obj);
			// The first type is selected up front, so OK gives a valid type unless the list came
			// back empty, in which case ObjectType is -1.
			if (cboObjectType.Items.Count > 0)
				cboObjectType.SelectedIndex = 0;
		}

		/// <summary>The type chosen; -1 when there is none.</summary>
		public int ObjectType
		{
			get
			{
				SchemaObject obj = cboObjectType.SelectedItem as SchemaObject;
				return obj == null ? -1 : obj.Id;
			}
		}
	}
}
