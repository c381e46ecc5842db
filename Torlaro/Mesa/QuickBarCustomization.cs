using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Chooses the item types of the main ribbon's quick bar and their order. The list is stored as
	/// comma-separated type ids in the registry value RibbonSettings/QuickBarList, which the ribbon
	/// reads when it rebuilds the quick bar.
	/// </summary>
	public class QuickBarCustomization : Form
	{
		private MesaApiUi mesaApiUi;
		private CheckedListBox lstTypes = new CheckedListBox { CheckOnClick = true };
		private Button btnUp = new Button { Text = "Up" };
		private Button btnDown = new Button { Text = "Down" };
		private Button btnOK = new Button { Text = "OK" };
		private Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

		public QuickBarCustomization(MesaApiUi mesaApiUi)
		{
			this.mesaApiUi = mesaApiUi;
			InitializeComponent();
			LoadTypes();
		}

		private void InitializeComponent()
		{
			Text = "Customize Quick Bar";
			ClientSize = new Size(330, 360);
			MinimumSize = new Size(300, 250);
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			lstTypes.SetBounds(12, 12, 220, 300);
			lstTypes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			btnUp.SetBounds(243, 12, 75, 25);
			btnDown.SetBounds(243, 43, 75, 25);
			btnUp.Anchor = btnDown.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnOK.SetBounds(162, 324, 75, 25);
			btnCancel.SetBounds(243, 324, 75, 25);
			btnOK.Anchor = btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Controls.AddRange(new Control[] { lstTypes, btnUp, btnDown, btnOK, btnCancel });
			AcceptButton = btnOK;
			CancelButton = btnCancel;

			btnUp.Click += (s, e) => Shift(-1);
			btnDown.Click += (s, e) => Shift(1);
			btnOK.Click += new EventHandler(btnOK_Click);
		}

		/// <summary>The types on the quick bar come first, checked and in their order; the others follow.</summary>
		private void LoadTypes()
		{
			string value = string.Empty;
			if (!mesaApiUi.RegistryGetKeyValue("RibbonSettings", "QuickBarList", ref value))
			{
				// The ribbon's own default when nothing is stored.
				value = string.Join(",", new int[] { (int)MesaTypes.Contact, (int)MesaTypes.Company, (int)MesaTypes.Forecast,
					(int)MesaTypes.Lead, (int)MesaTypes.Opportunity, (int)MesaTypes.Case });
			}

			List<int> onBar = new List<int>();
			foreach (string id in value.Split(','))
			{
				int objectType = MesaUtilsBase.ParseInteger(id, 0);
				if (objectType > 0 && mesaApiUi.Schema.ObjectExists(objectType) && !onBar.Contains(objectType))
				{
					onBar.Add(objectType);
					lstTypes.Items.Add(mesaApiUi.Schema.ObjectListGet().Find(o => o.Id == objectType), true);
				}
			}
			foreach (SchemaObject obj in mesaApiUi.Schema.ObjectListGet())
			{
				if (!onBar.Contains(obj.Id))
					lstTypes.Items.Add(obj, false);
			}
		}

		private void Shift(int offset)
		{
			MesaUtils.MoveSelectedItem(lstTypes, offset);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			StringBuilder sb = new StringBuilder();
			foreach (SchemaObject obj in lstTypes.CheckedItems)
			{
				if (sb.Length > 0)
					sb.Append(',');
				sb.Append(obj.Id);
			}
			mesaApiUi.RegistrySetKeyValue("RibbonSettings", "QuickBarList", sb.ToString());
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
