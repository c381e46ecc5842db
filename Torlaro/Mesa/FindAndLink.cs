/*
 * A dialog that searches the items of one schema object type by name and links the ones the user
 * checks to a caller-supplied list of parent ids. The constructor fills the type list from the
 * schema. Find fetches every item of the chosen type and filters it in memory. Link sends all
 * parents and all checked ids in one call. The caller must fill ParentObjectList before the user
 * clicks Find or Link.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Finds items of a type by name and links the ones checked to every item of ParentObjectList.
	/// A given type is chosen first and the user may choose another; with none given (0) the user picks one.
	/// </summary>
	public class FindAndLink : Form
	{
		private MesaApiUi mesaApiUi;
		private ComboBox cboObjectType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		private TextBox txtName = new TextBox();
		private Button btnFind = new Button { Text = "Find" };
		private CheckedListBox lstItems = new CheckedListBox { CheckOnClick = true };
		private Button btnLink = new Button { Text = "Link" };
		private Button btnClose = new Button { Text = "Close", DialogResult = DialogResult.Cancel };

		public FindAndLink(MesaApiUi mesaApiUi, int objectType)
		{
			this.mesaApiUi = mesaApiUi;
			ParentObjectList = new List<Guid>();
			InitializeComponent();

			foreach (SchemaObject obj in mesaApiUi.Schema.ObjectListGet())
			{
				int index = cboObjectType.Items.Add(obj);
				// If no schema object has this id, for example 0, nothing is selected and Find
				// does nothing until the user picks a type.
				if (obj.Id == objectType)
					cboObjectType.SelectedIndex = index;
			}
		}

		/// <summary>The items the found items are linked to.</summary>
		public List<Guid> ParentObjectList { get; set; }

		/// <summary>True once at least one link has been made.</summary>
		public bool ChangesMade { get; private set; }

		private void InitializeComponent()
		{
			Text = "Find and Link";
			ClientSize = new Size(420, 400);
			MinimumSize = new Size(360, 300);
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			Controls.Add(new Label { Text = "Type", AutoSize = true, Location = new Point(12, 15) });
			cboObjectType.SetBounds(60, 12, 200, 21);
			Controls.Add(new Label { Text = "Name", AutoSize = true, Location = new Point(12, 45) });
			txtName.SetBounds(60, 42, 267, 21);
			txtName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			btnFind.SetBounds(333, 41, 75, 23);
			btnFind.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			lstItems.SetBounds(12, 72, 396, 280);
			lstItems.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			btnLink.SetBounds(252, 364, 75, 25);
			btnClose.SetBounds(333, 364, 75, 25);
			btnLink.Anchor = btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Controls.AddRange(new Control[] { cboObjectType, txtName, btnFind, lstItems, btnLink, btnClose });
			AcceptButton = btnFind;
			CancelButton = btnClose;

			btnFind.Click += new EventHandler(btnFind_Click);
			btnLink.Click += new EventHandler(btnLink_Click);
		}

		/// <summary>Lists the items of the type whose names contain the text typed (all when empty).</summary>
		private void btnFind_Click(object sender, EventArgs e)
		{
			SchemaObject obj = cboObjectType.SelectedItem as SchemaObject;
			if (obj == null)
				return;

			Cursor.Current = Cursors.WaitCursor;
			try
			{
				lstItems.BeginUpdate();
				lstItems.Items.Clear();
				// The whole type is fetched again on every click. A null result leaves the list
				// empty.
				LookupData found = mesaApiUi.GetAllObjectsForType(obj.Id);
				string text = txtName.Text.Trim();
				if (found != null)
				{
					foreach (NameGuidType item in found.NameGuidTypes)
					{
						// An item is never linked to itself.
						if (ParentObjectList.Contains(item.GuidId))
							continue;
						// Matching is a case-insensitive substring test, so "ab" matches "Tab".
						// Null names count as empty, so those items appear only when the text is
						// empty.
						if (text.Length == 0 || (item.Name ?? string.Empty).IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0)
							lstItems.Items.Add(item);
					}
				}
			}
			catch (Exception ex)
			{
				MesaUtils.ShowErrMsg(ex.Message);
			}
			finally
			{
				// EndUpdate sits in finally so the list still redraws when the fetch throws.
				lstItems.EndUpdate();
				Cursor.Current = Cursors.Default;
			}
		}

		private void btnLink_Click(object sender, EventArgs e)
		{
			if (lstItems.CheckedItems.Count == 0 || ParentObjectList.Count == 0)
				return;

			List<string> chosen = new List<string>();
			foreach (NameGuidType item in lstItems.CheckedItems)
				chosen.Add(item.GuidId.ToString());
			List<string> parents = ParentObjectList.ConvertAll(id => id.ToString());

			// Ids are joined without a trailing comma, as in "a,b". A non-empty return is treated
			// as an error and keeps the dialog open.
			string error = mesaApiUi.MesaObjectRelateManyToMany(string.Join(",", parents.ToArray()), string.Join(",", chosen.ToArray()), true);
			if (!string.IsNullOrEmpty(error))
			{
				MesaUtils.ShowErrMsg(error);
				return;
			}
			ChangesMade = true;
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
