/*
 * Builds a FindObject for the type to get its fields and the user's current quick fields, and
 * hands both to a FieldListPicker. On OK the chosen fields are saved only if the picker reports a
 * change. A save error keeps the dialog open, and Modified tells the caller whether anything was
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MesaUtilities;
using Field = FindObject.Field;

namespace Mesa
{
	/// <summary>
	/// Picks the user's quick fields of an object type (the search ribbon's field buttons) from the
	/// fields of the type's data view, and saves them for the user.
	/// </summary>
	public class QuickFieldsForm : Form
	{
		private MesaApiUi mesaApiUi;
		private int objectType;
		private FieldListPicker picker = new FieldListPicker();
		private Button btnOK = new Button { Text = "OK" };
		private Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

		public QuickFieldsForm(int objectType, MesaApiUi mesaApiUi)
		{
			this.objectType = objectType;
			this.mesaApiUi = mesaApiUi;
			InitializeComponent();
			Text = string.Format("Quick Fields - {0}", mesaApiUi.Schema.ObjectNameGet(objectType));

			FindObject.FindObject findObject = new FindObject.FindObject(objectType, mesaApiUi);
			List<Field> quickFields = new List<Field>();
			// The list starts empty and is filled through ref, so a type without quick fields
			// starts with nothing chosen.
			findObject.GetQuickFields(ref quickFields);
			picker.SetFields(findObject.Fields, quickFields);
		}

		/// <summary>True when new quick fields were saved.</summary>
		public bool Modified { get; private set; }

		private void InitializeComponent()
		{
			ClientSize = new Size(520, 360);
			MinimumSize = new Size(420, 260);
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			picker.SetBounds(12, 12, 496, 300);
			picker.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			btnOK.SetBounds(352, 324, 75, 25);
			btnCancel.SetBounds(433, 324, 75, 25);
			btnOK.Anchor = btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnOK.Click += new EventHandler(btnOK_Click);
			Controls.AddRange(new Control[] { picker, btnOK, btnCancel });
			AcceptButton = btnOK;
			CancelButton = btnCancel;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// Without changes, OK closes with no server call and Modified stays false.
			if (picker.Modified)
			{
				string error = mesaApiUi.DataViewSetQuickFields(objectType, picker.ChosenFields);
				if (!string.IsNullOrEmpty(error))
				{
					MesaUtils.ShowErrMsg(error);
					return;
				}
				Modified = true;
			}
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
