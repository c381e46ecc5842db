/*
 * Lists the stored queries for one object type, and on Run loads the chosen query's conditions.
 * Queries are loaded in the constructor, so mesaApiUi must already be signed in by then. Each list
 * row holds its QueryObject in its Tag. OnOK reads that object's type and conditions and closes
 * with OK. If the form is not confirmed, ObjectType stays 0 and Conditions stays empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using FindObject;

namespace Mesa
{
	/// <summary>
	/// Lists the stored queries of an object type (0: of every type) to pick one to run; on OK
	/// ObjectType and Conditions hold the chosen query.
	/// </summary>
	public class QueryBrowser : Form
	{
		private readonly MesaApiUi mesaApiUi;
		private readonly int objectType;
		private readonly bool getPublicQueries;
		private ListView lvQueries;
		private Button btnOK;
		private Button btnCancel;
		private List<Condition> conditions = new List<Condition>();
		private int selectedObjectType;

		public QueryBrowser(MesaApiUi mesaApiUi, int objectType, bool getPublicQueries)
		{
			this.mesaApiUi = mesaApiUi;
			this.objectType = objectType;
			this.getPublicQueries = getPublicQueries;
			InitializeComponent();
			LoadQueries();
		}

		/// <summary>The object type of the chosen query.</summary>
		public int ObjectType
		{
			get { return selectedObjectType; }
		}

		/// <summary>The conditions of the chosen query.</summary>
		public List<Condition> Conditions
		{
			get { return conditions; }
		}

		private void InitializeComponent()
		{
			this.Text = "Run Query";
			this.Size = new Size(460, 380);
			this.StartPosition = FormStartPosition.CenterParent;
			this.ShowInTaskbar = false;
			this.MinimizeBox = false;
			this.MaximizeBox = false;

			this.lvQueries = new ListView();
			this.lvQueries.Dock = DockStyle.Fill;
			this.lvQueries.View = View.Details;
			this.lvQueries.FullRowSelect = true;
			this.lvQueries.MultiSelect = false;
			this.lvQueries.HideSelection = false;
			this.lvQueries.Columns.Add("Query", 220);
			this.lvQueries.Columns.Add("Type", 120);
			this.lvQueries.Columns.Add("Public", 60);
			this.lvQueries.SelectedIndexChanged += (s, e) => this.btnOK.Enabled = this.lvQueries.SelectedItems.Count > 0;
			this.lvQueries.DoubleClick += (s, e) => this.OnOK();

			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.Dock = DockStyle.Bottom;
			buttons.Height = 36;
			buttons.FlowDirection = FlowDirection.RightToLeft;
			this.btnCancel = new Button();
			this.btnCancel.Text = "Cancel";
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnOK = new Button();
			this.btnOK.Text = "Run";
			this.btnOK.Enabled = false;
			this.btnOK.Click += (s, e) => this.OnOK();
			buttons.Controls.Add(this.btnCancel);
			buttons.Controls.Add(this.btnOK);

			this.Controls.Add(this.lvQueries);
			this.Controls.Add(buttons);
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
		}

		private void LoadQueries()
		{
			this.lvQueries.Items.Clear();
			DataSet queries = null;
			// The list stays empty when there is no API, when the user is not logged in, when
			// DataViewQueryList returns an error string, or when no table comes back.
			if (this.mesaApiUi == null || !this.mesaApiUi.LoggedIn
				|| this.mesaApiUi.DataViewQueryList(this.objectType, this.getPublicQueries, ref queries).Length > 0
				|| queries == null || queries.Tables.Count == 0)
			{
				return;
			}

			foreach (DataRow row in queries.Tables[0].Rows)
			{
				// Each query is built with the browser's object type, but its Type column shows
				// the query's own ObjectType.
				QueryObject query = new QueryObject(this.mesaApiUi, this.objectType, row);
				ListViewItem item = new ListViewItem(query.Description);
				item.SubItems.Add(this.mesaApiUi.Schema.ObjectNameGet(query.ObjectType));
				item.SubItems.Add(query.Public ? "Yes" : "No");
				item.Tag = query;
				this.lvQueries.Items.Add(item);
			}
		}

		/// <summary>
		/// Reads the chosen query's conditions against the fields of its object type and closes.
		/// </summary>
		private void OnOK()
		{
			if (this.lvQueries.SelectedItems.Count == 0)
			{
				return;
			}

			QueryObject query = (QueryObject)this.lvQueries.SelectedItems[0].Tag;
			this.selectedObjectType = query.ObjectType;
			// Conditions are read only for the chosen query, against a FindObject of that query's
			// type.
			query.Load(new FindObject.FindObject(query.ObjectType, this.mesaApiUi));
			this.conditions = query.Conditions;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
