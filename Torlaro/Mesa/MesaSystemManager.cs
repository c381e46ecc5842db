/*
 * Edits one item type: on load it copies the schema's item-type table, picks the row whose id
 * equals InitialObjectType, and fills the name boxes, the deletion check box and a read-only list
 * of the type's fields. OK checks the names, writes only changed values into the copied row, and
 * sends that table's changes through SaveItemChanges. The dialog ends with OK only when changes
 * were sent, and with Cancel when nothing changed. InitialObjectType and InitialTabKey must be set
 * before the form loads, because the load handler reads them.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// The object manager of one item type: its names and deletion tracking (tab bv_System) and its
	/// fields (tab bv_Fields). Changes are saved as the item manager saves them; OK means saved.
	/// </summary>
	public class MesaSystemManager : Form
	{
		private MesaApiUi mesaApiUi;
		private DataTable sysObjects;
		private DataRow objectRow;
		private TabControl tabs = new TabControl();
		private TextBox txtPlural = new TextBox();
		private TextBox txtSingular = new TextBox();
		private CheckBox chkTrackDeletion = new CheckBox { Text = "Keep a log of deleted items", AutoSize = true };
		private ListView lstFields = new ListView { View = View.Details, FullRowSelect = true };
		private Button btnOK = new Button { Text = "OK" };
		private Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

		public MesaSystemManager(ref MesaApiUi mesaApiUi)
		{
			this.mesaApiUi = mesaApiUi;
			// Starts empty, so unless a caller sets a key, no tab page matches at load and
			// bv_System is selected.
			InitialTabKey = string.Empty;
			InitializeComponent();
		}

		/// <summary>The item type to edit.</summary>
		public int InitialObjectType { get; set; }

		/// <summary>The tab to open (bv_{name}); an unknown key opens bv_System.</summary>
		public string InitialTabKey { get; set; }

		private void InitializeComponent()
		{
			ClientSize = new Size(520, 400);
			MinimumSize = new Size(420, 300);
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			TabPage system = new TabPage("System") { Name = "bv_System" };
			system.Controls.Add(new Label { Text = "Plural name", AutoSize = true, Location = new Point(12, 18) });
			txtPlural.SetBounds(110, 15, 250, 21);
			system.Controls.Add(new Label { Text = "Singular name", AutoSize = true, Location = new Point(12, 48) });
			txtSingular.SetBounds(110, 45, 250, 21);
			chkTrackDeletion.Location = new Point(110, 78);
			system.Controls.AddRange(new Control[] { txtPlural, txtSingular, chkTrackDeletion });

			TabPage fields = new TabPage("Fields") { Name = "bv_Fields" };
			lstFields.Dock = DockStyle.Fill;
			lstFields.Columns.Add("Field", 180);
			lstFields.Columns.Add("Item type", 70);
			lstFields.Columns.Add("Column", 140);
			lstFields.Columns.Add("Required", 70);
			fields.Controls.Add(lstFields);

			tabs.TabPages.Add(system);
			tabs.TabPages.Add(fields);
			tabs.SetBounds(12, 12, 496, 340);
			tabs.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			btnOK.SetBounds(352, 364, 75, 25);
			btnCancel.SetBounds(433, 364, 75, 25);
			btnOK.Anchor = btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Controls.AddRange(new Control[] { tabs, btnOK, btnCancel });
			AcceptButton = btnOK;
			CancelButton = btnCancel;

			btnOK.Click += new EventHandler(btnOK_Click);
			Load += new EventHandler(MesaSystemManager_Load);
		}

		private void MesaSystemManager_Load(object sender, EventArgs e)
		{
			// A copy of the schema's item type table, so that its changes can be sent as the item
			// manager sends them.
			sysObjects = mesaApiUi.Schema.datTblSysObjects.Copy();
			// There is no break, so if ids repeat, the last matching row is edited; an id that
			// fails to parse counts as 0.
			foreach (DataRow row in sysObjects.Rows)
			{
				if (MesaUtilsBase.ParseInteger(row["id"], 0) == InitialObjectType)
					objectRow = row;
			}
			if (objectRow == null)
			{
				MesaUtils.ShowErrMsg("The item type to edit was not found.");
				// Closing from the load handler ends the dialog before it is used, and objectRow
				// stays null.
				Close();
				return;
			}

			Text = string.Format("Object Manager - {0}", objectRow["name"]);
			txtPlural.Text = MesaUtilsBase.ParseString(objectRow["name"]);
			txtSingular.Text = MesaUtilsBase.ParseString(objectRow["singularname"]);
			// The check box shows only when the table has a trackdeletion column; a hidden box is
			// never written back (see btnOK_Click).
			chkTrackDeletion.Visible = sysObjects.Columns.Contains("trackdeletion");
			if (chkTrackDeletion.Visible)
				chkTrackDeletion.Checked = MesaUtilsBase.ParseBoolean(objectRow["trackdeletion"], false);

			// The field list is display only; nothing in it is saved.
			foreach (SchemaItem item in mesaApiUi.Schema.GetObjectFormItems(InitialObjectType))
			{
				ListViewItem lvi = new ListViewItem(item.Label);
				lvi.SubItems.Add(item.ItemType.ToString());
				lvi.SubItems.Add(item.ColumnName);
				lvi.SubItems.Add(item.IsRequired ? "Yes" : string.Empty);
				lstFields.Items.Add(lvi);
			}

			// An unknown or empty key finds no page and gives null, which selects bv_System.
			TabPage initial = tabs.TabPages[InitialTabKey ?? string.Empty];
			tabs.SelectedTab = initial ?? tabs.TabPages["bv_System"];
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			if (objectRow == null)
				return;
			// If either name is blank after trimming, the dialog stays open and nothing is
			// written.
			if (txtPlural.Text.Trim().Length == 0 || txtSingular.Text.Trim().Length == 0)
			{
				MesaUtils.ShowErrMsg("The item type needs a plural and a singular name.");
				return;
			}

			SetIfChanged("name", txtPlural.Text.Trim());
			SetIfChanged("singularname", txtSingular.Text.Trim());
			if (chkTrackDeletion.Visible)
				SetIfChanged("trackdeletion", chkTrackDeletion.Checked);

			// GetChanges gives null when no row was modified, which SetIfChanged ensures for an
			// unedited dialog.
			DataTable changes = sysObjects.GetChanges();
			if (changes != null && changes.Rows.Count > 0)
			{
				try
				{
					Cursor.Current = Cursors.WaitCursor;
					mesaApiUi.SaveItemChanges(ref changes);
				}
				catch (Exception ex)
				{
					// On failure the dialog stays open and the copied row keeps its edits, so
					// pressing OK again sends them again.
					MesaUtils.ShowErrMsg(ex.Message);
					return;
				}
				finally
				{
					Cursor.Current = Cursors.Default;
				}
				DialogResult = DialogResult.OK;
			}
			else
			{
				// With nothing to send, the result is Cancel, so callers can read OK as saved.
				DialogResult = DialogResult.Cancel;
			}
			Close();
		}

		/// <summary>Only a real change marks the row, so an unchanged dialog sends nothing.</summary>
		private void SetIfChanged(string column, object value)
		{
			// Writes only when the values differ both as objects and as ParseString text, so a
			// value of another type with the same text leaves the row unmarked.
			if (!Equals(objectRow[column], value) && MesaUtilsBase.ParseString(objectRow[column]) != MesaUtilsBase.ParseString(value))
				objectRow[column] = value;
		}
	}
}
