/*
 * Searches records or users by name and returns the picked matches. Callers set the options before
 * showing the form. OnLoad builds the type list and, if StartUpGo is set, runs a search. Find
 * fills the list from Search, and each row's Tag holds its NameGuidType. Accept copies the tagged
 * selected rows into SelectedItems and closes with OK. Users are matched against the user list in
 * memory, while other types go through GetObjectFind, limited to MaxToList results, with contacts
 * optionally swapped for their users.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Picks records or users by name: the type to search (one, or any visible type when MultiType),
	/// the text to find and Find; OK returns the chosen matches (Selected, SelectedItems).
	/// </summary>
	public class ObjectLookupForm : Form
	{
		private readonly MesaApiUi _mesaApiUi;
		private readonly LookupData _selectedItems = new LookupData();
		private readonly int _objectType;

		private Label lblType;
		private ComboBox cboType;
		private Label lblFind;
		private TextBox txtFind;
		private Button btnFind;
		private CheckBox chkFindInactive;
		private ListView lvResults;
		private Button btnOK;
		private Button btnCancel;

		/// <summary>
		/// Defaults: DefaultType equals the form's type, and MultiType and ReplaceContactWithUsers
		/// are on; a null findText becomes empty.
		/// </summary>
		public ObjectLookupForm(MesaApiUi mesaApiUi, int objectType, string findText)
		{
			_mesaApiUi = mesaApiUi;
			_objectType = objectType;
			DefaultType = objectType;
			MultiType = true;
			ReplaceContactWithUsers = true;
			InitializeComponent();
			txtFind.Text = findText ?? string.Empty;
		}

		/// <summary>Several results can be chosen.</summary>
		public bool MultiSelect { get; set; }

		/// <summary>Every visible type can be searched, not only the form's type.</summary>
		public bool MultiType { get; set; }

		/// <summary>The type choice is hidden when only one type can be searched.</summary>
		public bool HideTypeIfNotMulti { get; set; }

		/// <summary>The type chosen when the form opens.</summary>
		public int DefaultType { get; set; }

		/// <summary>The search runs as soon as the form opens.</summary>
		public bool StartUpGo { get; set; }

		/// <summary>A found contact that is a user's contact is returned as that user.</summary>
		public bool ReplaceContactWithUsers { get; set; }

		/// <summary>Object types offered when MultiType is set; empty offers every visible type of the schema.</summary>
		public List<int> AvailableTypes { get; } = new List<int>();

		public string CaptionText
		{
			get { return Text; }
			set { Text = value; }
		}

		/// <summary>The chosen matches.</summary>
		public LookupData SelectedItems
		{
			get { return _selectedItems; }
		}

		/// <summary>The first chosen match, null when none was chosen.</summary>
		public NameGuidType Selected
		{
			get { return _selectedItems.Count > 0 ? _selectedItems[0] : null; }
		}

		private void InitializeComponent()
		{
			lblType = new Label { Text = "Type:", Location = new Point(12, 15), AutoSize = true };
			cboType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(70, 12), Width = 220 };
			lblFind = new Label { Text = "Find:", Location = new Point(12, 45), AutoSize = true };
			txtFind = new TextBox { Location = new Point(70, 42), Width = 220 };
			btnFind = new Button { Text = "&Find", Location = new Point(300, 40), Width = 75 };
			chkFindInactive = new CheckBox { Text = "Include inactive", Location = new Point(70, 70), AutoSize = true };
			lvResults = new ListView
			{
				Location = new Point(12, 98),
				Size = new Size(363, 220),
				View = View.Details,
				FullRowSelect = true,
				HideSelection = false,
				Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
			};
			lvResults.Columns.Add("Name", 340);
			btnOK = new Button { Text = "OK", Location = new Point(219, 328), Width = 75, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(300, 328), Width = 75, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };

			btnFind.Click += (s, e) => Find();
			btnOK.Click += (s, e) => Accept();
			lvResults.DoubleClick += (s, e) => Accept();
			lvResults.SelectedIndexChanged += (s, e) => btnOK.Enabled = lvResults.SelectedItems.Count > 0;

			ClientSize = new Size(387, 363);
			Controls.AddRange(new Control[] { lblType, cboType, lblFind, txtFind, btnFind, chkFindInactive, lvResults, btnOK, btnCancel });
			AcceptButton = btnFind;
			CancelButton = btnCancel;
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			MinimumSize = new Size(300, 250);
			Text = "Lookup";
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// MultiSelect is applied here, so it must be set before the form is shown.
			lvResults.MultiSelect = MultiSelect;
			// OK stays disabled until a result is selected (see the SelectedIndexChanged handler).
			btnOK.Enabled = false;
			LoadTypes();
			if (!MultiType && HideTypeIfNotMulti)
			{
				lblType.Visible = false;
				cboType.Visible = false;
			}
			if (StartUpGo)
			{
				Find();
			}
		}

		/// <summary>
		/// Order: the form's type, then DefaultType if it differs, then AvailableTypes or else the
		/// schema's visible types, with repeats skipped. Example: type 5, default 5 and
		/// AvailableTypes [5, 7] give [5, 7].
		/// </summary>
		private void LoadTypes()
		{
			List<NameGuidType> types = new List<NameGuidType>();
			types.Add(new NameGuidType(TypeName(_objectType), _objectType));
			if (DefaultType != _objectType)
			{
				types.Add(new NameGuidType(TypeName(DefaultType), DefaultType));
			}
			if (MultiType && AvailableTypes.Count > 0)
			{
				foreach (int objectType in AvailableTypes)
				{
					if (!types.Exists(t => t.Type == objectType))
					{
						types.Add(new NameGuidType(TypeName(objectType), objectType));
					}
				}
			}
			else if (MultiType && _mesaApiUi.Schema != null)
			{
				foreach (SchemaObject schemaObject in _mesaApiUi.Schema.ObjectListGet(ShowModes.Visible))
				{
					if (!types.Exists(t => t.Type == schemaObject.Id))
					{
						types.Add(new NameGuidType(schemaObject.Name, schemaObject.Id));
					}
				}
			}

			cboType.DisplayMember = "Name";
			cboType.DataSource = types;
			// A DefaultType that is not in the list gives FindIndex -1, which Math.Max turns into
			// 0, the form's own type.
			cboType.SelectedIndex = Math.Max(0, types.FindIndex(t => t.Type == DefaultType));
			// Even without MultiType, a DefaultType that differs from the form's type adds a
			// second entry, so the choice stays enabled.
			cboType.Enabled = MultiType || types.Count > 1;
		}

		/// <summary>
		/// The user type is always named "User"; other types use the schema's singular name, or the
		/// number as text when there is no name.
		/// </summary>
		private string TypeName(int objectType)
		{
			if (objectType == ObjType.User)
			{
				return "User";
			}
			string name = MesaSchema.Instance != null ? MesaSchema.Instance.ObjectSingularNameGet(objectType) : null;
			return string.IsNullOrEmpty(name) ? objectType.ToString() : name;
		}

		/// <summary>
		/// Falls back to DefaultType when the combo box has no item selected.
		/// </summary>
		private int SearchType
		{
			get
			{
				NameGuidType type = cboType.SelectedItem as NameGuidType;
				return type != null ? type.Type : DefaultType;
			}
		}

		private void Find()
		{
			Cursor = Cursors.WaitCursor;
			lvResults.BeginUpdate();
			try
			{
				lvResults.Items.Clear();
				foreach (NameGuidType found in Search(SearchType, txtFind.Text.Trim(), chkFindInactive.Checked))
				{
					ListViewItem item = lvResults.Items.Add(found.Name);
					item.Tag = found;
					if (found.Inactive)
					{
						item.ForeColor = SystemColors.GrayText;
					}
				}
				if (lvResults.Items.Count == 0)
				{
					// The placeholder row has no Tag, so Accept ignores it and selecting it
					// returns nothing.
					lvResults.Items.Add("(no matches)").ForeColor = SystemColors.GrayText;
				}
			}
			finally
			{
				lvResults.EndUpdate();
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Users are found in the server's user list; records by the server's name search.
		/// </summary>
		private List<NameGuidType> Search(int objectType, string find, bool findInactive)
		{
			List<NameGuidType> results = new List<NameGuidType>();
			// The user list is fetched for record searches too, because it is needed to replace
			// contacts with users.
			UserList users = _mesaApiUi.GetUserList();
			if (objectType == ObjType.User)
			{
				if (users != null)
				{
					foreach (User user in users)
					{
						// Matching is a case-insensitive substring test, and an empty find matches
						// every user.
						if ((findInactive || !user.Inactive)
							&& (find.Length == 0 || user.Name.IndexOf(find, StringComparison.OrdinalIgnoreCase) >= 0))
						{
							results.Add(user.ToNameGuidType(UserNameType.FullName));
						}
					}
				}
				return results;
			}

			LookupRequest lookupReq = new LookupRequest();
			lookupReq.LookupObjectType(objectType);
			DataSet found = new DataSet("objects");
			// A non-empty returned string is an error message: it is shown, and the search yields
			// no results.
			string err = _mesaApiUi.GetObjectFind(ref lookupReq, 0, find, 0, _mesaApiUi.MaxToList, findInactive, ref found);
			if (!string.IsNullOrEmpty(err))
			{
				MesaUtils.ShowInfoMsg(err);
				return results;
			}
			if (MesaUtilsBase.DSHasTableAndRowCount(found, "objects", 3))
			{
				// Columns: id, type, name, subtype, inactive.
				foreach (DataRow row in found.Tables["objects"].Rows)
				{
					// The type falls back to the searched type; the subtype is used only when it
					// is stored as an int, and inactive is read only when a fifth column exists.
					NameGuidType item = new NameGuidType(row[2].ToString(), MesaUtilsBase.ParseGuid(row[0]),
						MesaUtilsBase.ParseInteger(row[1], objectType), row[3] is int ? (int)row[3] : 0,
						row.Table.Columns.Count > 4 && MesaUtilsBase.ParseBoolean(row[4], false));
					// A found contact is replaced by the user whose contact id matches it, when
					// such a user exists.
					User user = ReplaceContactWithUsers && users != null && item.Type == ObjType.Contact
						? users.GetByContactId(item.GuidId) : null;
					results.Add(user != null ? user.ToNameGuidType(UserNameType.FullName) : item);
				}
			}
			return results;
		}

		private void Accept()
		{
			// The list is cleared first, so a second acceptance does not add to the first one's
			// matches.
			_selectedItems.Clear();
			foreach (ListViewItem item in lvResults.SelectedItems)
			{
				NameGuidType found = item.Tag as NameGuidType;
				if (found != null)
				{
					_selectedItems.Add(found);
				}
			}
			// When no tagged row is selected, the form stays open.
			if (_selectedItems.Count > 0)
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}
	}
}
