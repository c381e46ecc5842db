/*
 * A modal dialog for editing a report's filter criteria, with one tab for the report's own object
 * type and one tab for each subreport. On load it fetches the subreport rows, builds a tab for
 * each, and copies ReportInfo and each SubReportInfo onto the controls. Each subreport tab keeps
 * its SubReportInfo in its Tag, and the stored-query checkbox, combo and button find each other
 * through their Tags. Run copies the screen back into the structures. Save does the same, writes
 * the main and subreport sources through the API, then reloads. Reset deletes the user's criteria
 * and reloads.
 */
namespace GartaTec
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.Windows.Forms;

	using Mesa;
	using MesaUtilities;

	#endregion

	public class ReportCriteria : System.Windows.Forms.Form
	{
		#region Private Data members

		private ReportInfo _reportInfo;
		private MesaApiUi _mesaApiUi;
		/// <summary>
		/// True only while OnLoad runs, so that the selection changes caused by filling the query
		/// combos do not mark the form dirty.
		/// </summary>
		private bool _bLoading = false;
		/// <summary>
		/// Set by the change handlers and cleared at the end of StructureToScreen; UpdateButtons
		/// enables Save only while it is true.
		/// </summary>
		private bool _dirty = false;
		private MRUFormPosition _mruFormPos;
		/// <summary>
		/// Null until LoadSubreportInfo first runs; after that the same list is cleared and
		/// refilled on every reload.
		/// </summary>
		private List<SubReportInfo> _subreports;
		/// <summary>
		/// Also cast to UserControl so it can be placed on the first tab, so any implementation
		/// must derive from UserControl.
		/// </summary>
		private IMainCriteria _mainCriteria;
		/// <summary>
		/// May be null, in which case OnQueryBuilder skips the dialog and only reloads the query
		/// list.
		/// </summary>
		private IQueryBuilderInvoker _queryBuilderInvoker = null;
		private System.Windows.Forms.Label lblSource;
		private System.Windows.Forms.ComboBox cbxOutput;
		private System.Windows.Forms.TabControl tabCriteria;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnRun;
		private System.Windows.Forms.TabPage tabpageMain;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnReset;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#endregion

		#region Public Methods

		public ReportCriteria(MesaApiUi mesaApiUi, ReportInfo reportInfo, IQueryBuilderInvoker queryBuilderInvoker)
		{
			_mesaApiUi = mesaApiUi;
			_reportInfo = reportInfo;
			_queryBuilderInvoker = queryBuilderInvoker;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Activity reports get the activity criteria control; every other object type gets the
			// default control, which also receives the query builder.
			if(_reportInfo.ObjectType == (int)ObjectType.Activity)
			{
				_mainCriteria = new MainCriteriaActivities(_mesaApiUi, _reportInfo);
			}
			else
			{
				_mainCriteria = new MainCriteriaDefault(_mesaApiUi, _reportInfo, queryBuilderInvoker);
			}

			_mainCriteria.Changed+=new MainCriteriaChanged(OnMainCriteriaChanged);
			((UserControl)_mainCriteria).Location = new Point(10,10);
			// TabPages[0] is the designer's tabpageMain, the only tab whose Tag stays null.
			tabCriteria.TabPages[0].Controls.Add((UserControl)_mainCriteria);

			_mruFormPos = new MRUFormPosition(this, "ReportCriteria");
			_mruFormPos.IgnoreSize = true;  // until the shifted field and subreport panels are implemented.
		}

		private void OnMainCriteriaChanged(object sender, System.EventArgs args)
		{
			_dirty = true;
			UpdateButtons();
		}

		#endregion

		#region Properties

		public ReportInfo ReportInfo
		{
			get { return _reportInfo;}
		}

		public bool Dirty
		{
			get {return _dirty;}
			set {_dirty = value;}
		}

		public List<SubReportInfo> OneTimeSubreportInfo
		{
			get {return _subreports;}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// The combo is hidden in the designer, but its SelectedIndex = 0 needs Options to be
		/// non-empty, or it throws ArgumentOutOfRangeException.
		/// </summary>
		private void LoadOutputOptions()
		{
			foreach(ReportOutputOption outputOption in ReportOutputOption.Options)
			{
				cbxOutput.Items.Add(outputOption);
			}

			cbxOutput.SelectedIndex = 0;
		}

		/// <summary>
		/// Reads the rows from Tables[0] of the API result and sorts them with SubReportInfo's own
		/// ordering. ReloadReportInfo relies on the list being refilled in place. Always returns
		/// true.
		/// </summary>
		private bool LoadSubreportInfo()
		{
			if(_subreports == null)
			{
				_subreports = new List<SubReportInfo>();
			}

			_subreports.Clear();

			DataSet ds = new DataSet();
			_mesaApiUi.ReportingGetSubreportInfo(_reportInfo.ReportID, ref ds, true);

			SubReportInfo sri;

			foreach(DataRow row in ds.Tables[0].Rows)
			{
				sri = new SubReportInfo(row);
				_subreports.Add(sri);
			}

			_subreports.Sort();

			return true;
		}

		/// <summary>
		/// Builds one tab per entry in _subreports, tagged with that entry. Activity subreports get
		/// a SubRepCriteriaActivities control named "ctrlCriteria". Every other subreport gets a
		/// checkbox, combo and button trio, whose fixed names are how LoadQueryList and the two
		/// Struct methods find them.
		/// </summary>
		private bool CreateSubreportTabs()
		{
			CheckBox cbx;
			ComboBox querycbx;
			Button ckBtn;
			TabPage tabPage;

			foreach(SubReportInfo sri in _subreports)
			{
				tabPage = new TabPage();
				tabPage.UseVisualStyleBackColor = true;
				tabPage.Text = sri.Name;
				tabPage.Tag = sri;

				int winy = 20;

				if(sri.ObjectType == (int)ObjectType.Activity)
				{
					SubRepCriteriaActivities ctrl = new SubRepCriteriaActivities();
					ctrl.Name = "ctrlCriteria";
					ctrl.Location = new Point(10,20);
					ctrl.Changed+=new SubRepCriteriaDefaultChanged(OnSubrepCriteriaChanged);

					winy = ctrl.Location.Y + ctrl.Size.Height;

					tabPage.Controls.Add(ctrl);
				}
				else
				{
					cbx = new CheckBox();
					cbx.Name = "chkStoredQuery";
					cbx.Text = "Stored query:";
					cbx.Location = new Point(19, winy);
					cbx.CheckedChanged+=new EventHandler(OnStoredQueryCheckedChanged);

					querycbx = new ComboBox();
					querycbx.Name = "cbxStoredQuery";
					querycbx.DropDownStyle  = ComboBoxStyle.DropDownList;
					querycbx.FormattingEnabled = true;
					// The combo sits 30 px below the checkbox; the button starts 5 px past the
					// combo's right edge (44 + 165 = 209, button at 214).
					querycbx.Location = new Point(44, (winy + 30));
					querycbx.Size = new System.Drawing.Size(165, 21);
					querycbx.Enabled = false;
					querycbx.SelectedIndexChanged+=new EventHandler(OnStoredQueryChanged);

					// Tag links: checkbox to combo, combo to button, button to combo.
					// OnStoredQueryCheckedChanged and OnQueryBuilder depend on these.
					cbx.Tag = querycbx;

					ckBtn = new Button();
					ckBtn.Name = "btnStoredQuery";
					ckBtn.Location = new Point(214, (winy + 30));
					ckBtn.Size = new System.Drawing.Size(24, 23);
					ckBtn.Text = "...";
					ckBtn.UseVisualStyleBackColor = true;
					ckBtn.Enabled = false;
					ckBtn.Click+=new EventHandler(OnQueryBuilder);

					ckBtn.Tag = querycbx;
					querycbx.Tag = ckBtn;

					tabPage.Controls.Add(cbx);
					tabPage.Controls.Add(querycbx);
					tabPage.Controls.Add(ckBtn);

					// Fills the combo and preselects the subreport's saved QueryID.
					LoadQueryList(sri.ObjectType, tabPage, sri.QueryID);
				}

				tabCriteria.TabPages.Add(tabPage);
			}

			return true;
		}

		private void OnSubrepCriteriaChanged(object sender, System.EventArgs e)
		{
			_dirty = true;
			UpdateButtons();
		}

		/// <summary>
		/// Enables or disables the combo and the builder button together. There is no _bLoading
		/// check, so this also fires when SubReportsStructToScreen sets CheckState.
		/// </summary>
		private void OnStoredQueryCheckedChanged(object sender, System.EventArgs e)
		{
			CheckBox cbx = (CheckBox)sender;
			ComboBox querycbx = (ComboBox)cbx.Tag;
			Button btnQueryBldr = (Button)querycbx.Tag;

			querycbx.Enabled = (cbx.CheckState == CheckState.Checked) ? true : false;
			btnQueryBldr.Enabled = querycbx.Enabled;

			_dirty = true;
			UpdateButtons();
		}

		private void OnDateRangeChanged(object sender, System.EventArgs e)
		{
			_dirty = true;
			UpdateButtons();
		}

		/// <summary>
		/// Finds the trio by name, searching recursively, and returns false unless each name
		/// matches exactly one control. It then fills the combo with the stored queries for the
		/// object type. If no query matches defaultQueryID, idefault stays 0 and the first item is
		/// selected. Example: IDs 7, 12, 15 with a default of 12 give idefault 1.
		/// </summary>
		public bool LoadQueryList(int objecttype, TabPage tabPage, int defaultQueryID)
		{
			CheckBox cbx = null;
			ComboBox querycbx = null;
			Button ckBtn = null;

			Control[] ctrls = tabPage.Controls.Find("chkStoredQuery", true);

			if(ctrls.Length == 1)
			{
				cbx = (CheckBox)ctrls[0];
			}

			ctrls = tabPage.Controls.Find("cbxStoredQuery", true);

			if(ctrls.Length == 1)
			{
				querycbx = (ComboBox)ctrls[0];
			}

			ctrls = tabPage.Controls.Find("btnStoredQuery", true);

			if(ctrls.Length == 1)
			{
				ckBtn = (Button)ctrls[0];
			}

			if(cbx == null || querycbx == null || ckBtn == null)
			{
				return false;
			}

			if(_reportInfo == null)
			{
				return false;
			}

			int ipos = 0;
			int idefault = 0;
			querycbx.BeginUpdate();
			querycbx.Items.Clear();

			DataSet ds = new DataSet();
			_mesaApiUi.DataViewQueryList(objecttype, true, ref ds);

			if(ds.Tables.Count <= 0)
			{
				querycbx.EndUpdate();
				return false;
			}

			querycbx.Items.Clear();

			foreach(DataRow row in ds.Tables[0].Rows)
			{
				StoredQueryInfo sqi = new StoredQueryInfo(row);

				if(sqi.QueryID == defaultQueryID)
					idefault = ipos;

				querycbx.Items.Add(sqi);
				ipos++;
			}

			// Guards the empty case, where index 0 would be out of range.
			if(querycbx.Items.Count > idefault)
				querycbx.SelectedIndex = idefault;

			querycbx.EndUpdate();

			// With no queries, the checkbox and combo are turned off but the builder button stays
			// enabled. OnQueryBuilder reloads this list after the dialog closes.
			if(querycbx.Items.Count == 0)
			{
				cbx.Checked = false;
				cbx.Enabled = false;
				querycbx.Enabled = false;
				ckBtn.Enabled = true;
			}
			else
			{
				cbx.Enabled = true;
			}

			return true;
		}

		/// <summary>
		/// Matches by QueryID; when nothing matches, the current selection is left as it is.
		/// </summary>
		private void SelectStoredQuery(System.Windows.Forms.ComboBox combobox, int queryID)
		{
			foreach(StoredQueryInfo sqi in combobox.Items)
			{
				if(sqi.QueryID == queryID)
				{
					combobox.SelectedItem = sqi;
					break;
				}
			}
		}

		/// <summary>
		/// Main criteria first, then the main tab is titled with the schema's name for the object
		/// type, then the subreports. _dirty is cleared last because setting the controls fires
		/// change handlers.
		/// </summary>
		private void StructureToScreen()
		{
			if(_reportInfo == null)
			{
				return;
			}

			_mainCriteria.StructureToScreen(_reportInfo);
			tabpageMain.Text = _mesaApiUi.Schema.ObjectNameGet(_reportInfo.ObjectType);

			SubReportsStructToScreen();

			_dirty = false;
			UpdateButtons();
		}

		/// <summary>
		/// Skips any tab whose Tag is not exactly a SubReportInfo, which includes the main tab. A
		/// QueryID of None unchecks the stored-query box; any other ID checks it and selects the
		/// matching combo entry.
		/// </summary>
		private bool SubReportsStructToScreen()
		{
			SubReportInfo sri;

			foreach(TabPage tabPage in tabCriteria.TabPages)
			{
				if(tabPage.Tag == null)
					continue;

				if(tabPage.Tag.GetType() != typeof(SubReportInfo))
					continue;

				sri = (SubReportInfo)tabPage.Tag;

				Control[] ctrls = tabPage.Controls.Find("ctrlCriteria", true);

				if(ctrls.Length != 0)
				{
					((ISubreportCriteria)(UserControl)ctrls[0]).StructureToScreen(sri);
				}

				ctrls = tabPage.Controls.Find("chkStoredQuery", true);

				if(ctrls.Length != 0)
				{
					CheckBox cbx = (CheckBox)ctrls[0];

					cbx.CheckState = (sri.QueryID == (int)AgentDefs.QueryOptions.None) ? CheckState.Unchecked : CheckState.Checked;

					ComboBox querycbx = (ComboBox)cbx.Tag;

					if(cbx != null && cbx.CheckState == CheckState.Checked)
					{
						SelectStoredQuery(querycbx, sri.QueryID);
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Activity subreports are filled entirely by their criteria control. Every other subreport
		/// is first reset to all objects, all dates, the Criteria source and no query. The selected
		/// stored query is then taken only when the checkbox is checked and an item is selected.
		/// </summary>
		private bool SubReportsScreenToStructure()
		{
			SubReportInfo sri;

			foreach(TabPage tabPage in tabCriteria.TabPages)
			{
				if(tabPage.Tag == null)
					continue;

				if(tabPage.Tag.GetType() != typeof(SubReportInfo))
					continue;

				sri = (SubReportInfo)tabPage.Tag;

				if(sri.ObjectType == (int)ObjectType.Activity)
				{
					Control[] Ctrls = tabPage.Controls.Find("ctrlCriteria", true);

					if(Ctrls.Length != 0)
					{
						((ISubreportCriteria)(UserControl)Ctrls[0]).ScreenToStructure(ref sri);
					}

					continue;
				}

				sri.ActiveStatus = ActiveObjects.AllObjects;    // Subreports can contain both active and inactive objects

				DateTime starting = new DateTime();
				DateTime ending = new DateTime();

				MesaUtils.GetDateRange(ref starting, ref ending, DateRange.AllDates);

				sri.DateRangeInfo.DateRange = DateRange.AllDates;

				Control[] ctrls = tabPage.Controls.Find("chkStoredQuery", true);

				// Indexes ctrls[0] directly, relying on CreateSubreportTabs having added the
				// checkbox to every non-activity tab.
				CheckBox cbx = (CheckBox)ctrls[0];

				sri.Source = ReportSource.Criteria;
				sri.QueryID = (int)AgentDefs.QueryOptions.None;

				if(cbx != null && cbx.CheckState == CheckState.Checked)
				{
					ctrls = tabPage.Controls.Find("cbxStoredQuery", true);
					ComboBox cbxq = (ComboBox)ctrls[0];
					StoredQueryInfo sqi = (StoredQueryInfo)cbxq.SelectedItem;
					if(sqi != null)
						sri.QueryID = sqi.QueryID;
				}

				// CreateSubreportTabs puts no "ctrlCriteria" on non-activity tabs, so this branch
				// runs only if such a control exists.
				ctrls = tabPage.Controls.Find("ctrlCriteria", true);

				if(ctrls.Length != 0)
				{
					((ISubreportCriteria)(UserControl)ctrls[0]).ScreenToStructure(ref sri);
				}

				// Set again after the control call, so these two values are final whatever the
				// control wrote.
				sri.ActiveStatus = ActiveObjects.AllObjects;
				sri.DateRangeInfo.DateRange = DateRange.AllDates;
			}

			return true;
		}

		/// <summary>
		/// Does nothing when _reportInfo is null; otherwise handles the main criteria before the
		/// subreports.
		/// </summary>
		private void ScreenToStructure()
		{
			if(_reportInfo == null)
			{
				return;
			}

			_mainCriteria.ScreenToStructure(ref _reportInfo);
			SubReportsScreenToStructure();
		}

		#endregion

		#region System Event Handlers

		/// <summary>
		/// The order matters: the subreport list must exist before the tabs are built, and the tabs
		/// before StructureToScreen searches them for controls.
		/// </summary>
		private void OnLoad(object sender, System.EventArgs e)
		{
			_bLoading = true;

			LoadOutputOptions();
			LoadSubreportInfo();
			CreateSubreportTabs();
			StructureToScreen();

			_bLoading = false;
		}

		/// <summary>
		/// Only copies the screen into the structures. btnRun's DialogResult.OK closes the form,
		/// and the results stay reachable through ReportInfo and OneTimeSubreportInfo.
		/// </summary>
		private void OnRun(object sender, System.EventArgs e)
		{
			ScreenToStructure();
		}

		/// <summary>
		/// Goes from the button to its parent tab to reach the SubReportInfo. After the builder
		/// closes, the list is reloaded and the subreport's saved QueryID is reselected, not the
		/// item that was selected before.
		/// </summary>
		private void OnQueryBuilder(object sender, System.EventArgs e)
		{
			Button ckBtn = (Button)sender;

			if(ckBtn.Parent.GetType() != typeof(TabPage))
				return;

			TabPage tabPage = (TabPage)ckBtn.Parent;

			if(tabPage.Tag == null)
				return;

			if(tabPage.Tag.GetType() != typeof(SubReportInfo))
				return;

			if(tabPage.Tag == null)
				return;

			if(tabPage.Tag.GetType() != typeof(SubReportInfo))
				return;

			SubReportInfo sri = (SubReportInfo)tabPage.Tag;

			if(_queryBuilderInvoker != null)
			{
				_queryBuilderInvoker.ShowDialog(_mesaApiUi, sri.ObjectType);
			}

			LoadQueryList(sri.ObjectType, tabPage, sri.QueryID);
		}

		#endregion

		/// <summary>
		/// Reset is enabled only when the report carries user-specific criteria. _reportInfo is
		/// read without a null check.
		/// </summary>
		public void UpdateButtons()
		{
			btnSave.Enabled = _dirty;
			btnReset.Enabled = _reportInfo.UsersCriteria;
		}

		protected void OnStoredQueryChanged(object sender, System.EventArgs e)
		{
			if(!_bLoading)
			{
				_dirty = true;
				UpdateButtons();
			}
		}

		/// <summary>
		/// Main source: activity reports send their date-range values and activity fields. Other
		/// reports send AllDates, null bounds and neutral placeholder arguments. Each subreport is
		/// then saved with the second argument set to true. The reload that follows clears _dirty
		/// through StructureToScreen.
		/// </summary>
		private void OnSaveCriteria(object sender, System.EventArgs e)
		{
			ScreenToStructure();
			Object low, high, dForThisMfg;

			if(this.ReportInfo.ObjectType == (int) ObjectType.Activity)
			{
				_reportInfo.ActivityCriteria.DateRangeInfo.GetReportValues(out low, out high, out dForThisMfg);

				_mesaApiUi.ReportingSaveSource(
					_reportInfo.ReportID, false, (int)_reportInfo.Source,
					_reportInfo.QueryID, _reportInfo.ActivityCriteria.DateRangeInfo.DateRange,
					low, high, dForThisMfg,
					(int)_reportInfo.ActivityCriteria.Type,
					(int)_reportInfo.ActivityCriteria.ScheduledFor,
					_reportInfo.ActivityCriteria.UserList, _reportInfo.ActivityCriteria.ShowCompleted,
					_reportInfo.ActivityCriteria.ShowInactive, _reportInfo.ActivityCriteria.Priorities,
					ActiveObjects.AllObjects);
			}
			else
			{
				_mesaApiUi.ReportingSaveSource(
					_reportInfo.ReportID, false, (int)_reportInfo.Source,
					_reportInfo.QueryID, MesaUtilities.DateRange.AllDates,
					null, null, null, (int)AgentDefs.ActivityTypes.None, -1, new List<Guid>(),
					false, false, -1, ActiveObjects.AllObjects);
			}

			// These are the same SubReportInfo objects the tab Tags point to, so they already hold
			// the values copied from the screen.
			foreach(SubReportInfo sri in _subreports)
			{
				sri.DateRangeInfo.GetReportValues(out low, out high, out dForThisMfg);

				_mesaApiUi.ReportingSaveSource(
					sri.ReportID, true, (int)sri.Source,
					sri.QueryID, sri.DateRangeInfo.DateRange,
					low, high, dForThisMfg, (int)sri.ActivityType, 0, new List<Guid>(),
					false, false, -1, sri.ActiveStatus);
			}

			ReloadReportInfo();
		}

		/// <summary>
		/// A non-empty string from the API stops the reload and returns false. Otherwise the
		/// fetched row is copied into _reportInfo and the subreports are reloaded. Each tab is then
		/// retagged with the new entry that has the same ReportID, so tabs and list share objects
		/// again. If a tab's ReportID is missing, the method returns false before the screen is
		/// refreshed.
		/// </summary>
		private bool ReloadReportInfo()
		{
			DataSet ds = new DataSet();
			if(_mesaApiUi.ReportingGetReportInfo(_reportInfo.ReportID, ref ds) != string.Empty)
				return false;

			ReportInfo ri = new ReportInfo(ds.Tables[0].Rows[0]);
			ri.Copy(ref _reportInfo);

			LoadSubreportInfo();

			Dictionary<int, SubReportInfo> _dictsubs = new Dictionary<int, SubReportInfo>();

			foreach(SubReportInfo sri in _subreports)
			{
				// Dictionary.Add throws if two subreports share a ReportID.
				_dictsubs.Add(sri.ReportID, sri);
			}

			foreach(TabPage tabPage in tabCriteria.TabPages)
			{
				if(tabPage.Tag == null)
					continue;

				if(tabPage.Tag.GetType() != typeof(SubReportInfo))
					continue;

				SubReportInfo sriOld = (SubReportInfo)tabPage.Tag;
				if(!_dictsubs.ContainsKey(sriOld.ReportID) || _dictsubs[sriOld.ReportID] == null)
					return false;

				tabPage.Tag = _dictsubs[sriOld.ReportID];
			}

			StructureToScreen();

			return true;
		}

		/// <summary>
		/// A non-empty string from the delete call aborts without reloading.
		/// </summary>
		private void OnReset(object sender, System.EventArgs e)
		{
			bool bCommited;
			if(string.Empty != _mesaApiUi.ReportingDeleteUsersCriteria(_reportInfo.ReportID, out bCommited))
				return;

			ReloadReportInfo();
		}

		#region Windows Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblSource = new System.Windows.Forms.Label();
			this.cbxOutput = new System.Windows.Forms.ComboBox();
			this.tabCriteria = new System.Windows.Forms.TabControl();
			this.tabpageMain = new System.Windows.Forms.TabPage();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnRun = new System.Windows.Forms.Button();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnReset = new System.Windows.Forms.Button();
			this.tabCriteria.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblSource
			// 
			this.lblSource.AutoSize = true;
			this.lblSource.Location = new System.Drawing.Point(10, 11);
			this.lblSource.Name = "lblSource";
			this.lblSource.Size = new System.Drawing.Size(42, 13);
			this.lblSource.TabIndex = 0;
			this.lblSource.Text = "Output:";
			this.lblSource.Visible = false;
			// 
			// cbxOutput
			// 
			this.cbxOutput.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxOutput.FormattingEnabled = true;
			this.cbxOutput.Location = new System.Drawing.Point(58, 8);
			this.cbxOutput.Name = "cbxOutput";
			this.cbxOutput.Size = new System.Drawing.Size(204, 21);
			this.cbxOutput.TabIndex = 1;
			this.cbxOutput.Visible = false;
			// 
			// tabCriteria
			// 
			this.tabCriteria.Controls.Add(this.tabpageMain);
			this.tabCriteria.Location = new System.Drawing.Point(12, 9);
			this.tabCriteria.Name = "tabCriteria";
			this.tabCriteria.SelectedIndex = 0;
			this.tabCriteria.Size = new System.Drawing.Size(612, 267);
			this.tabCriteria.TabIndex = 3;
			// 
			// tabpageMain
			// 
			this.tabpageMain.Location = new System.Drawing.Point(4, 22);
			this.tabpageMain.Name = "tabpageMain";
			this.tabpageMain.Size = new System.Drawing.Size(604, 241);
			this.tabpageMain.TabIndex = 0;
			this.tabpageMain.Text = "Main";
			this.tabpageMain.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(549, 291);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnRun
			// 
			this.btnRun.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnRun.Location = new System.Drawing.Point(468, 291);
			this.btnRun.Name = "btnRun";
			this.btnRun.Size = new System.Drawing.Size(75, 23);
			this.btnRun.TabIndex = 4;
			this.btnRun.Text = "&Run";
			this.btnRun.UseVisualStyleBackColor = true;
			this.btnRun.Click += new System.EventHandler(this.OnRun);
			// 
			// btnSave
			// 
			this.btnSave.Enabled = false;
			this.btnSave.Location = new System.Drawing.Point(12, 291);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(75, 23);
			this.btnSave.TabIndex = 6;
			this.btnSave.Text = "&Save";
			this.btnSave.UseVisualStyleBackColor = true;
			this.btnSave.Click += new System.EventHandler(this.OnSaveCriteria);
			// 
			// btnReset
			// 
			this.btnReset.Location = new System.Drawing.Point(93, 291);
			this.btnReset.Name = "btnReset";
			this.btnReset.Size = new System.Drawing.Size(75, 23);
			this.btnReset.TabIndex = 7;
			this.btnReset.Text = "&Reset";
			this.btnReset.UseVisualStyleBackColor = true;
			this.btnReset.Click += new System.EventHandler(this.OnReset);
			// 
			// ReportCriteria
			// 
			this.AcceptButton = this.btnRun;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(636, 327);
			this.Controls.Add(this.btnReset);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.btnRun);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.tabCriteria);
			this.Controls.Add(this.cbxOutput);
			this.Controls.Add(this.lblSource);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ReportCriteria";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Report Criteria";
			this.Load += new System.EventHandler(this.OnLoad);
			this.tabCriteria.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}

	/// <summary>
	/// Pairs an Ops value with display text; ToString returns that text, which is what the output
	/// combo shows.
	/// </summary>
	class ReportOutputOption
	{
		/// <summary>
		/// Preview is 1, so Printer is 2 and PDF is 3.
		/// </summary>
		public enum Ops {Preview = 1, Printer, PDF};
		private Ops _optionID;
		private string _description;

		/// <summary>
		/// Only Preview is listed, so the output combo gets a single item.
		/// </summary>
		public static ReportOutputOption[] Options = 
			{
				new ReportOutputOption(Ops.Preview, "Preview"),
			};

		public ReportOutputOption(Ops optionID, string description)
		{
			_optionID = optionID;
			_description = description;
		}

		public override string ToString()
		{
			return _description;
		}

		public Ops OptionID
		{
			get {return _optionID;}
		}

		public string Description
		{
			get {return _description;}
		}
	}
}
